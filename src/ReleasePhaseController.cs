/*
 * Runs a networked minesweeper-style phase in Unity. Start gathers the board UI and registers
 * Photon callbacks. A coroutine then waits on InitState, which other scripts advance, before it
 * enables touch and the countdown. Each panel touch goes to the master client as a "PanelCheck"
 * RPC, and the results come back through UpdateEnemyGauge and UpdateTigersEye. A full gauge, every
 * tiger's eye collected, or a time-up all lead to TerminateReleasePhase, which signals the boss
 * phase through the photon manager. If the room is lost, a host that started as master snapshots
 * the board, switches to offline single play and rebuilds the board from that snapshot; other
 * players get a disconnect popup.
 */
using System.Collections;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using UnityEngine.UI;

public class ReleasePhaseController : MonoBehaviour
{
    /// <summary>
    /// Count of gauge lamps. Once the mine count reaches this value, UpdateEnemyGauge ends the
    /// phase as a failure.
    /// </summary>
    private const int ENEMY_GAUGE_NUM = 6;
    private const int PLAYER_MAX_NUM = 4;				//プレイヤーの最大数　＝　各プレイヤーのアイコンの最大表示数
	/// <summary>
	/// Sizes both tigersEyeIcons and isTigersEyes, and opening this many ends the phase with
	/// success. EndReleasePhase maps eye index i to player i % PLAYER_MAX_NUM and skill slot i /
	/// PLAYER_MAX_NUM, so with 8 eyes each of the 4 player slots owns two eyes.
	/// </summary>
	private static readonly int All_TIGERS_EYE_NUM = 8;	//虎目石の最大数
    private const int TIGERS_EYE_MAX = 2;				//一回の爆弾当たり時（正解時）に開けられる虎目石の数

    /// <summary>
    /// Written only through the MineSweeperObject setter. It is a different field from
    /// mineSweeperObject, which is the one DeleteMineSweeper destroys.
    /// </summary>
    [System.NonSerialized]
    public GameObject mineSweeperObj;			//マインスイーパーのゲームオブジェクト
    [SerializeField]
    public EasyTouch easyTouch;					//easy Touchのインスペクタ
    [SerializeField]
    private GameObject charaIconsHorizontal;	//キャラアイコンの横並びビュー
    [SerializeField]
    private GameObject debugButton;				// releaseフェーズでのデバッグボタン

    /// <summary>
    /// Created in MakeReleaseToBoss. MoveBossPhaseAnim polls its IsMoveStartAnim until the handover
    /// animation finishes.
    /// </summary>
    private ReleaseToBoss releaseToBoss;
    public int playerNum; 			//プレイヤーの数。最大４。フラグモードボタンの数
    [SerializeField]
    private Toggle flagToggle;      // フラグモードをONにするトグル

    //photonComponents
    private PhotonController photonController;          // Photonのコントローラ
    /// <summary>
    /// Set only by ReleasePhaseReady, which is called from outside. The start sequence, OpenPanel,
    /// Update and roomLefted all dereference it, so that call must come before them.
    /// </summary>
    private ReleasePhasePhoton releasePhasePhoton;		// Photon同期するスクリプトsetしてもらう。
	/// <summary>
	/// Taken from the same object as releasePhasePhoton. OpenPanel and ToggleFlag use it to send
	/// PanelCheck RPCs to the master.
	/// </summary>
	private PhotonView releasePhotonView;

	public int playerPId;								//プレイヤー識別子

    //GameComponents
    private GameObject[] charaIcon;         //プレイヤー数だけのアイコンへのゲームオブジェクト
    private GameObject[] enemyGauge;        // 6個の爆弾ランプへのゲームオブジェクト
    private GameObject enemyGaugeRoot;      // 6個の爆弾ランプをぶらさげるゲームオブジェクト
    private Image[] enemyGaugeImage;        // 6個の爆弾ランプのImage

    /// <summary>
    /// Filled in DataInitialize with children named TigersEye0 to TigersEye7. They all start hidden
    /// and are shown one by one by ShowTigersEyeIcon.
    /// </summary>
    private GameObject[] tigersEyeIcons;    //TigersEyeBallが開けた虎目石の数だけ虎目石アイコンを表示
    private GameObject tigersEyeRoot;       //虎目石アイコンのルート
    private CountDownTimer countDownTimer;  //カウントダウンタイマー
    /// <summary>
    /// Rebuilt in MakeTigersEyeIndex as a table of starting offsets chosen by the player count.
    /// </summary>
    private int[] tigersEyeCountIndex;      // プレイヤー識別子
    /// <summary>
    /// One entry per eye slot, reset to all false by MakeTigersEyeIndex. UpdateTigersEye sets
    /// entries in order, and EndReleasePhase reads them to split eyes and skills between players.
    /// </summary>
    private bool[] isTigersEyes;

    public int mineNum;						// 地雷の数　難易度　＝　地雷の数らしい。
    public int tigersEyeNum;				//虎目石の数
    public int dropItemNum;					//虎目石の数　＝　ステージ攻略報酬アイテム数。

    [SerializeField]
    private Sprite lightLimitLamp;      // Limitに近づいている爆弾へのライト

    private const string tigersEyeEffectStarterPath = "ReleasePhase/Prefabs/TigersEyeHomingEffectStarter";	//虎目石獲得演出ホーミングパーティクルのパス
    private GameObject tigersEyeEffectStarterPrefab;		//虎目石獲得演出ホーミングパーティクルのプレハブ

    private HomingStarter tigersEyeEffectStarter;			//虎目石獲得演出ホーミングパーティクルのstarter

