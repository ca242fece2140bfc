/*
 * Acts as a full-screen tap layer for one tutorial step. On start it advances the current tutorial
 * content once, then waits for a tap or the step's auto-transition time. At that point it blocks
 * buttons, advances again and destroys itself, and OnDestroy lifts the block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBlankScreen : MonoBehaviour
{

    TutorialControl tutorialControl;
    TutorialContent tutorialContent;
    // タップをできないようにするスクリプトを保持
    ButtonBlocker buttonBlocker;

    float waitTIme;

    void Start()
    {
        tutorialControl = GameObject.FindWithTag("TutorialControl").GetComponent<TutorialControl>();
        tutorialContent = tutorialControl.currentContent.GetComponent<TutorialContent>();
        buttonBlocker = GameObject.Find("ButtonBlocker").GetComponent<ButtonBlocker>();

        // メッセージテキストをセットするために、ここだけ先に処理を呼ぶ
        tutorialContent.NextStepEvent();

        TutorialContent planeContent = transform.parent.GetComponent<TutorialContent>();
        // The timer comes from the step before currentIndex in the parent's TutorialContent, and a
        // value of 0 disables the automatic tap.
        StartCoroutine(AutoTransitionTImer(planeContent.stepList[planeContent.currentIndex-1].autoTransitionTimer));
    }

    IEnumerator AutoTransitionTImer(float time)
    {
        if(time != 0.0f)
        {
            while(time > waitTIme)
            {
                // waitTIme accumulates frame time, so with time 2.0 the tap fires on the first
                // frame after 2 seconds have passed.
                waitTIme += Time.deltaTime;
                yield return null;
            }

            OnClickScreenEvent();
        }
    }

    public void OnClickScreenEvent()
    {
        // ボタンを押せないようにする
        buttonBlocker.ButtonBlock(true);
        // 液晶をタップしたら動く処理を呼ぶ
        tutorialContent.NextStepEvent();

        // 役目が終わったので削除
        Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        Debug.Log("TutorialMateScreen::OnDestroy()");
        // ブロックを解除
        buttonBlocker.ButtonBlock(false);
    }
}
