/*
 * Fetches the user's decks and then fills the deck views that sit on the same GameObject, as
 * chosen by two inspector flags. PanelUpdate shows the loading icon, stores the transition
 * callbacks and starts the request. The success handler hides the icon, renders the views and
 * reports success. The failure handler reports failure and triggers the TransitionButton on the
 * server request's object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GetDeckData : TransitionPanel
{
  [SerializeField]
  private bool isParty;          // パーティー画面かどうか.
  [SerializeField]
  private bool isDispUseFriendChara;        // フレンドキャラを表示するかどうか.

  private ServerRequest serverRequest;  // サーバーリクエスト.
  private DataContainer dataContainer;  // データコンテナ.
  private System.Action succeeded;
  private System.Action failed;

  private LoadingPanelController loadingPanelController;

  // State処理を実装する関数
  protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
  {
    Debug.Log("GetDeckData::PanelUpdate()");

    // インスタンスの取得.
    this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
    this.dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

    // ロードアイコン表示
    this.loadingPanelController.EnableLoadingIconAndBackground();

    // サーバーリクエストクラスの取得.
    this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
    this.succeeded = succeeded;
    this.failed = failed;
    this.serverRequest.GetUserDecks(() => GetUserDeckSucceeded(), (error) => this.GetUserDeckFailed(error));
  }

  private void GetUserDeckSucceeded()
  {
    Debug.Log("GetDeckData::GetUserDeckSucceeded()");

    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // When isParty is false, only DispDeckData is used and it shows the deck at
    // deckData.SelectDeckNum; when it is true, DispPartyTopChara and DispUserData are used
    // instead, so the matching components must be attached.
    if (this.isParty == false)
    {
      this.GetComponent<DispDeckData>().DispDeck(dataContainer.deckData.SelectDeckNum);
    }
    else
    {
      this.GetComponent<DispPartyTopChara>().DispPartyCharaInit();
      this.GetComponent<DispUserData>().DispUserDataRun();
    }
    // Independent of isParty; when set, DispUseFriendChara must also be attached to this
    // GameObject.
    if (this.isDispUseFriendChara == true)
    {
      // 使用フレンド.
      this.GetComponent<DispUseFriendChara>().DispUseFriendCharaRun();
    }
    this.succeeded.Invoke();
  }

  private void GetUserDeckFailed(string errorCode)
  {
    Debug.Log("GetDeckData::GetUserDeckFailed()");

    //失敗時遷移
    this.failed.Invoke();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);

    // エラー表示を出し RESET へ遷移する
    this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
  }
}
