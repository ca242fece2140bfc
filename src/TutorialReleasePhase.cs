/*
 * Runs the tutorial's release-phase scene: it fetches user data and then tutorial quest data,
 * copies the tutorial payload into the regular quest start data, and guides the player through one
 * scripted panel tap. Control moves through server callbacks and then through chained polling
 * coroutines: TutorialTransitionAlter, then PanelStateCheck, then WaitBossPhase. Each coroutine
 * waits frame by frame for scene objects to appear or be destroyed before it advances
 * TutorialContent. Overlays and finger icons are created lazily from prefabs and then only
 * toggled, and most are parented under the minesweeper object, so they can only be created after
 * that object is found.
 */
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;

public class TutorialReleasePhase : MonoBehaviour
{
  // 残り時間用タイマーの位置
  private const string timerPath = "CountDownTimer(Clone)";

  // 丸印スプライト
  private const string fingerIconSprite = "SamplePanels/Tutorial/TutorialFingerIconSprite";

  // 矢印型イメージ
  private const string fingerIconImage = "SamplePanels/Tutorial/TutorialFingerIconImage";

  // リリースフェイズの検索用パス
  private const string releasePhasePath = "PanelRoot/ReleasePhase";

  // ボスフェイズの検索用パス
  private const string bossPhasePath = "PanelRoot/BossPhase";


  private ServerRequest serverRequest;
  private DataContainer dataContainer;

  private LoadingPanelController loadingPanelController;

  /// <summary>
  /// Created on first use by FingerSpriteDisp and FingerImageDisp, which afterwards only move and
  /// toggle them.
  /// </summary>
  private GameObject fingerSpriteObj;
  private GameObject fingerImageObj;

  /// <summary>
  /// Found by polling in TutorialTransitionAlter; the block screens and the finger sprite are
  /// created as its children, so it must be set before any of them is first used.
  /// </summary>
  private GameObject mineSweeper;
  private GameObject blockScreen;
  private GameObject blockScreenTransparent;
  /// <summary>
  /// Set once the ReleasePhase object is found; EnableCountDown searches under it for the timer.
  /// </summary>
  private GameObject releasePhase;
  private ReleasePhasePhoton releasePhasePhoton;
  private GameObject mainCanvas;
  private GameObject subCanvas;
  private Toggle releasePhaseFlagToggle;

  /// <summary>
  /// One flag per board index, rebuilt in SuccessSingleQuestStart: all 81 entries are cleared, then
  /// the five indices in bombsIndex (11, 24, 38, 52, 56) are set true. Every bombsIndex value must
  /// stay within 0 to 80.
  /// </summary>
  private bool[] tutorialBombs = new bool[81];
  private int[] bombsIndex = new int[] { 11, 24, 38, 52, 56 };
  /// <summary>
  /// Passed with tutorialBombs to SetFixedPattern to fix the layout.
  /// </summary>
  private int[] tigersEyeIndex = new int[] { 31 };

  // 仮で指定する
  private PanelPos panelPos = new PanelPos(4, 3);
  /// <summary>
  /// Child count the minesweeper object must reach before the sequence continues, and also the
  /// number of children CheckPanelEffectPlaying scans; that scan's GetChild call throws if fewer
  /// children exist.
  /// </summary>
  private const int panleMaxNum = 49;



  private const string helpButtonPath = "SamplePanels/Tutorial/ReleasePhase/Tutorial_ReleasePhase_HelpButton";
  /// <summary>
  /// Created in Start and destroyed in WaitBossPhase; EnableHelpButton, ShowHelpButtonFinger and
  /// DeleteHelpButton check it for null, so they do nothing once it is gone.
  /// </summary>
  private GameObject helpButtonWindow;

  /// <summary>
  /// Created on a help click and destroyed on close, so every later click builds a fresh panel.
  /// </summary>
  private GameObject helpPanel;

  /// <summary>
  /// Grid coordinate used as panelArray[x, y]; the scripted tap target is (4, 3), and the default
  /// (0, 0) is passed only when hiding the finger, where it is not read.
  /// </summary>
  struct PanelPos
  {
    public int x;
    public int y;
    public PanelPos(int setX, int setY)
    {
      x = setX;
      y = setY;
    }
  }

