/*
 * Loads one character's details from the server before the character status screen shows them.
 * Awake turns the display-forbid flag on in the shared DataContainer. PanelUpdate shows the
 * loading icon, stores the transition callbacks and requests either another user's character or
 * the player's own, depending on whether targetUid is empty. The success handler turns the flag
 * off, builds the display parameters from the fetched detail and starts the display before it
 * reports success.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharaStatusDisp : TransitionPanel
{
  // ローカルで保持するデータ.
  private DataContainer dataContainer;               // データコンテナ.
  private LoadingPanelController loadingPanelController;
  private ServerRequest serverRequest;
  private System.Action succeeded;
  private System.Action failed;
  /// <summary>
  /// Copied from charaStatusData.targetUserCharacterID when the panel runs, so the request and the
  /// later selectCharacterId write both use the same id.
  /// </summary>
  private int userCharacterID;

  // 初回処理.
  private void Awake()
  {
    // インスタンスの取得.
    this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
    this.dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
    // キャラステータス表示禁止フラグON.
    this.dataContainer.charaStatusData.forbidDisplay = true;
  }


  //----------------------

  // State処理を実装する関数
  protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
  {
    // ロードアイコン表示
    this.loadingPanelController.EnableLoadingIconAndBackground();

    // サーバーリクエストクラスの取得.
    this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
    this.succeeded = succeeded;
    this.failed = failed;

    this.userCharacterID = this.dataContainer.charaStatusData.targetUserCharacterID;

    // キャラクターの詳細情報取得.
    if (string.Empty != this.dataContainer.charaStatusData.targetUid)
    {
      // 他のユーザーのキャラクター詳細を要求する.
      this.serverRequest.GetCharaDetail(
        this.dataContainer.charaStatusData.targetUid,
        this.userCharacterID,
        () => this.SuccessGetCharaDetail(),
        (err) => this.FailedConnection(err));
    }
    else
    {
      // 自キャラクター詳細を要求する.
      this.serverRequest.GetCharaDetail(
        this.userCharacterID,
        () => this.SuccessGetCharaDetail(),
        (err) => this.FailedConnection(err));
    }
  }

  /// <summary>
  /// Order matters: forbidDisplay is cleared and the display data is built from
  /// charaDetailData.userCharacter before StartDisplay runs, and the transition's success callback
  /// fires only after the display has started.
  /// </summary>
  private void SuccessGetCharaDetail()
  {
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);

    // この時点でキャラクター画面表示許可.
    this.dataContainer.charaStatusData.forbidDisplay = false;
    // 職業進化調査用.
    this.dataContainer.abilityBoardTransitionData.selectCharacterId = this.userCharacterID;
    // キャラクターの詳細情報から表示パラメータの生成処理.
    this.dataContainer.charaStatusData.SetCharaDataFromUserCharacter(this.dataContainer.charaDetailData.userCharacter);
    // 表示関数を呼ぶのはここ
    this.dataContainer.charaStatusData.StartDisplay();
    this.succeeded();
  }
  /// <summary>
  /// Clears forbidDisplay and hides the icon before it invokes failed; unlike the other loaders
  /// here, it triggers no TransitionButton.
  /// </summary>
  private void FailedConnection(string errorCode)
  {
    Debug.Log("CharaStatusDisp::FailedConnection() error code=" + errorCode);

    // この時点でキャラクター画面表示非許可.
    this.dataContainer.charaStatusData.forbidDisplay = false;

    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // 失敗時遷移
    this.failed.Invoke();
  }
}
