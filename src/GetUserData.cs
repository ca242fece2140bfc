/*
 * Refreshes the player's user data from the server and redraws the user parameter display, unless
 * the triggering object is named "Clear". PanelUpdate shows the loading icon, stores the callbacks
 * and starts the request through GetUserDataStart. The success handler shows the data through
 * DispUserData on the UserParam object and calls SetButtonBlocker(false) on the Header of this
 * GameObject. GetUserDataStart is public, so other panels can put the same request into their own
 * chains.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GetUserData : TransitionPanel
{
  // 設定用変数.
  [SerializeField]
  private GameObject UserParam;     // ユーザーパラメーター.

  private ServerRequest serverRequest;  // サーバーリクエスト.
  private System.Action succeeded;
  private System.Action failed;
  private Header header;
  private Footer footer;

  private LoadingPanelController loadingPanelController;

  // クエストリザルトメニューエスケープ処理停止用.
  private StopGetUserData stopGetUserData;

  // State処理を実装する関数
  protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
  {
    Debug.Log("GetUserData::PanelUpdate()");

    // インスタンスの取得.
    this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
    this.header = this.GetComponent<Header>();

    // For an object named "Clear", no request is made, the loading icon is not shown, and the
    // incoming succeeded is invoked directly; the stored callbacks and serverRequest are left as
    // they were.
    if ("Clear" != obj.name)
    {
      // ロードアイコン表示
      this.loadingPanelController.EnableLoadingIconAndBackground();

      // サーバーリクエストクラスの取得.
      this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
      this.succeeded = succeeded;
      this.failed = failed;

      this.GetUserDataStart(this.serverRequest,() => this.GetUserDataSucceeded(), (error) => this.GetUserDataFailed(error));
    }
    else
    {
      Debug.Log("GetUserData::PanelUpdate() is Skip");

      // このままGetUserDataに通すと、成功時にDeckScriptの
      // SetCharaWithMenuPartyInfoが走り
      // 設置キャラ表示などがおかしくなるため強制的にスキップ.
      succeeded.Invoke();
    }
  }

  private void GetUserDataSucceeded()
  {
    Debug.Log("GetUserData::GetUserDataSucceeded()");

    //ユーザーデータ表示.
    this.UserParam.GetComponent<DispUserData>().DispUserDataRun();
    this.header.SetButtonBlocker(false);

    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    this.succeeded.Invoke();
  }

  private void GetUserDataFailed(string errorCode)
  {
    Debug.Log("GetUserData::GetUserDataFailed() errorCode:" + errorCode);

    //失敗時遷移
    this.failed.Invoke();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // エラー表示を出し RESET へ遷移する
    this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
  }

  protected override void ErrorHandling()
  {
    Debug.Log("GetUserData::ErrorHandling() ");
  }

  /// <summary>
  /// ユーザーデータ取得スタート.
  /// 他の処理内でユーザーデータ取得を挟む.
  /// </summary>
  public void GetUserDataStart(ServerRequest server, System.Action succeeded, Action<string> failed)
  {
    // Only forwards the callbacks to ServerRequest.GetUserData. It neither shows the loading icon
    // nor stores anything, so callers must handle both.
    Debug.Log("GetUserData::GetUserDataStart() ");
    // ユーザーデータ取得.
    server.GetUserData(succeeded, failed);
  }
}