  /// <summary>
  /// Collects scene references and starts the server chain; the tutorial continues only from the
  /// success callbacks, and every failure goes to FailedConnection.
  /// </summary>
  void Start()
  {
    mainCanvas = GameObject.FindWithTag("MainCanvas");
    subCanvas = GameObject.FindWithTag("SubCanvas");
    serverRequest = ServerConnectionManager.Instance.GetComponent<ServerRequest>();
    dataContainer = DataContainer.Instance;
    loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();

    // A nonzero tutorialQuest force-ends the tutorial content, but the method still builds the
    // help button and requests data.
    if(ClientPrefs.Instance.tutorialQuest != 0)
    {
      GetComponent<TutorialContent>().forceEnd();
    }
    
    // ボタンの読み込みを各ページで呼ぶ
    if(helpButtonWindow == null)
    {
      // The null check means the help button is created once; it is placed beside this object
      // under the same parent, and its clicks go to OnClickHelpButton.
      helpButtonWindow = ResourceManager.Instance.GetPrefab(helpButtonPath);
      helpButtonWindow.transform.GetComponent<TutorialHelpButtonDisp>().SetOnClickHelpButton(OnClickHelpButton);
      helpButtonWindow.transform.SetParent(this.transform.parent, false);
    }
    


    // The loading overlay stays up until SuccessSingleQuestStart or FailedConnection hides it.
    loadingPanelController.EnableLoadingIconAndBackground();
    serverRequest.GetUserData(SuccessGetUserData, FailedConnection);
  }

  /// <summary>
  /// User data is loaded before the tutorial quest request because SuccessSingleQuestStart reads
  /// the user name from it.
  /// </summary>
  private void SuccessGetUserData()
  {
    serverRequest.GetTutorialQuestData(SuccessSingleQuestStart, FailedConnection);
  }

  /// <summary>
  /// Final success callback: puts the user name into the step text, fills the quest data, lays out
  /// the fixed bombs, then advances the tutorial and starts the scene-watching coroutine.
  /// </summary>
  private void SuccessSingleQuestStart()
  {
    // MateScreenの[ネーム]表示を置き換え
    var contents = GetComponent<TutorialContent>().stepList[1];
    // Replaces every {name} placeholder in step 1's comment with the user name loaded by
    // GetUserData.
    contents.mateComment = contents.mateComment.Replace("{name}", dataContainer.userData.UserName);

    ConvertTutorialQuestData();

    // Clears every flag before marking bombs, so indices from an earlier pass do not remain.
    for (var i = 0; i < tutorialBombs.Length; i++)
    {
      tutorialBombs[i] = false;
    }
    for (var i = 0; i < bombsIndex.Length; i++)
    {
      tutorialBombs[bombsIndex[i]] = true;
    }
    loadingPanelController.DisableLoadingIconAndBackground(false);
    // The tutorial runs as a single quest; the dungeon and stage names are written both to
    // questData and to the multi-play stage info, so either reader sees the tutorial stage.
    dataContainer.questData.questType = eQuestType.single;
    dataContainer.questData.selectDungeonName = dataContainer.tutorialQuestStartData.dungeonName;
    dataContainer.questData.selectStageName = dataContainer.tutorialQuestStartData.stageName;
    dataContainer.dungeonMultiData.StageDataInfo.dungeonName = dataContainer.tutorialQuestStartData.dungeonName;
    dataContainer.dungeonMultiData.StageDataInfo.stageName = dataContainer.tutorialQuestStartData.stageName;

    // 取得されたクエストデータを設定する前にフェードイン開始すると、フェードアウト時にキャラIconの表示等で不具合が発生する
    GetComponent<TutorialContent>().nextStep();
    StartCoroutine(TutorialTransitionAlter());
  }