    /// <summary>
    /// The next eye slot to fill. It also serves as the success test in UpdateTigersEye and
    /// TerminateReleasePhase.
    /// </summary>
    private int openTigersEyeNum = 0;						//あけた虎目石の数
    /// <summary>
    /// The last mine count received. The perfect result needs it to be zero.
    /// </summary>
    private int openBombNum = 0;							//踏んだ地雷の数

    //Object
	private GameObject releasePhaseStartCount;				//神視点のカウントダウンのオブジェクト
    private GameObject releasePhaseExplode;					//爆発演出のオブジェクト
    private GameObject mineSweeperObject;					//地雷のオブジェクト
    private GameObject countDownTimerObject;				//カウントダウンタイマーのオブジェクト

    //Flag
    private bool isPlayBeep;								//ビープ音の管理

    /// <summary>
    /// Read by On_TouchStart to route a tap to ToggleFlag (true) or OpenPanel (false).
    /// </summary>
    public bool FlagMode { get; set; }		//現在のフラグモード。true:フラグモード false:地雷モード
    
    /// <summary>
    /// Write-only, so that outside code can replace the collected-eye array, for example during a
    /// restore.
    /// </summary>
    public bool[] IsTigersEyes
    {
        set { isTigersEyes = value; }
    }
    //ReleasePhaseの初期化ステート
    public enum releasePhaseInitState
    {
        started,		//初期化始まり
        PhotonObjectInstantiated,	//Photonオブジェクトのインスタンス化完了、
        PhotonRPCSyncronized,		//Photon同期用スクリプト側から同期されている
        done,							//ぜんぶおわり
    }

    public releasePhaseInitState InitState;

    /// <summary>
    /// Filled from photonController.GetLeaveMemberList(0) in multi play.
    /// </summary>
    public int leaveCount;
    private int [] leaveList;

    /// <summary>
    /// Lets the network start-count object register itself, so CreateStartCount won't make a second
    /// one and DeleteMineSweeper can destroy it.
    /// </summary>
    public GameObject ReleasePhaseStartCount
    {
        set { releasePhaseStartCount = value; }
    }

    public GameObject MineSweeperObject
    {
        set { mineSweeperObj = value; }
    }

    /// <summary>
    /// Lets an instantiated timer object register itself here for DeleteMineSweeper.
    /// </summary>
    public GameObject CountDownTimerObject
    {
        set { countDownTimerObject = value; }
    }

    /// <summary>
    /// Picks which ending TerminateWait plays before the boss phase is signalled.
    /// </summary>
    private enum eTermType { Failed, Success, Timeup }

    /// <summary>
    /// Set once the master client is gone, so the error popup in Update runs only once.
    /// </summary>
    private bool shutdownFlag;
    /// <summary>
    /// Set once a room loss has been handled in Update, which keeps that block and the master-loss
    /// block from running again.
    /// </summary>
    private bool dropoutFlag;
    /// <summary>
    /// True while the multi room is live. roomLefted clears it, and Update reacts on the next
    /// frame.
    /// </summary>
    private bool roomAliveFlag;
    /// <summary>
    /// True when this client began as master or in single play. Only such a client may take over
    /// offline after a room loss.
    /// </summary>
    private bool isStartAsMaster;
    TransitionButton errorTransition;
    TransitionButton dropoutTransition;
    TransitionButton masterDropToSingleTransition;
    TransitionButton masterTakeoverPopup;

    /// <summary>
    /// Tells the offline takeover whether the countdown still has to be started.
    /// </summary>
    bool timerStarted;

    // サルベージ用
    bool[] isOpenArraySalvaged;
    /// <summary>
    /// Filled through ref parameters by DoSalvageExec in roomLefted. restorePanels passes them back
    /// to DoRestoreExec when the board is rebuilt.
    /// </summary>
    bool[] isMineArraySalvaged;
    bool[] isFlagArraySalvaged;
    bool[] isTigersEyeArraySalvaged;
    bool[] isItemArraySalvaged;
    int[] mineNumArraySalvaged;
    /// <summary>
    /// Remaining time saved from the timer's MasterTime when the room is lost. A value above zero
    /// overrides the stage limit in InitCountDownTimer.
    /// </summary>
    float currentCountDownTime;

    /// <summary>
    /// Single play always counts as master and multi play asks Photon. Any other quest type yields
    /// false.
    /// </summary>
    public bool IsMaster
    {
        get
        {
            var ret = false;
            switch(questData.questType)
            {
                case eQuestType.single: ret = true; break;          // シングルなら絶対マスター。
                case eQuestType.multi: ret = photonController.IsMasterClient; break;     // マルチならマスタークライアントかどうか。
                default: break;
            }
            return ret;
        }
    }

    /// <summary>
    /// Each access reads DataContainer again. After Update switches questType to single, every
    /// later read sees the new value.
    /// </summary>
    private QuestData questData { get { return SingletonMonoBehaviour<DataContainer>.Instance.questData; } }
    private QuestStartData questStartData { get { return SingletonMonoBehaviour<DataContainer>.Instance.questStartData; } }
    private DungeonMultiData dungeonMultiData { get { return SingletonMonoBehaviour<DataContainer>.Instance.dungeonMultiData; } }

