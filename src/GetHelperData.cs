/*
 * Requests helper data from the server. On success, HelperSelect on the same GameObject builds its
 * scroll list before the loading icon is hidden and success is reported. A failure reports through
 * the stored failed callback, hides the icon and triggers the TransitionButton on the server
 * request's object; the ErrorHandling override only writes a log line.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GetHelperData : TransitionPanel
{
  private ServerRequest serverRequest;  // サーバーリクエスト.
  private System.Action succeeded;
  private System.Action failed;

  private LoadingPanelController loadingPanelController;

  // State処理を実装する関数
  protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
  {
    Debug.Log("GetHelperData::PanelUpdate()");

    // インスタンスの取得.
    this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

    // ロードアイコン表示
    this.loadingPanelController.EnableLoadingIconAndBackground();

    // サーバーリクエストクラスの取得.
    this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
    this.succeeded = succeeded;
    this.failed = failed;
    this.serverRequest.GetHelperData(() => GetHelperDataSucceeded(), (error) => this.GetHelperDataFailed(error));
  }

  private void GetHelperDataSucceeded()
  {
    Debug.Log("GetHelperData::GetHelperDataSucceeded()");

    // HelperSelect must be on this GameObject; its list is filled before succeeded, so the next
    // state sees it populated.
    this.GetComponent<HelperSelect>().SetScroll();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    this.succeeded.Invoke();
  }

  private void GetHelperDataFailed(string errorCode)
  {
    Debug.Log("GetHelperData::GetHelperDataFailed()");

    //失敗時遷移
    this.failed.Invoke();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // エラー表示を出し RESET へ遷移する
    this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
  }


  protected override void ErrorHandling()
  {
    Debug.Log("HelperDataError");
  }

}
