/*
 * Fetches the items on sale. Once they arrive, it hides the loading icon and initializes the Shop
 * component on the same GameObject, then reports success. The Shop reference is taken in
 * PanelUpdate so the success handler can use it. A failure reports through the stored failed
 * callback and triggers the TransitionButton on the server request's object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GetShopData : TransitionPanel
{
  private LoadingPanelController loadingPanelController;
  private ServerRequest serverRequest;  // サーバーリクエスト.
  private System.Action succeeded;
  private System.Action failed;

  private Shop shop;
  // State処理を実装する関数
  protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
  {
    Debug.Log("GetShopData::PanelUpdate()");

    // インスタンスの取得.
    this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

    //コンポーネント取得.
    this.shop = this.GetComponent<Shop>();

    // ロードアイコン表示
    this.loadingPanelController.EnableLoadingIconAndBackground();

    // サーバーリクエストクラスの取得.
    this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
    this.succeeded = succeeded;
    this.failed = failed;
    // The first argument is passed as false; the shop is initialized only after this request
    // succeeds.
    this.serverRequest.GetSellingItemsData(false, () => Succeeded(), (error) => Failed(error));
  }

  private void Succeeded()
  {
    Debug.Log("GetShopData::Succeeded()");

    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);

    this.shop.Initialize();

    this.succeeded.Invoke();
  }

  private void Failed(string errorCode)
  {
    Debug.Log("GetShopData::Failed()");

    //失敗時遷移
    this.failed.Invoke();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // エラー表示を出し RESET へ遷移する
    this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
  }
}