  /// <summary>
  /// チュートリアル用クエスト開始データを既存構造体データへコンバート
  /// </summary>
  private void ConvertTutorialQuestData()
  {
    QuestStartData questStartData = dataContainer.questStartData;
    TutorialQuestStartData tutorialQuestStartData = dataContainer.tutorialQuestStartData;

    // Scalar fields are copied one to one; nested arrays are rebuilt element by element further
    // down.
    questStartData.id = tutorialQuestStartData.id;
    questStartData.dungeonId = tutorialQuestStartData.dungeonId;
    questStartData.stageDifficultyLevelId = tutorialQuestStartData.stageDifficultyLevelId;
    questStartData.dungeonName = tutorialQuestStartData.dungeonName;
    questStartData.stamina = tutorialQuestStartData.stamina;
    questStartData.rewardExp = tutorialQuestStartData.rewardExp;
    questStartData.rewardAbilityStone = tutorialQuestStartData.rewardAbilityStone;
    questStartData.rewardCoin = tutorialQuestStartData.rewardCoin;
    questStartData.rewardItemIncidence = tutorialQuestStartData.rewardItemIncidence;
    questStartData.rewardCharacterId = tutorialQuestStartData.rewardCharacterId;
    questStartData.rewardCharacterIncidence = tutorialQuestStartData.rewardCharacterIncidence;
    questStartData.orderNo = tutorialQuestStartData.orderNo;
    questStartData.timeLimit = tutorialQuestStartData.timeLimit;
    questStartData.bombCount = tutorialQuestStartData.bombCount;
    questStartData.rewardItemCount = tutorialQuestStartData.rewardItemCount;
    questStartData.tigereyeCount = tutorialQuestStartData.tigereyeCount;
    questStartData.releaseFlag = tutorialQuestStartData.releaseFlag;
    questStartData.image1 = tutorialQuestStartData.image1;
    questStartData.bossImageType = tutorialQuestStartData.bossImageType;
    // Allocated at the input length, which SetBossesData relies on because it indexes both arrays
    // with the same i.
    questStartData.bosses = new QuestStartData.Boss[tutorialQuestStartData.bosses.Length];

    SetBossesData(questStartData.bosses, tutorialQuestStartData.bosses);

    // Index 0 holds every tutorial user character and index 1 holds only the first helper, so
    // tutorialHelperCharacters needs at least one entry.
    questStartData.MemberUsers = new QuestStartData.MemberUser[2];
    questStartData.MemberUsers[0] = new QuestStartData.MemberUser();
    questStartData.MemberUsers[0].character = new QuestStartData.Character[tutorialQuestStartData.tutorialUserCharacters.Length];

    for (int i = 0; i < tutorialQuestStartData.tutorialUserCharacters.Length; i++)
    {
      questStartData.MemberUsers[0].character[i] = GetTutorialQuestCharacterData(tutorialQuestStartData.tutorialUserCharacters[i]);
    }

    questStartData.MemberUsers[1] = new QuestStartData.MemberUser();
    questStartData.MemberUsers[1].character = new QuestStartData.Character[1];
    questStartData.MemberUsers[1].character[0] = GetTutorialQuestCharacterData(tutorialQuestStartData.tutorialHelperCharacters[0]);

    // Called last, once questStartData has been filled.
    var setData = DataContainer.Instance.GetComponent<SetData>();
    setData.SetTutorialDungeonData();
  }

