/*
 * Requests the list of friend applications the player has sent. Once the list arrives,
 * FriendApprovalPendingList on the same GameObject builds its scroll view before the transition
 * continues. The loading icon stays up from PanelUpdate until one of the response handlers runs. A
 * failure reports through the stored failed callback and triggers the TransitionButton on the
 * server request's object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GetFriendApprovalPendingData : TransitionPanel
{
  private ServerRequest serverRequest;  // サーバーリクエスト.
  private System.Action succeeded;
  private System.Action failed;

  private LoadingPanelController loadingPanelController;

  // State処理を実装する関数
  protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
  {
    Debug.Log("GetFriendApprovalPendingData::PanelUpdate()");

    // インスタンスの取得.
    this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

    // ロードアイコン表示
    this.loadingPanelController.EnableLoadingIconAndBackground();

    // サーバーリクエストクラスの取得.
    this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
    this.succeeded = succeeded;
    this.failed = failed;
    this.serverRequest.GetFriendApprovalPendingList(() => GetFriendApprovalPendingListSucceeded(), (error) => this.GetFriendApprovalPendingListFailed(error));
  }

  private void GetFriendApprovalPendingListSucceeded()
  {
    // SetScroll runs before the icon is hidden and before succeeded, so the list is already filled
    // when the transition reports success.
    Debug.Log("GetFriendData::GetFriendApprovalPendingList()");

    // 送信中の申請一覧のデータを表示する
    this.GetComponent<FriendApprovalPendingList>().SetScroll();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    this.succeeded.Invoke();
  }

  private void GetFriendApprovalPendingListFailed(string errorCode)
  {
    Debug.Log("GetFriendData::GetFriendApprovalPendingListFailed()");

    //失敗時遷移
    this.failed.Invoke();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // エラー表示を出し RESET へ遷移する
    this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
  }
}
