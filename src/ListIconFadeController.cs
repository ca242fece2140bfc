/*
 * Runs a repeating sheen on an assigned icon by adding a ListIconFader to it and driving its four
 * edge alphas from a coroutine. Start zeroes the alphas and launches the loop. OnEnable resumes
 * the same enumerator after a disable, and OnDestroy clears the loop flag. Nothing runs when no
 * icon is assigned.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ListIconFadeController : MonoBehaviour
{
    [SerializeField]
    private GameObject controlIcon;

    private ListIconFader iconFader;

    //艶アニメーション用
    private IEnumerator flashCoroutine;
    private bool isLoop;
    /// <summary>
    /// Frames per phase. Each of the four phases steps alpha in 1/15 increments, so one sweep takes
    /// 60 frames after the 3 second wait.
    /// </summary>
    private const int fadeLoopCount = 15;

    void Start(){
        //未指定の場合何もしない
        if(controlIcon == null){
            return;
        }
        //参照が取れなかった時も何もしない
        controlIcon.AddComponent<ListIconFader>();
        iconFader = controlIcon.transform.GetComponent<ListIconFader>();
        if(iconFader == null){
            return;
        }
        
        //障害物無しに設定
        iconFader.AlphaLeft = 0.0f;
        iconFader.AlphaTop = 0.0f;
        iconFader.AlphaRight = 0.0f;
        iconFader.AlphaBottom = 0.0f;
        //艶アニメーション開始
        isLoop = true;
        flashCoroutine = IconFlash();
        StartCoroutine(flashCoroutine);
    }

    //オブジェクトアクティブ化時
    private void OnEnable() {
        //一度アクティブにしたなら艶
        if(flashCoroutine != null){
            // Unity stops coroutines on disable, and restarting the stored enumerator continues
            // where it paused. On the first enable flashCoroutine is still null because Start runs
            // later, so the loop never starts twice.
            StartCoroutine(flashCoroutine);
        }
    }

    private void OnDestroy() {
        isLoop = false;
    }

    //艶アニメーション
    private IEnumerator IconFlash(){
        while(isLoop){
            yield return new WaitForSeconds(3.0f);

            for(int i = 0; i < fadeLoopCount; ++i){
                // i=0 gives 1/15 ≈ 0.067 and i=14 gives exactly 1, so left and top are full before
                // right and bottom begin.
                float inParam = (float)(i + 1) / fadeLoopCount;
                iconFader.AlphaLeft = inParam;
                iconFader.AlphaTop = inParam;
                yield return null;
            }

            for(int i = 0; i < fadeLoopCount; ++i){
                float inParam = (float)(i + 1) / fadeLoopCount;
                iconFader.AlphaRight = inParam;
                iconFader.AlphaBottom = inParam;
                yield return null;
            }

            for(int i = 0; i < fadeLoopCount; ++i){
                // Counts down: i=0 gives 14/15 and i=14 gives 0.
                float outParam = (float)(fadeLoopCount - i - 1) / fadeLoopCount;
                iconFader.AlphaLeft = outParam;
                iconFader.AlphaTop = outParam;
                yield return null;
            }

            for(int i = 0; i < fadeLoopCount; ++i){
                float outParam = (float)(fadeLoopCount - i - 1) / fadeLoopCount;
                iconFader.AlphaRight = outParam;
                iconFader.AlphaBottom = outParam;
                yield return null;
            }
        }
    }
}
