/*
 * Runs the waiting-room panel for a multiplayer quest. Start builds a label for each player slot,
 * registers Photon callbacks and fills the slots through PlayerListUpdate, which reads the
 * parallel per-player lists from PhotonController and enables quest start only when more than one
 * name is listed. The master starts the quest by sending the release-phase message, and
 * ShiftReleasePhase, registered for it, runs QuestStart. Non-masters get an exit button, and a
 * room dissolution sends them through BackRoom. The isPhaseShift and isRelease flags, set by
 * BackRoom and ShiftReleasePhase, decide in OnDestroy whether the room is dissolved and Photon
 * disconnected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>マルチクエスト受諾パネル</summary>
public class MultiQuestAccept : MonoBehaviour {

    /// <summary>ルーム名とパスワード名表示部分</summary>
    [SerializeField]
    private Text roomIdText;

    /// <summary>キャンセル画面遷移ボタンのゲームオブジェクト</summary>
    [SerializeField]
    private GameObject cancelButton;
    /// <summary>デッキセレクトに戻るのボタン</summary>
    [SerializeField]
    private GameObject dechSelectButton;
    /// <summary>キャンセル画面遷移ボタンのテキスト</summary>
    [SerializeField]
    private Text cancelButtonText;

    /// <summary>キャンセル画面遷移ボタンクラス</summary>
    private TransitionButton cancelTransitionButton;

    /// <summary>部屋を解散が押された時に遷移するボタンクラス</summary>
    private TransitionButton masterAwayPopupButton;
    /// <summary>部屋を解散させられた時の処理するフラグ</summary>
    private bool forceMoveTop;

    /// <summary>photon通信クラス</summary>
    private PhotonController photonController;

    /// <summary>DataContainer</summary>
    private DataContainer dataContainer;

    /// <summary>次のシーンに行っているかどうか.</summary>
    private bool isPhaseShift;

    /// <summary>解放フェイズで次のシーンに行っているかどうか.</summary>
    private bool isRelease;

    /// <summary>プレイヤーのタグオブジェクト</summary>
    private GameObject[] playerLabelObj;

    /// <summary>プレイヤーのリストを保管する.</summary>
    private string[] playerList;
    /// <summary>プレイヤーのリストを参照するのに必要なゲームオブジェクト.</summary>
    private Text[] playerNameText;
    /// <summary>プレイヤーのねームプレートのランクテキスト参照するのに必要なゲームオブジェクトう</summary>
    private Text[] playerRankText;
    /// <summary>プレイヤーのネームボックスの背景画像を格納</summary>
    private Image[] playerBackground;
    /// <summary> ネームボックスの下側のカットイン画像格納</summary>
    private GameObject[] diceSlot;
    /// <summary>リーダーを格納</summary>
    private GameObject[] iconSlot;
    /// <summary>アイコンの上側のレベル表記のレベル格納</summary>
    private Text[] levelText;
    /// <summary>番号を表示する画像格納</summary>
    private Image[] playerNumber;
    /// <summary>ジョブを表示する画像格納</summary>
    private Image[] playerJob;
    /// <summary>ジョブに儲けられたエフェクトの格納</summary>
    private GameObject[] flashList;
    /// <summary>クエストスタートボタンのクリック格納</summary>
    private QuestStart questStart;
    /// <summary>
    /// The Button on the same QuestStartButton child, made interactable or not by PlayerListUpdate
    /// from the player count.
    /// </summary>
    private Button questStartButton;
    /// <summary>プレイヤー人数参照するのに必要なゲームオブジェクト</summary>
    private readonly int playerNum = ConstantValue.Quest.PlayerMaxNum;
    /// <summary>Start.</summary>
    private void Start() {

        // Header and footer buttons are blocked while this panel is open. OnDestroy, BackRoom and
        // the master's release path unblock them.
        SetBlockerEnable(true);

        isPhaseShift = false;

        isRelease = false;

        // Both lookups need a child named QuestStartButton that has the QuestStart and Button
        // components.
        questStart = this.transform.Find("QuestStartButton").gameObject.GetComponent<QuestStart>();
        questStartButton = this.transform.Find("QuestStartButton").gameObject.GetComponent<Button>();

        //フォトンオブジェクトを取得
        photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();

        dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;

        cancelTransitionButton = cancelButton.GetComponent<TransitionButton>();

        // This transition is added at runtime and set to open the Photon/MasterAwayPopup popup.
        // BackRoom uses it only when forceMoveTop is true.
        masterAwayPopupButton = gameObject.AddComponent<TransitionButton>();
        masterAwayPopupButton.TransitionMode = TransitionMode.OpenPopup;
        masterAwayPopupButton.Path = "Photon/MasterAwayPopup";

        //ゲームオブジェクトの参照に必要なプレイヤーの数
        playerNameText = new Text[this.playerNum];
        // Every per-slot array is sized by playerNum, and index i in each refers to the same
        // label.
        playerRankText = new Text[this.playerNum];
        playerBackground = new Image[this.playerNum];
        playerLabelObj = new GameObject[this.playerNum];
        iconSlot = new GameObject[this.playerNum];
        levelText = new Text[this.playerNum];
        diceSlot = new GameObject[this.playerNum];
        playerNumber = new Image[this.playerNum];
        playerJob = new Image[this.playerNum];
        flashList = new GameObject[playerNum];
        //親となるゲームオブジェクトを取得
        Transform parentTransform = this.transform.Find("PlayerListVertical");
        //プレイヤーの数分繰り返し
        for (int i = 0; i < 4; i++) {

            //マルチプレイヤーのラベルを複製する
            this.playerLabelObj[i] = SingletonMonoBehaviour<ResourceManager>.Instance.GetPrefab(
                "SamplePanels/Main/Quest/MultiQuest/Window/MultiPlayerLabel",
                this.transform.position, Quaternion.identity);
            //親を指定する
            this.playerLabelObj[i].transform.SetParent(parentTransform, false);

            //複製したプレイヤーのオブジェクトからPlayerNameTextのオブジェクトを取得(名前表示)
            this.playerNameText[i] = this.playerLabelObj[i].transform.Find("PlayerName").gameObject.GetComponent<Text>();
            //(ランク表示)
            this.playerRankText[i] = this.playerLabelObj[i].transform.Find("PlayerRank").gameObject.GetComponent<Text>();
            //ネームプレート部分の読み込み
            this.playerBackground[i] = this.playerLabelObj[i].transform.Find("Background").gameObject.GetComponent<Image>();
            //キャラ画像が格納されている場所の取得
            this.iconSlot[i] = this.playerLabelObj[i].transform.Find("IconMask").gameObject;
            //レベル表示の場所の取得
            this.levelText[i] = this.playerLabelObj[i].transform.Find("IconMask/LevelParam").gameObject.GetComponent<Text>();
            //サイコロ出力場所のゲームオブジェクトを取得
            this.diceSlot[i] = this.playerLabelObj[i].transform.Find("Dice").gameObject;
            //番号の色出力場所のゲームオブジェクトを取得
            this.playerNumber[i] = this.playerLabelObj[i].transform.Find("Ribbon").gameObject.GetComponent<Image>();
            //ジョブを格納する場所
            this.playerJob[i] = this.playerLabelObj[i].transform.Find("JobImage").gameObject.GetComponent<Image>();
            //ジョブエフェクトの呼び出し
            this.flashList[i] = this.playerLabelObj[i].transform.Find("IconMask/BackPattern").gameObject;
            // The job flash starts hidden, and PlayerListUpdate turns it on per player from the
            // base job.
            this.flashList[i].SetActive(false);

            //クエスト受注プレイヤー全員のナンバーカラーを違うものに差し替え
            //WARNING i+1 で呼び出しているのは全員違う
            this.playerNumber[i].sprite = SingletonMonoBehaviour<ResourceManager>
                .Instance.GetSprite("UI_Quest", "Ribon" + (i + 1) + "p");
            //プレイヤー最大数より呼び出し回数が少ないならその分だけ弾く
            if (i < this.playerNum) {
                //2PリボンOKなら4Pまでリボン表示
                this.playerBackground[i].sprite = SingletonMonoBehaviour<ResourceManager>
                    .Instance.GetSprite("UI_Quest", "MultiQuestFrame");
                // This first look is overwritten almost at once by PlayerListUpdate, which redraws
                // every slot from the real player list.
                this.playerLabelObj[i].transform.Find("Waiting").gameObject.SetActive(false);
                this.iconSlot[i].SetActive(true);
                this.diceSlot[i].SetActive(true);
                this.levelText[i].gameObject.SetActive(true);
                this.playerJob[i].gameObject.SetActive(true);
                this.playerLabelObj[i].gameObject.SetActive(true);
                this.playerNameText[i].gameObject.SetActive(true);
                this.playerRankText[i].gameObject.SetActive(true);
            }
            else {
                //2PリボンNG
                this.playerBackground[i].sprite = SingletonMonoBehaviour<ResourceManager>
                    .Instance.GetSprite("UI_Quest", "UIQuest_Helper_HelperFrame");
                // Slots at or past playerNum get the helper frame, show the waiting marker and are
                // hidden entirely.
                this.playerLabelObj[i].transform.Find("Waiting").gameObject.SetActive(true);
                this.iconSlot[i].SetActive(false);
                this.diceSlot[i].SetActive(false);
                this.levelText[i].gameObject.SetActive(false);
                this.playerJob[i].gameObject.SetActive(false);
                this.playerLabelObj[i].gameObject.SetActive(false);
                this.playerNameText[i].gameObject.SetActive(false);
                this.playerRankText[i].gameObject.SetActive(false);
            }
        }

        //親部屋以外はデッキセレクトに戻るボタンを非表示
        if (!photonController.IsMasterClient) {
            // For non-masters the deck-select button is hidden, the cancel button is centred at x
            // = 0 with its y and z kept, and its text image becomes the exit-room sprite.
            this.dechSelectButton.SetActive(false);
            this.cancelButton.transform.localPosition = new Vector3(0, cancelButton.transform.localPosition.y, cancelButton.transform.localPosition.z);
            this.cancelButton.transform.Find("TextImage").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>
                .Instance.GetSprite("UI_Quest", "ExitRoomTxt");
            // With forceMoveTop true, a dissolution sent by the master reaches BackRoom and opens
            // the master-away popup.
            this.forceMoveTop = true;
            // Only non-masters register for dissolution, because the master is the one who sends
            // it from OnDestroy.
            photonController.photonManager.SetDissolutionRoom(BackRoom);
        }

        // 部屋情報の表示
        roomIdText.text = photonController.Room.Name;

        // The first fill happens here, and the same method is then registered for players joining
        // and leaving, so the slots redraw on each change.
        PlayerListUpdate();

        // Release-phase messages run ShiftReleasePhase, which is what actually starts the quest.
        photonController.photonManager.SetMoveReleasePhase(ShiftReleasePhase);

        photonController.photonManager.SetPlayerRoomConnected(PlayerListUpdate);

        photonController.photonManager.SetPlayerRoomDisconnected(PlayerListUpdate);
    }

    /// <summary>プレイヤーリストの更新</summary>
    private void PlayerListUpdate() {

        Debug.Log("MultiQuestAccept::PlayerListUpdate() ");

        // Each list is indexed by slot, parallel to the name list, so each needs at least as many
        // entries as there are names.
        string[] LeaderList = this.photonController.GetPlayerDeckLeaderList();
        string[] LevelList = this.photonController.GetCharaLevelList();
        string[] BaseJobList = this.photonController.GetBaseJobList();
        string[] LeaderSDList = this.photonController.GetPlayerDeckJobList();
        string[] RankList = this.photonController.GetPlayerRankList();
        string[] UIdList = this.photonController.GetPlayerUIdList();
        string[] PotentialList = this.photonController.GetPotentialList();
        string[] DiceList = this.photonController.GetPlayerDiceList();

        // プレイヤー名表示
        this.playerList = photonController.GetPlayerNameList();

        // Slots below the name count are filled and the rest show the waiting look. For example,
        // if playerNum is 4 and three names arrive, slots 0 to 2 are filled and slot 3 waits.
        for (int i = 0; i < playerNum; i++) {
            //集計したプレイヤーのターンの数分ループ処理
            if (this.playerList.Length > i) {

                //「自」か「フレンド」の時はスミレ色の背景にする
                playerBackground[i].sprite = SingletonMonoBehaviour<ResourceManager>
                    .Instance.GetSprite("UI_Quest", "UIQuest_SelectHelper_HelperFrameOnDice");

                // The name at index i of the name list goes into slot i, matching index i of every
                // other list.
                this.playerNameText[i].text = playerList[i];
                //リーダーを引き抜いて表示
                this.iconSlot[i].transform.Find("LeaderChara").gameObject.GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>
                    .Instance.GetSprite(LeaderList[i]);
                // The frame sprite name is "CharaBaseFrame" plus the potential string, so a
                // potential of "3" gives CharaBaseFrame3.
                this.iconSlot[i].transform.Find("IconFlame").GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>
                    .Instance.GetSprite("UI_Party", "CharaBaseFrame" + PotentialList[i]);
                // The raw level is written first, and getLevelJobId then returns the Text that
                // replaces this slot's entry. Both int.Parse calls need numeric strings.
                this.levelText[i].text = LevelList[i];

                //リーダーが武道家か見習いならIDを含んでいるからLvと分割
                this.levelText[i] = ListCharaBase.getLevelJobId(this.levelText[i],int.Parse(LevelList[i]), int.Parse(BaseJobList[i]));

                //素の職業で武道家か見習いならエフェクト表示
                if (int.Parse(BaseJobList[i]) <= 0) {
                    // A base job of 0 or less hides the flash and anything greater shows it. For
                    // example, "0" hides it and "2" shows it.
                    this.flashList[i].SetActive(false);
                }
                else {
                    this.flashList[i].SetActive(true);
                }
                // Dice and job sprites are loaded by the full resource name found in each list.
                this.diceSlot[i].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>
                    .Instance.GetSprite(DiceList[i]);
                this.playerJob[i].GetComponent<Image>().sprite = SingletonMonoBehaviour<ResourceManager>
                    .Instance.GetSprite(LeaderSDList[i]);

                //UidとDBのUidのチェック
                //自分と同一のUIDか？
                if (UIdList[i] == dataContainer.userData.Uid) {
                    //自分
                }
                else {
                    // Other players' UIDs are checked against the friend list one by one, and the
                    // scan stops at the first match.
                    bool isFriend = false;
                    //フレンドのUIDと同じなら部屋にフレンドがいるのでフレンドと判定する。
                    //フレンドのリストを取得
                    FriendData friendData = dataContainer.friendData;
                    // A missing friend data object or friend list skips the scan and leaves
                    // isFriend false.
                    if (friendData != null && friendData.friendList != null) {

                        for (int num = 0; num < friendData.friendList.Length; num++) {
                            //UIｄが一緒かどうかをチェック
                            if (UIdList[i] == friendData.friendList[num].uid) {
                                //X部屋に存在する一人がフレンド
                                isFriend = true;
                                break;
                            }
                        }
                    }

                    if (isFriend) {
                        //フレンドの時の表示コード
                    }
                    else {
                        //他人の時の表示コード
                    }
                }
                // The rank is shown after the fixed prefix "ランク:".
                this.playerRankText[i].text = "ランク:" + RankList[i];
                this.iconSlot[i].SetActive(true);
                this.diceSlot[i].SetActive(true);
                this.levelText[i].gameObject.SetActive(true);
                this.playerJob[i].gameObject.SetActive(true);
                this.playerNameText[i].gameObject.SetActive(true);
                // The waiting marker is hidden once a real player fills the slot.
                this.playerLabelObj[i].transform.Find("Waiting").gameObject.SetActive(false);
                this.playerRankText[i].gameObject.SetActive(true);
            }
            //人数が楽にない状態ならそのUIは表示しない
            else {
                // An empty slot returns to the plain frame, hides every player part and the flash,
                // and shows the waiting marker.
                this.playerBackground[i].sprite = SingletonMonoBehaviour<ResourceManager>
                 .Instance.GetSprite("UI_Quest", "MultiQuestFrame");
                this.iconSlot[i].SetActive(false);
                this.diceSlot[i].SetActive(false);
                this.levelText[i].gameObject.SetActive(false);
                this.playerNameText[i].gameObject.SetActive(false);
                this.playerLabelObj[i].transform.Find("Waiting").gameObject.SetActive(true);
                this.playerRankText[i].gameObject.SetActive(false);
                this.playerJob[i].gameObject.SetActive(false);
                flashList[i].SetActive(false);
            }
        }
        //1人だけならボタンを封鎖
        if (playerList.Length == 1) {
            //元々の処理
            questStartButton.interactable = false;
        } else {
            // Exactly one name disables the start button; two or more enable it, and an empty list
            // also enables it.
            questStartButton.interactable = true;
        }
    }

    /// <summary>画面全体を押せなくする.</summary>
    private void SetBlockerEnable(bool argsEnable) {

        //ヘッダータグ
        GameObject headerObj = GameObject.FindWithTag("Header");
        Header tmpHeader = (headerObj != null) ? headerObj.GetComponent<Header>() : null;
        // FindWithTag returns null if no object has the tag, so the object is checked before
        // GetComponent is called.
        if (null != tmpHeader) {
            // SetButtonBlocker receives the same flag for both bars, true to block and false to
            // unblock.
            tmpHeader.SetButtonBlocker(argsEnable);
        }

        //フッタータグ
        GameObject footerObj = GameObject.FindWithTag("Footer");
        Footer tmpFooter = (footerObj != null) ? footerObj.GetComponent<Footer>() : null;
        // The footer gets the same null guard as the header.
        if (null != tmpFooter) {
            tmpFooter.SetButtonBlocker(argsEnable);
        }
    }

    /// <summary>Destroy.</summary>
    private void OnDestroy() {

        // Unblocks the header and footer whichever way the panel closes.
        this.SetBlockerEnable(false);

        // When the panel closes without a phase shift, a master first sends the dissolution so
        // other players are sent out through BackRoom, and then Photon is disconnected. After
        // ShiftReleasePhase or BackRoom, the room and connection are left as they are.
        if (!isPhaseShift) {

            //今までのフェーズから移動するなら(交渉を中止した時)
            if (photonController.IsMasterClient) {
                //部屋作成者なら部屋IDを破棄させる
                photonController.photonManager.SndDissolutionRoom();
            }

            if (!isRelease) {
                //解放フェイズ以前なら切断。
                photonController.Disconnect();
            }
        }
        else {
            //ゲーム開始なら
            //切断しない
        }
    }

    /// <summary>デッキセレクトへ戻るが押された時に</summary>
    public void OnClickBackDeckSelectButton() {

        Debug.Log("MultiQuestAccept::OnClickBackDeckSelectButton() photonController.IsMasterClient:" + photonController.IsMasterClient);

        // Clearing the flag keeps BackRoom from opening the master-away popup when the player
        // chose to leave.
        forceMoveTop = false;

        BackRoom();
    }

    /// <summary>デッキセレクトまたは、マルチクエストに戻る</summary>
    private void BackRoom() {

        // Reached from the deck-select button, from the non-master cancel button, and from the
        // dissolution callback for non-masters.
        Debug.Log("MultiQuestAccept::BackRoom() photonController.IsMasterClient:" + photonController.IsMasterClient);
        this.SetBlockerEnable(false);

        //フェーズ移行
        isPhaseShift = true;
        // Both flags are set so OnDestroy neither dissolves the room nor disconnects; a non-master
        // has already left the room just below.
        isRelease = true;
    
        //参加者
        if (!photonController.IsMasterClient) {
            //切断
            photonController.LeaveRoom();

            //強制飛ばし
            if (this.forceMoveTop) {
                // The popup opens only when the master dissolved the room, not when the player
                // chose to leave.
                masterAwayPopupButton.DoTransition();
            }

            //映すエリアを変更(参加者はマルチ選択に戻らず、マルチ選択画面へ移る)
            cancelTransitionButton.gameObject.GetComponent<ReplaceTransitionPath>().ThisWindowType = eTransitionSource.MultiPlaySelectDeck;
        }
        //作成者
        cancelTransitionButton.gameObject.GetComponent<ReplaceTransitionPath>().ReplacePath();

        // ReplacePath runs for both roles, after a non-master's window type has been switched to
        // MultiPlaySelectDeck, and the cancel transition then runs.
        cancelTransitionButton.DoTransition();

    }
    /// <summary>キャンセルボタンを押された時</summary>
    public void OnClickReleaseButton() {

        //親部屋以外はデッキ選択に戻る
        if (!photonController.IsMasterClient) {
            // Non-masters leave through BackRoom without the popup. The master instead unblocks
            // the bars and calls BackWindow with isPhaseShift still false, so OnDestroy sends the
            // dissolution and disconnects.
            this.forceMoveTop = false;
            this.BackRoom();
        }
        else {
            //画面全体を押せなくする
            this.SetBlockerEnable(false);
            //親部屋だったらクエスト受注に戻る
            cancelTransitionButton.gameObject.GetComponent<BackQuestTransition>().BackWindow();
        }
    }

    /// <summary>開始ボタンを押された時</summary>
    public void OnClickPlayStartButton() {

        // The quest type is recorded before the release-phase message is sent, and the quest
        // itself starts in ShiftReleasePhase.
        Debug.Log("MultiQuestAccept::OnClickPlayStartButton() ");

        // プレイヤーデータにクエストタイプを入れる。
        this.dataContainer.questData.questType = eQuestType.multi;

        //解放フェイズに移行する命令を送る
        photonController.photonManager.SndMoveReleasePhase();
    }

    /// <summary>アップデートボタンを押された時</summary>
    public void OnClickUpdateButton() {

        Debug.Log("MultiQuestAccept::OnClickPlayStartButton() ");
        // Redraws the slots on demand with the same method the join and leave callbacks use.
        PlayerListUpdate();
    }

    /// <summary>解放フェイズ</summary>
    public void ShiftReleasePhase() {

        // isPhaseShift is set before QuestStartRun, so when this panel is destroyed OnDestroy
        // keeps the room and the connection.
        Debug.Log("MultiQuestAccept::ShiftReleasePhase() ");

        //クエスト開始
        isPhaseShift = true;
        //クエスト開始

        questStart.QuestStartRun();
    }
}