    void Start()
    {
        if ( debugButton != null )		debugButton.SetActive( false );

        SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();

        // Touch stays off until StartCountEndSync or restorePanels turns it on, so nothing can be
        // tapped while the board is still being built.
        Input.multiTouchEnabled = false;
        easyTouch.enable = false;
        timerStarted = false;

        // Every later Photon call goes through this component, so a PhotonController-tagged object
        // must exist in the scene.
        photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>(); // ★PhotonController取ってきてるだけってことで。

        mineNum = questStartData.bombCount;                                                     // 難易度は爆弾の数ってことで
        dropItemNum = questStartData.rewardItemCount;                                           //虎目石の数はアイテム報酬の数、で
        // Because of Mathf.Max, tigersEyeNum is never below All_TIGERS_EYE_NUM.
        tigersEyeNum = Mathf.Max(questStartData.tigereyeCount, All_TIGERS_EYE_NUM);

        tigersEyeEffectStarterPrefab =
                    SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(tigersEyeEffectStarterPath,
                    Vector3.zero, Quaternion.identity);                 //虎目石獲得演出ホーミングパーティクルのプレハブの生成
        // One effect object is reused for every eye. UpdateTigersEye moves it to the opened panel
        // before each homing effect starts.
        tigersEyeEffectStarter = tigersEyeEffectStarterPrefab.GetComponent<HomingStarter>();        //HomingStarterの取得

        // Must be set before the coroutine starts, because its first loop spins while the state is
        // still started.
        InitState = releasePhaseInitState.started;					//ReleasePhase初期化始めて
        StartCoroutine(releasePhaseStartSequence());	//releasePhase始まり
    }

    /// <summary>
    /// releasePhase初期化進行管理
    /// </summary>
    private IEnumerator releasePhaseStartSequence()
    {

        //1. Get the Game Components
        DataInitialize();
        // Builds the network objects only on the master, and only while no releasePhasePhoton is
        // registered yet.
        MakeReleasePhase();

        // External code advances this state once the Photon objects exist.
        while( InitState == releasePhaseInitState.started )		//初期化ステートの更新を待つ。
        {
            yield return null;
        }

        // A restore rebuilds the saved board and resumes the timer directly. It skips the fade and
        // countdown, and InitState stays short of done.
        if( releasePhasePhoton.DoRestore )
        {
            restorePanels();
            yield break;
        }
        else
        {
            // Builds the board on the synchronizing script. The loop below then waits for that
            // script to move the state on.
            releasePhasePhoton.MakePanels();						//マインスイーパの地盤作成。
        }

        while( InitState == releasePhaseInitState.PhotonObjectInstantiated )		//マインスイーパ生成完了を待つ
        {
            yield return null;
        }

        easyTouch.enable = false;
        //init done

        //ステージオブジェクトアニメ開始まで待つ
        Animation anime = GetComponent<Animation>();
        // Holds until the stage animation on this object stops playing.
        yield return new WaitWhile( () => anime.isPlaying );

        //UI off
        FadeManager.Instance.StartFadeIn( 0.5f );
        yield return new WaitWhile( () => FadeManager.Instance.isFadeOut );

        // A tutorialProgress of -1 uses the shared start-count object. Otherwise the countdown
        // starts here as soon as InitCountDownTimer has supplied the timer.
        if ( SingletonMonoBehaviour<ClientPrefs>.Instance.tutorialProgress == -1 )
        {
            CreateStartCount();
        }
        else
        {
            // countDownTimer is assigned only in InitCountDownTimer, which is called when the
            // timer object arrives.
            while( countDownTimer == null )
            {
                yield return null;
            }

            StartCountEndSync();
        }

        InitState = releasePhaseInitState.done;
        yield break;
    }


