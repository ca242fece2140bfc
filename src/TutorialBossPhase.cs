/*
 * Runs the tutorial boss battle from setup to the result screen. Start resolves the scene roots
 * and services and builds a hidden help button. If questType is already single it starts at once;
 * otherwise it shows the loading overlay and requests the tutorial quest data. The success
 * callback copies that data into questStartData, sets the quest names, and configures an offline
 * Photon room before starting. From then on the TutorialTransitionAlter coroutine polls the
 * hierarchy and BossPhase state, calling TutorialContent.nextStep each time a waited-for condition
 * is met, and the help button opens a help panel with a black block screen behind it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBossPhase : MonoBehaviour
{
	// サーバーリクエスト
	private ServerRequest serverRequest = null;
	// データコンテナ
	private DataContainer dataContainer;
	// ロード終了時のロードパネル呼び出し用
	private LoadingPanelController loadingPanelController;

	// 通常画面
	private GameObject mainPanelRoot;
	// サブ画面
	private GameObject subPanelRoot;

	// ボス画面
	private GameObject bossPhaseObj = null;
	// ボス画面解析用
	private BossPhase bossPhase = null;

	// フォトン通信
	private PhotonController photonController;

	// コールチン用
	IEnumerator tutorialTransitionAlter;
	/// <summary>
	/// Black blocker, created on first use by EnableBlockScreen under the boss screen and reused
	/// afterwards; it is toggled only by opening and closing the help panel.
	/// </summary>
	GameObject blockScreen = null;
	/// <summary>
	/// Transparent blocker, created on first use under this object's parent. The coroutine turns it
	/// on while the skill plays out and off when control returns to the player.
	/// </summary>
	GameObject blockScreenTransparent = null;
	/// <summary>
	/// Name of the child under mainPanelRoot that the coroutine polls for; nothing after that first
	/// loop runs until a child with this name exists.
	/// </summary>
	string bossPhasePath = "BossPhase";

	// チュートリアルヘルプボタン
	const string helpButtonImagePath = "SamplePanels/Tutorial/BossPhase/Tutorial_BossPhase_HelpButtonImage";
	const string helpButtonPath = "SamplePanels/Tutorial/BossPhase/Tutorial_BossPhase_HelpButton";
	/// <summary>
	/// Prefab instantiated by SetInitialData and stored in dungeonMultiData.ReleaseToBoss.
	/// </summary>
	string releaseToBossPath = "SamplePanels/Main/Quest/Window/Dungeon/ReleasePhase/ReleaseToBoss";
	/// <summary>
	/// Non-null only while the help panel is open: OnClickHelpButton creates it and OnCloseHelp
	/// destroys it and clears the field.
	/// </summary>
	GameObject helpPanel = null;
	GameObject helpButtonWindow = null;
	/// <summary>
	/// Destroyed and nulled either when MateScreen closes or by DeleteHelpButton; both check for
	/// null first, so whichever runs second skips the Destroy.
	/// </summary>
	GameObject helpButtonImageWindow = null;
	TutorialHelpButtonDisp helpButtonDisp = null;

	// Use this for initialization
	void Start()
	{
		// Every reference is resolved before either branch below, because both the immediate start
		// and the server callback path use them.
		mainPanelRoot = GameObject.FindWithTag("PanelRoot");
		subPanelRoot = GameObject.FindWithTag("SubPanelRoot");
		serverRequest = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
		dataContainer = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<DataContainer>();
		loadingPanelController =  GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
		// The enumerator is created here but only started in StartTutorialBossPhase, so monitoring
		// begins once quest data is in place.
		tutorialTransitionAlter = TutorialTransitionAlter();

		// A nonzero tutorialQuest force-ends TutorialContent, but the rest of Start still runs.
		if( SingletonMonoBehaviour<ClientPrefs>.Instance.tutorialQuest != 0 ) {
			GetComponent<TutorialContent>().forceEnd();
		}

		// helpButtonWindow is null when the component starts, so this block runs once per instance
		// and builds both help objects.
		if( null == helpButtonWindow ) {
			// ヘルプボタンの透過用パネル
			helpButtonImageWindow = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(helpButtonImagePath);
			// The image window sits under this object's parent. The clickable button goes under
			// mainPanelRoot and stays hidden until the MateScreen step closes.
			helpButtonImageWindow.transform.SetParent(transform.parent, false);
			// ヘルプボタンパネルを生成
			helpButtonWindow = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(helpButtonPath);
			helpButtonWindow.transform.SetParent(mainPanelRoot.transform, false);
			// ヘルプボタンを初期状態では隠す
			helpButtonWindow.SetActive(false);
			// ヘルプボタン制御クラスを取得
			helpButtonDisp = helpButtonWindow.transform.GetComponent<TutorialHelpButtonDisp>();
			// ヘルプボタンにコールバックを設定
			helpButtonDisp.SetOnClickHelpButton(OnClickHelpButton);
		}

		/// クエスト外からチュートリアルに入った場合
		if( dataContainer.questData.questType == eQuestType.single ) {
			// No server request is made on this path; the tutorial starts with whatever quest data
			// dataContainer already holds.
			StartTutorialBossPhase();
		}
		/// チュートリアル以外でクエストのデータが入っている場合
		else {
			// The overlay stays up until SuccessSingleQuestStart or FailedConnection hides it.
			loadingPanelController.EnableLoadingIconAndBackground();

			/// シングルクエストのデータを取得
			serverRequest.GetTutorialQuestData(SuccessSingleQuestStart, FailedConnection);
		}
	}

	void OnDestroy()
	{
		// Resetting to None means a later Start of this component takes the request branch again,
		// because Start tests for single.
		dataContainer.questData.questType = eQuestType.None;
	}

	/// <summary>
	/// The order matters here. Conversion fills questStartData before the names are copied from the
	/// tutorial data. SetInitialData starts the Photon connection. Only then is the overlay hidden
	/// and the first tutorial step taken.
	/// </summary>
	private void SuccessSingleQuestStart()
	{
		ConvertTutorialQuestData();

		dataContainer.questData.questType = eQuestType.single;
		dataContainer.questData.startQuestType = eQuestType.single;
		// The same dungeon and stage names go into both questData and
		// dungeonMultiData.StageDataInfo.
		dataContainer.questData.selectDungeonName = dataContainer.tutorialQuestStartData.dungeonName;
		dataContainer.questData.selectStageName = dataContainer.tutorialQuestStartData.stageName;

		dataContainer.dungeonMultiData.StageDataInfo.dungeonName = dataContainer.tutorialQuestStartData.dungeonName;
		dataContainer.dungeonMultiData.StageDataInfo.stageName = dataContainer.tutorialQuestStartData.stageName;

		SetInitialData();

		loadingPanelController.DisableLoadingIconAndBackground();

		StartTutorialBossPhase();
	}

	/// <summary>
	/// チュートリアル用のクエストスタートデータを本来のクエストスタートデータへ変換
	/// </summary>
	private void ConvertTutorialQuestData()
	{
		// クエストデータ
		QuestStartData questStartData = dataContainer.questStartData;

		// チュートリアルクエストデータ
		TutorialQuestStartData tutorialQuestStartData = dataContainer.tutorialQuestStartData;

		// Scalar quest fields are copied one by one; the nested boss and member arrays below are
		// allocated anew.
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

		// ボスのデータ
		questStartData.bosses = new QuestStartData.Boss[tutorialQuestStartData.bosses.Length];
		// The output array is sized to the input length, so SetBossesData can write each boss at
		// the same index.
		SetBossesData(questStartData.bosses, tutorialQuestStartData.bosses);

		// ヘルパーのデータ
		questStartData.MemberUsers = new QuestStartData.MemberUser[2];
		// プレイヤーのデータ
		questStartData.MemberUsers[0] = new QuestStartData.MemberUser();
		// MemberUsers always has two entries. Index 0 is the player with every
		// tutorialUserCharacters entry; index 1 is the helper with exactly one character.
		questStartData.MemberUsers[0].character = new QuestStartData.Character[tutorialQuestStartData.tutorialUserCharacters.Length];
		for( int i = 0; i < tutorialQuestStartData.tutorialUserCharacters.Length; ++i ) {
			questStartData.MemberUsers[0].character[i] = GetTutorialQuestCharacterData(tutorialQuestStartData.tutorialUserCharacters[i]);
		}

		// ヘルパーのデータはランダム
		int randIdx = Random.Range(0, tutorialQuestStartData.tutorialHelperCharacters.Length);
		// Random.Range with int arguments excludes the upper bound, so with 3 helper characters
		// randIdx is 0, 1 or 2. At least one helper entry is required for the index below to
		// exist.
		questStartData.MemberUsers[1] = new QuestStartData.MemberUser();
		questStartData.MemberUsers[1].character = new QuestStartData.Character[1];
		questStartData.MemberUsers[1].character[0] = GetTutorialQuestCharacterData(tutorialQuestStartData.tutorialHelperCharacters[randIdx]);

		// SetTutorialDungeonData runs last, after questStartData has been fully built.
		var setData = SingletonMonoBehaviour<DataContainer>.Instance.GetComponent<SetData>();
		/// チュートリアルで必要なデータだけ設定を行う
		setData.SetTutorialDungeonData();
	}

	/// <summary>
	/// Builds a new Character from one tutorial character. It copies the scalars, then the dice
	/// with its numbers and their actions, then the skills with their skill actions. A null nested
	/// array on the input leaves the matching output field as the constructor left it.
	/// </summary>
	private QuestStartData.Character GetTutorialQuestCharacterData(TutorialQuestStartData.TutorialCharacters input)
	{
		QuestStartData.Character character = new QuestStartData.Character();

		character = new QuestStartData.Character();
		character.userCharacterId = input.userCharacterId;
		character.characterId = input.characterId;
		character.characterName = input.characterName;
		character.level = input.level;
		character.hitpoint = input.hitpoint;
		character.attack = input.attack;
		character.defense = input.defense;
		character.heal = input.heal;
		character.agility = input.agility;
		character.potentialLevelId = input.potentialLevelId;
		character.speciesId = input.speciesId;
		character.userDiceId = input.userDiceId;
		character.jobName = input.jobName;
		character.battlePosition = input.battlePosition;
		character.image1 = input.image1;
		character.image2 = input.image2;
		character.image3 = input.image3;
		character.image4 = input.image4;
		character.image5 = input.image5;
		character.skill1SoundId = input.skill1SoundId;
		character.skill2SoundId = input.skill2SoundId;
		character.skill3SoundId = input.skill3SoundId;
		character.jobImage1 = input.jobImage1;

		// ダイスのデータ
		character.characterDice = new QuestStartData.CharacterDice();
		// input.characterDice is read without a null check, so every tutorial character must carry
		// dice data.
		character.characterDice.id = input.characterDice.id;
		character.characterDice.diceId = input.characterDice.diceId;
		character.characterDice.name = input.characterDice.name;
		character.characterDice.level = input.characterDice.level;
		character.characterDice.count = input.characterDice.count;
		character.characterDice.image1 = input.characterDice.image1;
		character.characterDice.image2 = input.characterDice.image2;

		// ダイスの出目のデータ
		if( null != input.characterDice.numbers ) {
			// Each output array takes the input's length and is filled index for index; the inner
			// diceActions array is copied the same way.
			character.characterDice.numbers = new QuestStartData.Numbers[input.characterDice.numbers.Length];
			for( int i = 0; i < input.characterDice.numbers.Length; ++i ) {
				character.characterDice.numbers[i].number = input.characterDice.numbers[i].number;
				character.characterDice.numbers[i].diceNumberId = input.characterDice.numbers[i].diceNumberId;

				if( null != input.characterDice.numbers[i].diceActions ) {
					// ダイスの出目のアクションのデータ
					character.characterDice.numbers[i].diceActions = new QuestStartData.DiceActions[input.characterDice.numbers[i].diceActions.Length];
					for( int j = 0; j < input.characterDice.numbers[i].diceActions.Length; ++j ) {
						character.characterDice.numbers[i].diceActions[j].actionId = input.characterDice.numbers[i].diceActions[j].actionId;
						character.characterDice.numbers[i].diceActions[j].actionName = input.characterDice.numbers[i].diceActions[j].actionName;
						character.characterDice.numbers[i].diceActions[j].actionTypeId = input.characterDice.numbers[i].diceActions[j].actionTypeId;
						character.characterDice.numbers[i].diceActions[j].actionPoint = input.characterDice.numbers[i].diceActions[j].actionPoint;
						character.characterDice.numbers[i].diceActions[j].actionPointType = input.characterDice.numbers[i].diceActions[j].actionPointType;
						character.characterDice.numbers[i].diceActions[j].useHp = input.characterDice.numbers[i].diceActions[j].useHp;
						character.characterDice.numbers[i].diceActions[j].turnCount = input.characterDice.numbers[i].diceActions[j].turnCount;
						character.characterDice.numbers[i].diceActions[j].battleActionTypeId = input.characterDice.numbers[i].diceActions[j].battleActionTypeId;
					}
				}
			}
		}

		// スキルのデータ
		// チュートリアルはスキルが1個だけ
		if( null != input.skills ) {
			// Skills follow the same pattern as the dice numbers: allocate only when the input
			// array is non-null, then copy by matching index.
			character.skills = new QuestStartData.CharacterSkills[input.skills.Length];
			for( int i = 0; i < input.skills.Length; ++i ) {
				character.skills[i].userCharacterSkillId = input.skills[i].userCharacterSkillId;
				character.skills[i].skillId = input.skills[i].skillId;
				character.skills[i].name = input.skills[i].name;
				character.skills[i].description = input.skills[i].description;
				character.skills[i].secretFlag = input.skills[i].secretFlag;
				character.skills[i].image1 = input.skills[i].image1;

				// スキルのアクションのデータ
				// チュートリアルは攻撃が2個
				if( null != input.skills[i].skillActions ) {
					character.skills[i].skillActions = new QuestStartData.SkillActions[input.skills[i].skillActions.Length];
					for( int j = 0; j < input.skills[i].skillActions.Length; ++j ) {
						character.skills[i].skillActions[j] = new QuestStartData.SkillActions();
						character.skills[i].skillActions[j].id = input.skills[i].skillActions[j].id;
						character.skills[i].skillActions[j].actionId = input.skills[i].skillActions[j].actionId;
						character.skills[i].skillActions[j].actionTypeId = input.skills[i].skillActions[j].actionTypeId;
						character.skills[i].skillActions[j].battleActionTypeId = input.skills[i].skillActions[j].battleActionTypeId;
						character.skills[i].skillActions[j].actionPointType = input.skills[i].skillActions[j].actionPointType;
						character.skills[i].skillActions[j].actionPoint = input.skills[i].skillActions[j].actionPoint;
						character.skills[i].skillActions[j].actionName = input.skills[i].skillActions[j].actionName;
						character.skills[i].skillActions[j].name = input.skills[i].skillActions[j].name;
						character.skills[i].skillActions[j].times = input.skills[i].skillActions[j].times;
						character.skills[i].skillActions[j].rate = input.skills[i].skillActions[j].rate;
						character.skills[i].skillActions[j].value = input.skills[i].skillActions[j].value;
						character.skills[i].skillActions[j].useHp = input.skills[i].skillActions[j].useHp;
						character.skills[i].skillActions[j].turnCount = input.skills[i].skillActions[j].turnCount;
					}
				}
			}
		}

		// The result shares strings and scalar values with the input but owns every array
		// allocated above.
		return character;
	}

	/// <summary>
	/// Writes into the caller's array at matching indices, so outputBosses must be at least
	/// inputBosses.Length long; ConvertTutorialQuestData sizes it exactly to that length.
	/// </summary>
	private void SetBossesData(QuestStartData.Boss[] outputBosses, TutorialQuestStartData.Boss[] inputBosses)
	{
		for( int i = 0; i < inputBosses.Length; ++i ) {
			// チュートリアルのボスのデータ
			outputBosses[i].id = inputBosses[i].id;
			outputBosses[i].bossName = inputBosses[i].bossName;
			outputBosses[i].hitpoint = inputBosses[i].hitpoint;
			outputBosses[i].attack = inputBosses[i].attack;
			outputBosses[i].agility = inputBosses[i].agility;
			outputBosses[i].firstAttackFlag = inputBosses[i].firstAttackFlag;
			outputBosses[i].image1 = inputBosses[i].image1;
			outputBosses[i].image2 = inputBosses[i].image2;
			outputBosses[i].orderNo = inputBosses[i].orderNo;

			// チュートリアルのボスの行動条件のデータ
			if( null != inputBosses[i].battleConditions ) {
				// Three levels are copied: i is the boss, j its battle condition, and k that
				// condition's action. Each level is skipped when its input array is null.
				outputBosses[i].battleConditions = new QuestStartData.BattleConditions[inputBosses[i].battleConditions.Length];
				for( int j = 0; j < inputBosses[i].battleConditions.Length; ++j ) {
					outputBosses[i].battleConditions[j].id = inputBosses[i].battleConditions[j].id;
					outputBosses[i].battleConditions[j].conditionType = inputBosses[i].battleConditions[j].conditionType;
					outputBosses[i].battleConditions[j].conditionRate = inputBosses[i].battleConditions[j].conditionRate;
					outputBosses[i].battleConditions[j].conditionValue = inputBosses[i].battleConditions[j].conditionValue;

					// チュートリアルのボスのアクションのデータ
					if( null != inputBosses[i].battleConditions[j].actions ) {
						outputBosses[i].battleConditions[j].actions = new QuestStartData.Actions[inputBosses[i].battleConditions[j].actions.Length];
						for( int k = 0; k < inputBosses[i].battleConditions[j].actions.Length; ++k ) {
							outputBosses[i].battleConditions[j].actions[k].id = inputBosses[i].battleConditions[j].actions[k].id;
							outputBosses[i].battleConditions[j].actions[k].actionId = inputBosses[i].battleConditions[j].actions[k].actionId;
							outputBosses[i].battleConditions[j].actions[k].actionTypeId = inputBosses[i].battleConditions[j].actions[k].actionTypeId;
							outputBosses[i].battleConditions[j].actions[k].battleActionTypeId = inputBosses[i].battleConditions[j].actions[k].battleActionTypeId;
							outputBosses[i].battleConditions[j].actions[k].actionPointType = inputBosses[i].battleConditions[j].actions[k].actionPointType;
							outputBosses[i].battleConditions[j].actions[k].actionPoint = inputBosses[i].battleConditions[j].actions[k].actionPoint;
							outputBosses[i].battleConditions[j].actions[k].useHp = inputBosses[i].battleConditions[j].actions[k].useHp;
							outputBosses[i].battleConditions[j].actions[k].orderNo = inputBosses[i].battleConditions[j].actions[k].orderNo;
							outputBosses[i].battleConditions[j].actions[k].times = inputBosses[i].battleConditions[j].actions[k].times;
						}
					}
				}
			}

			// チュートリアルのボスの弱点のデータ
			if( null != inputBosses[i].weaks ) {
				// Weaknesses are copied per boss; a null input leaves the output field unset.
				outputBosses[i].weaks = new QuestStartData.Weaks[inputBosses[i].weaks.Length];
				for( int j = 0; j < inputBosses[i].weaks.Length; ++j ) {
					outputBosses[i].weaks[j].id = inputBosses[i].weaks[j].id;
					outputBosses[i].weaks[j].speciesId = inputBosses[i].weaks[j].speciesId;
					outputBosses[i].weaks[j].jobId = inputBosses[i].weaks[j].jobId;
				}
			}
		}
	}

	//----------------------------------------------
	// 送受信に失敗
	//----------------------------------------------
	void FailedConnection(string err)
	{
		// エラーメッセージ表示
		Debug.Log("TutorialBossPhase::FailedConnection() error=" + err);
		// ローディングパネル消す
		loadingPanelController.DisableLoadingIconAndBackground();
		// 画面遷移
		serverRequest.GetComponent<TransitionButton>().DoTransition();
	}

	//----------------------------------------------
	// チュートリアルボス開始
	//----------------------------------------------
	void StartTutorialBossPhase()
	{
		// One step is advanced before monitoring starts, so the first on-screen instruction
		// appears before the boss screen is detected.
		GetComponent<TutorialContent>().nextStep();

		// 画面変化監視起動
		StartCoroutine(tutorialTransitionAlter);
	}

	//----------------------------------------------
	// 初期データの書き込み
	//----------------------------------------------
	void SetInitialData()
	{
		// Both values are written before Photon connects. The create-event handler is registered
		// before Connect so it is in place when the manager is created.
		dataContainer.dungeonMultiData.ReleaseToBoss = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(releaseToBossPath);

		int[] tigersEyeCount = {4, 4};
		// TigersEyeCount is given a two-element array.
		dataContainer.dungeonMultiData.TigersEyeCount = tigersEyeCount;

		//フォトンに接続
		photonController.SetPhotonManagerCreatEvent(SetInitializedReleasePhase);
		//オフラインモード
		photonController.SetOfflineMode(true);
		//自分がルームマスター
		photonController.SetRoomMaster(true);
		// Connect is called last, after offline mode and room master have been set.
		photonController.Connect();
	}

	//----------------------------------------------
	// 初期データ書き込み情報取得
	//----------------------------------------------
	void SetInitializedReleasePhase()
	{
		// PlayerPIds is filled only when the Photon create event fires, which can be after the
		// tutorial steps have started.
		dataContainer.dungeonMultiData.PlayerPIds = photonController.GetPlayerPhotonIds();
	}

	//----------------------------------------------
	// 画面変化監視
	//----------------------------------------------
	private IEnumerator TutorialTransitionAlter()
	{
		// OSに依存せずUnity上で画面が切り替わるタイミングで画面をいろいろするための処理
		Transform bossPhaseTrans = null;
		// Each wait in this coroutine polls once per frame; the loop yields even after a
		// successful Find, so every such wait lasts at least one frame.
		while( null == bossPhaseTrans ) {
			bossPhaseTrans = mainPanelRoot.transform.Find(bossPhasePath);
			yield return null;
		}
		bossPhaseObj = bossPhaseTrans.gameObject;
		bossPhase = bossPhaseObj.GetComponent<BossPhase>();

		//チュートリアルでバトル開始時メニューを使えないようにする
		Transform obj = GameObject.FindWithTag("BossPhaseBase").transform.Find("MenuButton");
		// Nothing in this class turns MenuButton back on.
		obj.gameObject.SetActive(false);

		// The tutorial flags stay on until control is handed back near the end.
		bossPhase.setTutorialFlags(true);

		// This waits until every child of this object has been destroyed. Unity updates childCount
		// once the destruction completes, so the loop exits on a later frame.
		while( 0 != transform.childCount ) {
			yield return null;
		}

		GetComponent<TutorialContent>().nextStep();

		//キャラ選択カーソルを強制的に移動させる
		bossPhase.SetForceDiceNumberTutorial(5);
		//キャラの操作をロックさせる
		bossPhase.setTutorialUserOperation(true);

		CharaLabel.GetCharaLabel(1).EnableTurn(true, false);

		//ダイスが投げ終わるまで待つ
		DiceShoot diceShoot = bossPhaseObj.transform.Find("DiceShootTrigger").gameObject.GetComponent<DiceShoot>();
		// diceThrowFlag is polled once per frame.
		while( !diceShoot.diceThrowFlag ) {
			yield return null;
		}

		//キャラ選択カーソルの操作を許可する
		bossPhase.SetForceDiceNumberTutorial(0);

		// The player may now move the selection cursor; this step waits for that move.
		GetComponent<TutorialContent>().nextStep();

		//カーソルが移動するまで待つ
		int oldNum = bossPhase.nextChara;
		// The value of nextChara is captured before waiting, and the loop ends on any change, for
		// example from 0 to 1.
		while( oldNum == bossPhase.nextChara ) {
			yield return null;
		}

		GetComponent<TutorialContent>().nextStep();

		while( 0 != transform.childCount ) {
			yield return null;
		}

		//キャラの操作をロックさせる解除
		bossPhase.setTutorialUserOperation(false);
		bossPhase.setTutorialUserOperation(true);

		// After this step the coroutine waits for the skill popup to appear.
		GetComponent<TutorialContent>().nextStep();

		Transform workTrans = null;
		Animation workAnim = null;

		while( null == workTrans ) {
			// SkillOugiPopup is searched for directly under subPanelRoot.
			workTrans = subPanelRoot.transform.Find("SkillOugiPopup");
			yield return null;
		}

		GetComponent<TutorialContent>().nextStep();

		/// スキルが終わる時間を取得
		workAnim = workTrans.GetComponent<Animation>();

		/// スキルのアニメーションが終わるまで待つ
		while( workAnim.isPlaying ) {
			yield return null;
		}

		// The steps below depend on the SkillSetting option.
		GetComponent<TutorialContent>().nextStep();

		// With the option ON, the coroutine waits for CharaSkillConfirmPopup before stepping. With
		// it OFF, it steps at once and workTrans still points at SkillOugiPopup, so the animation
		// wait below reuses that popup's Animation.
		if(ConstantValue.Menu.Option.ON == SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.SkillSetting){
			workTrans = null;
			while( null == workTrans ) {
				workTrans = subPanelRoot.transform.Find("CharaSkillConfirmPopup");
				yield return null;
			}

			GetComponent<TutorialContent>().nextStep();
		} else {

			GetComponent<TutorialContent>().nextStep();
		}

		/// スキルが終わる時間を取得
		workAnim = workTrans.GetComponent<Animation>();

		/// スキルのアニメーションが終わるまで待つ
		while( workAnim.isPlaying ) {
			yield return null;
		}

		// After the animation finishes, the coroutine waits for SkillOugiPopup to be gone.
		GetComponent<TutorialContent>().nextStep();

		// Find returns null once the popup has been removed from under subPanelRoot, which ends
		// the loop.
		workTrans = subPanelRoot.transform.Find("SkillOugiPopup");

		/// スキルのアニメーションが終わるまで待つ
		while( null != workTrans ) {
			workTrans = subPanelRoot.transform.Find("SkillOugiPopup");
			yield return null;
		}

		GetComponent<TutorialContent>().nextStep();

		// Input is blocked transparently until BossPhase reports that the skill has stopped
		// running.
		EnableBlockScreenTransparent(true);
		while( bossPhase.isSkillRunning ) {
			yield return null;
		}

		// ダメージ表示が一瞬早いのでウェイトをいれる
		yield return new WaitForSeconds(1.0f);

		// This step raises the help-button image and waits for MateScreen to open and close.
		GetComponent<TutorialContent>().nextStep();

		// ヘルプボタン操作無効
		EnableHelpButton(false);
		// ヘルプボタン画像を表示
		ShowHelpButton(true);

		Transform targetTrans = null;
		// MateScreen is looked for among this object's children.
		while( null == targetTrans ) {
			targetTrans = transform.Find("MateScreen");
			yield return null;
		}
		// targetTrans is not reassigned here. Unity's overloaded == treats a destroyed Transform
		// as null, so the loop ends once MateScreen is destroyed.
		while( null != targetTrans ) {
			yield return null;
		}

		// ヘルプボタン画像を削除
		if( null != helpButtonImageWindow ) {
			// The image is replaced by the live help button, which is shown and made clickable.
			Destroy(helpButtonImageWindow);
			helpButtonImageWindow = null;
		}
		// ヘルプボタンを表示
		helpButtonWindow.SetActive(true);
		// ヘルプボタン操作有効
		EnableHelpButton(true);

		// The tutorial flags and the transparent blocker are removed, and the operation lock is
		// released, handing the battle back to the player.
		bossPhase.setTutorialFlags(false);
		// 透明ブロッカーをはずす
		EnableBlockScreenTransparent(false);

		bossPhase.setTutorialUserOperation(false);

		// The coroutine waits for the Result screen to appear under subPanelRoot.
		workTrans = subPanelRoot.transform.Find("Result");
		while( null == workTrans ) {
			workTrans = subPanelRoot.transform.Find("Result");
			yield return null;
		}

		// ヘルプボタンを消す
		DeleteHelpButton();

		// Both path fields receive the same one-entry list instance.
		SwitchFriendRequest switchFriendRequest = workTrans.GetComponent<SwitchFriendRequest>();
		List<string> dummyList = new List<string>();
		dummyList.Add("SamplePanels/Tutorial/Dummy");
		switchFriendRequest.friendRequestPath = dummyList;
		switchFriendRequest.friendConfirmPath = dummyList;

		// The final step is taken only after Result has left subPanelRoot.
		workTrans = subPanelRoot.transform.Find("Result");
		while( null != workTrans ) {
			workTrans = subPanelRoot.transform.Find("Result");
			yield return null;
		}
		GetComponent<TutorialContent>().nextStep();
	}

	// 全黒のブロックスクリーンの表示/非表示切り替え
	void EnableBlockScreen(bool enable)
	{
		// The block screen is parented to bossPhaseObj, which the coroutine sets. It is reached
		// only through the help panel, which needs bossPhase to exist.
		if( null == blockScreen ) {
			blockScreen = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Tutorial/TutorialBlockScreen");
			blockScreen.transform.SetParent(bossPhaseObj.transform, false);
		}
		blockScreen.SetActive(enable);
	}

	// 透明のブロックスクリーンの表示/非表示切り替え
	void EnableBlockScreenTransparent(bool enable)
	{
		if( null == blockScreenTransparent ) {
			blockScreenTransparent = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Tutorial/TutorialBlockScreenTransparent");
			blockScreenTransparent.transform.SetParent(transform.parent, false);
			// As first sibling it comes before the other children of that parent, so it renders
			// behind them in UI order.
			blockScreenTransparent.transform.SetAsFirstSibling();
		}
		blockScreenTransparent.SetActive(enable);
	}

	// ヘルプボタン画像表示
	void ShowHelpButton(bool isShow)
	{
		// isShow picks the clip name: true gives MordalIn and false gives BackModalOut.
		string animationName;
		if( isShow ) {
			animationName = "MordalIn";
		} else {
			animationName = "BackModalOut";
		}
		StartCoroutine(WaitAnimation(helpButtonImageWindow, animationName));
	}

	/// アニメーションが終了するまで待つコルーチン
	IEnumerator WaitAnimation(GameObject window, string animationName)
	{
		// アニメーション取得
		Animation anim = window.GetComponent<Animation>();
		// If there is no Animation component or no clip with that name, duration stays 0 and the
		// wait ends right away without playing anything.
		float duration = 0.0f;
		if( null != anim ) {
			if( null != anim[animationName] ) {
				duration = anim[animationName].length;
				// アニメーション実行
				anim.Play(animationName);
			}
		}

		// アニメーションが終了するまで待機
		yield return new WaitForSeconds(duration);
	}

	// ヘルプボタン操作有効
	void EnableHelpButton(bool enable)
	{
		// helpButtonDisp is set only when the help button is built in Start.
		if( null != helpButtonDisp ) {
			helpButtonDisp.EnableHelpButton(enable);
		}
	}

	// ヘルプボタンを消す
	void DeleteHelpButton()
	{
		// The image is removed first. OnCloseHelp then destroys any open panel and hides the block
		// screen, and finally the button itself is destroyed.
		if( null != helpButtonImageWindow ) {
			Destroy(helpButtonImageWindow);
			helpButtonImageWindow = null;
		}
		OnCloseHelp();
		if( null != helpButtonWindow ) {
			Destroy(helpButtonWindow);
			helpButtonWindow = null;
		}
	}

	/// <summary>
	/// The click only acts while nextChara is below playerMaxNum: with playerMaxNum 4, nextChara 2
	/// opens help and 4 does nothing. The panel is created once and reused on later clicks.
	/// </summary>
	public void OnClickHelpButton()
	{
		if( bossPhase.playerMaxNum > bossPhase.nextChara ) {
			if( null == helpPanel ) {
				// ヘルプ画面表示
				helpPanel = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Tutorial/BossPhase/Tutorial_BossPhase_Help");
				helpPanel.transform.SetParent(subPanelRoot.transform, false);
				// チュートリアルヘルプ制御クラス取得
				TutorialHelpContent script = helpPanel.GetComponent<TutorialHelpContent>();
				// 戻るボタンにコールバックを設定
				script.onClose = OnCloseHelp;
			}
			// スキル未選択ならブロックスクリーン表示
			EnableBlockScreen(true);
		}
	}
	/// <summary>
	/// OnCloseHelp is called both by the panel's back button and by DeleteHelpButton; an already
	/// closed panel just hides the block screen.
	/// </summary>
	public void OnCloseHelp()
	{
		if( null != helpPanel ) {
			Destroy(helpPanel);
			helpPanel = null;
		}
		EnableBlockScreen(false);
	}
}