  /// <summary>
  /// チュートリアル用キャラクターデータをクエスト用キャラクターデータへ変換
  /// </summary>
  /// <param name="input">チュートリアル用キャラクターデータ</param>
  /// <returns>クエスト用キャラクターデータ</returns>
  private QuestStartData.Character GetTutorialQuestCharacterData(TutorialQuestStartData.TutorialCharacters input)
  {
    // Each nested array is sized to its input; when an input array is null, the matching output
    // field is left unassigned. characterDice is read without a null check, so it must be present.
    QuestStartData.Character output = new QuestStartData.Character();
    output = new QuestStartData.Character();
    output.userCharacterId = input.userCharacterId;
    output.characterId = input.characterId;
    output.characterName = input.characterName;
    output.level = input.level;
    output.hitpoint = input.hitpoint;
    output.attack = input.attack;
    output.defense = input.defense;
    output.heal = input.heal;
    output.agility = input.agility;
    output.potentialLevelId = input.potentialLevelId;
    output.speciesId = input.speciesId;
    output.userDiceId = input.userDiceId;
    output.jobName = input.jobName;
    output.battlePosition = input.battlePosition;
    output.image1 = input.image1;
    output.image2 = input.image2;
    output.image3 = input.image3;
    output.image4 = input.image4;
    output.image5 = input.image5;
    output.skill1SoundId = input.skill1SoundId;
    output.skill2SoundId = input.skill2SoundId;
    output.skill3SoundId = input.skill3SoundId;
    output.jobImage1 = input.jobImage1;

    output.characterDice = new QuestStartData.CharacterDice();
    output.characterDice.id = input.characterDice.id;
    output.characterDice.diceId = input.characterDice.diceId;
    output.characterDice.name = input.characterDice.name;
    output.characterDice.level = input.characterDice.level;
    output.characterDice.count = input.characterDice.count;
    output.characterDice.image1 = input.characterDice.image1;
    output.characterDice.image2 = input.characterDice.image2;
    
    if (input.characterDice.numbers != null)
    {
      output.characterDice.numbers = new QuestStartData.Numbers[input.characterDice.numbers.Length];
      // Example: a dice with 6 numbers, each with 2 actions, gives a 6-element numbers array whose
      // entries hold 2-element diceActions arrays, copied field by field.
      for (var i = 0; i < input.characterDice.numbers.Length; i++)
      {
        output.characterDice.numbers[i].number = input.characterDice.numbers[i].number;
        output.characterDice.numbers[i].diceNumberId = input.characterDice.numbers[i].diceNumberId;

        if (input.characterDice.numbers[i].diceActions != null)
        {
          output.characterDice.numbers[i].diceActions = new QuestStartData.DiceActions[input.characterDice.numbers[i].diceActions.Length];
          for (var n = 0; n < input.characterDice.numbers[i].diceActions.Length; n++)
          {
            output.characterDice.numbers[i].diceActions[n].actionId = input.characterDice.numbers[i].diceActions[n].actionId;
            output.characterDice.numbers[i].diceActions[n].actionName = input.characterDice.numbers[i].diceActions[n].actionName;
            output.characterDice.numbers[i].diceActions[n].actionTypeId = input.characterDice.numbers[i].diceActions[n].actionTypeId;
            output.characterDice.numbers[i].diceActions[n].actionPoint = input.characterDice.numbers[i].diceActions[n].actionPoint;
            output.characterDice.numbers[i].diceActions[n].actionPointType = input.characterDice.numbers[i].diceActions[n].actionPointType;
            output.characterDice.numbers[i].diceActions[n].useHp = input.characterDice.numbers[i].diceActions[n].useHp;
            output.characterDice.numbers[i].diceActions[n].turnCount = input.characterDice.numbers[i].diceActions[n].turnCount;
            output.characterDice.numbers[i].diceActions[n].battleActionTypeId = input.characterDice.numbers[i].diceActions[n].battleActionTypeId;
          }
        }
      }
    }

    if (input.skills != null)
    {
      output.skills = new QuestStartData.CharacterSkills[input.skills.Length];
      for (var i = 0; i < input.skills.Length; i++)
      {
        output.skills[i].userCharacterSkillId = input.skills[i].userCharacterSkillId;
        output.skills[i].skillId = input.skills[i].skillId;
        output.skills[i].name = input.skills[i].name;
        output.skills[i].description = input.skills[i].description;
        output.skills[i].secretFlag = input.skills[i].secretFlag;
        output.skills[i].image1 = input.skills[i].image1;
        if (input.skills[i].skillActions != null)
        {
          output.skills[i].skillActions = new QuestStartData.SkillActions[input.skills[i].skillActions.Length];
          for (var n = 0; n < input.skills[i].skillActions.Length; n++)
          {
            output.skills[i].skillActions[n] = new QuestStartData.SkillActions();
            output.skills[i].skillActions[n].id = input.skills[i].skillActions[n].id;
            output.skills[i].skillActions[n].actionId = input.skills[i].skillActions[n].actionId;
            output.skills[i].skillActions[n].actionTypeId = input.skills[i].skillActions[n].actionTypeId;
            output.skills[i].skillActions[n].battleActionTypeId = input.skills[i].skillActions[n].battleActionTypeId;
            output.skills[i].skillActions[n].actionPointType = input.skills[i].skillActions[n].actionPointType;
            output.skills[i].skillActions[n].actionPoint = input.skills[i].skillActions[n].actionPoint;
            output.skills[i].skillActions[n].actionName = input.skills[i].skillActions[n].actionName;
            output.skills[i].skillActions[n].name = input.skills[i].skillActions[n].name;
            output.skills[i].skillActions[n].times = input.skills[i].skillActions[n].times;
            output.skills[i].skillActions[n].rate = input.skills[i].skillActions[n].rate;
            output.skills[i].skillActions[n].value = input.skills[i].skillActions[n].value;
            output.skills[i].skillActions[n].useHp = input.skills[i].skillActions[n].useHp;
            output.skills[i].skillActions[n].turnCount = input.skills[i].skillActions[n].turnCount;
          }
        }

      }
    }
    return output;
  }

