/*
 * Shows the evolution or conversion target of the character chosen on the ability board, with the
 * energy it needs, and sends the unlock request. PanelUpdate fetches character info for
 * abilityUserCharacter. On success, the panel records the potential level, shows the owned energy
 * and renders the last chosen view. InfoDisp picks the ability and after-character entry for that
 * view, rewrites charaStatusData, and calls SetInfoDisp. ExecuteChange posts the chosen ability
 * id; on success it stores the new character id and transitions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectCharacterStatus : TransitionPanel
{
  /// <summary>
  /// Index into abilityboard.abilities chosen by InfoDisp; SetInfoDisp and ExecuteChange read it,
  /// so InfoDisp must run first.
  /// </summary>
  private int abilitiesIndex;
  private int afterCharacterIndex;

  // キャラクター強化の演出に必要な情報
  // 進化画像.
  [SerializeField]
  private Image characterImage;
  // ポテンシャル画像.
  [SerializeField]
  private Image potentialImage;

  // 必要なMAPエネルギー.
  [SerializeField]
  private Text needStoneText;
  // 所持MAPエネルギー.
  [SerializeField]
  private Text currentStoneText;
    //表示するデータの切り替えに必要なボタンのinteractive操作.
  [SerializeField]
  private Button executeButton;
  [SerializeField]
  private Button evolutionButton;
  [SerializeField]
  private Button conversionButton;

  // 遷移ボタン.
  [SerializeField]
  private TransitionButton backTransition;
  [SerializeField]
  private TransitionButton changeTransition;
  // 表示切替フラグ.
  public enum EN_CURRENT_DISP
  {
   Evolution,
   Conversion,
  }

  // ローカルで保持するデータ.
  private DataContainer dataContainer;               // データコンテナ.
  private LoadingPanelController loadingPanelController;
  private ServerRequest serverRequest;
  private System.Action succeeded;
  private System.Action failed;
  private int potentialID;
  private string characterImage1;
  private string characterImage2;

  private EN_CURRENT_DISP dispState;

  // 初回処理.
  private void Awake()
  {
    // Evolution is the starting view. Later InfoDisp calls overwrite dispState, so showing the
    // panel again renders the last chosen view.
    this.dispState = EN_CURRENT_DISP.Evolution;
    this.gameObject.SetActive(false);
  }


  //----------------------

  // State処理を実装する関数
  protected override void PanelUpdate(System.Action succeeded, System.Action failed, GameObject obj)
  {
    // インスタンスの取得.
    this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
    this.dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

    // サーバーリクエストクラスの取得.
    this.serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();

    // ロードアイコン表示
    this.loadingPanelController.EnableLoadingIconAndBackground();


    this.succeeded = succeeded;
    this.failed = failed;

    //進化画像取得用に表示中キャラクター情報を取得.
    int characterId = this.dataContainer.abilityboardData.abilityUserCharacter.characterId;
    this.serverRequest.GetCharaInfoData(characterId, () => this.SuccessGetCharacterInfoData(), (err) => this.FailedConnection(err));
  }

  public void SuccessGetCharacterInfoData()
  {
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false);

    // ユーザーキャラクターのポテンシャルレベルIDの取得.
    this.potentialID = this.dataContainer.abilityboardData.abilityUserCharacter.potentialLevelId;

    //進化後キャラクター情報を取得
    this.CharacterInfoDisp();
    this.succeeded();
  }

  //キャラクター情報表示.
  private void CharacterInfoDisp()
  {
    // 現在持っているmapエネルギーの量をセット.
    this.currentStoneText.text = this.dataContainer.userData.AbilityStone.ToString();

    this.InfoDisp(this.dispState);
  }

  /// <summary>
  /// 進化先キャラクター情報の欄をタップした時の処理.
  /// </summary>
  public void EvolutionInfoDisp()
  {
    this.InfoDisp(EN_CURRENT_DISP.Evolution);
  }
   /// <summary>
  /// 転職先キャラクター情報の欄をタップした時の処理.
  /// </summary>
  public void ConversionInfoDisp()
  {
    this.InfoDisp(EN_CURRENT_DISP.Conversion);
  }
  private void InfoDisp(EN_CURRENT_DISP dispType)
  {
    //　ボタン
    this.conversionButton.interactable = (dispType == EN_CURRENT_DISP.Conversion) ? false : true;
    // The button for the view being shown is disabled and the other one enabled, so each button
    // only switches to the view it stands for.
    this.evolutionButton.interactable = (dispType == EN_CURRENT_DISP.Evolution) ? false : true;

    int abilityRound;
    int index;
    this.dispState = dispType;

    //職業進化用にInNextRoundがtrueで格納されているabilitiesの情報を取得, クラスチェンジ先キャラクター情報を取得.
    index = (dispType == EN_CURRENT_DISP.Evolution) ? 0 : 1;

    // Evolution uses afterCharacters[0] and ability round 4; Conversion uses afterCharacters[1]
    // and round 5.
    abilityRound = (dispType == EN_CURRENT_DISP.Evolution) ? 4 : 5;
    // Keeps the last ability whose abilityboardRound matches. If none match, abilitiesIndex keeps
    // its previous value, which is 0 before any match.
    for (int i = 0; i < this.dataContainer.abilityboardData.abilityboard.abilities.Length; i++)
    {
      if (abilityRound == this.dataContainer.abilityboardData.abilityboard.abilities[i].abilityboardRound)
      {
        this.abilitiesIndex = i;
      }
    }

    // Stores the enum's underlying value, 0 for Evolution and 1 for Conversion, which matches
    // index above.
    this.afterCharacterIndex = (int)dispType;
    this.dataContainer.abilityBoardTransitionData.afterCharacterIndex = this.afterCharacterIndex;
    characterImage1 = this.dataContainer.charaInfoData.character.afterCharacters[index].image1;
    characterImage2 = this.dataContainer.charaInfoData.character.afterCharacters[index].image2;

    //職業進化用の情報へ書き換える
    this.dataContainer.charaStatusData.SetCharaDataFromAfterCharacters(this.dataContainer.abilityboardData.abilityUserCharacter, this.potentialID, characterImage1,characterImage2);

    // Runs after charaStatusData has been rewritten with the after-character's images and the
    // current potential level, because SetCharacterImage reads characterImageID back from it.
    this.SetInfoDisp();
  }

  /// <summary>
  /// 職業進化に必要なマップエネルギーやキャラクターのポテンシャルを表示する.
  /// </summary>
  private void SetInfoDisp()
  {
    this.SetCharacterImage();

    //対象abilitiesの職業進化に必要なマップエネルギーを表示する.
    int needStone = this.dataContainer.abilityboardData.abilityboard.abilities[this.abilitiesIndex].abilityStone;
    // The execute button below is enabled only when abilityboardData.abilityStone is at least this
    // cost; for example, 30 against a cost of 50 disables it, and 50 against 50 enables it.
    this.needStoneText.text = needStone.ToString();

    //職業進化に必要なマップエネルギーの足りているか、足りていないか
    //開放ボタンの非/活性化.
    if (this.dataContainer.abilityboardData.abilityStone < needStone)
    {
      this.executeButton.interactable = false;
    }
    else
    {
      this.executeButton.interactable = true;
    }
  }

  /// <summary>
  /// 職業進化先の進化画像とポテンシャル画像のセット
  /// </summary>
  private void SetCharacterImage()
  {
    // Only the first entry of characterImageID is used; if the array is null, the previous sprite
    // stays.
    if (this.dataContainer.charaStatusData.charaData.characterImageID != null)
    {
      this.characterImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dataContainer.charaStatusData.charaData.characterImageID[0]);
    }

     //ポテンシャル画像の取得.
    string potentialString = string.Empty;

    // Potential IDs 1 through 6 map to E, D, C, B, A and S; for example, ID 4 loads the sprite
    // PotensialLevelB from UI_Party. Any other ID leaves the suffix empty, so the name becomes
    // PotensialLevel alone.
    switch (this.potentialID)
    {
      case 1:
        potentialString = "E";
        break;
      case 2:
        potentialString = "D";
        break;
      case 3:
        potentialString = "C";
        break;
      case 4:
        potentialString = "B";
        break;
      case 5:
        potentialString = "A";
        break;
      case 6:
        potentialString = "S";
        break;
    }
    this.potentialImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "PotensialLevel" + potentialString);

  }

  // キャンセルボタンにふれたとき.
  public void OnClickCancel()
  {
    this.dataContainer.abilityBoardTransitionData.checkBackToTopAction();
    this.backTransition.DoTransition();
  }

  // 職業進化実行ボタンにふれたとき
  public void ExecuteChange()
  {
    this.loadingPanelController.EnableLoadingIconAndBackground();
    // Both transition values are written before the request is posted. The request sends a single
    // ability id, the one at abilitiesIndex picked by the last InfoDisp call.
    this.dataContainer.abilityBoardTransitionData.isMastery = false;

    //アビリティボードの情報を更新するのにAfterCharacterIndexが必要なので取得
    this.dataContainer.abilityBoardTransitionData.afterCharacterIndex = this.afterCharacterIndex;
    
    //対象のabilitiesのIdを取得.
    int openAbilityId = this.dataContainer.abilityboardData.abilityboard.abilities[this.abilitiesIndex].id;
    //マップエネルギーを消費して進化先の職に解放開始.
    this.serverRequest.PostOpenAbility(new int[] { openAbilityId }, () => this.SuccessChangeCharacter(), (err)=>this.FailedConnection(err));
  }

  //　進化成功.
  public void SuccessChangeCharacter()
  {
    // ロードアイコン非表示
    this.loadingPanelController.DisableLoadingIconAndBackground(false); 

    // キャラクター画面で表示するキャラクターをセット.
    this.dataContainer.charaStatusData.targetUserCharacterID = this.dataContainer.abilityboardData.abilityboard.openAbility.abilityUserCharacter.id;

    // 遷移処理.
    this.changeTransition.DoTransition();
  }

  // 失敗時遷移.
  public void FailedConnection(string err)
  {
    // Shared by the info request and the unlock request; failed is the callback stored by the last
    // PanelUpdate.
    Debug.Log("SelectChangeDisp::failedGetCharacterInfoData()  error : " + err);
    //失敗時遷移.
    this.failed.Invoke();
    // ロードアイコン非表示.
    this.loadingPanelController.DisableLoadingIconAndBackground(false);
    // エラー表示を出し RESET へ遷移する
    this.serverRequest.gameObject.GetComponent<TransitionButton>().DoTransition();
  }
}
