/*
 * Runs one boss battle, in single or networked multi quests. Awake finds scene objects, builds
 * popup buttons and sets enemy offsets; Start launches Initialize, which plays the entry
 * animation, waits until every player is ready, has the master client create the shared BossPhoton
 * object, and then sets mainState to DoSync. From then on, Update drives a state machine on
 * mainState: it requests syncs, recomputes the current turn, and scans character slots to give
 * input to whichever client owns the acting unit. Player, skill, debuff and enemy turns are
 * resolved through BattleControl and animated by coroutines, and each ends by calling
 * bossPhoton.PhaseSyncSet. Win, loss, continue, give-up and disconnect paths share the flags
 * popupModal, userControls, shutdownFlag and irregularExit to block input and to decide which
 * popup or result transition runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Awake reads BattleControl and BattleEffectControl with GetComponent, so both must sit on the
/// same GameObject as this component. Units are numbered with characters first: unit index i below
/// playerMaxNum is charaLabel[i], and unit index playerMaxNum + k is enemyLabel[k].
/// </summary>
public class BossPhase : MonoBehaviour
{
    /// <summary>
    /// Number of character slots. The label arrays and all character loops use this count even when
    /// fewer players joined, and enemy unit indices start at this value. For example, if it is 4,
    /// enemy 1 is unit 5.
    /// </summary>
    [NonSerialized]
    public readonly int playerMaxNum = ConstantValue.Quest.PlayerMaxNum;
    /// <summary>
    /// Gates Update: nothing in the state machine runs until this reaches PhotonObjectInstantiated
    /// or done.
    /// </summary>
    public BossPhase.BossPhaseInitState initState;
    /// <summary>
    /// Turn state machine read by Update. The DoSync and DoUpdate values are one-shot requests that
    /// Update turns into Sync and Update on the next frame.
    /// </summary>
    public BossPhase.BossPhaseMainState mainState;
    /// <summary>
    /// Networked helper that carries syncs, dice throws and results between clients. This class
    /// only clears it, so it must be filled in from outside once the networked object exists.
    /// </summary>
    [NonSerialized]
    public BossPhoton bossPhoton;
    /// <summary>
    /// Set from the length of PlayerPIds, and forced to 1 when the room collapses to single play. A
    /// value of 1 makes Awake map every slot to player id 1.
    /// </summary>
    [NonSerialized]
    public int playerCount;
    [NonSerialized]
    public int enemyCount;
    [NonSerialized]
    public bool isMasterClient;
    /// <summary>
    /// This client's player id. Every comparison with charaStatuses[i].userPId uses it to decide
    /// whether the acting unit is controlled locally.
    /// </summary>
    [NonSerialized]
    public int userPId;
    [NonSerialized]
    public int turnNumber;
    [NonSerialized]
    public int moveNumber;
    /// <summary>
    /// Unit index of the unit whose turn it is, read from BattleControl.GetCurrentTurnUnitId.
    /// Values at or above playerMaxNum mean an enemy acts; it starts at
    /// ConstantValue.BossPhase.AllDone until the first update.
    /// </summary>
    [NonSerialized]
    public int nextChara;
    /// <summary>
    /// Counts UpdateParameters calls, one per recomputed phase.
    /// </summary>
    [NonSerialized]
    public ulong allActionCounter;
    [NonSerialized]
    public BossPhase.ePhaseStatus phaseStatus;
    /// <summary>
    /// True from the moment a skill is chosen in OnSkillOugi until IEUseSkillAnimation has started
    /// the resulting turn.
    /// </summary>
    [NonSerialized]
    public bool isSkillRunning;
    /// <summary>
    /// While true, updateDisplayDatas returns at once, so the slot scan pauses. It is set when
    /// control goes to the local player or a popup takes over, and cleared at the end of each turn
    /// animation.
    /// </summary>
    public bool userControls;
    /// <summary>
    /// While true, Update only waits for TransitionManager.CloseNotification and skips CheckLeave
    /// and the state machine. Every path that sets it also clears CloseNotification first, so an
    /// old notification cannot release it early.
    /// </summary>
    public bool popupModal;
    /// <summary>
    /// Makes the your-turn banner take two passes of updateDisplayDatas: the first pass shows the
    /// banner, and the second pass hands over control.
    /// </summary>
    public bool turnDisplaied;
    /// <summary>
    /// Slot cursor for updateDisplayDatas. It advances one slot per frame, and when it reaches
    /// playerMaxNum the enemy turn is triggered.
    /// </summary>
    public int loopCharaIndex;
    /// <summary>
    /// True when the current UpdateParameters call found a different acting unit than the previous
    /// call did.
    /// </summary>
    public bool charaSwitchFlag;
    private const float userTimeout = 120f;

    /// <summary>
    /// Starts at -1, which no unit index matches, so the first CheckNextCharaFlag call always
    /// reports a switch.
    /// </summary>
    private int beforeCharaIndex_forSwitchCheck = -1;
    /// <summary>
    /// Base number of dice. An IncreaseDice buff replaces this value in GetIncreaseDiceNumber, and
    /// SetForceDiceCntDebug can overwrite it.
    /// </summary>
    private int defaultThrowDiceCount = 2;
    /// <summary>
    /// Starts true and is cleared by every normal end path: a win, a sent result or a received
    /// result. If it is still true in OnDestroy, sub-canvas objects are force-closed.
    /// </summary>
    private bool irregularExit = true;
    /// <summary>
    /// Once true, DataInitialize skips building the labels and registering the room-left handler,
    /// so those happen once per component.
    /// </summary>
    private bool bossContinued;

    [SerializeField]
    private UnityEngine.UI.Image stageBackground;
    [SerializeField]
    private BossPhaseGameOver bossPhaseGameOver;
    [SerializeField]
    private TransitionButton diceIntoPouup;
    [SerializeField]
    private TransitionButton resultTransition;
    [SerializeField]
    private TransitionButton continueTransition;
    [SerializeField]
    private TransitionButton GiveupTransition;
    [SerializeField]
    private TransitionButton responseWaitTransition;

    private CharaLabel[] charaLabel;
    private EnemyLabel[] enemyLabel;
    private DiceShoot diceShoot;
    /// <summary>
    /// Forced die values used by ThrowDice. A null array, a missing index or a zero entry keeps the
    /// rolled value.
    /// </summary>
    private int[] diceNumberAssign;
    private DiceRandomGenerator diceRandomGene;
    private PhotonController photonController;
    private ReleaseToBoss releaseToBoss;
    private LoadingPanelController loadingPanelController;
    private BattleControl battleControl;
    private BattleEffectControl battleEffectControl;
    private bool turorialOperationOnceFlag;
    /// <summary>
    /// Number of players who left the room, with their ids in leaveList. GetLeaveData fills both,
    /// and CheckUserAlive reads them.
    /// </summary>
    private int leaveCount;
    private int[] leaveList;
    /// <summary>
    /// Set the first time CheckLeave sees the master gone, so the shutdown popup is shown only
    /// once; roomLefted also returns early once it is set.
    /// </summary>
    private bool shutdownFlag;
    private TransitionButton errorTransition;
    private bossPhaseUserOperationControler userOpeCtrl;
    [SerializeField]
    private DiceInfoControl diceInfoControl;
    /// <summary>
    /// These TransitionButtons are created in Awake with AddComponent rather than assigned in the
    /// Inspector.
    /// </summary>
    private TransitionButton masterTakeoverPopup;
    private TransitionButton dropoutTransition;
    private TransitionButton masterDropToSingleTransition;
    private TransitionButton masterAwayPopupButton;
    /// <summary>
    /// True for single quests and for the client that was master when the phase started. Only that
    /// client reassigns the slots of players who leave, or salvages the room into single play.
    /// </summary>
    private bool isStartAsMaster;
    private bool isQuestDone;
    private bool dropoutFlag;
    /// <summary>
    /// Set true in Initialize for multi quests.
    /// </summary>
    private bool roomAliveFlag;
    private bool isBossPhaseWon;
    private bool isBossPhaseLose;
    private TransitionButton responsWaitCloser;
    private bool displayAwayPopup;

    /// <summary>
    /// Local offsets applied to each enemy label's "Empty" child, one per enemy. They are chosen by
    /// enemy count in Awake.
    /// </summary>
    private Vector2[] enemyRectShift;
    /// <summary>
    /// Last dice sound started by PlayDiceSound, kept so the next sound is skipped while this one
    /// still plays.
    /// </summary>
    private AudioSource diceMultiSE;
    /// <summary>
    /// Index into enemyLabel of the enemy the player chose to attack, or -1 for none. SelectEnemy
    /// uses it while that enemy is still in the battle.
    /// </summary>
    private int targetEnemy;
    /// <summary>
    /// Character slot that enemy turns are redirected to when it is not -1. See
    /// DebugReplaceEnemyAttackTarget.
    /// </summary>
    private int targetPlayerForDebug;

    public BossPhase()
    {
    }

    private UserData userData
    {
        get
        {
            return SingletonMonoBehaviour<DataContainer>.Instance.userData;
        }
    }

    private QuestData questData
    {
        get
        {
            return SingletonMonoBehaviour<DataContainer>.Instance.questData;
        }
    }

    private QuestStartData questStartData
    {
        get
        {
            return SingletonMonoBehaviour<DataContainer>.Instance.questStartData;
        }
    }

    private DungeonMultiData dungeonMultiData
    {
        get
        {
            return SingletonMonoBehaviour<DataContainer>.Instance.dungeonMultiData;
        }
    }

    public int AttackTargetEnemy
    {
        get
        {
            return this.targetEnemy;
        }
        set
        {
            this.targetEnemy = value;
        }
    }

    public int DebugTargetForEnemy
    {
        get
        {
            return this.targetPlayerForDebug;
        }
        set
        {
            this.targetPlayerForDebug = value;
        }
    }

    /// <summary>
    /// The loading panel and the Photon controller are found by tag, and the dice trigger by child
    /// name, so those objects must exist when this component wakes. BattleControl is read before
    /// DiceRandomGenerator and InitialData use it.
    /// </summary>
    private void Awake()
    {
        this.loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
        this.photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        this.diceShoot = this.transform.Find("DiceShootTrigger").gameObject.GetComponent<DiceShoot>();
        this.releaseToBoss = dungeonMultiData.ReleaseToBoss.GetComponent<ReleaseToBoss>();
        // Registers this component's continue and give-up handlers on the shared quest start data,
        // so popups elsewhere can start them.
        this.questStartData.countinueEvent = new Action(this.ExcuteContinue);
        this.questStartData.giveupEvent = new Action(this.ExcuteGiveup);
        this.battleControl = this.GetComponent<BattleControl>();
        this.battleEffectControl = this.GetComponent<BattleEffectControl>();
        this.userOpeCtrl = new bossPhaseUserOperationControler();
        this.diceRandomGene = new DiceRandomGenerator(this.battleControl);

        // Each popup is a TransitionButton that pairs a mode with a resource path. ClosePopup mode
        // has no path; its target is set at the moment of use.
        this.errorTransition = this.gameObject.AddComponent<TransitionButton>();
        this.errorTransition.TransitionMode = TransitionMode.TransitionPopup;
        this.errorTransition.Path = "Photon/MasterDropoutPopup";
        this.masterTakeoverPopup = this.gameObject.AddComponent<TransitionButton>();
        this.masterTakeoverPopup.TransitionMode = TransitionMode.OpenPopup;
        this.masterTakeoverPopup.Path = "Photon/MasterTakeoverPopup";
        this.dropoutTransition = this.gameObject.AddComponent<TransitionButton>();
        this.dropoutTransition.TransitionMode = TransitionMode.TransitionPopup;
        this.dropoutTransition.Path = "Photon/PhotonDisconnectPopup";
        this.masterDropToSingleTransition = this.gameObject.AddComponent<TransitionButton>();
        this.masterDropToSingleTransition.TransitionMode = TransitionMode.TransitionPopup;
        this.masterDropToSingleTransition.Path = "Photon/MasterDropToSinglePopup";
        this.responsWaitCloser = this.gameObject.AddComponent<TransitionButton>();
        this.responsWaitCloser.TransitionMode = TransitionMode.ClosePopup;
        this.masterAwayPopupButton = this.gameObject.AddComponent<TransitionButton>();
        this.masterAwayPopupButton.TransitionMode = TransitionMode.OpenPopup;
        this.masterAwayPopupButton.Path = "Photon/MasterAwayPopup";
        this.shutdownFlag = false;
        this.isQuestDone = false;
        this.displayAwayPopup = false;
        this.battleControl.InitialData(this.gameObject.GetComponent<BossPhase>());
        this.leaveCount = 0;
        // If PlayerPIds is null, playerCount keeps its previous value, so the single-player remap
        // below applies only when the count is exactly 1.
        if (this.dungeonMultiData.PlayerPIds != null) {
            UnityEngine.Debug.Log((object)("dungeonMultiData.PlayerPIds:" + this.dungeonMultiData.PlayerPIds));
            this.playerCount = this.dungeonMultiData.PlayerPIds.Length;
            for (int index = 0; index < this.dungeonMultiData.PlayerPIds.Length; ++index)
                UnityEngine.Debug.Log((object)("BossPhase::Awake() dungeonMultiData.PlayerPIds[" + (object)index + "]=" + (object)this.dungeonMultiData.PlayerPIds[index]));
        } else
            UnityEngine.Debug.Log((object)"dungeonMultiData.PlayerPIds is null");
        // In single play all four slots map to player id 1.
        if (this.playerCount == 1)
            this.dungeonMultiData.PlayerNumToPIdList = new int[4]
            {
        1,
        1,
        1,
        1
            };
        this.enemyCount = this.dungeonMultiData.EnemyStatuses.Length;
        // Offsets are defined for 1, 2 or 3 enemies. For example, two enemies sit at x -270 and x
        // 270, 110 units down, and with three enemies the middle one sits higher, at y -50. Other
        // counts are logged and get no offsets.
        switch (this.enemyCount)
        {
            case 1:
                this.enemyRectShift = new Vector2[1];
                this.enemyRectShift[0] = new Vector2(0.0f, -100f);
                break;
            case 2:
                this.enemyRectShift = new Vector2[2];
                this.enemyRectShift[0] = new Vector2(-270f, -110f);
                this.enemyRectShift[1] = new Vector2(270f, -110f);
                break;
            case 3:
                this.enemyRectShift = new Vector2[3];
                this.enemyRectShift[0] = new Vector2(-380f, -110f);
                this.enemyRectShift[1] = new Vector2(0.0f, -50f);
                this.enemyRectShift[2] = new Vector2(380f, -110f);
                break;
            default:
                UnityEngine.Debug.Log((object)("BossPhase::Awake() range of error enemyCount:" + (object)this.enemyCount));
                break;
        }
    }

    private void Start()
    {
        UnityEngine.Debug.Log((object)"BossPhase::Start() ");
        this.StartCoroutine(this.Initialize());
    }

    private void Update()
    {
        // Nothing below runs before the networked object is ready, even though single quests set
        // mainState to DoSync early in Initialize.
        if (this.initState != BossPhase.BossPhaseInitState.done && this.initState != BossPhase.BossPhaseInitState.PhotonObjectInstantiated)
            return;
        if (this.popupModal)
        {
            if (SingletonMonoBehaviour<TransitionManager>.Instance.CloseNotification)
                this.popupModal = false;
        }
        else
        {
            // Checked every frame while no popup is modal, so losing the master is noticed during
            // any state.
            this.CheckLeave();
            switch (this.mainState)
            {
                case BossPhase.BossPhaseMainState.DoSync:
                    // The state moves to Sync before the request is sent, so the request goes out
                    // only once. Only the master sends it. No case handles Sync, so the machine
                    // idles there until mainState is set again.
                    this.mainState = BossPhase.BossPhaseMainState.Sync;
                    if (this.isMasterClient)
                    {
                        this.bossPhoton.BossPhaseAllDataSync(this.userPId);
                        break;
                    }
                    break;
                case BossPhase.BossPhaseMainState.DoUpdate:
                    // Turns the DoUpdate request into one UpdateParameters call, then moves to
                    // Update, where slots are scanned frame by frame.
                    this.UpdateParameters();
                    this.mainState = BossPhase.BossPhaseMainState.Update;
                    break;
                case BossPhase.BossPhaseMainState.DispYourTurn:
                    break;
                case BossPhase.BossPhaseMainState.Update:
                    // Runs once per frame while in Update; each call handles one character slot or
                    // triggers the enemy turn.
                    this.updateDisplayDatas();
                    break;
                case BossPhase.BossPhaseMainState.EnemyTurn:
                    break;
            }
        }
    }

    /// <summary>
    /// Steps run in a fixed order: reset data, wait for the scene transition, play the entry
    /// animation, start the BGM, synchronise players in multi quests, create the networked object,
    /// and then start the turn loop. The loops at the end poll initState once per frame.
    /// </summary>
    private IEnumerator Initialize()
    {
        this.displayAwayPopup = false;
        this.initState = BossPhase.BossPhaseInitState.started;
        this.mainState = BossPhase.BossPhaseMainState.wait;
        this.DataInitialize();
        this.userOpeCtrl.setSystemUserOperationPause(false, true);
        if (this.questData.questType == eQuestType.single)
        {
            this.isStartAsMaster = true;
            this.diceShoot.EnableLimitCountDisp(false);
            // Single quests request a sync at once, but Update ignores mainState until initState
            // allows it.
            this.mainState = BossPhase.BossPhaseMainState.DoSync;
        }
        else
        {
            this.diceShoot.EnableLimitCountDisp(true);
            if (this.photonController.IsMasterClient)
                this.isStartAsMaster = true;
            this.roomAliveFlag = true;
        }
        yield return (object)new WaitWhile((Func<bool>)(() => SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning));
        yield return (object)new WaitForSecondsRealtime(1f);
        // MoveEndAnim starts the move-out animation. The second call after the wait is made before
        // the object is deleted.
        this.releaseToBoss.MoveEndAnim();
        yield return (object)new WaitWhile((Func<bool>)(() => this.releaseToBoss.IsMoveEndAnim));
        this.releaseToBoss.MoveEndAnim();
        this.releaseToBoss.DeleteReleaseToBoss();
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM/BossStage", true, 0.3f,0.3f);
        yield return (object)new WaitForSecondsRealtime(1f);
        this.battleEffectControl.EnablePullEffect(true);
        // Single quests go straight on. Multi quests reset to started and wait until the network
        // reports that every player has finished its initialisation; SyncBossPhasePlayersDone then
        // sets PlayerSyncComplete.
        this.initState = BossPhase.BossPhaseInitState.PlayerSyncComplete;
        if (this.questData.questType == eQuestType.multi)
        {
            this.initState = BossPhase.BossPhaseInitState.started;
            this.photonController.photonManager.SetBossPhaseStart(new UnityAction(SyncBossPhasePlayersDone));
            this.photonController.photonManager.SyncInitCompBossPhase();
        }
        while (this.initState != BossPhase.BossPhaseInitState.PlayerSyncComplete)
            yield return (object)null;
        // Only the master instantiates the object. Every client then waits until initState is
        // moved to PhotonObjectInstantiated from outside this coroutine.
        this.MakeBossPhoton();
        while (this.initState != BossPhase.BossPhaseInitState.PhotonObjectInstantiated)
            yield return (object)null;

        // The master writes the slot-to-player mapping, then replays LeaveRoomCallback for each
        // player who left before the phase was ready, so their slots go to the master.
        if (this.isMasterClient)
        {
            this.MakeParameters();
            if (this.leaveCount > 0 && PhotonNetwork.isMasterClient)
            {
                for (int index = 0; index < this.leaveCount; ++index)
                    this.LeaveRoomCallback(this.leaveList[index]);
            }
        }
        this.initState = BossPhase.BossPhaseInitState.done;
        this.mainState = BossPhase.BossPhaseMainState.DoSync;
    }

    /// <summary>
    /// Callback given to SetBossPhaseStart; it releases the player-sync wait in Initialize.
    /// </summary>
    private void SyncBossPhasePlayersDone()
    {
        UnityEngine.Debug.Log((object)"BossPhase::SyncBossPhasePlayersDone() ");
        this.initState = BossPhase.BossPhaseInitState.PlayerSyncComplete;
    }

    /// <summary>
    /// Only the master creates the object, through PhotonNetwork.Instantiate, which also creates it
    /// on the other clients in the room.
    /// </summary>
    private void MakeBossPhoton()
    {
        UnityEngine.Debug.Log((object)("BossPhase::MakeBossPhoton() PhotonNetwork.isMasterClient:" + (object)PhotonNetwork.isMasterClient));
        if (!PhotonNetwork.isMasterClient)
            return;

        PhotonNetwork.Instantiate("SamplePanels/Main/Quest/Window/Dungeon/BossPhase/BossPhoton", new Vector3(0.0f, 0.0f, 0.0f), Quaternion.Euler(0.0f, 0.0f, 0.0f), 0);
    }

    /// <summary>
    /// GetLeaveMemberList(0) returns the number of players who left, and indexes 1 to n return
    /// their ids. For example, a count of 2 reads indexes 1 and 2 into leaveList[0] and
    /// leaveList[1]. A count of zero or less keeps the old leaveList.
    /// </summary>
    public void GetLeaveData()
    {
        this.leaveCount = this.photonController.GetLeaveMemberList(0);
        if (this.leaveCount <= 0)
            return;
        this.leaveList = new int[this.leaveCount];
        string str = string.Empty;
        for (int index = 0; index < this.leaveCount; ++index)
        {
            this.leaveList[index] = this.photonController.GetLeaveMemberList(index + 1);
            str = str + (object)this.leaveList[index] + ",";
        }
        UnityEngine.Debug.Log((object)("Leaved Player(s):" + str));
    }

    /// <summary>
    /// Resets the per-battle flags and reads the leave list first, so CheckUserAlive and the leave
    /// replay in Initialize see current data.
    /// </summary>
    private void DataInitialize()
    {
        UnityEngine.Debug.Log((object)"BossPhase::Initialize() ");
        this.isStartAsMaster = false;
        this.isQuestDone = false;
        this.dropoutFlag = false;
        this.roomAliveFlag = false;
        this.GetLeaveData();
        this.stageBackground.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.dungeonMultiData.StageDataInfo.stageImage);

        // With no photonManager the battle is switched to offline single play, and a manager is
        // forced into existence, so the callback registrations below always have a target.
        if ((UnityEngine.Object)this.photonController.photonManager == (UnityEngine.Object)null)
        {
            this.playerCount = 1;
            this.dungeonMultiData.PlayerNumToPIdList = new int[4]{ 1, 1, 1, 1 };
            this.questData.questType = eQuestType.single;
            this.photonController.SetOfflineMode(true);
            this.photonController.SetRoomMaster(true);
            this.photonController.ForceMakePhotonManager();
        }
        // Result and leave notifications from the network arrive through these two callbacks.
        this.photonController.photonManager.SetMoveResult(new PhotonManager.ShiftResult(this.TransitionResult));
        this.photonController.photonManager.SetCallbackLeaveRoom(new PhotonManager.LeaveRoomCallback(this.LeaveRoomCallback));

        this.turnNumber = 0;
        this.moveNumber = 0;
        // The acting unit is unknown until the first UpdateParameters call.
        this.nextChara = ConstantValue.BossPhase.AllDone;
        this.phaseStatus = BossPhase.ePhaseStatus.None;
        this.targetEnemy = -1;
        this.targetPlayerForDebug = -1;
        // Labels, enemy layering and the room-left handler are set up only on the first pass.
        if (!this.bossContinued)
        {
            this.MakePlayerCharacters();
            this.MakeEnemyCharacters();
            EnemyLabel.SetEnemyLabels(this.enemyLabel);
            this.SortEnemyHierarchyOrder(this.enemyLabel);
            this.bossContinued = true;
            this.photonController.SetRoomLeftedEvent(new UnityAction(this.roomLefted));
        }
        // Clears the turn indicator on every character label.
        for (int charaIndex = 0; charaIndex < this.playerMaxNum; ++charaIndex)
            this.charaLabel[charaIndex].EnableTurn(false, false);
    }

    /// <summary>
    /// Creates one label per character slot under CharaHorizontal. Each label gets its slot index,
    /// stats and icon from battleControl.charaStatuses[index]. The array is then registered with
    /// CharaLabel.SetCharaLabels.
    /// </summary>
    private void MakePlayerCharacters()
    {
        Transform parent = this.transform.Find("CharaHorizontal");
        this.charaLabel = new CharaLabel[this.playerMaxNum];
        for (int index = 0; index < this.playerMaxNum; ++index)
        {
            GameObject prefab = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Quest/Window/Dungeon/BossPhase/CharaLabel");
            prefab.transform.SetParent(parent, false);
            this.charaLabel[index] = prefab.GetComponent<CharaLabel>();
            this.charaLabel[index].BossPhase = this;
            this.charaLabel[index].CharaNumber = index;
            this.charaLabel[index].SetCharaParam(this.battleControl.charaStatuses[index]);
            Sprite sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.battleControl.charaStatuses[index].image3);
            this.charaLabel[index].IconImage.sprite = sprite;
        }
        CharaLabel.SetCharaLabels(this.charaLabel);
    }

    /// <summary>
    /// Creates one label per enemy under EnemyHorizontal. For each, the enemyRectShift offset is
    /// placed on the "Empty" child, and the icon, stats and size come from
    /// battleControl.enemyStatuses and the stage's size pattern.
    /// </summary>
    private void MakeEnemyCharacters()
    {
        Transform parent = this.transform.Find("EnemyHorizontal");
        GameObject prefab1;
        // Holds three entries, one for each enemy slot a pattern can describe.
        var sizePattern = new EnemyLabel.eEnemySize[3];
        var bossPositionPattern = (BossPhase.eBossPicturePosision)dungeonMultiData.StageDataInfo.bossPictPosisionPattern;
        this.SetBossSizePattern(sizePattern, bossPositionPattern);
        this.enemyLabel = new EnemyLabel[this.enemyCount];
        for (int index = 0; index < this.enemyCount; ++index)
        {
            prefab1 = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Quest/Window/Dungeon/BossPhase/EnemyLabel");
            prefab1.transform.SetParent(parent, false);
            GameObject gameObject = prefab1.transform.Find("Empty").gameObject;
            gameObject.transform.localPosition = (Vector3)this.enemyRectShift[index];
            this.enemyLabel[index] = prefab1.GetComponent<EnemyLabel>();
            this.enemyLabel[index].BossPhase = this;
            this.enemyLabel[index].EnemyLabelIndex = index;
            Sprite sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(this.battleControl.enemyStatuses[index].image1);
            this.enemyLabel[index].IconButton.GetComponent<Image>().sprite = sprite;
            this.enemyLabel[index].SetEnemyParam(this.battleControl.enemyStatuses[index]);
            this.enemyLabel[index].SetEnemySize(sizePattern[index]);
        }
    }

    /// <summary>
    /// On resume, a single quest that is no longer in a room reconnects in offline mode as room
    /// master. The dice pointer state is reset on both pause and resume.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("ReleasePhaseController::OnApplicationPause() pauseStatus:" + pauseStatus);
        if (pauseStatus)
        {
            Debug.Log("ReleasePhaseController::OnApplicationPause() applicationWillResignActive or onPause");
        }
        else
        {
            Debug.Log("ReleasePhaseController::OnApplicationPause() applicationDidBecomeActive or onResume");
            if (questData.questType == eQuestType.single && !photonController.InRoom)
            {
                photonController.SetOfflineMode(true);
                photonController.SetRoomMaster(true);
                photonController.Connect();
            }
        }
        diceShoot.PointerExit();
    }

    /// <summary>
    /// Clears the static label arrays, the static operation controller and the buff icon cache, so
    /// the next battle starts empty. Sub-canvas objects are force-closed only when the battle did
    /// not end through a normal path.
    /// </summary>
    private void OnDestroy()
    {
        UnityEngine.Debug.Log((object)"BossPhase::OnDestroy() ");
        this.battleEffectControl.DestoryExistObjects();
        this.DeleteBossPhoton();
        this.photonController.Disconnect();
        EnemyLabel.SetEnemyLabels((EnemyLabel[])null);
        CharaLabel.SetCharaLabels((CharaLabel[])null);
        bossPhaseUserOperationControler.staticInstance = (bossPhaseUserOperationControler)null;
        BossPhaseBuffIconSetter.EraseCash();
        if (!this.irregularExit)
            return;
        bossPhaseUserOperationControler.ForceCloseSubCanvasObj(true);
    }

    /// <summary>
    /// Only the master destroys the networked object. The reference is cleared so a second call
    /// does nothing.
    /// </summary>
    private void DeleteBossPhoton()
    {
        UnityEngine.Debug.Log((object)("BossPhase::DeleteBossPhoton() isMaster=" + (object)PhotonNetwork.isMasterClient));
        if (!PhotonNetwork.isMasterClient || (UnityEngine.Object) null == (UnityEngine.Object) this.bossPhoton)
            return;
        PhotonNetwork.Destroy(this.bossPhoton.gameObject);
        this.bossPhoton = (BossPhoton)null;
    }

    private void BossPhaseDelete()
    {
        UnityEngine.Debug.Log((object)"BossPhase::BossPhaseDelete() ");
    }

    /// <summary>
    /// Marks a normal end, then sends the result through photonManager. Every client receives it in
    /// TransitionResult, the ShiftResult callback registered in DataInitialize.
    /// </summary>
    private void SndBossPhaseEnd(bool clearedFlag)
    {
        this.irregularExit = false;
        this.isQuestDone = true;
        UnityEngine.Debug.Log((object)("BossPhase::SndBossPhaseEnd() clearedFlag=" + (object)clearedFlag));
        this.photonController.photonManager.SndMoveResult(clearedFlag);
    }

    /// <summary>
    /// Restores the quest type the quest started with, undoing a switch to single play made by
    /// roomLefted. A clear opens the result screen; anything else runs the give-up flow.
    /// </summary>
    private void TransitionResult(bool clearedFlag)
    {
        this.irregularExit = false;
        this.questData.questType = this.questData.startQuestType;
        UnityEngine.Debug.Log((object)("BossPhase::TransitionResult() clearedFlag=" + (object)clearedFlag));
        if (clearedFlag)
            this.resultTransition.DoTransition();
        else
            this.StartCoroutine(this.TransitionForGiveup());
    }

    /// <summary>
    /// The leave list is refreshed if the room now reports more leavers than were recorded. Only
    /// the client that started as master then takes over every slot owned by the leaving player; if
    /// one of those slots is acting now, input is enabled on it here.
    /// </summary>
    private void LeaveRoomCallback(int pid)
    {
        bool flag = false;
        if (this.leaveCount < this.photonController.GetLeaveMemberList(0))
            this.GetLeaveData();
        UnityEngine.Debug.Log((object)("BossPhase::LeaveRoomCallback() leave id=" + (object)pid));
        if (!this.isStartAsMaster)
            return;
        for (int index = 0; index < this.playerMaxNum; ++index)
        {
            if (this.battleControl.charaStatuses[index].userPId == pid)
            {
                flag = true;
                this.dungeonMultiData.PlayerNumToPIdList[index] = this.userPId;
                this.battleControl.charaStatuses[index].userPId = this.userPId;
                UnityEngine.Debug.Log((object)("BossPhase::LeaveRoomCallback() Change userPID: " + (object)pid + " -> " + (object)this.userPId + " (PlayerNum:" + (object)this.playerCount + ")"));
                if (index == this.battleControl.GetCurrentTurnUnitId())
                {
                    this.userOpeCtrl.setUserOperationEnable(userOperationType.playerTurn, this.charaLabel[index]);
                    UnityEngine.Debug.Log((object)"現ターンユーザーが切断したため、ホストがターンを引き継ぎます。");
                }
            }
        }
        // The takeover popup is shown only if a slot was taken over and the battle has not already
        // ended.
        if (!flag || this.mainState == BossPhase.BossPhaseMainState.endPhaseWon || (this.mainState == BossPhase.BossPhaseMainState.endPhaseLose || this.mainState == BossPhase.BossPhaseMainState.done))
            return;
        this.popupModal = true;
        SingletonMonoBehaviour<TransitionManager>.Instance.CloseNotification = false;
        this.masterTakeoverPopup.DoTransition();
    }

    /// <summary>
    /// All three slots default to Little, and the pattern then sets sizes slot by slot, one letter
    /// per enemy. For example, sls gives Little, Large, Little, and middle gives Middle, Little,
    /// Little. A value outside the enum leaves every slot Little.
    /// </summary>
    private void SetBossSizePattern(EnemyLabel.eEnemySize[] enemySize, BossPhase.eBossPicturePosision argsBossPositionPattern)
    {
        enemySize[0] = EnemyLabel.eEnemySize.Little;
        enemySize[1] = EnemyLabel.eEnemySize.Little;
        enemySize[2] = EnemyLabel.eEnemySize.Little;
        switch (argsBossPositionPattern)
        {
            case BossPhase.eBossPicturePosision.small:
                enemySize[0] = EnemyLabel.eEnemySize.Little;
                break;
            case BossPhase.eBossPicturePosision.middle:
                enemySize[0] = EnemyLabel.eEnemySize.Middle;
                break;
            case BossPhase.eBossPicturePosision.large:
                enemySize[0] = EnemyLabel.eEnemySize.Large;
                break;
            case BossPhase.eBossPicturePosision.ss:
                enemySize[0] = EnemyLabel.eEnemySize.Little;
                enemySize[1] = EnemyLabel.eEnemySize.Little;
                break;
            case BossPhase.eBossPicturePosision.mm:
                enemySize[0] = EnemyLabel.eEnemySize.Middle;
                enemySize[1] = EnemyLabel.eEnemySize.Middle;
                break;
            case BossPhase.eBossPicturePosision.sss:
                enemySize[0] = EnemyLabel.eEnemySize.Little;
                enemySize[1] = EnemyLabel.eEnemySize.Little;
                enemySize[2] = EnemyLabel.eEnemySize.Little;
                break;
            case BossPhase.eBossPicturePosision.sms:
                enemySize[0] = EnemyLabel.eEnemySize.Little;
                enemySize[1] = EnemyLabel.eEnemySize.Middle;
                enemySize[2] = EnemyLabel.eEnemySize.Little;
                break;
            case BossPhase.eBossPicturePosision.sls:
                enemySize[0] = EnemyLabel.eEnemySize.Little;
                enemySize[1] = EnemyLabel.eEnemySize.Large;
                enemySize[2] = EnemyLabel.eEnemySize.Little;
                break;
            case BossPhase.eBossPicturePosision.mmm:
                enemySize[0] = EnemyLabel.eEnemySize.Middle;
                enemySize[1] = EnemyLabel.eEnemySize.Middle;
                enemySize[2] = EnemyLabel.eEnemySize.Middle;
                break;
            case BossPhase.eBossPicturePosision.mlm:
                enemySize[0] = EnemyLabel.eEnemySize.Middle;
                enemySize[1] = EnemyLabel.eEnemySize.Large;
                enemySize[2] = EnemyLabel.eEnemySize.Middle;
                break;
        }
    }

    /// <summary>
    /// Large enemies move to the start of the sibling list and Little ones to the end. Since later
    /// UI siblings draw on top, large enemies end up behind and small ones in front, with middle
    /// enemies between them.
    /// </summary>
    private void SortEnemyHierarchyOrder(EnemyLabel[] argsEnemyLabelArray)
    {
        foreach (EnemyLabel enemyLabel in argsEnemyLabelArray)
        {
            if (enemyLabel.EnemySize == EnemyLabel.eEnemySize.Large)
                enemyLabel.gameObject.transform.SetAsFirstSibling();
        }
        foreach (EnemyLabel enemyLabel in argsEnemyLabelArray)
        {
            if (enemyLabel.EnemySize == EnemyLabel.eEnemySize.Little)
                enemyLabel.gameObject.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Copies the slot-to-player mapping into each character's status. charaStatuses can be no
    /// longer than PlayerNumToPIdList.
    /// </summary>
    private void MakeParameters()
    {
        UnityEngine.Debug.Log((object)("BossPhase::MakeParameters() questStartData.MemberUser.Length:" + (object)this.questStartData.MemberUsers.Length));
        for (int index = 0; index < this.battleControl.charaStatuses.Length; ++index)
            this.battleControl.charaStatuses[index].userPId = this.dungeonMultiData.PlayerNumToPIdList[index];
    }

    /// <summary>
    /// Reports whether nextChara differs from the last remembered unit, and stores it when
    /// refreshFlag is set. For example, two calls with nextChara 2 and refresh on return true, then
    /// false.
    /// </summary>
    private bool CheckNextCharaFlag(bool refreshFlag)
    {
        if (this.beforeCharaIndex_forSwitchCheck != this.nextChara)
        {
            if (refreshFlag)
                this.beforeCharaIndex_forSwitchCheck = this.nextChara;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs once per DoUpdate request. If the master is gone, the phase is ended. Otherwise battle
    /// end is checked before the next acting unit is read, and labels are reset before the slot
    /// scan starts again from slot 0.
    /// </summary>
    public void UpdateParameters()
    {
        this.userControls = false;
        ++this.allActionCounter;
        UnityEngine.Debug.Log((object)"BossPhase::UpdateParameters() new Phase");
        if (this.questData.questType != eQuestType.single)
            this.diceShoot.CountRollReset();
        if (!this.photonController.IsMasterAlive())
        {
            this.bossPhoton.MasterDisconnected();
            this.mainState = BossPhase.BossPhaseMainState.done;
        }
        else
        {
            this.CheckBattleEnd();
            this.nextChara = this.battleControl.GetCurrentTurnUnitId();
            this.charaSwitchFlag = this.CheckNextCharaFlag(true);
            UnityEngine.Debug.Log((object)("BossPhase::UpdateParameters() nextChara:" + (object)this.nextChara + ", userPId:" + (object)this.userPId));
            this.userOpeCtrl.resetAllCharaLabel(this.charaLabel);
            // Buff counters tick only when the turn has moved to a different unit, so repeated
            // updates for the same unit do not count down twice.
            if (this.charaSwitchFlag)
                this.battleControl.DecrementBuffs(this.nextChara);
            this.updateBuffIconDisplay();
            this.loopCharaIndex = 0;
            this.turnDisplaied = false;
        }
    }

    /// <summary>
    /// Handles the slot at loopCharaIndex. For the acting slot it gives control to this client, or
    /// shows the other-player state. A slot whose owner has left counts as the master's. Once every
    /// slot is done, the enemy turn is triggered.
    /// </summary>
    private void updateDisplayDatas()
    {
        if (this.userControls)
            return;
        if (this.loopCharaIndex < this.playerMaxNum)
        {
            if (this.nextChara == this.loopCharaIndex)
            {
                int userPid = this.battleControl.charaStatuses[this.loopCharaIndex].userPId;
                if (!this.CheckUserAlive(userPid) && this.isMasterClient)
                    userPid = this.userPId;
                if (userPid == this.userPId)
                {
                    UnityEngine.Debug.Log((object)("BossPhase::UpdateDispData() nextChara:" + (object)this.nextChara + ", userPId:" + (object)this.userPId));
                    // Two passes: the first pass shows the banner and returns without advancing
                    // the cursor, and the next pass clears the flag and gives control. In single
                    // quests DispYourtTurn shows nothing and leaves mainState at Update, so the
                    // very next frame takes the second pass.
                    if (this.charaSwitchFlag)
                    {
                        if (!this.turnDisplaied)
                        {
                            this.turnDisplaied = true;
                            this.userOpeCtrl.setSystemUserOperationPause(true, true);
                            this.DispYourtTurn();
                            return;
                        }
                        this.turnDisplaied = false;
                    }
                    this.userControls = true;
                    // A unit with a pending turn buff state plays its debuff first, through the
                    // network, instead of getting input.
                    if (!this.battleControl.CheckUnitBuffState(this.nextChara))
                    {
                        if (!this.turorialOperationOnceFlag)
                            this.userOpeCtrl.setUserOperationEnable(userOperationType.playerTurn, this.charaLabel[this.loopCharaIndex]);
                        else
                            this.userOpeCtrl.setUserOperationEnable(userOperationType.tutorialOperationOnce, this.charaLabel);
                        if (this.questData.questType != eQuestType.single)
                            this.diceShoot.StartLimitCountDown();
                    }
                    else
                        this.StartCoroutine(this.CharaDebuffAction(this.nextChara));
                }
                else
                    this.userOpeCtrl.setUserOperationEnable(userOperationType.otherPlayerTurn, this.charaLabel[this.loopCharaIndex]);
            }
            // If handling the slot changed the state, for example to DispYourTurn or an end state,
            // the cursor stays on the slot so it can be handled again.
            if (this.mainState != BossPhase.BossPhaseMainState.Update)
                return;
            ++this.loopCharaIndex;
        }
        else
        {
            // Before the enemy turn, a chosen target is dropped if it is dead or if at most one
            // enemy is left alive. For example, a target of 1 with enemy HP [0, 30, 0] leaves one
            // alive, so the target is cleared.
            if (this.targetEnemy != -1)
            {
                int num = 0;
                for (int index = 0; index < this.battleControl.enemyStatuses.Length; ++index)
                {
                    if (0 < this.battleControl.enemyStatuses[index].hitpoint)
                        ++num;
                }
                if (1 >= num || this.battleControl.enemyStatuses[this.targetEnemy].hitpoint == 0)
                    this.clearAllEnemyLabelTarget();
            }
            // Switches to the enemy turn and reports this phase to the networked object.
            this.mainState = BossPhase.BossPhaseMainState.EnemyTurn;
            this.bossPhoton.PhaseSyncSet(this.userPId);
        }
    }

    /// <summary>
    /// Multi quests only. The first time the master is seen gone, the dice are destroyed, a master
    /// client disconnects, and the error popup opens modally.
    /// </summary>
    private void CheckLeave()
    {
        if (this.questData.questType == eQuestType.single)
            return;
        if (!this.photonController.IsMasterAlive() && !this.shutdownFlag)
        {
            this.shutdownFlag = true;
            this.loadingPanelController.DisableLoadingIconAndBackground(false);
            this.diceShoot.DestoryDiceObjects();
            if (this.photonController.IsMasterClient)
                this.photonController.Disconnect();
            this.popupModal = true;
            SingletonMonoBehaviour<TransitionManager>.Instance.CloseNotification = false;
            this.errorTransition.DoTransition();
        }
    }

    /// <summary>
    /// Called when leave bossphase room.
    /// </summary>
    public void roomLefted()
    {
        // Ignored in single quests and after a shutdown has started.
        if (this.questData.questType == eQuestType.single || this.shutdownFlag)
            return;
        // The client that started as master, with doSalvage set, converts the battle to offline
        // single play: all slots go to this player, the networked object is rebuilt, and the
        // result handler is registered again. Any other client gets the dropout popup, and
        // userControls stays true so the slot scan does not resume.
        if (this.isStartAsMaster && this.photonController.doSalvage)
        {
            int playerCount = 1;
            this.playerCount = playerCount;
            this.dungeonMultiData.PlayerCount = playerCount;
            this.dungeonMultiData.PlayerNumToPIdList = new int[4]
            {
        1,
        1,
        1,
        1
            };
            this.questData.questType = eQuestType.single;
            this.photonController.SetOfflineMode(true);
            this.photonController.SetRoomMaster(true);
            this.photonController.Connect();
            this.diceShoot.EnableLimitCountDisp(false);
            // If the end had already been sent, the result is delivered locally, because the room
            // that would have relayed it is gone.
            if (this.isQuestDone && this.phaseStatus != BossPhase.ePhaseStatus.None)
                this.TransitionResult(this.phaseStatus == BossPhase.ePhaseStatus.BossPhaseWon);
            for (int index = 0; index < this.playerMaxNum; ++index)
            {
                this.battleControl.charaStatuses[index].userPId = this.userPId;
                if (index == this.battleControl.GetCurrentTurnUnitId())
                    this.userOpeCtrl.setUserOperationEnable(userOperationType.playerTurn, this.charaLabel[index]);
            }
            if ((UnityEngine.Object) null != (UnityEngine.Object) this.bossPhoton)
            {
                PhotonNetwork.Destroy(this.bossPhoton.gameObject);
                this.bossPhoton = (BossPhoton)null;
            }
            this.MakeBossPhoton();
            this.photonController.photonManager.SetMoveResult(new PhotonManager.ShiftResult(this.TransitionResult));
            this.popupModal = true;
            SingletonMonoBehaviour<TransitionManager>.Instance.CloseNotification = false;
            this.masterDropToSingleTransition.DoTransition();
        }
        else
        {
            this.diceShoot.DestoryDiceObjects();
            this.userControls = true;
            this.dropoutTransition.DoTransition();
        }
    }

    /// <summary>
    /// No banner when either side is already wiped out, and none in single quests; in that case
    /// mainState stays unchanged.
    /// </summary>
    public void DispYourtTurn()
    {
        if (this.checkBattelEndCheckForYourTurn())
            return;
        if (this.questData.questType == eQuestType.single)
            return;
        this.mainState = BossPhase.BossPhaseMainState.DispYourTurn;
        GameObject gameObject = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Quest/Window/Dungeon/BossPhase/YourTurnDisp");
        gameObject.name = "YourTurnDisp";
        this.StartCoroutine(this.DispYourTurnProc(gameObject));
    }

    /// <summary>
    /// Sums current HP over all character units, then over all enemy units; a total of zero on
    /// either side means the battle is over. For example, character HP [0, 0, 0, 0] returns true
    /// without checking enemies.
    /// </summary>
    private bool checkBattelEndCheckForYourTurn()
    {
        int charaIndex1 = 0;
        for (int index = 0; index < this.playerMaxNum; ++index)
            charaIndex1 += this.battleControl.GetUnitCurrentHp(index);
        if (charaIndex1 == 0)
            return true;
        int charaIndex2 = 0;
        for (int index = this.playerMaxNum; index < this.playerMaxNum + this.enemyCount; ++index)
            charaIndex2 += this.battleControl.GetUnitCurrentHp(index);
        return charaIndex2 == 0;
    }

    /// <summary>
    /// Yields one frame before reading IsPlaying. Once the banner stops, its object is destroyed
    /// and mainState returns to Update, so updateDisplayDatas resumes on the same slot.
    /// </summary>
    private IEnumerator DispYourTurnProc(GameObject argYourTurnDispGameO)
    {
        yield return (object)null;
        YourTurnDisp yourTurnDisp = argYourTurnDispGameO.GetComponent<YourTurnDisp>();
        while (yourTurnDisp.IsPlaying)
            yield return (object)null;
        yourTurnDisp.DestoryObject();
        this.mainState = BossPhase.BossPhaseMainState.Update;
    }

    /// <summary>
    /// Used when a debuff did not skip the turn: the owner gets normal input, with the time limit
    /// in multi quests, and other clients show the other-player state.
    /// </summary>
    public void SkipDebuffTurn(int charaIndex)
    {
        if (this.battleControl.charaStatuses[charaIndex].userPId == this.userPId)
        {
            this.userOpeCtrl.setUserOperationEnable(userOperationType.playerTurn, this.charaLabel[charaIndex]);
            if (this.questData.questType != eQuestType.single)
                this.diceShoot.StartLimitCountDown();
        }
        else
            this.userOpeCtrl.setUserOperationEnable(userOperationType.otherPlayerTurn, this.charaLabel[charaIndex]);
    }

    /// <summary>
    /// Waits half a second, then asks the network to resolve the turn debuff for this unit.
    /// </summary>
    private IEnumerator CharaDebuffAction(int unitIndex)
    {
        yield return (object)new WaitForSeconds(0.5f);
        this.bossPhoton.SndTurnDebuffState(unitIndex);
    }

    /// <summary>
    /// Applies the debuff's HP effects before starting the animation, so the HP values the
    /// animation reads are already final. Only character units are accepted here.
    /// </summary>
    public void CharaTurnDebuf(BattleControl.TurnBuffData turnDebuffData, int unitIndex)
    {
        if (unitIndex < this.playerMaxNum)
        {
            this.CharaTurnBuffCalc(turnDebuffData, unitIndex);
            this.StartCoroutine(this.IECharaTurnDebufAnim(turnDebuffData, unitIndex));
        }
        else
            UnityEngine.Debug.LogError((object)("BossPhase::CharaTurnDebuf() invalid rote"));
    }

    /// <summary>
    /// Regeneration adds its value to HP and Poison subtracts it. For example, a Poison value of 15
    /// calls ChangeCharaHP(unit, -15). Paralysis changes no HP.
    /// </summary>
    public void CharaTurnBuffCalc(BattleControl.TurnBuffData turnBuffData, int unitIndex)
    {
        foreach (BattleControl.TurnBuffData.BuffInfo buffInfo in turnBuffData.buffInfoList)
        {
            switch (buffInfo.buffType)
            {
                case BattleControl.eBuffType.Regeneration:
                    this.battleControl.ChangeCharaHP(unitIndex, buffInfo.value);
                    break;
                case BattleControl.eBuffType.Poison:
                    this.battleControl.ChangeCharaHP(unitIndex, -buffInfo.value);
                    break;
                case BattleControl.eBuffType.Paralysis:
                    break;
            }
        }
    }

    /// <summary>
    /// Checks every unit's maximum HP, characters first and then enemies.
    /// </summary>
    public void CheckMaxHP()
    {
        int num = this.playerMaxNum + this.enemyCount;
        for (int index = 0; index < num; ++index)
            this.CheckMaxHP(index);
    }

    /// <summary>
    /// Unit indexes below playerMaxNum are characters. Higher ones are enemies, at index i -
    /// playerMaxNum in the enemy arrays.
    /// </summary>
    public void CheckMaxHP(int i)
    {
        if (i < this.playerMaxNum)
            this.CheckCharaMaxHP(i);
        else
            this.CheckEnemyMaxHP(i, i - this.playerMaxNum);
    }

    /// <summary>
    /// Starts from the character's base maximum in dungeonMultiData and lets BattleControl adjust
    /// it through the ref parameter. Only when it reports a change is the new maximum applied and
    /// the label refreshed.
    /// </summary>
    private void CheckCharaMaxHP(int charaIndex)
    {
        int max = this.dungeonMultiData.CharaStatuses[charaIndex].hitpointMAX;
        if (!this.battleControl.CheckChangeMaxHP(charaIndex, ref max))
            return;
        this.battleControl.ChangeMaxHP(charaIndex, max);
        this.charaLabel[charaIndex].CharaMaxHp = max;
        this.charaLabel[charaIndex].UpdateHitpoint(this.battleControl.GetUnitCurrentHp(charaIndex), false);
    }

    /// <summary>
    /// Plays each buff's effect on the character and waits for it to finish. If any buff sets
    /// skipFlag, the turn ends here: battle end is checked, the turn order is re-sorted, the unit
    /// is removed if its HP reached zero, and the phase is synced. Otherwise the character gets
    /// normal input.
    /// </summary>
    public IEnumerator IECharaTurnDebufAnim(BattleControl.TurnBuffData turnDebuffData, int charaIndex)
    {
        bool enableSkip = false;
        foreach (BattleControl.TurnBuffData.BuffInfo data in turnDebuffData.buffInfoList)
        {
            switch (data.buffType)
            {
                case BattleControl.eBuffType.Regeneration:
                    this.battleEffectControl.playEffectIndexPosition(BattleControl.eBuffType.Regeneration, BattleEffectControl.eIndexType.charaIndex, charaIndex);
                    this.charaLabel[charaIndex].DispDiffHp(false, data.value);
                    this.charaLabel[charaIndex].UpdateHitpoint(this.battleControl.GetUnitCurrentHp(charaIndex), true);
                    do
                    {
                        yield return (object)null;
                    }
                    while (this.battleEffectControl.IsAnimetion);
                    break;
                case BattleControl.eBuffType.Poison:
                    this.battleEffectControl.playEffectIndexPosition(BattleControl.eBuffType.Poison, BattleEffectControl.eIndexType.charaIndex, charaIndex);
                    this.charaLabel[charaIndex].DispDiffHp(true, data.value);
                    this.charaLabel[charaIndex].UpdateHitpoint(this.battleControl.GetUnitCurrentHp(charaIndex), true);
                    do
                    {
                        yield return (object)null;
                    }
                    while (this.battleEffectControl.IsAnimetion);
                    break;
                case BattleControl.eBuffType.Paralysis:
                    this.battleEffectControl.playEffectIndexPosition(BattleControl.eBuffType.Paralysis, BattleEffectControl.eIndexType.charaIndex, charaIndex);
                    do
                    {
                        yield return (object)null;
                    }
                    while (this.battleEffectControl.IsAnimetion);
                    break;
            }
            if (data.skipFlag)
                enableSkip = true;
        }
        this.updateBuffIconDisplay();
        if (enableSkip)
        {
            this.CheckBattleEnd();
            // Waits until the order can be sorted both before and after UpdateTurnOrder, so
            // nextChara is read from the finished order.
            while (!this.battleControl.GetEnableTurnOrderSort())
                yield return (object)null;
            this.battleControl.UpdateTurnOrder();
            while (!this.battleControl.GetEnableTurnOrderSort())
                yield return (object)null;
            if (0 >= this.battleControl.GetUnitCurrentHp(charaIndex))
                this.battleControl.RemoveUnit(charaIndex);
            this.nextChara = this.battleControl.GetCurrentTurnUnitId();
            this.bossPhoton.PhaseSyncSet(this.userPId);
            this.userControls = false;
        }
        else
            this.SkipDebuffTurn(charaIndex);
    }

    /// <summary>
    /// Quest complete
    /// </summary>
    public void BossPhaseWon()
    {
        // Runs only once: later calls, or a call after the phase is done, return at once. Player
        // UIDs are stored before the delayed send, so the result can include them.
        if (this.mainState == BossPhase.BossPhaseMainState.done || this.isBossPhaseWon)
            return;
        this.isBossPhaseWon = true;
        this.mainState = BossPhase.BossPhaseMainState.done;
        this.irregularExit = false;
        this.SetClearTrophyData();
        this.userOpeCtrl.setUserOperationEnable(userOperationType.bossPhaseFinished, this.charaLabel);
        SingletonMonoBehaviour<AudioManager>.Instance.StopBGM(0.3f);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_57_StageClear", 1f);
        this.bossPhaseGameOver.SetBossPhaseMessage(BossPhaseGameOver.eEndType.Win);
        this.dungeonMultiData.ResultUids = this.photonController.GetPlayerUIdList();
        this.StartCoroutine(this.MoveResult());
    }

    /// <summary>
    /// Counts character units with HP above zero. Exactly 1 sets oneCharaAliveFlag and exactly 4
    /// sets allCharaAliveFlag; other counts set neither. For example, HP [10, 0, 0, 0] gives 1.
    /// </summary>
    private void SetClearTrophyData()
    {
        QuestData.QuestResultParam questResultParam = SingletonMonoBehaviour<DataContainer>.Instance.questData.questResultParam;
        BattleControl.FieldData fieldData = this.battleControl.GetFieldData();
        int num = 0;
        for (int index = 0; index < ConstantValue.Quest.PlayerMaxNum; ++index)
        {
            if (fieldData.unitHitpoint[index] > 0)
                ++num;
        }
        switch (num)
        {
            case 1:
                questResultParam.oneCharaAliveFlag = true;
                break;
            case 4:
                questResultParam.allCharaAliveFlag = true;
                break;
        }
    }

    /// <summary>
    /// Waits resultShiftTime so the win message can play, then sends a cleared result.
    /// </summary>
    private IEnumerator MoveResult()
    {
        UnityEngine.Debug.Log((object)"BossPhase::MoveResult() ");
        yield return (object)new WaitForSeconds(ConstantValue.BossPhase.resultShiftTime);
        this.SndBossPhaseEnd(true);
    }

    public void BossPhaseLose()
    {
        // Not started while a popup is modal, or if the phase has already ended or been lost.
        if (this.popupModal || this.mainState == BossPhase.BossPhaseMainState.done || this.isBossPhaseLose)
            return;
        this.isBossPhaseLose = true;
        this.mainState = BossPhase.BossPhaseMainState.done;
        this.StartCoroutine(this.BossPhaseLoseProc());
    }

    /// <summary>
    /// Shows the lose message and holds all input for four seconds. The master then opens the
    /// continue popup, and every other client opens the response-wait popup until the master
    /// decides.
    /// </summary>
    private IEnumerator BossPhaseLoseProc()
    {
        this.popupModal = true;
        SingletonMonoBehaviour<TransitionManager>.Instance.CloseNotification = false;
        this.phaseStatus = BossPhase.ePhaseStatus.BossPhaseLost;
        this.mainState = BossPhase.BossPhaseMainState.endPhaseLose;
        UnityEngine.Debug.Log((object)("BossPhase::BossPhaseLose() phaseStatus:" + (object)Enum.GetName(typeof(BossPhase.ePhaseStatus), (object)this.phaseStatus)));
        this.userControls = true;
        this.userOpeCtrl.setUserOperationEnable(userOperationType.playerLose, this.charaLabel);
        this.bossPhaseGameOver.SetBossPhaseMessage(BossPhaseGameOver.eEndType.Lose);
        yield return (object)new WaitForSeconds(4f);
        this.userControls = false;
        if (this.photonController.IsMasterClient)
            this.continueTransition.DoTransition();
        else
            this.responseWaitTransition.DoTransition();
    }

    private void BossPhaseRetry()
    {
        UnityEngine.Debug.Log((object)"BossPhase::BossPhaseRetry() ");
    }

    /// <summary>
    /// Redirects everything in an enemy turn to the character slot in targetPlayerForDebug.
    /// EnemyTurnMove calls it only when that value is not -1.
    /// </summary>
    private void DebugReplaceEnemyAttackTarget(
      ref BattleControl.TurnActionData turnData)
    {
        this.DebugReplaceBuffInfo(turnData.buffStatusInfo.unitDataList);
        this.DebugReplaceBuffInfo(turnData.debuffStatusInfo.unitDataList);
        this.DebugReplaceAffectInfo(turnData.turnAffectInfo);
    }

    /// <summary>
    /// Moves each other character's buff list into the target slot's list and clears those lists.
    /// For example, with target 2, the entries of slots 0, 1 and 3 are appended to slot 2. Enemy
    /// entries are untouched.
    /// </summary>
    private void DebugReplaceBuffInfo(
      BattleControl.TurnActionData.StatusInfo.UnitInfo[] argsList)
    {
        List<BattleControl.TurnActionData.StatusInfo.UnitInfo.BuffData> buffDataList = argsList[this.targetPlayerForDebug].buffDataList;
        var quest1 = ConstantValue.Quest.PlayerMaxNum ;
        for (int index = 0; index < quest1; ++index)
        {
            if (this.targetPlayerForDebug != index)
            {
                buffDataList.AddRange((IEnumerable<BattleControl.TurnActionData.StatusInfo.UnitInfo.BuffData>)argsList[index].buffDataList);
                argsList[index].buffDataList.Clear();
            }
        }
    }

    /// <summary>
    /// Points every target of every affect entry at the chosen slot.
    /// </summary>
    private void DebugReplaceAffectInfo(
      BattleControl.TurnActionData.TurnAffectInfo argsList)
    {
        foreach (BattleControl.TurnActionData.TurnAffectInfo.AffectData affectData in argsList.affectDataList)
        {
            for (int index = 0; index < affectData.affectTargetIndex.Length; ++index)
                affectData.affectTargetIndex[index] = this.targetPlayerForDebug;
        }
    }

    /// <summary>
    /// If the enemy would skip its turn, because it is paralysed or poison would kill it, the buff
    /// and affect calculation is not applied. The animation still runs either way, using the
    /// current turnHpAffects.
    /// </summary>
    public IEnumerator EnemyTurnMove(BattleControl.TurnActionData turnData)
    {
        this.mainState = BossPhase.BossPhaseMainState.EnemyTurn;
        if (this.targetPlayerForDebug != -1)
            this.DebugReplaceEnemyAttackTarget(ref turnData);
        if (!this.CheckEnemyTurnSkip(this.nextChara))
        {
            this.battleControl.ConvertInputToFieldDataBuff(turnData.buffStatusInfo);
            yield return (object)null;
            this.battleControl.AffectFieldData(turnData);
            yield return (object)null;
        }
        else
            UnityEngine.Debug.Log((object)" enemy turn calc skip !!!");
        this.StartCoroutine(this.IEEnemyAttackAnimation(this.nextChara, this.battleControl.turnHpAffects, turnData));
    }

    /// <summary>
    /// Skips when a Paralysis debuff is present, or when current HP minus the summed Poison values
    /// is zero or less. For example, HP 20 with poison values 12 and 10 gives -2, so the turn is
    /// skipped.
    /// </summary>
    private bool CheckEnemyTurnSkip(int enemyIndex)
    {
        BattleControl.FieldData fieldData = this.battleControl.GetFieldData();
        if (fieldData.unitDebuffs[enemyIndex].buffList.Find((Predicate<BattleControl.FieldData.UnitState.BuffsInfo>)(x => x.buffType == BattleControl.eBuffType.Paralysis)) != null)
            return true;
        if (fieldData.unitHitpoint[enemyIndex] - fieldData.unitDebuffs[enemyIndex].buffList.FindAll((Predicate<BattleControl.FieldData.UnitState.BuffsInfo>)(x=>x.buffType == BattleControl.eBuffType.Poison)).Where<BattleControl.FieldData.UnitState.BuffsInfo>((Func<BattleControl.FieldData.UnitState.BuffsInfo,bool>)(x=>x.buffType == BattleControl.eBuffType.Poison)).Select<BattleControl.FieldData.UnitState.BuffsInfo, int>((Func<BattleControl.FieldData.UnitState.BuffsInfo,int>) (y => y.buffValue)).Sum() <= 0)
            return true;
        return false;
    }

    /// <summary>
    /// unitIndex addresses BattleControl and enemyIndex addresses the enemy arrays; they differ by
    /// playerMaxNum.
    /// </summary>
    private void CheckEnemyMaxHP(int unitIndex, int enemyIndex)
    {
        int max = this.dungeonMultiData.EnemyStatuses[enemyIndex].hitpointMAX;
        if (!this.battleControl.CheckChangeMaxHP(unitIndex, ref max))
            return;
        this.battleControl.ChangeMaxHP(unitIndex, max);
        this.enemyLabel[enemyIndex].EnemyMaxHp = max;
        this.enemyLabel[enemyIndex].UpdateHitpoint(this.battleControl.GetUnitCurrentHp(unitIndex), false);
    }

    /// <summary>
    /// Plays an enemy turn in fixed order: regeneration, poison, then either an early exit for a
    /// removed or paralysed enemy, or heals, buff and debuff effects, optional actions, attacks on
    /// characters, and a wait for label animations. Every path ends in enemyTurnExitProc.
    /// </summary>
    private IEnumerator IEEnemyAttackAnimation(
    int thisUnitIndex,
    BattleControl.TurnHpAffects turnHpAffects,
    BattleControl.TurnActionData turnActionD)
    {
        UnityEngine.Debug.Log("BossPhase::IEEnemyAttackAnimation()");
        int check_intI = 0;
        // For example, with playerMaxNum 4, unit 5 is enemyLabel[1].
        int thisEnemyIndex = thisUnitIndex - playerMaxNum;
        if (battleControl.UpdateEnemyBuffAffect(thisUnitIndex, BattleControl.eBuffType.Regeneration))
        {
            battleControl.DispEnemyHPDiff(false, thisUnitIndex, enemyLabel[thisEnemyIndex]);
            enemyLabel[thisEnemyIndex].UpdateHitpoint(battleControl.GetUnitCurrentHp(thisUnitIndex), true);
            battleEffectControl.playEffectIndexPosition(BattleControl.eBuffType.Regeneration, BattleEffectControl.eIndexType.enemyIndex, thisEnemyIndex);
            do
            {
                yield return null;
            }
            while (battleEffectControl.IsAnimetion);
        }
        if (battleControl.UpdateEnemyBuffAffect(thisUnitIndex, BattleControl.eBuffType.Poison))
        {
            battleControl.DispEnemyHPDiff(true, thisUnitIndex, enemyLabel[thisEnemyIndex]);
            enemyLabel[thisEnemyIndex].UpdateHitpoint(battleControl.GetUnitCurrentHp(thisUnitIndex), true);
            battleEffectControl.playEffectIndexPosition(BattleControl.eBuffType.Poison, BattleEffectControl.eIndexType.enemyIndex, thisEnemyIndex);
            do
            {
                yield return null;
            }
            while (battleEffectControl.IsAnimetion);
            // Poison can kill the enemy, so dead units are removed before IsRemovedUnit is checked
            // below.
            yield return StartCoroutine(RefreshTurnOrderCtrl());
        }
        if (battleControl.IsRemovedUnit(thisUnitIndex))
        {
            yield return StartCoroutine(enemyTurnExitProc());
        }
        else
        {
            if (battleControl.UpdateEnemyBuffAffect(thisUnitIndex, BattleControl.eBuffType.Paralysis))
            {
                battleEffectControl.playEffectIndexPosition(BattleControl.eBuffType.Paralysis, BattleEffectControl.eIndexType.enemyIndex, thisEnemyIndex);
                do
                {
                    yield return null;
                }
                while (battleEffectControl.IsAnimetion);
                // A paralysed enemy still has its buffs decremented before the turn ends.
                battleControl.DecrementBuffs(thisUnitIndex);
                yield return StartCoroutine(enemyTurnExitProc());
            }
            else
            {
                bool enableHeal = false;
                for (int enemyCnt = 0; enemyCnt < enemyCount; enemyCnt++)
                {
                    // A heal value of -1 means the unit was not healed. Removed enemies are
                    // skipped.
                    if (turnHpAffects.heals[enemyCnt + playerMaxNum] != -1 && !battleControl.IsRemovedUnit(enemyCnt + playerMaxNum))
                    {
                        enemyLabel[enemyCnt].DispDiffHp(false, turnHpAffects.heals[enemyCnt + playerMaxNum]);
                        enemyLabel[enemyCnt].UpdateHitpoint(battleControl.GetUnitCurrentHp(enemyCnt + playerMaxNum), true);
                        enableHeal = true;
                    }
                }
                if (enableHeal)
                {
                    yield return new WaitForSeconds(1.0f);
                }
                updateBuffIconDisplay();
                {
                    int loopIndex = 0;
                    while (loopIndex < playerMaxNum + enemyCount)
                    {
                        foreach (var loopBuffData in turnActionD.buffStatusInfo.unitDataList[loopIndex].buffDataList)
                        {
                            switch (loopBuffData.buffType)
                            {
                                case BattleControl.eBuffType.IncreaseMiss:
                                    battleEffectControl.playEffectIndexPosition(loopBuffData.buffType, BattleEffectControl.eIndexType.unitIndex, loopIndex);
                                    break;
                            }
                            // Each buff entry adds a 0.2 second pause, whatever its type; only
                            // IncreaseMiss plays an effect.
                            yield return new WaitForSeconds(0.2f);
                        }
                        loopIndex++;
                    }
                }
                {
                    int loopIndex = 0;
                    while (loopIndex < playerMaxNum + enemyCount)
                    {
                        foreach (var loopDebuffData in turnActionD.debuffStatusInfo.unitDataList[loopIndex].buffDataList)
                        {
                            switch (loopDebuffData.buffType)
                            {
                                case BattleControl.eBuffType.DecreaseMiss:
                                    battleEffectControl.playEffectIndexPosition(loopDebuffData.buffType, BattleEffectControl.eIndexType.unitIndex, loopIndex);
                                    // A DecreaseMiss entry waits twice, for 0.4 seconds in total.
                                    yield return new WaitForSeconds(0.2f);
                                    break;
                            }
                            yield return new WaitForSeconds(0.2f);
                        }
                        loopIndex++;
                    }
                }
                updateBuffIconDisplay();
                // Animate Other Buff
                foreach (var loopAfDList in turnActionD.turnAffectInfo.affectDataList)
                {
                    switch (loopAfDList.affectOptionalActionType)
                    {
                        // Self-destruct plays on every target, and then refreshes this enemy's HP,
                        // since the action also changes it.
                        case BattleControl.eActionType.SelfDestract:
                            foreach (int loopUnitIndex in loopAfDList.affectTargetIndex)
                            {
                                battleEffectControl.playEffectIndexPositionActionType(loopAfDList.affectOptionalActionType, BattleEffectControl.eIndexType.unitIndex, loopUnitIndex);
                                do
                                {
                                    yield return null;
                                }
                                while (battleEffectControl.IsAnimetion);
                            }
                            enemyLabel[thisEnemyIndex].UpdateHitpoint(battleControl.GetUnitCurrentHp(thisUnitIndex), true);
                            break;
                        case BattleControl.eActionType.RecoveryPoison:
                        case BattleControl.eActionType.RecoveryPalsy:
                        case BattleControl.eActionType.RecoveryAll:
                            foreach (int loopUnitIndex in loopAfDList.affectTargetIndex)
                            {
                                battleEffectControl.playEffectIndexPositionActionType(loopAfDList.affectOptionalActionType, BattleEffectControl.eIndexType.unitIndex, loopUnitIndex);
                                do
                                {
                                    yield return null;
                                }
                                while (battleEffectControl.IsAnimetion);
                            }
                            break;
                    }
                }
                {
                    List<int> attackTarget = new List<int>();
                    for (check_intI = 0; check_intI < playerMaxNum; check_intI++)
                    {
                        if (battleControl.turnHpAffects.attacks[check_intI] != -1)
                        {
                            attackTarget.Add(check_intI);
                        }
                    }
                    // An attack value of -1 means the character was not hit. Removed characters
                    // are skipped, and hits are spaced 0.3 seconds apart with a damage sound each.
                    for (int loopI = 0; loopI < ConstantValue.Quest.PlayerMaxNum; loopI++)
                    {
                        if (battleControl.turnHpAffects.attacks[loopI] != -1 && !battleControl.IsRemovedUnit(loopI))
                        {
                            battleEffectControl.PlayEnemyAttackEffect(loopI);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_43_Damage_ToParty");
                            charaLabel[loopI].DispDiffHp(true, battleControl.turnHpAffects.attacks[loopI]);
                            charaLabel[loopI].UpdateHitpoint(battleControl.GetUnitCurrentHp(loopI), true);
                            yield return new WaitForSeconds(0.3f);
                        }
                    }
                }
                // Yields at least once, then repeats until no character label is still animating.
                bool animCheck = true;
                while (animCheck)
                {
                    animCheck = false;
                    for (int i = 0; i < ConstantValue.Quest.PlayerMaxNum; i++)
                    {
                        animCheck |= charaLabel[i].IsAnimation;
                    }
                    yield return null;
                }
                yield return StartCoroutine(enemyTurnExitProc());
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    /// <summary>
    /// Recolours the turn-order icons, then redraws each label's buff icons from the current field
    /// data, using unit index playerMaxNum + k for enemy k.
    /// </summary>
    public void updateBuffIconDisplay()
    {
        this.battleControl.GetTurnOrderControl().SetIconColor();
        for (int index = 0; index < this.playerMaxNum; ++index)
            this.charaLabel[index].UpdateBuffIcon(this.battleControl.GetFieldData(), index);
        for (int index = 0; index < this.enemyCount; ++index)
            this.enemyLabel[index].UpdateBuffIcon(this.battleControl.GetFieldData(), this.playerMaxNum + index);
    }

    private bool checkDratania(int[] diceNum)
    {
        int num = diceNum[0];
        for (int index = 0; index < diceNum.Length; ++index)
        {
            if (num != diceNum[index])
                return false;
        }
        return true;
    }

    /// <summary>
    /// Enemies are checked first, so a wipe on both sides counts as a win. Both checks also fade or
    /// mark dead units and remove them from the turn order, so the character check runs only when
    /// some enemy is still alive.
    /// </summary>
    private void CheckBattleEnd()
    {
        if (this.CheckEnemyDecrement())
        {
            this.userControls = false;
            this.phaseStatus = BossPhase.ePhaseStatus.BossPhaseWon;
            this.mainState = BossPhase.BossPhaseMainState.endPhaseWon;
            UnityEngine.Debug.Log((object)("BossPhase::IEEnemyAttackAnimation() phaseStatus:" + (object)Enum.GetName(typeof(BossPhase.ePhaseStatus), (object)this.phaseStatus)));
            this.bossPhoton.SetBossPhaseWon();
        }
        else if (this.CheckCharaDecrement())
        {
            this.userControls = false;
            this.phaseStatus = BossPhase.ePhaseStatus.BossPhaseLost;
            this.mainState = BossPhase.BossPhaseMainState.endPhaseLose;
            UnityEngine.Debug.Log((object)("BossPhase::IEEnemyAttackAnimation() phaseStatus:" + (object)Enum.GetName(typeof(BossPhase.ePhaseStatus), (object)this.phaseStatus)));
            this.bossPhoton.SetBossPhaseLost();
        }
    }

    /// <summary>
    /// When diceFlag is false, as for skills, diceNum is null and the dice block is skipped; the
    /// turn data is applied directly. Otherwise the dice animation plays, each die's actions are
    /// listed and counted, and the dice info is shown before the turn data is applied.
    /// </summary>
    public IEnumerator CharaTurnMove(int charaNum, int[] diceNum, float diceLength, bool diceFlag, BattleControl.TurnActionData turnData, bool[] CLAPflag)
    {
        bool drataniaCheck = true;
        bool missFlag = false;
        int missCnt = 0;
        if (diceFlag)
        {
            diceShoot.PlayDiceAnimation(charaNum, diceNum, diceLength);
            // The roll sound is delayed half a second by calling the method by name.
            Invoke("playInvokeDiceSound", 0.5f);
            while (diceShoot.isDiceAnimation)
            {
                yield return null;
            }
            string[][] texts = new string[diceNum.Length][];
            int workLen = 0;
            for (int i = 0; i < diceNum.Length; i++)
            {
                // A single die never counts as a dratania, so at least two matching dice are needed
                // for the dratania effect.
                if (diceNum[0] != diceNum[i] || diceNum.Length == 1)
                {
                    drataniaCheck = false;
                }
                // Die values are 1-based, so a roll of 3 reads numbers[2]. missCnt counts Miss
                // actions over all dice.
                workLen = battleControl.charaStatuses[charaNum].diceStatus.numbers[diceNum[i] - 1].actions.Length;
                texts[i] = new string[workLen];

                for (int j = 0; j < workLen; j++)
                {
                    texts[i][j] = battleControl.charaStatuses[charaNum].diceStatus.numbers[diceNum[i] - 1].actions[j].actionName + " ";
                    PlayDiceSound(battleControl.charaStatuses[charaNum].diceStatus.numbers[diceNum[i] - 1].actions[j].actionTypeId);
                    if (battleControl.charaStatuses[charaNum].diceStatus.numbers[diceNum[i] - 1].actions[j].actionTypeId == DungeonMultiData.eBattleAction.Miss)
                    {
                        missFlag = true;
                        missCnt++;
                    }
                }
            }
            diceInfoControl.ShowAffectDiceInfo(diceNum, texts, CLAPflag,missFlag);
            if (drataniaCheck)
            {
                battleEffectControl.StartDrataniaLogoEffect(missFlag);
                yield return new WaitForSeconds(1f);
            }
            // When every die shows a Miss and there is no dratania, there is an extra 0.7 second
            // pause. For example, two dice with one Miss each gives missCnt 2, which equals the
            // dice count.
            if (!drataniaCheck && missFlag && diceNum.Length == missCnt)
            {
                yield return new WaitForSeconds(0.7f);
            }
        }
        battleControl.ConvertInputToFieldDataBuff(turnData.buffStatusInfo);
        // The miss-dratania conversion is applied after the buffs and before AffectFieldData, so the
        // changed affect info takes part in this turn's calculation.
        if (drataniaCheck && missFlag)
        {
            battleControl.ConvertMissDrataniaFlag(turnData.turnAffectInfo, charaNum);
        }

        yield return null;
        battleControl.AffectFieldData(turnData);
        yield return null;

        // Started rather than awaited, so this coroutine ends as soon as the animation starts.
        StartCoroutine(IECharaAttackAnimation(charaNum, diceFlag, battleControl.turnHpAffects, turnData));
    }

    private void playInvokeDiceSound()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_29_DiceRoll");
    }
    /// <summary>
    /// The listed action types share one sound, which is started again only after the previous one
    /// has finished, so rolling several dice does not stack copies.
    /// </summary>
    private void PlayDiceSound(DungeonMultiData.eBattleAction argsBattleAction)
    {
        switch (argsBattleAction)
        {
            case DungeonMultiData.eBattleAction.Attack:
            case DungeonMultiData.eBattleAction.Defense:
            case DungeonMultiData.eBattleAction.Heal:
            case DungeonMultiData.eBattleAction.AttackAll:
            case DungeonMultiData.eBattleAction.HealAll:
            case DungeonMultiData.eBattleAction.RiseAgility:
            case DungeonMultiData.eBattleAction.RiseAgilityAll:
            case DungeonMultiData.eBattleAction.DefenseAll:
                if (null == diceMultiSE)
                {
                    this.diceMultiSE = SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_36_Dice_Heal");
                }
                else if (!diceMultiSE.isPlaying)
                {
                    this.diceMultiSE = SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_36_Dice_Heal");
                }
                break;
        }
    }
    /// <summary>
    /// Plays a character turn: heals, self-destruct, attacks on enemies, buff and debuff effects,
    /// and recoveries. It then removes dead units, checks battle end, clears the dice, re-sorts the
    /// turn order when dice were thrown, syncs the phase, and after one second reopens the slot
    /// scan.
    /// </summary>
    private IEnumerator IECharaAttackAnimation(int charaIndex, bool diceFlag, BattleControl.TurnHpAffects turnHpAffect, BattleControl.TurnActionData turnActionD)
    {
        bool enableHeal = false;
        for (int playerCnt = 0; playerCnt < playerMaxNum; playerCnt++)
        {
            if (turnHpAffect.heals[playerCnt] != -1)
            {
                charaLabel[playerCnt].DispDiffHp(false, turnHpAffect.heals[playerCnt]);
                charaLabel[playerCnt].UpdateHitpoint(battleControl.GetUnitCurrentHp(playerCnt), true);
                battleEffectControl.playEffectIndexPositionActionType(BattleControl.eActionType.Regeneration, BattleEffectControl.eIndexType.charaIndex, playerCnt);
                enableHeal = true;
            }
        }
        if (enableHeal)
        {
            yield return new WaitForSeconds(1);
        }
        List<int> attackTarget = new List<int>();
        for (int i = 0; i < enemyCount; i++)
        {
            if (turnHpAffect.attacks[playerMaxNum + i] != -1)
            {
                attackTarget.Add(playerMaxNum + i);
            }
        }
        // Self-destruct shows the HP change on the acting character and suppresses the normal
        // attack effect and sound on each enemy hit.
        bool selfDestructFlag = false;
        foreach (var loopAfDList in turnActionD.turnAffectInfo.affectDataList)
        {
            switch (loopAfDList.affectOptionalActionType)
            {
                case BattleControl.eActionType.SelfDestract:
                    foreach (int loopUnitIndex in loopAfDList.affectTargetIndex)
                    {
                        battleEffectControl.playEffectIndexPositionActionType(loopAfDList.affectOptionalActionType, BattleEffectControl.eIndexType.unitIndex, loopUnitIndex);
                        do
                        {
                            yield return null;
                        }
                        while (battleEffectControl.IsAnimetion);
                    }
                    charaLabel[charaIndex].DispDiffHp(true, loopAfDList.affectValue);
                    charaLabel[charaIndex].UpdateHitpoint(battleControl.GetUnitCurrentHp(charaIndex), true);
                    selfDestructFlag = true;
                    break;
            }
        }
        int[] targets = attackTarget.ToArray();
        int enemyIndex = 0;
        // Attack targets are unit indexes; subtracting playerMaxNum gives the enemyLabel index.
        for (int index = 0; index < targets.Length; index++)
        {
            enemyIndex = targets[index] - playerMaxNum;
            if (!battleControl.IsRemovedUnit(targets[index]))
            {
                if (!selfDestructFlag)
                {
                    battleEffectControl.PlayCharaAttackEffect(enemyIndex);
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_34_Dice_Attack");
                }
                enemyLabel[enemyIndex].DispDiffHp(true, battleControl.turnHpAffects.attacks[targets[index]]);
                enemyLabel[enemyIndex].UpdateHitpoint(battleControl.GetUnitCurrentHp(targets[index]), true);
            }
        }
        bool animCheck = true;
        while (animCheck)
        {
            animCheck = false;
            for (int index = 0; index < targets.Length; index++)
            {
                animCheck |= enemyLabel[targets[index] - playerMaxNum].IsAnimation;
            }
            yield return null;
        }
        {
            int loopIndex = 0;
            while (loopIndex < playerMaxNum + enemyCount)
            {
                foreach (var loopBuffData in turnActionD.buffStatusInfo.unitDataList[loopIndex].buffDataList)
                {
                    switch (loopBuffData.buffType)
                    {
                        case BattleControl.eBuffType.IncreaseMiss:
                            battleEffectControl.playEffectIndexPosition(loopBuffData.buffType, BattleEffectControl.eIndexType.unitIndex, loopIndex);
                            break;
                    }
                    yield return new WaitForSeconds(0.2f);
                }
                loopIndex++;
            }
        }
        {
            int loopIndex = 0;
            while (loopIndex < playerMaxNum + enemyCount)
            {
                foreach (var loopDebuffData in turnActionD.debuffStatusInfo.unitDataList[loopIndex].buffDataList)
                {
                    switch (loopDebuffData.buffType)
                    {
                        case BattleControl.eBuffType.DecreaseMiss:
                            battleEffectControl.playEffectIndexPosition(loopDebuffData.buffType, BattleEffectControl.eIndexType.unitIndex, loopIndex);
                            break;
                    }
                    yield return new WaitForSeconds(0.2f);
                }
                loopIndex++;
            }
        }
        foreach (var loopAfDList in turnActionD.turnAffectInfo.affectDataList)
        {
            switch (loopAfDList.affectOptionalActionType)
            {
                case BattleControl.eActionType.RecoveryPoison:
                case BattleControl.eActionType.RecoveryPalsy:
                case BattleControl.eActionType.RecoveryAll:
                    foreach (int loopUnitIndex in loopAfDList.affectTargetIndex)
                    {
                        battleEffectControl.playEffectIndexPositionActionType(loopAfDList.affectOptionalActionType, BattleEffectControl.eIndexType.unitIndex, loopUnitIndex);
                        do
                        {
                            yield return null;
                        }
                        while (battleEffectControl.IsAnimetion);
                    }
                    break;
            }
        }
        yield return StartCoroutine(RefreshTurnOrderCtrl());
        CheckBattleEnd();
        diceShoot.DestoryDiceObjects();
        // Only dice turns re-sort the turn order here; skill turns, which pass false, keep it
        // unchanged.
        if (diceFlag)
        {
            diceInfoControl.RemoveAllDiceInfoDisp();
            while (!battleControl.GetEnableTurnOrderSort())
            {
                yield return null;
            }
            battleControl.UpdateTurnOrder();
            while (!battleControl.GetEnableTurnOrderSort())
            {
                yield return null;
            }
        }
        updateBuffIconDisplay();
        bossPhoton.PhaseSyncSet(userPId);
        yield return new WaitForSeconds(1.0f);
        // Cleared last, so updateDisplayDatas resumes only after the sync and the one second
        // pause.
        userControls = false;
    }

    /// <summary>
    /// Removes each dead unit in unit order and waits for the turn order to finish sorting before
    /// checking the next.
    /// </summary>
    private IEnumerator RefreshTurnOrderCtrl()
    {
        var tmpTOC = battleControl.GetTurnOrderControl();
        for (int loopIndex = 0; loopIndex < playerMaxNum + enemyCount; loopIndex++)
        {
            if (false == battleControl.CheckUnitAlive(loopIndex))
            {
                battleControl.RemoveUnit(loopIndex);
                while (tmpTOC.IsSorting)
                {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Shared end of every enemy turn: dead units are removed, battle end is checked, icons are
    /// refreshed, the turn order is re-sorted, and the phase is synced before the slot scan
    /// reopens.
    /// </summary>
    private IEnumerator enemyTurnExitProc()
    {
        yield return StartCoroutine(RefreshTurnOrderCtrl());
        CheckBattleEnd();
        updateBuffIconDisplay();
        while (!battleControl.GetEnableTurnOrderSort())
        {
            yield return null;
        }
        battleControl.UpdateTurnOrder();
        while (!battleControl.GetEnableTurnOrderSort())
        {
            yield return null;
        }
        bossPhoton.PhaseSyncSet(userPId);
        userControls = false;
    }

    /// <summary>
    /// Marks each dead character on its label. It removes the unit only when the turn order's
    /// IsAliveCheckChara returns false. It returns true only when every character slot is dead; for
    /// example, 4 dead out of 4.
    /// </summary>
    private bool CheckCharaDecrement()
    {
        bool flag = false;
        int num = 0;
        for (int index = 0; index < this.playerMaxNum; ++index)
        {
            if (!this.battleControl.CheckUnitAlive(index))
            {
                TurnOrderControl turnOrderControl = this.battleControl.GetTurnOrderControl();
                if (!turnOrderControl.IsAliveCheckChara(index))
                    this.battleControl.RemoveUnit(index);
                this.charaLabel[index].SetCharaAlive(false);
                ++num;
            }
        }
        UnityEngine.Debug.Log((object)("BossPhase::CharaDecrement() decCharaCnt:" + (object)num));
        if (this.playerMaxNum == num)
            flag = true;
        return flag;
    }

    /// <summary>
    /// Stops targeting, fades out each dead enemy, and removes it under the same turn-order
    /// condition. It returns true only when the dead count equals enemyCount.
    /// </summary>
    private bool CheckEnemyDecrement()
    {
        bool flag = false;
        int num = 0;
        for (int index = 0; index < this.enemyCount; ++index)
        {
            if (!this.battleControl.CheckUnitAlive(this.playerMaxNum + index))
            {
                this.enemyLabel[index].TargetAnimationStop();
                this.enemyLabel[index].FadeOutAnimationStart();
                TurnOrderControl turnOrderControl = this.battleControl.GetTurnOrderControl();
                if (!turnOrderControl.IsAliveCheckChara(this.playerMaxNum + index))
                    this.battleControl.RemoveUnit(this.playerMaxNum + index);
                ++num;
            }
        }
        UnityEngine.Debug.Log((object)("BossPhase::EnemyDecrement() decEnemyCnt:" + (object)num + ", enemyCount:" + (object)this.enemyCount));
        if (this.enemyCount == num)
            flag = true;
        return flag;
    }

    /// <summary>
    /// Maps Skill1, Skill2 and Ougi to skill slots 0, 1 and 2; None stays 0. The countdown is
    /// paused until the skill animation finishes, and the network is sent the acting unit and the
    /// selected enemy.
    /// </summary>
    public void OnSkillOugi(BossPhase.eBossPhaseSkill skillType)
    {
        this.isSkillRunning = true;
        UnityEngine.Debug.Log((object)("BossPhase::OnSkillOugi() skillType:" + (object)skillType));
        this.diceShoot.PauseLimitCountDown(true);
        int argsUsedSkill = 0;
        switch (skillType)
        {
            case BossPhase.eBossPhaseSkill.Skill1:
                argsUsedSkill = 0;
                break;
            case BossPhase.eBossPhaseSkill.Skill2:
                argsUsedSkill = 1;
                break;
            case BossPhase.eBossPhaseSkill.Ougi:
                argsUsedSkill = 2;
                break;
        }
        this.bossPhoton.UseSkillOugi(argsUsedSkill, this.nextChara, this.SelectEnemy());
    }


    /// <summary>
    /// Marks the skill slot as used before the animation starts. In tutorial mode the one-shot
    /// tutorial operation is set again.
    /// </summary>
    public void UseSkillAnimation(int useSkill, int useChara, BattleControl.TurnActionData turnActionData)
    {
        UnityEngine.Debug.Log((object)("BossPhase::UseSkillAnimation() useSkill:" + (object)useSkill));
        this.battleControl.charaStatuses[useChara].skillUsed[useSkill] = true;
        this.StartCoroutine(IEUseSkillAnimation(useSkill, useChara, turnActionData));
        if (this.turorialOperationOnceFlag)
            this.userOpeCtrl.setUserOperationEnable(userOperationType.tutorialOperationOnce, this.charaLabel);
    }
    /// <summary>
    /// The cut-in plays only when the effect option is on. Skills 0 and 1 show for at least three
    /// seconds and can then be skipped; skill 2 plays to the end. Either way, the turn is then
    /// resolved without dice and the countdown resumes.
    /// </summary>
    private IEnumerator IEUseSkillAnimation(int useSkill, int useChara, BattleControl.TurnActionData turnActionData)
    {
        yield return new WaitForSeconds(0.4f);
        if (ConstantValue.Menu.Option.ON == SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.EffectSetting)
        {
            GameObject cutinObject = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Quest/Window/Dungeon/BossPhase/CutInDisp");
            cutinObject.transform.SetParent(GameObject.Find("SubPanelRoot").transform, false);
            CutInControl cutInControl = cutinObject.GetComponent<CutInControl>();
            CutInSkipCtrl cutInSkipCtrl = cutinObject.transform.Find("Background").GetComponent<CutInSkipCtrl>();
            string voiceID = string.Empty;
            string imageID = string.Empty;
            string name = string.Empty;
            if (useSkill < 2)
            {
                switch (useSkill)
                {
                    case 0:
                        voiceID = battleControl.charaStatuses[useChara].skill1SoundId;
                        name = battleControl.charaStatuses[useChara].skills[0].name;
                        break;
                    case 1:
                        voiceID = battleControl.charaStatuses[useChara].skill2SoundId;
                        name = battleControl.charaStatuses[useChara].skills[1].name;
                        break;
                }
                imageID = battleControl.charaStatuses[useChara].image4;
                cutInControl.PlayCutInSkill(imageID, voiceID, name);
                yield return new WaitForSeconds(3.0f);
                while (cutInControl.IsCutInPlaying && !cutInSkipCtrl.GetSkipFlag())
                {
                    yield return null;
                }
                if (cutInSkipCtrl.GetSkipFlag())
                {
                    cutInControl.StopAllCoroutines();
                }
                UnityEngine.Object.Destroy(cutinObject);
            }
            else
            {
                voiceID = battleControl.charaStatuses[useChara].skill3SoundId;
                imageID = battleControl.charaStatuses[useChara].image1;
                name = battleControl.charaStatuses[useChara].skills[2].name;
                cutInControl.PlayCutInMastery(imageID, voiceID, name);
                while (cutInControl.IsCutInPlaying)
                {
                    yield return null;
                }
                UnityEngine.Object.Destroy(cutinObject);
            }
        }
        StartCoroutine(CharaTurnMove(useChara, null, default(float), false, turnActionData, null));
        this.diceShoot.PauseLimitCountDown(false);
        isSkillRunning = false;
    }

    /// <summary>
    /// A chosen target that is still in the battle wins. Otherwise the enemies are walked from a
    /// random start, and the last one not removed is kept. For example, with 3 enemies, start 1 and
    /// enemy 0 removed, the order 1, 2, 0 gives 2. If every enemy is removed, 0 is returned.
    /// </summary>
    public int SelectEnemy()
    {
        int num1 = 0;
        bool flag = false;
        if (this.targetEnemy != -1 && !this.battleControl.IsRemovedUnit(this.playerMaxNum + this.targetEnemy))
        {
            num1 = this.targetEnemy;
            flag = true;
        }
        if (!flag)
        {
            int num2 = UnityEngine.Random.Range(0, this.enemyCount);
            for (int index = 0; index < this.enemyCount; ++index)
            {
                int num3 = (num2 + index) % this.enemyCount;
                if (!this.battleControl.IsRemovedUnit(this.playerMaxNum + num3))
                    num1 = num3;
            }
        }
        return num1;
    }

    public void AnimSync()
    {
        UnityEngine.Debug.Log((object)"BossPhase::AnimSync() ");
        this.bossPhoton.BossPhaseDataSync(this.userPId);
    }

    /// <summary>
    /// Reads the acting unit again after an update and requests a data sync if the networked object
    /// still exists.
    /// </summary>
    public void UpdateComplete()
    {
        this.nextChara = this.battleControl.GetCurrentTurnUnitId();
        UnityEngine.Debug.Log((object)("BossPhase::UpdateComplete() turn unitID=" + (object)this.nextChara));
        if ((UnityEngine.Object) null == (UnityEngine.Object) this.bossPhoton)
            return;
        this.bossPhoton.BossPhaseDataSync(this.userPId);
    }

    /// <summary>
    /// The range check runs first, so enemy units never index charaStatuses. It is true only for a
    /// character slot owned by this client.
    /// </summary>
    public bool IsPlayerTurn
    {
        get
        {
            bool flag = false;
            if (this.playerMaxNum > this.nextChara && this.battleControl.charaStatuses[this.nextChara].userPId == this.userPId)
                flag = true;
            return flag;
        }
    }

    /// <summary>
    /// Starts from defaultThrowDiceCount; each IncreaseDice buff replaces the count with its value,
    /// so the last one in the list wins.
    /// </summary>
    private int GetIncreaseDiceNumber(int charaIndex)
    {
        BattleControl.FieldData fieldData = this.battleControl.GetFieldData();
        int num = this.defaultThrowDiceCount;
        foreach (BattleControl.FieldData.UnitState.BuffsInfo buffs in fieldData.unitBuffs[charaIndex].buffList)
        {
            switch (buffs.buffType)
            {
                case BattleControl.eBuffType.IncreaseDice:
                    num = buffs.buffValue;
                    break;
                case BattleControl.eBuffType.DecreaseDice:
                    break;
            }
        }
        return num;
    }

    /// <summary>
    /// The countdown stops before the turn check. Only the owner of the acting character throws.
    /// Rolled values are then overridden by diceNumberAssign and a ForceDratania buff, and sent to
    /// every client with the chosen enemy. For example, with assign [6, 6] and three dice, the
    /// result is [6, 6, rolled].
    /// </summary>
    public void ThrowDice(float diceLength)
    {
        UnityEngine.Debug.Log((object)("BossPhase::ThrowDice() diceLength:" + (object)diceLength));
        if (this.questData.questType != eQuestType.single)
            this.diceShoot.StopLimitCountDown();
        if (!this.IsPlayerTurn)
            return;
        int nextChara = this.nextChara;
        int plusDiceCount = GetIncreaseDiceNumber(nextChara);
        int[] diceNum = diceRandomGene.generateDiceNumber(plusDiceCount, this.battleControl.charaStatuses[this.nextChara].potentialLevelId);
        // The flag count adds defaultThrowDiceCount to the buffed count passed to the number
        // generator.
        bool[] cLAPflag = diceRandomGene.generateCLAPflag(nextChara, defaultThrowDiceCount + plusDiceCount);

        bool forceDratania = GetForceDratania(nextChara);
        int num = this.SelectEnemy();
        for (int index = 0; index < diceNum.Length; ++index)
        {
            int num2 = 0;
            if (null != this.diceNumberAssign)
            {
                num2 = this.diceNumberAssign.Length == 0 || this.diceNumberAssign.Length <= index ? 0 : this.diceNumberAssign[index];
            }
            if (num2 != 0)
                diceNum[index] = num2;
            // A ForceDratania buff copies die 0 onto every die. It runs after the forced values, so
            // die 0's final value wins.
            if (forceDratania)
                diceNum[index] = diceNum[0];
        }
        this.bossPhoton.DiceThrow(nextChara, diceNum, diceLength, num, cLAPflag);
    }

    /// <summary>
    /// True as soon as a ForceDratania buff is found on the character.
    /// </summary>
    private bool GetForceDratania(int charaIndex)
    {
        BattleControl.FieldData fieldData = this.battleControl.GetFieldData();
        foreach (BattleControl.FieldData.UnitState.BuffsInfo buffs in fieldData.unitBuffs[charaIndex].buffList)
        {
            if (buffs.buffType == BattleControl.eBuffType.ForceDratania)
                return true;
        }
        return false;
    }

    public void OnClickCharaIcon(TransitionButton transitionButton)
    {
        UnityEngine.Debug.Log((object)("BossPhase::OnClickCharaIcon() diceShoot.IsDiceEnable:" + (object)this.diceShoot.IsDiceEnable + " GetESyncStatus : " + (object)this.bossPhoton.GetESyncStatus(userPId)));
        // Opens the skill popup only while dice can be thrown and the acting character has at
        // least one skill.
        if (!this.diceShoot.IsDiceEnable || 1 > this.battleControl.charaStatuses[this.nextChara].skills.Length)
            return;
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_41_Character_Touch");
        transitionButton.DoTransition();
    }

    /// <summary>
    /// Everybody erase label animation
    /// </summary>
    public void clearAllEnemyLabelTarget()
    {
        // Stops the target animation on every enemy and forgets the chosen target.
        foreach (EnemyLabel enemyLabel in this.enemyLabel)
            enemyLabel.TargetAnimationStop();
        this.targetEnemy = -1;
    }

    /// <summary>
    /// Called from the continue popup; only the master sends the continue request.
    /// </summary>
    private void ExcuteContinue()
    {
        UnityEngine.Debug.Log((object)("BossPhase::ExcuteContinue() client=" + (object)PhotonNetwork.isMasterClient));
        if (!PhotonNetwork.isMasterClient)
            return;
        this.bossPhoton.SndBossPhaseContinue();
    }

    /// <summary>
    /// On other clients it closes the response-wait or give-up popup and requests a sync. On the
    /// master it confirms the continue popup modally. Every client then revives the party.
    /// </summary>
    public void RecieveContinueReq()
    {
        UnityEngine.Debug.Log((object)"BossPhase::RecieveContinueReq()");
        if (!PhotonNetwork.isMasterClient)
        {
            var gameO = GameObject.Find("ResponseWait");
            if ((UnityEngine.Object)null != (UnityEngine.Object)gameO)
            {
                popupModal = false;
                this.responsWaitCloser.ClosePopup = gameO;
                this.responsWaitCloser.DoTransition();
                this.mainState = BossPhase.BossPhaseMainState.DoSync;
            }
            gameO = GameObject.Find("GiveupConfirmPopup");
            if ((UnityEngine.Object)null != (UnityEngine.Object)gameO)
            {
                popupModal = false;
                this.responsWaitCloser.ClosePopup = gameO;
                this.responsWaitCloser.DoTransition();
                this.mainState = BossPhase.BossPhaseMainState.DoSync;
            }
        }
        else
        {
            GameObject continueCheckPopup = GameObject.Find("ContinueCheckPopup");
            if ((UnityEngine.Object)null != (UnityEngine.Object) continueCheckPopup)
            {
                this.popupModal = true;
                SingletonMonoBehaviour<TransitionManager>.Instance.CloseNotification = false;
                continueCheckPopup.transform.GetComponent<TransitionButton>().DoTransition();
            }
        }
        this.StartCoroutine(SetSapphireResurrection());
    }

    /// <summary>
    /// Shows the reset message and revives all characters, then waits for the turn order before
    /// reading the acting unit. HP and alive state are refreshed on every label, the loss flags are
    /// reset so a later loss can trigger again, and the phase is synced once the label animations
    /// end.
    /// </summary>
    private IEnumerator SetSapphireResurrection()
    {
        bossPhaseGameOver.SetBossPhaseMessage(BossPhaseGameOver.eEndType.Reset);
        battleControl.SapphireResurrectionAll();
        while (!battleControl.GetEnableTurnOrderSort())
        {
            yield return null;
        }
        nextChara = battleControl.GetCurrentTurnUnitId();
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/BossPhase/BossPhase_46_Continue");
        for (int i = 0; i < playerMaxNum; i++)
        {
            charaLabel[i].DispDiffHp(false, battleControl.GetUnitCurrentHp(i));
            charaLabel[i].UpdateHitpoint(battleControl.GetUnitCurrentHp(i), true);
            charaLabel[i].SetCharaAlive(true);
        }
        phaseStatus = BossPhase.ePhaseStatus.None;
        isBossPhaseLose = false;
        bool animCheck = true;
        while (animCheck)
        {
            animCheck = false;
            for (int i = 0; i < playerMaxNum; i++)
            {
                animCheck |= charaLabel[i].IsAnimation;
            }
            yield return null;
        }
        bossPhoton.PhaseSyncSet(userPId);
    }
    /// <summary>
    /// The master ends the battle with a failed result, which reaches every client through
    /// TransitionResult; other clients only leave the room.
    /// </summary>
    private void ExcuteGiveup()
    {
        UnityEngine.Debug.Log((object)"BossPhase::ExcuteGiveup() ");
        if (PhotonNetwork.isMasterClient)
        {
            SndBossPhaseEnd(false);
        }
        else
        {
            photonController.photonManager.SendLeaveRoom();
        }
    }

    public int LeaveGuestCount()
    {
        return this.leaveCount;
    }

    /// <summary>
    /// Returns false when pid is in the leave list. For example, with leaveList [7] and leaveCount
    /// 1, pid 7 gives false and pid 3 gives true.
    /// </summary>
    public bool CheckUserAlive(int pid)
    {
        for (int index = 0; index < this.leaveCount; ++index)
        {
            if (this.leaveList[index] == pid)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Closes any open response-wait, give-up or boss popup in that order, waiting for each
    /// transition. Finding the response-wait popup means the master ended the battle, so the away
    /// popup is shown afterwards. The failed result is then posted with zero flags, and multi
    /// quests also pass the other players' UIDs.
    /// </summary>
    private IEnumerator TransitionForGiveup()
    {
        this.mainState = BossPhase.BossPhaseMainState.done;
        UnityEngine.Debug.Log((object)"BossPhase::TransitionForGiveup() ");
        TransitionManager transitionManager = UnityEngine.GameObject.Find("TransitionManager").GetComponent<TransitionManager>();
        GameObject gameO1 = (GameObject)null;
        gameO1 = GameObject.Find("ResponseWait");
        if ((UnityEngine.Object)null != (UnityEngine.Object)gameO1)
        {
            UnityEngine.Debug.Log((object)"BossPhase::TransitionForGiveup() close responseWaitPopup ");
            this.responsWaitCloser.ClosePopup = gameO1;
            this.responsWaitCloser.DoTransition();
            while (transitionManager.IsTransitioning)
                yield return (object)null;
            this.displayAwayPopup = true;
        }
        gameO1 = GameObject.Find("GiveupConfirmPopup");
        if ((UnityEngine.Object)null != (UnityEngine.Object)gameO1)
        {
            this.responsWaitCloser.ClosePopup = gameO1;
            this.responsWaitCloser.DoTransition();
            while (transitionManager.IsTransitioning)
                yield return (object)null;
            this.popupModal = false;
        }
        gameO1 = GameObject.Find("BossPhasePopup");
        if ((UnityEngine.Object)null != (UnityEngine.Object)gameO1)
        {
            gameO1.transform.GetComponent<TransitionButton>().DoTransition();
            while (transitionManager.IsTransitioning)
                yield return (object)null;
        }
        this.loadingPanelController.EnableLoadingIconAndBackground();
        string questCode = this.questStartData.questCode;
        string resultParam = "0";
        string perfectFlag = this.questData.questResultParam.perfectFlag ? "1" : "0";
        string allUserAliveFlag = "0";
        string oneUserAliveFlag = "0";
        string tigersEyeAllGetFlag = this.questData.questResultParam.allTigersEysFlag ? "1" : "0";
        string itemGet = string.Empty;
        string sendUids = string.Empty;
        ServerRequest component = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<ServerRequest>();
        if (this.questData.questType == eQuestType.multi)
        {
            sendUids = this.JoinMultiUids();
            component.PostMultiResultData(questCode, resultParam, itemGet, sendUids, this.dungeonMultiData.IsMaster, perfectFlag, allUserAliveFlag, oneUserAliveFlag, tigersEyeAllGetFlag, new System.Action(this.SuccessQuestFailed), new System.Action<string>(this.FailedQuestFailed));
        }
        else
            component.PostSingleResultData(questCode, resultParam, itemGet, perfectFlag, allUserAliveFlag, oneUserAliveFlag, tigersEyeAllGetFlag, new System.Action(this.SuccessQuestFailed), new System.Action<string>(this.FailedQuestFailed));
    }

    /// <summary>
    /// Joins every result UID except this user's with commas. For example, ids "a", "b", "c" with
    /// self "b" give "a,c".
    /// </summary>
    private string JoinMultiUids()
    {
        int num = 0;
        for (int index = 0; index < this.dungeonMultiData.ResultUids.Length; ++index)
        {
            if (this.userData.Uid != this.dungeonMultiData.ResultUids[index])
                ++num;
        }
        string[] strArray = new string[num];
        int num1 = 0;
        for (int index = 0; index < this.dungeonMultiData.ResultUids.Length; ++index)
        {
            if (this.userData.Uid != this.dungeonMultiData.ResultUids[index])
            {
                strArray[num1] = this.dungeonMultiData.ResultUids[index];
                ++num1;
            }
        }
        return string.Join(",", strArray);
    }

    /// <summary>
    /// After the failed result is stored, it shows the away popup if the master ended the battle,
    /// and the give-up screen otherwise.
    /// </summary>
    private void SuccessQuestFailed()
    {
        this.loadingPanelController.DisableLoadingIconAndBackground(false);
        this.battleEffectControl.DestoryExistObjects();
        if (this.displayAwayPopup)
        {
            this.masterAwayPopupButton.DoTransition();
        }
        else
        {
            this.GiveupTransition.DoTransition();
        }

    }

    /// <summary>
    /// Hides the loading panel and opens the server connection manager's error transition.
    /// </summary>
    private void FailedQuestFailed(string err)
    {
        UnityEngine.Debug.Log((object)("BossPhase::FailedQuestFailed() error=" + err));
        this.loadingPanelController.DisableLoadingIconAndBackground(false);
        TransitionButton component = SingletonMonoBehaviour<ServerConnectionManager>.Instance.GetComponent<TransitionButton>();
        component.DoTransition();
    }

    public void OnClickDiceInfo(bool enable)
    {
        // Only while a character is acting.
        if (!enable || this.playerMaxNum <= this.nextChara)
            return;
        this.diceIntoPouup.DoTransition();
    }

    public void ErasePullEffect()
    {
        battleEffectControl.EnablePullEffect(false);
    }

    public void setTutorialFlags(bool argsForceAliveFlag)
    {
        this.battleControl.SetTutorialForceAlive(argsForceAliveFlag);
    }

    /// <summary>
    /// Zero turns forcing off; any other number forces the first two dice to that value.
    /// </summary>
    public void SetForceDiceNumberTutorial(int number)
    {
        if (number == 0)
            diceNumberAssign = null;
        else
            diceNumberAssign = new int[2]{ number ,number };
    }

    public void setTutorialUserOperation(bool argsOperationOnce)
    {
        if (argsOperationOnce)
        {
            this.turorialOperationOnceFlag = true;
        }
        else
        {
            this.turorialOperationOnceFlag = false;
            if (this.playerMaxNum > this.nextChara)
                this.userOpeCtrl.setUserOperationEnable(userOperationType.tutorialOperationUnLock, this.charaLabel[this.nextChara]);
        }
    }

    public void SetDebugUserCLAPValue(string argsString)
    {
        diceRandomGene.SetDebugCLAPValue(argsString);
    }

    public void SetForceDiceNumberDebug(int[] number)
    {
        this.diceNumberAssign = number;
    }

    /// <summary>
    /// Text that is not an integer leaves the dice count unchanged.
    /// </summary>
    public void SetForceDiceCntDebug(string cnt)
    {
        int result = 0;
        if (int.TryParse(cnt, out result))
        {
            this.defaultThrowDiceCount = result;
        }
    }

    /// <summary>
    /// Ends the battle as cleared at once, with the same UID capture as a normal win.
    /// </summary>
    public void DebugSkipBossPhase()
    {
        UnityEngine.Debug.Log((object)"BossPhase::OnClickSkipButton() ");
        this.dungeonMultiData.ResultUids = this.photonController.GetPlayerUIdList();
        this.SndBossPhaseEnd(true);
    }

    /// <summary>
    /// Shows or hides every child under each character label's CharaInfo/CharaIcon.
    /// </summary>
    public void DebugCharacterStatusDisp(bool enable)
    {
        string str1 = "CharaHorizontal";
        string str2 = "CharaInfo/CharaIcon";
        int childCount = 0;
        GameObject[] gameObjectArray = new GameObject[4];
        childCount = this.transform.Find(str1).childCount;
        for (int index = 0; index < childCount; ++index)
            gameObjectArray[index] = this.transform.Find(str1).GetChild(index).gameObject;
        for (int index1 = 0; index1 < gameObjectArray.Length; ++index1)
        {
            GameObject gameObject2 = gameObjectArray[index1].transform.Find(str2).gameObject;
            childCount = gameObject2.transform.childCount;
            for (int index2 = 0; index2 < childCount; ++index2)
                gameObject2.transform.GetChild(index2).gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Initialize phase
    /// </summary>
    public enum BossPhaseInitState
    {
        /// <summary>
        /// Initialize steps through started, PlayerSyncComplete and PhotonObjectInstantiated to
        /// done; Update acts only in the last two.
        /// </summary>
        started,
        PlayerSyncComplete,
        PhotonObjectInstantiated,
        PhotonRPCSyncronized,
        done,
    }

    /// <summary>
    /// Main Phase
    /// </summary>
    public enum BossPhaseMainState
    {
        DoSync,
        Sync,
        DoUpdate,
        DispYourTurn,
        Update,
        EnemyTurn,
        DoNext,
        endPhaseWon,
        endPhaseLose,
        wait,
        done,
    }

    public class GaugeAnimStatus
    {
        public Image gaugeImg;
        public Text text;
        public int hitpoint;
        public float hpStart;
        public float hpEnd;
        public int attack;
        public int heal;
    }

    /// <summary>
    /// End status
    /// </summary>
    public enum ePhaseStatus
    {
        /// <summary>
        /// None means no end has been reached, and roomLefted delivers a pending result only when
        /// the status is something else.
        /// </summary>
        None,
        BossPhaseWon,
        BossPhaseLost,
        SinglePlay,
    }

    public enum eBossPicturePosision
    {
        /// <summary>
        /// Values start at 1 because they are cast directly from the stage data's position pattern.
        /// Each letter gives one enemy slot's size: s for Little, m for Middle, l for Large.
        /// </summary>
        small = 1,
        middle = 2,
        large = 3,
        ss = 4,
        mm = 5,
        sss = 6,
        sms = 7,
        sls = 8,
        mmm = 9,
        mlm = 10,
    }

    public enum eBossPhaseSkill
    {
        /// <summary>
        /// The order matches the skill slot indexes 0, 1 and 2 used by OnSkillOugi and
        /// IEUseSkillAnimation.
        /// </summary>
        Skill1,
        Skill2,
        Ougi,
        None,
    }
}