  /// <summary>
  /// チュートリアル用ボスデータをクエスト用ボスデータへ設定
  /// </summary>
  /// <param name="outputBosses">設定先のボスデータ</param>
  /// <param name="inputBosses">チュートリアル用ボスデータ</param>
  private void SetBossesData(QuestStartData.Boss[] outputBosses, TutorialQuestStartData.Boss[] inputBosses)
  {
    // Loops over the input length and writes to the same index of the output, so outputBosses must
    // be at least as long as inputBosses.
    for (var i = 0; i < inputBosses.Length; i++)
    {
      outputBosses[i].id = inputBosses[i].id;
      outputBosses[i].bossName = inputBosses[i].bossName;
      outputBosses[i].hitpoint = inputBosses[i].hitpoint;
      outputBosses[i].attack = inputBosses[i].attack;
      outputBosses[i].agility = inputBosses[i].agility;
      outputBosses[i].firstAttackFlag = inputBosses[i].firstAttackFlag;
      outputBosses[i].image1 = inputBosses[i].image1;
      outputBosses[i].image2 = inputBosses[i].image2;
      outputBosses[i].orderNo = inputBosses[i].orderNo;

      // Null nested arrays (battle conditions, their actions and weaks) are skipped, and the
      // matching output fields are left unassigned.
      if (inputBosses[i].battleConditions != null)
      {
        outputBosses[i].battleConditions = new QuestStartData.BattleConditions[inputBosses[i].battleConditions.Length];

        for (var n = 0; n < inputBosses[i].battleConditions.Length; n++)
        {
          outputBosses[i].battleConditions[n].id = inputBosses[i].battleConditions[n].id;
          outputBosses[i].battleConditions[n].conditionType = inputBosses[i].battleConditions[n].conditionType;
          outputBosses[i].battleConditions[n].conditionRate = inputBosses[i].battleConditions[n].conditionRate;
          outputBosses[i].battleConditions[n].conditionValue = inputBosses[i].battleConditions[n].conditionValue;

          if (inputBosses[i].battleConditions[n].actions != null)
          {
            outputBosses[i].battleConditions[n].actions = new QuestStartData.Actions[inputBosses[i].battleConditions[n].actions.Length];
            for (var j = 0; j < inputBosses[i].battleConditions[n].actions.Length; j++)
            {
              outputBosses[i].battleConditions[n].actions[j].id = inputBosses[i].battleConditions[n].actions[j].id;
              outputBosses[i].battleConditions[n].actions[j].actionId = inputBosses[i].battleConditions[n].actions[j].actionId;
              outputBosses[i].battleConditions[n].actions[j].actionTypeId = inputBosses[i].battleConditions[n].actions[j].actionTypeId;
              outputBosses[i].battleConditions[n].actions[j].battleActionTypeId = inputBosses[i].battleConditions[n].actions[j].battleActionTypeId;
              outputBosses[i].battleConditions[n].actions[j].actionPointType = inputBosses[i].battleConditions[n].actions[j].actionPointType;
              outputBosses[i].battleConditions[n].actions[j].actionPoint = inputBosses[i].battleConditions[n].actions[j].actionPoint;
              outputBosses[i].battleConditions[n].actions[j].useHp = inputBosses[i].battleConditions[n].actions[j].useHp;
              outputBosses[i].battleConditions[n].actions[j].orderNo = inputBosses[i].battleConditions[n].actions[j].orderNo;
              outputBosses[i].battleConditions[n].actions[j].times = inputBosses[i].battleConditions[n].actions[j].times;
            }
          }
        }
      }

      if (inputBosses[i].weaks != null)
      {
        outputBosses[i].weaks = new QuestStartData.Weaks[inputBosses[i].weaks.Length];
        for (var n = 0; n < inputBosses[i].weaks.Length; n++)
        {
          outputBosses[i].weaks[n].id = inputBosses[i].weaks[n].id;
          outputBosses[i].weaks[n].speciesId = inputBosses[i].weaks[n].speciesId;
          outputBosses[i].weaks[n].jobId = inputBosses[i].weaks[n].jobId;
        }
      }
    }
  }

  /// <summary>
  /// Every request failure lands here: the loading overlay is removed and the TransitionButton on
  /// the server connection object runs its transition.
  /// </summary>
  private void FailedConnection(string err)
  {
    Debug.Log("TutorialReleasePhase::FailedConnection() error=" + err);
    loadingPanelController.DisableLoadingIconAndBackground(false);
    serverRequest.GetComponent<TransitionButton>().DoTransition();
  }

  /// <summary>
  /// Every wait below polls once per frame with no timeout, so an object that never appears stops
  /// the tutorial at that step.
  /// </summary>
  private System.Collections.IEnumerator TutorialTransitionAlter()
  {
    Transform targetTrans = null;

    while (null == targetTrans)
    {
      targetTrans = mainCanvas.transform.Find(releasePhasePath);
      yield return null;
    }
    releasePhase = targetTrans.gameObject;

    // タッチできないようにしておく
    EasyTouch.SetEnabled(false);

    // The flag toggle in the release phase footer stays locked until the scripted tap is done;
    // PanelStateCheck unlocks it.
    releasePhaseFlagToggle = targetTrans.Find("Footer/FlagToggle").GetComponent<Toggle>();
    EnableReleasePhaseButton(false);

    mineSweeper = null;
    while (null == mineSweeper)
    {
      mineSweeper = GameObject.Find("MineSweeper(Clone)");
      yield return null;
    }

    // panelNum starts at 0, so the loop always runs at least one frame and ends once the board has
    // 49 or more children.
    int panelNum = 0;

    while (panleMaxNum > panelNum)
    {
      panelNum = mineSweeper.transform.childCount;
      yield return null;
    }

    // パネルはタップできないようにしておく
    EnableRenderDisplay(true);

    targetTrans = null;

    // メッセージウィンドウの表示が終わるまで待つ
    while (null == targetTrans)
    {
      // Runs in two stages: first it waits for the description window to appear under this object.
      // Then Unity's overloaded equality makes a destroyed object compare equal to null, so the
      // second loop ends when that window is destroyed.
      targetTrans = this.transform.Find("ReleasePhaseDescription2");
      yield return null;
    }
    while (null != targetTrans)
    {
      yield return null;
    }

    // パネルはタップできるようにしておく
    EnableRenderDisplay(false);

    // Stored here for LimitedPanel, FingerSpriteDisp and PanelStateCheck, which all index its
    // panelArray.
    releasePhasePhoton = mineSweeper.GetComponent<ReleasePhasePhoton>();

    // 爆発物の配置を固定パターンに設定
    releasePhasePhoton.SetFixedPattern(tutorialBombs, tigersEyeIndex);

    // EnableBlockScreen(true) also turns touch off; PanelStateCheck turns it back on as soon as it
    // starts.
    EnableBlockScreen(true);

    // 指定パネルのみ通れるようにし、他はふさぐ
    LimitedPanel(true, panelPos);

    // タッチすべきパネルを示す、指のアイコン表示
    FingerSpriteDisp(true, panelPos);

    // パネルの開いた状態を検知、完全に開くまで待つ
    StartCoroutine(PanelStateCheck(panelPos));
  }

