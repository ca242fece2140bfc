/*
 * Fetches the ability board of the first character in the player's character list while the
 * loading icon is shown, then continues the panel transition. PanelUpdate stores the success and
 * failure callbacks, and the two response handlers invoke them later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GetAbilityboardData : TransitionPanel
{
  LoadingPanelController loadingPanelController;
  private ServerRequest serverRequest;  // サーバーリクエスト.
  private System.Action succeeded;
  private System.Action failed;

  // State処理を実装する関数
  protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
  {
    Debug.Log("GetAbilityboardData::PanelUpdate()");

    // インスタンスの取得.
    this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
    // ロードアイコン表示
    this.loadingPanelController.EnableLoadingIconAndBackground();

    // ユーザーのキャラクターリストの先頭キャラクターのキャラクターIdを取得する。
    UserCharacters[] userCharacters;
    userCharacters = SingletonMonoBehaviour<DataContainer>.Instance.charaListData.userCharacters;
    // Always uses element 0 of charaListData.userCharacters, so the list must hold at least one
    // character; an empty array throws here, after the loading icon is already shown.
    int userCharacterId = userCharacters[0].id;

    // サーバーリクエストクラスの取得.
    this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
    this.succeeded = succeeded;
    this.failed = failed;

    //ユーザーのアビリティボード情報を取得する。
    this.serverRequest.GetAbilityboard(userCharacterId, () => GetAbilityboardDataSucceeded(), (error) => this.GetAbilityboardDataFailed(error));

  }

  private void GetAbilityboardDataSucceeded()
  {
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    this.succeeded.Invoke();
  }

  private void GetAbilityboardDataFailed(string errorCode)
  {
    // The TransitionButton triggered at the end is looked up on the GameObject that holds
    // ServerRequest, so both components must sit on that object.
    Debug.Log("GetAbilityboardData::GetAbilityboardDataFailed()");

    //失敗時遷移
    this.failed.Invoke();
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // エラー表示を出し RESET へ遷移する
    this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
  }
}
