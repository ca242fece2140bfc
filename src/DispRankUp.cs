/*
 * Shows the rank-up popup. Start fetches the ShowRankUpMessage from the message object and starts
 * a coroutine that activates the back screen and the message and plays the rank-up sound effect.
 * Once that sound stops, the coroutine makes the close button clickable, and pressing close runs
 * the TransitionButton on this same object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ランクアップ演出を管理する
/// </summary>
public class DispRankUp : MonoBehaviour {

    /// <summary>
    /// ランクアップ時に画面を占有させるためのオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject backScreen;

    /// <summary>
    /// ランクアップ通知メッセージを保持するオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject showMessage;

    /// <summary>
    /// ランクアップ通知メッセージをについたオブジェクトの親オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject messageParent;
    
    /// <summary>
    /// ランクアップポップアップを閉じるボタン
    /// </summary>
    [SerializeField]
    private GameObject closeButton;

    /// <summary>
    /// ランクアップ通知メッセージにくっつているスクリプト
    /// </summary>
    private ShowRankUpMessage rankupMessage;

    /// <summary>
    /// ポップアップ準備
    /// </summary>
    private void Start() {
        rankupMessage = this.showMessage.GetComponent<ShowRankUpMessage>();
        StartCoroutine(ShowMessage());
    }

    /// <summary>
    /// 破棄時に参照を解放する
    /// </summary>
    private void OnDestroy() {
        rankupMessage = null;
    }

    /// <summary>
    /// ランクアップ時にノンブロックポップアップを表示させる。
    /// 
    /// バックスクリーンをアクティブにし、さらにランクアップメッセージの親オブジェクトと、ランクアップメッセージをアクティブにする。
    /// ランクアップメッセージが出たら、それに合わせて効果音を流す
    /// その後、ランクアップの効果音が終わったとき、ノンブロックポップアップを閉じることが可能になる
    /// </summary>
    private IEnumerator ShowMessage() {
        backScreen.SetActive(true);

        messageParent.SetActive(true);
        rankupMessage.ShowMessage();

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_60_ResultRankUp", 1f, false);

        // Polls the AudioManager once per frame; the close button is only switched to interactable
        // after this loop ends, so before that it stays as the scene set it up.
        while (SingletonMonoBehaviour<AudioManager>.Instance.IsSEPlaying("SE/BossPhase/BossPhase_60_ResultRankUp")) {
            yield return null;
        }

        closeButton.GetComponent<UnityEngine.UI.Button>().interactable = true;
    }

    /// <summary>
    /// 閉じるボタンが押された時の処理。
    /// </summary>
    public void OnClosePopup() {
        GetComponent<TransitionButton>().DoTransition();
    }

}