  /// <summary>
  /// パネルの開いた状態を検知
  /// </summary>
  private System.Collections.IEnumerator PanelStateCheck(PanelPos checkPanel)
  {
    // Touch is turned back on only after the block screen is up and only the target panel has been
    // raised.
    EasyTouch.SetEnabled(true);
    // With the default target this reads panelArray[4, 3].
    var checkPanle = releasePhasePhoton.panelArray[checkPanel.x, checkPanel.y].GetComponent<MineSweeperPanel>();

    // パネルがタップされるまで待つ
    while (false == checkPanle.opened)
    {
      yield return null;
    }

    // There are three waits in order: the panel reports opened, its open animation stops, then no
    // board panel is playing an effect. Each must finish before the flow moves on.
    var anim = releasePhasePhoton.panelArray[checkPanel.x, checkPanel.y].transform.Find("MineSweeperPanel").GetComponent<Animation>();
    // パネルが開きおわるまで待つ
    while (anim.isPlaying)
    {
      yield return null;
    }

    // パネルのエフェクトが終了するまで待つ
    while (false == CheckPanelEffectPlaying())
    {
      yield return null;
    }

    // パネルはタップ不可状態にしておく
    EnableRenderDisplay(true);

    // リリースフェイズのボタンを押せるようにする
    EnableReleasePhaseButton(true);

    // The panel is lowered to y = 0 only after the transparent blocker is up, so no other panel
    // can be tapped in between.
    LimitedPanel(false, panelPos);

    GetComponent<TutorialContent>().nextStep();

    // The PanelPos argument is not read when hiding, so the default (0, 0) is passed.
    FingerSpriteDisp(false, new PanelPos());

    // Polls each frame until the tutorial content's step index reaches 8 before showing the help
    // button.
    int currentIndex = GetComponent<TutorialContent>().currentIndex;
    while (8 > currentIndex)
    {
      currentIndex = GetComponent<TutorialContent>().currentIndex;
      yield return null;
    }

    // The help button slides in but stays disabled while MateScreen is shown; its finger hint is
    // hidden and the button enabled only after that screen is gone.
    EnableHelpButton(false);

    ShowHelpButton(true);

    // Looked up once: if MateScreen is absent right now, the wait is skipped; otherwise it ends
    // when the object is destroyed and compares equal to null.
    Transform targetTrans = this.transform.Find("MateScreen");

    while (null != targetTrans)
    {
      yield return null;
    }

    ShowHelpButtonFinger(false);
    EnableHelpButton(true);

    // Both overlays are removed last, and that leaves touch enabled for the rest of the release
    // phase.
    EnableBlockScreen(false);

    EnableRenderDisplay(false);

    StartCoroutine(WaitBossPhase());
  }

  /// <summary>
  /// Waits for the boss phase UI, removes the help button, waits for the transition object to go,
  /// then advances the tutorial.
  /// </summary>
  private System.Collections.IEnumerator WaitBossPhase()
  {
    Transform targetTrans = null;

    while (null == targetTrans)
    {
      targetTrans = mainCanvas.transform.Find(bossPhasePath);
      yield return null;
    }

    ShowHelpButton(false);

    DeleteHelpButton();

    // This lookup is repeated every frame, so the loop ends once no ReleaseToBoss(Clone) child
    // remains under the sub canvas, and it is skipped if there is none at first.
    Transform checkTrans = GameObject.FindWithTag("SubCanvas").transform.Find("ReleaseToBoss(Clone)");


    while(null != checkTrans)
    {
      checkTrans = GameObject.FindWithTag("SubCanvas").transform.Find("ReleaseToBoss(Clone)");
      yield return null;
    }

    // Half-second pause after the transition object disappears, before the next tutorial step.
    yield return new WaitForSeconds(0.5f);

    // 演出完了後はMateScreenが再表示
    GetComponent<TutorialContent>().nextStep();
  }