    private void DataInitialize()
    {
        // Always sets up four icons no matter what playerNum is. charaIconsHorizontal needs at
        // least four children, and CharaStatuses needs at least four entries.
        charaIcon = new GameObject[PLAYER_MAX_NUM];
        var header = transform.Find( "Header" );

        //ボード上のキャラアイコン取得
        for( int i = 0; i < PLAYER_MAX_NUM; i++ )
        {
            charaIcon[ i ] = charaIconsHorizontal.transform.GetChild( i ).gameObject;
            var tex2 = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(dungeonMultiData.CharaStatuses[i].image2);
            charaIcon[ i ].transform.Find( "Mask/Icon" ).GetComponent<Image>().sprite = tex2;
        }
        //虎目石アイコン
        var frontPanelRoot = GameObject.FindWithTag("SubCanvas").transform.Find("SubPanelRoot");
        tigersEyeIcons = new GameObject[All_TIGERS_EYE_NUM];
        tigersEyeRoot = transform.Find( "TigersEyeHorizontal" ).gameObject;
		// SetParent with false keeps the local values. Restoring the old localPosition gives the
		// root the same offset under SubPanelRoot as it had under this object.
		var position = tigersEyeRoot.transform.localPosition;	// 親の付け替え前の位置を保持

        // After this move the root is no longer a child of this object, which is why OnDestroy
        // destroys it explicitly.
        tigersEyeRoot.transform.SetParent(frontPanelRoot, false);
		tigersEyeRoot.transform.localPosition = position;

		for( int i = 0; i < All_TIGERS_EYE_NUM; i++ )
        {
            var eyeIcon = tigersEyeRoot.transform.Find("TigersEye" + i);
            eyeIcon.gameObject.SetActive ( false );
            tigersEyeIcons[i] = eyeIcon.gameObject;
        }
        //爆弾ゲージ
        enemyGauge = new GameObject[ ENEMY_GAUGE_NUM ];
        enemyGaugeImage = new Image[ ENEMY_GAUGE_NUM ];
        enemyGaugeRoot = header.Find( "EnemyGaugeHorizontal" ).gameObject;
        for( int i = 0; i < ENEMY_GAUGE_NUM; i++ )
        {
            var gauge = enemyGaugeRoot.transform.Find( "Gauge" + i );
            enemyGaugeImage[i] = gauge.GetComponent<Image>();
            // Each of the six gauge slots gets its own lamp instance, hidden until
            // UpdateEnemyGauge lights it.
            enemyGauge[i] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("ReleasePhase/Prefabs/EnemyGaugeLamp");
            enemyGauge[ i ].SetActive( false );
            enemyGauge[ i ].transform.SetParent( gauge, false );
        }

        if (photonController != null && photonController.photonManager != null) {
            photonController.photonManager.SetCallbackLeaveRoom( photonManager_LeaveRoomCallback );
        }

        // Four popup transitions are added at runtime. The first three use TransitionPopup and the
        // takeover one uses OpenPopup; Update picks one depending on how the connection was lost.
        this.errorTransition = gameObject.AddComponent<TransitionButton>();
        this.errorTransition.TransitionMode = TransitionMode.TransitionPopup;
        this.errorTransition.Path = "Photon/MasterDropoutPopup";
        this.dropoutTransition = gameObject.AddComponent<TransitionButton>();
        this.dropoutTransition.TransitionMode = TransitionMode.TransitionPopup;
        this.dropoutTransition.Path = "Photon/PhotonDisconnectPopup";
        this.masterDropToSingleTransition = gameObject.AddComponent<TransitionButton>();
        this.masterDropToSingleTransition.TransitionMode = TransitionMode.TransitionPopup;
        this.masterDropToSingleTransition.Path = "Photon/MasterDropToSinglePopup";
        this.masterTakeoverPopup = gameObject.AddComponent<TransitionButton> ();
        this.masterTakeoverPopup.TransitionMode = TransitionMode.OpenPopup;
        this.masterTakeoverPopup.Path = "Photon/MasterTakeoverPopup";

        this.shutdownFlag = false;
        this.dropoutFlag = false;
        this.roomAliveFlag = false;
        this.isStartAsMaster = false;

        this.leaveCount = 0;

        // Records the quest type from the start, because Update may later change questType to
        // single during an offline takeover.
        questData.startQuestType = questData.questType;
        switch (questData.questType) {
            case eQuestType.single:
                this.playerNum = 1;
                this.isStartAsMaster = true;
                // In single play, SetInitializedReleasePhase is deferred until the photon manager
                // is created by the offline connect.
                photonController.SetPhotonManagerCreatEvent(SetInitializedReleasePhase);
                photonController.SetOfflineMode(true);
                photonController.SetRoomMaster(true);
                photonController.Connect();
                break;

            case eQuestType.multi:
                // Multi play takes the player count from the synced player id list and initializes
                // right away, because the room already exists.
                this.playerNum = dungeonMultiData.PlayerPIds.Length;
                leaveCount = photonController.GetLeaveMemberList(0);
                if (leaveCount > 0)
                {
                    leaveList = new int[leaveCount];
                    for (int i = 0; i < leaveCount; i++)
                    {
                        leaveList[i] = photonController.GetLeaveMemberList(i - 1);
                    }
                }
                photonController.photonManager.SyncMoveCompReleasePhase();
                SetInitializedReleasePhase ();
                this.roomAliveFlag = true;
                // Registers roomLefted so a room loss can trigger salvage.
                photonController.SetRoomLeftedEvent (roomLefted);

                if (photonController.IsMasterClient) {
                    this.isStartAsMaster = true;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Forwards to the synchronizing script instead of starting the timer here.
    /// </summary>
    public void StartCountEnd()
    {
        releasePhasePhoton.StartCountEnd();
    }

    /// <summary>
    /// Turns on everything the round needs: the UI block is lifted, the timer and BGM start, and
    /// touch input is enabled. timerStarted records that this has happened.
    /// </summary>
    public void StartCountEndSync()
    {
        FadeManager.Instance.EnableUIBlock(false);
        countDownTimer.StartTimer();

        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(
            "BGM/ReleaseStage", true, 0.3f, 0.3f
            );
        // Both the component's enabled flag and EasyTouch's own enable flag are set, because both
        // were off.
        easyTouch.enabled = true;
        easyTouch.enable = true;

        this.timerStarted = true;
    }

    /// <summary>
    /// Registered with the photon manager in DataInitialize, and it only logs the leaving id.
    /// </summary>
    private void photonManager_LeaveRoomCallback( int pid ) {
        Debug.Log( "ReleasePhaseController::LeaveRoomCallback() leave id=" + pid );
    }



    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("ReleasePhaseController::OnApplicationPause() pauseStatus:" + pauseStatus);

        if (pauseStatus)
        {
            Debug.Log("ReleasePhaseController::OnApplicationPause() applicationWillResignActive or onPause");
        }
        else
        {
            Debug.Log("ReleasePhaseController::OnApplicationPause() applicationDidBecomeActive or onResume");
            // When a single-play session resumes without a room, this repeats the offline
            // connection setup from DataInitialize, so SetInitializedReleasePhase runs again once
            // the manager exists.
            if ( questData.questType == eQuestType.single && !photonController.InRoom )
            {
                photonController.SetPhotonManagerCreatEvent( SetInitializedReleasePhase );
                photonController.SetOfflineMode( true );
                photonController.SetRoomMaster( true );
                photonController.Connect();
            }
        }
    }

    /// <summary>
    /// プレイヤー数分のtigersEyeCountIndexを作る
    /// </summary>
    private void MakeTigersEyeIndex()
    {
        //fixedUpdateではなくここで判定しているのはrpc同期ずれのため
        Debug.Log( "ReleasePhaseController::MakeTigersEyeIndex() " );
        // The array is first sized to the player count, and that length selects the offset table.
        // For example, 3 players give {0, 4, 6}. Any length outside 1 to 4 keeps the zero-filled
        // array and logs the value.
        tigersEyeCountIndex = new int[ dungeonMultiData.PlayerPIds.Length ];
        // Starts a fresh collected-eye array, so every initialization clears the eye record.
        isTigersEyes = new bool[ All_TIGERS_EYE_NUM ];

        //playerの数だけプレイヤー番号出してる。
        switch( tigersEyeCountIndex.Length )
        {
            case 1:
                tigersEyeCountIndex = new int[1];
                break;
            case 2:
                tigersEyeCountIndex = new int[] { 0, 4 };
                break;
            case 3:
                tigersEyeCountIndex = new int[] { 0, 4, 6 };
                break;
            case 4:
                tigersEyeCountIndex = new int[] { 0, 2, 4, 6 };
                break;
            default:
                Debug.Log( "ReleasePhaseController::MakeTigersEyeIndex() out of range error:" + tigersEyeCountIndex.Length );
                break;
        }
    }

    public void SetInitializedReleasePhase()
    {
        if ( questData.questType == eQuestType.single )
        {
            // Offline play has no synced id list, so the ids come from the local Photon session.
            dungeonMultiData.PlayerPIds = photonController.GetPlayerPhotonIds();
        }
        this.playerPId = photonController.PlayerId;
        this.MakeTigersEyeIndex();
        // EndReleasePhase becomes the photon manager's callback for moving to the boss phase.
        photonController.photonManager.SetMoveBossPhase( EndReleasePhase );
    }

    /// <summary>
    /// releasePhaseのRPC準備(関数参照など)
    /// </summary>
    /// <param name="releasePhasePhoton"></param>
    public void ReleasePhaseReady( ReleasePhasePhoton releasePhasePhoton )
    {
        Debug.Log( "ReleasePhaseController::ReleasePhase() " );
        // Called by the synchronizing script when it is ready. Every RPC path depends on these two
        // references.
        this.releasePhasePhoton = releasePhasePhoton;
		releasePhotonView = releasePhasePhoton.GetComponent<PhotonView>();
	}

    private void EndReleasePhase()
    {
        Debug.Log( "ReleasePhaseController::EndReleasePhase() " );
        var tigersEyeCountPerPlayer = new int[PLAYER_MAX_NUM];
        var playerCount = 0;
        for( int i = 0; i < isTigersEyes.Length; i++)
        {
            // Example: eye index 5 belongs to player 5 % 4 = 1 and skill slot 5 / 4 = 1.
            playerCount = i % PLAYER_MAX_NUM;

            if (isTigersEyes[i])
            {
                tigersEyeCountPerPlayer[playerCount]++;
                //獲得したプレイヤーの虎目石は支援スキルが使えなくなる
                dungeonMultiData.CharaStatuses[playerCount].skillUsed[i/PLAYER_MAX_NUM] = false;
            } else {
                // skillUsed = true で使用済み、false で未使用らしい。
                dungeonMultiData.CharaStatuses[playerCount].skillUsed[i/PLAYER_MAX_NUM] = true;
            }
        }
        // Per-player totals, e.g. eyes 0, 4 and 1 collected give {2, 1, 0, 0}.
        dungeonMultiData.TigersEyeCount = tigersEyeCountPerPlayer;

        StartCoroutine( MoveBossPhaseAnim() );
	}

    private IEnumerator MoveBossPhaseAnim()
    {
        MakeReleaseToBoss();

        //演出親玉に引き渡し
        releaseToBoss.MoveStartAnim( isPlayBeep );

        //演出の親玉が動くまでちょっと待機
        float stopTime = 0.25f;
        // delayTime holds only one frame's deltaTime, so the BGM stops whenever that frame took
        // less than 0.25 s.
        float delayTime = 0;
        delayTime += Time.deltaTime;
        if ( delayTime < stopTime)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();
        }

        //演出の親玉が動くまで待機
        while ( releaseToBoss.IsMoveStartAnim )
        {
            yield return null;
        }

        //演出おくれ用
        DeleteMineSweeper();
        yield return new WaitForSeconds(2.0f);

        // マスターがいない場合は移動しない
        if( !photonController.IsMasterAlive() )
        {
            yield break;
        }

        //ボスバトルへ！
        photonController.photonManager.SndStartBossPhase( MoveBossPhase );
    }

    //ボス戦へ遷移しま～す
    private void MoveBossPhase()
    {
        // Uses the first TransitionButton component found on this object.
        GetComponent<TransitionButton>().DoTransition();
    }

    private void MakeReleaseToBoss()
    {
        // Copies the salvage-host flag from the synchronizing script to photonController before
        // that script can be destroyed.
        photonController.doSalvage = releasePhasePhoton.DoSalvageHost;
        Debug.Log("ReleasePhaseController::MakeReleaseToBoss()");

        var releaseToBossObj = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab("SamplePanels/Main/Quest/Window/Dungeon/ReleasePhase/ReleaseToBoss",transform.position, Quaternion.identity);
        releaseToBoss = releaseToBossObj.GetComponent<ReleaseToBoss>();

        // The handover object is shared through dungeonMultiData so that later code can reach it.
        dungeonMultiData.ReleaseToBoss = releaseToBossObj;
        var temp = releaseToBossObj.transform.localPosition;
        var sub = GameObject.FindWithTag("SubCanvas");
        releaseToBossObj.transform.SetParent(sub.transform,false);
        releaseToBossObj.transform.localPosition = temp;

        // Takes RenderGuard's sibling index. If both share a parent, the guard moves one place
        // later and draws over the new object.
        var guard = GameObject.Find("RenderGuard");
        releaseToBossObj.transform.SetSiblingIndex(guard.transform.GetSiblingIndex());
    }

    /// <summary>
    /// releasePhaseマインスイーパとか
    /// </summary>
    private void MakeReleasePhase()
    {
        Debug.Log("ReleasePhaseController::MakeReleasePhase() PhotonNetwork.isMasterClient:"+PhotonNetwork.isMasterClient);
		// Non-master clients get these objects through Photon's network instantiation.
		if (null == releasePhasePhoton && PhotonNetwork.isMasterClient)
		{
			mineSweeperObject = PhotonNetwork.Instantiate("Prefabs/MineSweeper", new Vector3(-5.88f, 4.83f, 6.7f), Quaternion.Euler(270f, 0f, 0f), 0);
			countDownTimerObject = PhotonNetwork.Instantiate("Prefabs/ReleasePhase/CountDownTimer", Vector3.zero, Quaternion.identity, 0);
		}
	}

	/// <summary>
	/// 画面上のタイマーの初期化
	/// </summary>
	/// <param name="timerObj"></param>
	public void InitCountDownTimer(GameObject timerObj)
	{
		countDownTimerObject = timerObj;

		//タイマーのセットアップ
		timerObj.transform.SetParent(transform);
		timerObj.transform.localPosition = new Vector3(0, 815, 0);				// 画面上のタイマーの位置
		timerObj.transform.localScale = Vector3.one;
		countDownTimer = timerObj.GetComponent<CountDownTimer>();
		// Example: a stage limit of 120 with 42.5 s saved from a salvage starts the timer at 42.5.
		// A saved value of 0 means none was saved.
		float limitTime = dungeonMultiData.StageDataInfo.timeLimit;				// ステージの制限時間
		if (currentCountDownTime > 0)											// サルベージで数値入れてる可能性がある時
			limitTime = currentCountDownTime;

		countDownTimer.SetTimer( limitTime );
	}

	/// <summary>
	/// 落ちたプレイヤーを復帰させるためのマインスイーパを生成する。
	/// </summary>
	private void RestoreReleasePhase()
	{
		Debug.Log("ReleasePhaseController::RestorePlayer()" );
		// Called only by Update's offline takeover, after releasePhasePhoton has been cleared.
		mineSweeperObject = PhotonNetwork.Instantiate("Prefabs/MineSweeperRestore", new Vector3(-5.88f, 4.83f, 6.7f), Quaternion.Euler(270f, 0f, 0f), 0);
		// InitCountDownTimerは、MineSweeperRestoreの中で呼ばれる。
		countDownTimerObject = PhotonNetwork.Instantiate("Prefabs/ReleasePhase/CountDownTimer", Vector3.zero, Quaternion.identity, 0);
	}

	/// <summary>
	/// スタートカウントダウンの生成
	/// </summary>
	private void CreateStartCount()
	{
		Debug.Log("ReleasePhaseController::CreateStartCount() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
		// Runs only on the master, and only while no start-count object has registered through
		// ReleasePhaseStartCount. A scene object belongs to the room rather than to this client.
		if (null == releasePhaseStartCount && PhotonNetwork.isMasterClient)
		{
			PhotonNetwork.InstantiateSceneObject("Prefabs/ReleasePhaseStartCount", Vector3.zero, Quaternion.identity, 0, null);
		}
	}

	/// <summary>
	/// Releaseフェーズで使うオブジェクトを消す
	/// </summary>
	private void DeleteMineSweeper()
	{
		Debug.Log("ReleasePhaseController::DeleteMineSweeper() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
		// Only the master destroys anything. Each reference is cleared afterwards, so a second
		// call does nothing.
		if ( PhotonNetwork.isMasterClient )
		{
			if( null != releasePhaseStartCount )
			{
                PhotonNetwork.Destroy( releasePhaseStartCount );
				releasePhaseStartCount = null;
			}
            if( null != releasePhaseExplode )
            {
                PhotonNetwork.Destroy ( releasePhaseExplode );
                releasePhaseExplode = null;
            }
			if( null != countDownTimerObject )
			{
                PhotonNetwork.Destroy( countDownTimerObject );
				countDownTimerObject = null;
			}
			if( null != mineSweeperObject )
			{
                PhotonNetwork.Destroy( mineSweeperObject );
				mineSweeperObject = null;
			}
            if (null != releasePhasePhoton)
            {
                PhotonNetwork.Destroy(releasePhasePhoton.gameObject);
                releasePhasePhoton = null;
            }
		}
	}

	/// <summary>
	/// 指定されたx,y座標のパネルに対し、名前とプレイヤーIDを検査する。
	/// 不正なパネル指定なら操作を行わない。
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	private void OpenPanel(int x, int y)
	{
		// A request is sent only when CheckPanelIsFlag returns true. The master decides what
		// happens to the panel.
		if (releasePhasePhoton.CheckPanelIsFlag(x, y))
		{
            if( !photonController.IsMasterAlive() )
            {
                return;
            }

            // マスターにパネル開いたよ通知
			releasePhotonView.RPC("PanelCheck", PhotonTargets.MasterClient, new object[] { x, y, playerPId, 0 });
		}
	}

    private void ToggleFlag(int x, int y)
    {
        // Without a master no request is sent, because the master resolves every panel action.
        if( !photonController.IsMasterAlive() )
        {
            return;
        }

        releasePhotonView.RPC("PanelCheck", PhotonTargets.MasterClient, new object[] { x, y, playerPId, 1 }); // 4番めが padType、0がOpen, 1 が ToggleFlag らしい。
    }

	/// <summary>
	///「保護モード切り替えボタン」をタッチした時に呼ばれる
	/// </summary>
	/// <param name="mode">true:保護モード false:地雷モード</param>
	public void OnClickToggleFlagMode(bool mode)
	{
		// Whatever value this sets is used by On_TouchStart for all later taps.
		FlagMode = mode;
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/ReleasePhase/ReleasePhase_16_FlagButtonTouch", 1, false);
	}

    public void On_TouchStart( Gesture gesture )
    {
        Debug.Log( "ReleasePhaseController::On_TouchStart()" );
        Debug.Log( "Touch in " + gesture.position );
        // Taps that hit no object, or an object without a MineSweeperPanel, are ignored.
        if (gesture.pickedObject == null) {
            return;
        }

		// パネルを叩いた時
		MineSweeperPanel sweeper = gesture.pickedObject.GetComponent< MineSweeperPanel >();
        if( null == sweeper ) {
            return;
        }

        if( FlagMode ) {
            // フラグモードだったら
            ToggleFlag( sweeper.PosX, sweeper.PosY );
        }
        else {
            // 開封モードだったら
            OpenPanel( sweeper.PosX, sweeper.PosY );
        }
	}

	public void UpdateEnemyGauge(int mineCount)
	{
        // Stored for TerminateReleasePhase, where a count of zero is required for the perfect
        // flag.
        openBombNum = mineCount; // トレジャーチェックを立てられるかに使われる

		Debug.Log("ReleasePhaseController::UpdateEnemyGauge() mineCount:" + mineCount);
		// For counts of 6 or less, lamps 0 to mineCount-1 are lit. For example, 3 lights lamps 0
		// to 2 and plays the light sound. For counts above 6 no lamp is lit by this loop.
		for( int i = 0; i < mineCount; i++ )
		{
			if( ENEMY_GAUGE_NUM >= mineCount )
			{
				//ゲージ点灯
				enemyGaugeImage[i].sprite = lightLimitLamp;
				if( false == enemyGauge[ i ].GetActive() )
				{
					enemyGauge[ i ].SetActive ( true );
				}
			}
		}
		// Six or more mines ends the phase as a failure. Lamps already lit are never turned off
		// here.
		if( ENEMY_GAUGE_NUM <= mineCount )
		{
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/ReleasePhase/ReleasePhase_11_LimitLampOver", 1, false );
            TerminateReleasePhase( eTermType.Failed );
		}
        else
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "SE/ReleasePhase/ReleasePhase_80_LightLimitLamp", 1, false );
        }
    }

    public void UpdateItemGet() {
        this.questData.questResultParam.itemGetFlag = true;     // トレジャーチェック（アイテムゲットフラグの有無）
    }

    // Photonの方から呼び出して、成功失敗判定に使われるらしい。
    public void ResetOpenTigersEyeCount()
    {
        this.openTigersEyeNum = 0;
    }

    /// <summary>
    /// pid is only logged. Each call fills the next slot: the homing effect flies to icon
    /// openTigersEyeNum and shows it on arrival. For example, the third call uses slot 2, and the
    /// eighth call ends the phase with success.
    /// </summary>
    public void UpdateTigersEye(int pid,Transform start)
    {
        Debug.Log( "ReleasePhaseController::UpdateTigersEye() pid:" + pid );
        // Once all slots are full, further calls are ignored.
        if ( openTigersEyeNum < All_TIGERS_EYE_NUM )
        {
            tigersEyeEffectStarterPrefab.transform.position = start.position;
            tigersEyeEffectStarter.MakeHomingEffect (tigersEyeIcons[openTigersEyeNum].transform,ShowTigersEyeIcon,openTigersEyeNum);
            isTigersEyes[openTigersEyeNum] = true;
            openTigersEyeNum++;

            if( All_TIGERS_EYE_NUM <= openTigersEyeNum )
            {
                TerminateReleasePhase( eTermType.Success);
            }
        }
    }

    private void ShowTigersEyeIcon(int count)
    {
        tigersEyeIcons[count].SetActive( true );
    }

    public void OnClickStartButton()
    {
        Debug.Log( "ReleasePhaseController::OnStartButton() " );
        MakeReleasePhase();
    }

    public void OnTimeUp()
    {
        TerminateReleasePhase( eTermType.Timeup );
    }

    private void TerminateReleasePhase( eTermType type )
    {
        Debug.Log( "ReleasePhaseController::TerminateReleasePhase()" );
        // Touch, the flag toggle and the timer are stopped first, so no panel action can arrive
        // during the ending.
        easyTouch.enable = false;
        flagToggle.interactable = false;
        countDownTimer.StopTimer();
        SingletonMonoBehaviour<AudioManager>.Instance.StopSE("SE/ReleasePhase/ReleasePhase_20_CountDown10");

        // allTigersEysFlag needs all eyes collected. perfectFlag additionally needs openBombNum to
        // be zero.
        if ( All_TIGERS_EYE_NUM <= openTigersEyeNum )
        {
            //全虎目石ゲット
            questData.questResultParam.allTigersEysFlag = true;
            if (openBombNum == 0) {
                // トレジャーチェックを立てる。
                questData.questResultParam.perfectFlag = true;
            }
        }

        StartCoroutine( TerminateWait( type ) );
    }

    private IEnumerator TerminateWait( eTermType type )
    {
        switch( type )
        {
            case eTermType.Failed:
                // On failure the eye icons and the effect are hidden, the master spawns the
                // networked explosion, and a beep follows after a 1 s wait.
                tigersEyeRoot.SetActive( false );
                tigersEyeEffectStarterPrefab.SetActive( false );

                if( PhotonNetwork.isMasterClient )
                {
                    releasePhaseExplode = PhotonNetwork.Instantiate("MineSweeperExplode/Prefabs/MobileExplosion3D_3", Vector3.zero, Quaternion.identity, 0); // 爆発エフェクトの発動
                }

                isPlayBeep = true;
                yield return new WaitForSeconds( 1.0f );
                break;
            case eTermType.Success:
                // On success the ending waits for the last get-eye sound to finish, plays the
                // all-eyes sound and waits 1 s with no beep. A time-up skips all waiting.
                while( SingletonMonoBehaviour<AudioManager>.Instance.IsSEPlaying("SE/ReleasePhase/ReleasePhase_12_GetTiggersEye"))
                {
                    yield return null;
                }
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("SE/ReleasePhase/ReleasePhase_79_GetAllTigersEye", 1, false );
                //少し準備時間
                yield return new WaitForSeconds( 1.0f );
                isPlayBeep = false;
                break;
            case eTermType.Timeup:
                //ビープ音あり
                isPlayBeep = true;
                break;
        }

        // Sends the boss-phase signal. EndReleasePhase is the callback registered for it in
        // SetInitializedReleasePhase.
        photonController.photonManager.SndMoveBossPhase();
    }

    private void Update()
	{
        // Single play, including a session switched to single by the takeover below, skips both
        // connection checks.
        if(questData.questType == eQuestType.single)
        {
            return;
        }

        // Runs once after roomLefted clears roomAliveFlag, because dropoutFlag blocks later
        // frames.
        if ( !roomAliveFlag && !dropoutFlag ) {
            Debug.Log( "ReleasePhaseController:Update() 接続が切れました。" );
            dropoutFlag = true;
            // Takeover order: switch to single, connect offline, destroy the network objects and
            // drop the old script, then rebuild from the salvaged board. The countdown starts only
            // if it hadn't started before.
            if ( isStartAsMaster && releasePhasePhoton.DoSalvageHost ) {
                questData.questType = eQuestType.single;
                dungeonMultiData.PlayerCount = playerNum = 1;
                photonController.SetPhotonManagerCreatEvent( SetInitializedReleasePhase );
                photonController.SetOfflineMode( true );
                photonController.SetRoomMaster( true );
                photonController.Connect();
                DeleteMineSweeper(); // マスター引き継ぐ時に、releasePhasePhoton のnull.
                releasePhasePhoton = null;		// PhotonViewのスクリプトがdestroyされるの待たずに自分でnull.
				RestoreReleasePhase();
                masterDropToSingleTransition.DoTransition();
                if ( !this.timerStarted ) {
                    StartCountEndSync();
                }
            }
            else {
                // A client that can't take over hides the eyes, stops the countdown display and
                // shows the disconnect popup.
                tigersEyeRoot.SetActive( false );
                countDownTimer.EnableCountDown( false );
                dropoutTransition.DoTransition();
            }
        }

        // Runs once when the master client is gone, unless a dropout was already handled. It
        // clears the board, disconnects if this client is master and shows the error popup.
        if ( !photonController.IsMasterAlive() && !shutdownFlag && !dropoutFlag ) {
            this.shutdownFlag = true;
            tigersEyeRoot.SetActive( false );
            DeleteMineSweeper();
            if ( photonController.IsMasterClient ) {
                photonController.Disconnect();
            }
            errorTransition.DoTransition();
        }
    }

    public void roomLefted() {
        // Salvage happens only on the salvage host and only before a shutdown. The board is copied
        // into the salvaged arrays and the timer's MasterTime is saved. Clearing roomAliveFlag
        // hands the rest to Update.
        if ( questData.questType != eQuestType.single && !shutdownFlag ) {
            // 入口はPhotonManagerの中のOnLeftRoomAction
            if ( releasePhasePhoton.DoSalvageHost ) {
                releasePhasePhoton.DoSalvageExec( ref isOpenArraySalvaged, ref isMineArraySalvaged, ref isFlagArraySalvaged, ref isTigersEyeArraySalvaged, ref isItemArraySalvaged, ref mineNumArraySalvaged );
                countDownTimer.StopTimer();
                currentCountDownTime = countDownTimer.MasterTime;
                this.easyTouch.enable = false;
                this.roomAliveFlag = false;
            }
        }
    }

    public void restorePanels() {
        // Pushes the salvaged board back into the synchronizing script and resumes the timer from
        // the saved time. Touch comes back one frame later through SetEasyTouchEnable.
        releasePhasePhoton.DoRestoreExec( isOpenArraySalvaged, isMineArraySalvaged, isFlagArraySalvaged, isTigersEyeArraySalvaged, isItemArraySalvaged, mineNumArraySalvaged );
        countDownTimer.SetTimer( currentCountDownTime );
        this.countDownTimer.StartTimer();
        StartCoroutine( SetEasyTouchEnable() );
    }

    IEnumerator SetEasyTouchEnable() {
        yield return null;
        this.easyTouch.enable = true;
    }




    /// <summary>
    /// ゲームオブジェクトがアクティブになった時、タッチイベントを登録する
    /// </summary>
    private void OnEnable()
    {
        Debug.Log("ReleasePhaseController::OnEnable() ");
        // Subscribes to tap events. The handler also checks EasyTouch's enable flag state
        // indirectly, because EasyTouch raises no events while it is disabled.
        EasyTouch.On_TouchStart += On_TouchStart;
    }

    /// <summary>
    /// ゲームオブジェクトが非アクティブになった時、タッチイベントを解除する
    /// </summary>
    private void OnDisable()
    {
        Debug.Log("ReleasePhaseController::OnDisable() ");
        EasyTouch.On_TouchStart -= On_TouchStart;
    }

    /// <summary>
    /// ゲームオブジェクトの消滅時、参照を外して付け替えたオブジェクトを破棄する
    /// </summary>
    private void OnDestroy()
    {
        Debug.Log("ReleasePhaseController::OnDestroy() ");
        // Unsubscribes again, in case the object is destroyed without OnDisable running first.
        EasyTouch.On_TouchStart -= On_TouchStart;

        Input.multiTouchEnabled = false;
		mineSweeperObj = null;
		charaIconsHorizontal = null;
		enemyGaugeRoot = null;
		lightLimitLamp = null;
        releaseToBoss = null;
        releasePhotonView = null;

        // These objects are not children of this object, so they have to be destroyed here
        // explicitly.
        if (null != tigersEyeRoot)
        {
            Destroy(tigersEyeRoot);
            tigersEyeRoot = null;
        }
        if (null != tigersEyeEffectStarterPrefab)
        {
            tigersEyeEffectStarter = null;
            Destroy(tigersEyeEffectStarterPrefab);
            tigersEyeEffectStarterPrefab = null;
        }
    }
}