  /// <summary>
  /// パネルのエフェクトが再生中かチェック
  /// </summary>
  /// <returns>true:エフェクト再生なし／false:エフェクト再生中</returns>
  private bool CheckPanelEffectPlaying()
  {
    // Starts at true and turns false at the first panel with isEffectAnimation set, so true means
    // no effect is playing. It also returns true when no object named MineSweeper(Clone)(Clone) is
    // found, which lets the caller go on.
    bool ret = true;
    MineSweeperPanel panel = null;
    var panels = GameObject.Find("MineSweeper(Clone)(Clone)");

    if (null == panels) { return ret; }
    
    for (int i = 0; i < panleMaxNum; i++)
    {
      // Only the first 49 children are checked, and the loop stops at the first playing effect.
      panel = panels.transform.GetChild(i).GetComponent<MineSweeperPanel>();
      if (panel.isEffectAnimation)
      {
        ret = false;
        break;
      }
    }
    return ret;
  }

  
  /// <summary>
  /// 指定位置のパネルを持ち上げる／元に戻す
  /// </summary>
  /// <param name="set">持ち上げるか否か</param>
  /// <param name="limitPos">指定位置のパネル</param>
  private void LimitedPanel(bool set, PanelPos limitPos)
  {
    // パネルを制限するように僅かに上へ移動
    if (set)
    {
      // MineSweeper(Clone)の取得にタイミングがあるので保険
      if (null == releasePhasePhoton)
      {
        releasePhasePhoton = mineSweeper.GetComponent<ReleasePhasePhoton>();
      }
      // Only the local y changes, to 2 when raised and to 0 when restored, so the panel keeps its
      // grid x and z. The restore branch has no lookup fallback, so releasePhasePhoton must
      // already be set.
      var panelPos = releasePhasePhoton.panelArray[limitPos.x, limitPos.y].transform.localPosition;
      panelPos.y = 2f;
      releasePhasePhoton.panelArray[limitPos.x, limitPos.y].transform.localPosition = panelPos;
    }
    // パネルの制限解除
    else
    {
      // 元の場所に戻す
      var panelPos = releasePhasePhoton.panelArray[limitPos.x, limitPos.y].transform.localPosition;
      panelPos.y = 0f;
      releasePhasePhoton.panelArray[limitPos.x, limitPos.y].transform.localPosition = panelPos;
    }
  }

  /// <summary>
  /// Creates the opaque blocker under the minesweeper object on first use, then shows or hides it.
  /// Touch is switched globally through EasyTouch, so whichever of this method and
  /// EnableRenderDisplay runs last decides whether touch is on.
  /// </summary>
  private void EnableBlockScreen(bool enable)
  {
    if(null == blockScreen)
    {
      blockScreen = ResourceManager.Instance.GetPrefab("SamplePanels/Tutorial/TutorialBlockScreen");
      blockScreen.transform.SetParent(mineSweeper.transform, false);
    }
    if(enable)
    {
      blockScreen.SetActive(true);

      // 全タップの拒否
      EasyTouch.SetEnabled(false);
    }
    else
    {
      blockScreen.SetActive(false);

      // 全タップの許可
      EasyTouch.SetEnabled(true);
      
    }
  }


  /// <summary>
  /// 丸印スプライトの表示制御
  /// </summary>
  /// <param name="enable">有効／無効</param>
  /// <param name="targetPos">移動先の座標</param>
  private void FingerSpriteDisp(bool enable, PanelPos targetPos)
  {
    // 未生成の場合
    if(null == fingerSpriteObj)
    {
      fingerSpriteObj = ResourceManager.Instance.GetPrefab(fingerIconSprite);
      fingerSpriteObj.transform.SetParent(mineSweeper.transform, false);
    }

    // 有効
    if(enable)
    {
      // Example: for a panel at local (x, 0, z) the sprite goes to (x, 3, z - 1.5), above a raised
      // panel's y of 2.
      var _targetPos = releasePhasePhoton.panelArray[targetPos.x, targetPos.y].transform.localPosition;
      _targetPos.y = 3f;

      // 見えるように移動させる
      _targetPos.z = _targetPos.z + (-1.5f);

      // 移動
      fingerSpriteObj.gameObject.transform.localPosition = _targetPos;
      fingerSpriteObj.SetActive(true);
    }
    else
    {
      fingerSpriteObj.SetActive(false);
    }
  }

  /// <summary>
  /// Canvas-parented finger image, created once under the sub canvas. It is placed 160 units above
  /// the given position, so (100, 200, 0) becomes (100, 360, 0).
  /// </summary>
  private void FingerImageDisp(bool enable, Vector3 targetPos)
  {
    if(null == fingerImageObj)
    {
      fingerImageObj = ResourceManager.Instance.GetPrefab(fingerIconImage);
      fingerImageObj.transform.SetParent(subCanvas.transform, false);
    }
    if(enable)
    {
      Vector3 _targetPos = targetPos;
      _targetPos.y = _targetPos.y + 160;

      fingerImageObj.transform.localPosition = _targetPos;
      fingerImageObj.SetActive(true);
    }
    else
    {
      fingerImageObj.SetActive(false);
    }

  }

  /// <summary>
  /// Transparent blocker that stops panel taps, created once under the minesweeper object; like
  /// EnableBlockScreen it also switches EasyTouch globally.
  /// </summary>
  private void EnableRenderDisplay(bool enable)
  {
    if(null == blockScreenTransparent)
    {
      blockScreenTransparent = ResourceManager.Instance.GetPrefab("SamplePanels/Tutorial/TutorialBlockScreenTransparent");
      blockScreenTransparent.transform.SetParent(mineSweeper.transform, false);
    }
    if(enable)
    {
      blockScreenTransparent.SetActive(true);

      // 全タップの拒否
      EasyTouch.SetEnabled(false);
    }
    else
    {
      blockScreenTransparent.SetActive(false);

      // 全タップの許可
      EasyTouch.SetEnabled(true);
    }
  }

  /// <summary>
  /// releasePhaseFlagToggle must already have been found by TutorialTransitionAlter.
  /// </summary>
  private void EnableReleasePhaseButton(bool flag)
  {
    if (flag)
    {
      // ボタンを押していい状態にする
      releasePhaseFlagToggle.interactable = true;
    }
    else
    {
      releasePhaseFlagToggle.interactable = false;
    }
  }

  /// <summary>
  /// Pauses or resumes the countdown timer under the release phase; releasePhase must be set, and
  /// nothing happens if the timer clone is absent.
  /// </summary>
  private void EnableCountDown(bool enable)
  {
    var timerTrans = releasePhase.transform.Find(timerPath);
    if (null != timerTrans)
    {
      timerTrans.GetComponent<CountDownTimer>().EnableCountDown(enable);
    }
  }

  /// <summary>
  /// The caller does not wait for the clip, because the started coroutine only delays itself.
  /// </summary>
  private void ShowHelpButton(bool isShow)
  {
    string animation;
    if(isShow)
    {
      animation = "MordalIn";
    }
    else
    {
      animation = "BackModalOut";
    }
    StartCoroutine(WaitAnimation(animation));
  }

  private System.Collections.IEnumerator WaitAnimation(string animationName)
  {
    // If the Animation component or the named clip is missing, duration stays 0 and nothing plays.
    var anim = helpButtonWindow.GetComponent<Animation>();
    var duration = 0f;
    if(null != anim && null != anim[animationName])
    {
      duration = anim[animationName].length;
      anim.Play(animationName);
    }
    yield return new WaitForSeconds(duration);
  }

  private void EnableHelpButton(bool enable)
  {
    if(null != helpButtonWindow)
    {
      helpButtonWindow.transform.GetComponent<TutorialHelpButtonDisp>().EnableHelpButton(enable);
    }
  }

  private void ShowHelpButtonFinger(bool enable)
  {
    if(null != helpButtonWindow)
    {
      helpButtonWindow.transform.GetComponent<TutorialHelpButtonDisp>().EnableFingerImage(enable);
    }
  }

  /// <summary>
  /// Clears the field after destroying the window, so the null-guarded help helpers then do
  /// nothing.
  /// </summary>
  private void DeleteHelpButton()
  {
    if(null != helpButtonWindow)
    {
      Object.Destroy(helpButtonWindow);
      helpButtonWindow = null;
    }
  }



  /// <summary>
  /// The help panel is parented to the help button window and its close callback is set to
  /// OnCloseHelp; opening it blocks every tap and pauses the countdown.
  /// </summary>
  public void OnClickHelpButton()
  {
    if(null == helpPanel)
    {
      helpPanel = ResourceManager.Instance.GetPrefab("SamplePanels/Tutorial/ReleasePhase/Tutorial_ReleasePhase_Help");
      helpPanel.transform.SetParent(helpButtonWindow.transform, false);
      helpPanel.GetComponent<TutorialHelpContent>().onClose = OnCloseHelp;
    }
    EnableBlockScreen(true);
    EnableRenderDisplay(true);
    EnableCountDown(false);
  }

  /// <summary>
  /// Undoes OnClickHelpButton: destroys the panel, hides both blockers and resumes the countdown.
  /// Both blockers are hidden whatever was showing before help opened, and touch ends up enabled.
  /// </summary>
  public void OnCloseHelp()
  {
    if(null != helpPanel)
    {
      Object.Destroy(helpPanel);
      helpPanel = null;
    }
    EnableBlockScreen(false);
    EnableRenderDisplay(false);
    EnableCountDown(true);
  }

}
