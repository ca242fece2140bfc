/*
 * Coordinates a multiplayer quest over Photon RPCs: the master client starts each phase change,
 * every client reports back to the master, and the master waits until all expected members have
 * answered before broadcasting the next step. Replies are counted in waitMemberCount and compared
 * with dungeonMultiData.PlayerCount plus the members PhotonController has recorded as left, so
 * leavers never hold a wait open. Scene code registers UnityEvent listeners or delegates through
 * the Set methods, and most events are invoked once and then cleared. Init, run on network
 * instantiation, must come before any UnityEvent Set method, because it creates those events and
 * finds the PhotonController.
 */
using UnityEngine;
using System.Collections;

public class PhotonManager : Photon.PunBehaviour
{
    /// <summary>
    /// Receives the quest-cleared flag that PhotonMoveResult decodes from the integer sent over the
    /// network.
    /// </summary>
    public delegate void ShiftResult(bool clearedFlag);
    /// <summary>
    /// Called with the Photon player ID carried by a PhotonLeaveRoom RPC; the DefaultLeaveRoom
    /// handler installed by Init ignores that ID.
    /// </summary>
    public delegate void LeaveRoomCallback(int id);

    private PhotonView mngPhotonView;
    private PhotonController photonController;
    /// <summary>
    /// These UnityEvents stay null until Init creates them, so adding a listener before Init throws
    /// a NullReferenceException.
    /// </summary>
    private UnityEngine.Events.UnityEvent DissolutionRoom;
    private UnityEngine.Events.UnityEvent shiftReleasePhase; //for releasePhase
    private UnityEngine.Events.UnityEvent sharedMultiData; //for releasePhase
    private UnityEngine.Events.UnityEvent shiftBossPhase; //for bossPhase
    private UnityEngine.Events.UnityEvent playerRoomConnected; //for releasePhase
    private UnityEngine.Events.UnityEvent playerRoomDisconnected; //for releasePhase
    private UnityEngine.Events.UnityEvent multiBossPhaseStart; //for bossPhase
    /// <summary>
    /// Only one result handler is held at a time; SetMoveResult replaces any earlier one.
    /// </summary>
    private ShiftResult resultCallback; //for resultScene
    private LeaveRoomCallback clientLeaveRoom;

    /// <summary>
    /// Only the master's copy matters, because every reply RPC targets the master; each wait resets
    /// it to zero as soon as it completes.
    /// </summary>
    private int waitMemberCount = 0;     //Sync用待機メンバー数
    private bool isDataShared = false;   //ポップアップ判定用のフラグ

    /// <summary>
    /// Added in Init and set to open the disconnect popup; both DefaultLeaveRoom and roomLefted
    /// trigger it.
    /// </summary>
    private TransitionButton questTopTransition; //for top

    // クエスト情報
    private DungeonMultiData dungeonMultiData
    {
        // Read from the DataContainer singleton on every access rather than cached in a field.
        get { return SingletonMonoBehaviour<DataContainer>.Instance.dungeonMultiData; }
    }

    private void OnPhotonInstantiate()
    {
        //ネットワーク上にでたら初期化処理
        Init();
    }

    /// <summary>
    /// Links this manager to the scene's PhotonController; if no object carries that tag,
    /// FindWithTag returns null and the GetComponent call throws.
    /// </summary>
    private void Init()
    {
        Debug.Log("PhotonManager::Init() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
        //1.PhotonControllerの取得
        photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        // Gives the controller a back reference so it can reach this manager.
        photonController.photonManager = this;
        //2.PhotonManagerのComponentPhotonViewを取得
        this.mngPhotonView = GetComponent<PhotonView>();
        this.DissolutionRoom = new UnityEngine.Events.UnityEvent();
        this.shiftReleasePhase = new UnityEngine.Events.UnityEvent();
        this.sharedMultiData = new UnityEngine.Events.UnityEvent();
        this.shiftBossPhase = new UnityEngine.Events.UnityEvent();
        this.playerRoomConnected = new UnityEngine.Events.UnityEvent();
        this.playerRoomDisconnected = new UnityEngine.Events.UnityEvent();
        this.multiBossPhaseStart = new UnityEngine.Events.UnityEvent();

        //トップで表示するポップアップを設定
        questTopTransition = gameObject.AddComponent<TransitionButton>();
        questTopTransition.TransitionMode = TransitionMode.TransitionPopup;
        questTopTransition.Path = "Photon/PhotonDisconnectPopup";

        // A default leave handler is installed so PhotonLeaveRoom has something to call before a
        // scene supplies its own.
        SetCallbackLeaveRoom(DefaultLeaveRoom);
        photonController.SetRoomLeftedEvent(this.roomLefted);

		// Sync用に使う変数の初期化
		waitMemberCount = 0;
        isDataShared = false;

        PhotonNetwork.BackgroundTimeout = 0;

        Debug.Log("PhotonManager::Init() player.ID:" + PhotonNetwork.player.ID);

        // Runs last, so the controller is notified only after the events, transition and callbacks
        // above exist.
        photonController.OnPhotonManagerCreat();
    }

    //他のプレイヤーが入ってきたら処理
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Debug.Log("PhotonManager::OnPhotonPlayerConnected() newPlayer.ID:" + newPlayer.ID);
        if (playerRoomConnected != null)
        {
            playerRoomConnected.Invoke();
        }
	}

	//プレイヤーが切断された時に呼ばれる処理(切断した本人以外でのみ呼ばれる)
	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		Debug.Log("PhotonManager::OnPhotonPlayerDisconnected() otherPlayer.ID:" + otherPlayer.ID);
        if (otherPlayer.IsMasterClient)
		{
			//マスタークライアントが切断した場合
			Debug.Log("PhotonManager::OnPhotonPlayerDisconnected() otherPlayer is masterClient");
		}
		
        // Recording the leaver first means every wait, which adds LeaveMemberCount to the reply
        // count, stops expecting this player before any listener runs.
        photonController.AddLeaveMember(otherPlayer.ID);
        if (playerRoomDisconnected != null)
        {
            playerRoomDisconnected.Invoke();
        }

        // Each remaining client sends this RPC, so every client's PhotonLeaveRoom receives the
        // same ID once per sender.
        mngPhotonView.RPC("PhotonLeaveRoom", PhotonTargets.AllViaServer, otherPlayer.ID);
    }

    //ParentのreleasePhaseから登録されたイベントを取る
    public void SetDissolutionRoom(UnityEngine.Events.UnityAction call)
    {
        Debug.Log("PhotonManager::SetDissolutionRoom() ");
        // Unlike the other Set methods, this replaces existing listeners, so only the latest
        // dissolution handler runs.
        this.DissolutionRoom.RemoveAllListeners();
        this.DissolutionRoom.AddListener(call);
    }
    //ParentのreleasePhaseから登録されたイベントを取る
    public void SetMoveReleasePhase(UnityEngine.Events.UnityAction call)
    {
        Debug.Log("PhotonManager::SetMoveReleasePhase() ");
        // Listeners accumulate until PhotonMoveReleasePhase invokes and clears them.
        this.shiftReleasePhase.AddListener(call);
    }
    //ParentのreleasePhaseから登録されたイベントを取る
    public void SetSharedMultiData(UnityEngine.Events.UnityAction call)
    {
        Debug.Log("PhotonManager::SetSharedMultiDataPhase() ");
        // Cleared after PhotonRcvServerDataComp invokes it, so it fires once per data-sharing
        // round.
        this.sharedMultiData.AddListener(call);
    }

    //ParentのbossPhaseから登録されたイベントを取る
    public void SetMoveBossPhase(UnityEngine.Events.UnityAction call)
    {
        Debug.Log("PhotonManager::SetMoveBossPhase() ");
        // Shared by PhotonMoveBossPhase and PhotonStartBossPhase; whichever runs first consumes
        // and clears the listeners.
        this.shiftBossPhase.AddListener(call);
    }

    //ParentのresultSceneから登録されたイベントを取る
    public void SetMoveResult(ShiftResult call)
    {
        Debug.Log("PhotonManager::SetMoveResult() ");
        this.resultCallback = call;
    }
    //ParentのHogeSceneから登録されたイベントを取る
    public void SetCallbackLeaveRoom(LeaveRoomCallback call)
    {
        this.clientLeaveRoom = call;
    }

    void DefaultLeaveRoom(int pid)
    {
        // The player ID is ignored; every leave handled here goes to the disconnect popup.
        questTopTransition.DoTransition();
    }

	void roomLefted()
	{
        // Single-player quests stay where they are when the room is left; only multiplayer quests
        // fade and return through the popup.
        if(SingletonMonoBehaviour<DataContainer>.Instance.questData.questType == eQuestType.single)
        {
            return;
        }
        
        FadeManager.Instance.StartFadeIn(0.1f);
        questTopTransition.DoTransition();
	}

    //ParentのreleasePhaseから登録されたイベントを取る
    public void SetPlayerRoomConnected(UnityEngine.Events.UnityAction call)
    {
        Debug.Log("PhotonManager::SetPlayerRoomConnected() ");
        this.playerRoomConnected.AddListener(call);
    }
    //ParentのreleasePhaseから登録されたイベントを取る
    public void SetPlayerRoomDisconnected(UnityEngine.Events.UnityAction call)
    {
        Debug.Log("PhotonManager::SetPlayerRoomDisconnected() ");
        this.playerRoomDisconnected.AddListener(call);
    }
    //ParentのreleasePhaseから登録されたイベントを取る
    public void RemovePlayerRoomConnected()
    {
        Debug.Log("PhotonManager::RemovePlayerRoomConnected() ");
        // Called by PhotonMoveReleasePhase so lobby join listeners stop firing once the release
        // phase begins.
        this.playerRoomConnected.RemoveAllListeners();
    }
    //ParentのreleasePhaseから登録されたイベントを取る
    public void RemovePlayerRoomDisconnected()
    {
        Debug.Log("PhotonManager::RemovePlayerRoomDisconnected() ");
        this.playerRoomDisconnected.RemoveAllListeners();
    }
    //ParentのreleasePhaseから登録されたイベントを取る
    public void SetBossPhaseStart(UnityEngine.Events.UnityAction call)
    {
        Debug.Log("PhotonManager::SetBossPhaseStart() ");
        // Invoked only on the master, by InvokeMultiBossPhase after every member has reported.
        this.multiBossPhaseStart.AddListener(call);
    }
    
    //解散
    public void SndDissolutionRoom()
    {
        Debug.Log("PhotonManager::SndDissolutionRoom() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        // Only the master can dissolve; on other clients this does nothing.
        if (PhotonNetwork.isMasterClient)
        {
            photonController.SetIsVisible(false);
            Debug.Log("PhotonManager::SndDissolutionRoom() dungeonMultiData.PlayerNum:" + dungeonMultiData.PlayerCount);
            // Sent to Others, so the master's own DissolutionRoom listeners are not run by this
            // call.
            mngPhotonView.RPC("PhotonDissolutionRoom", PhotonTargets.Others);
        }
    }

    //解散
    private IEnumerator MultiDisconnect()
    {
        Debug.Log("PhotonManager::MultiDisConnect() ");
        // Waits for the room to shrink to one player, checking once per frame and giving up after
        // five seconds of accumulated Time.deltaTime, then disconnects either way.
        bool isLoop = true;
        float timeOut = 5.0f;
        float waitTime = 0;
        while (isLoop)
        {
            // The check runs before the yield, so even on success one more frame passes before
            // disconnecting.
            if (photonController.Room.PlayerCount == 1)
            {
                isLoop = false;
            }
            yield return null;
            waitTime += Time.deltaTime;
            if (timeOut < waitTime) {
                Debug.Log("PhotonManager::MultiDisConnect() TimeOut");
                isLoop = false;
            }
        }
        photonController.Disconnect();
    }
    //ReleasePhaseへの移行
    public void SndMoveReleasePhase()
    {
        Debug.Log("PhotonManager::SndMoveReleasePhase() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);


        if (PhotonNetwork.isMasterClient)
        {
            photonController.SetIsVisible(false);
            // The quest data is reset before PlayerCount is set, so the member count taken here
            // becomes the baseline every later wait compares against.
            dungeonMultiData.Initialize();
            dungeonMultiData.PlayerCount = photonController.RoomMenberCount;
            Debug.Log("PhotonManager::SndMoveReleasePhase() dungeonMultiData.PlayerNum:" + dungeonMultiData.PlayerCount);
            // AllViaServer makes the master receive its own broadcast too, so it runs
            // PhotonMoveReleasePhase like every other client.
            mngPhotonView.RPC("PhotonMoveReleasePhase", PhotonTargets.AllViaServer);
        }
    }
    //ReleasePhaseに入ったらマスターに受信準備ができたことを送る
    public void SndSharedMultiDataStart()
    {
        Debug.Log("PhotonManager::SndSharedMultiDataStart() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
        if (PhotonNetwork.isMasterClient)
        {
            // Resetting the count before broadcasting keeps replies from an earlier round out of
            // this one.
            waitMemberCount = 0;
            Debug.Log("PhotonManager::SndSharedMultiDataStart() dungeonMultiData.PlayerNum:" + dungeonMultiData.PlayerCount);
            // Starts the data-sharing handshake: every client answers with PhotonRcvWaitMultiData,
            // the master waits for all of them, then SndSharedMultiData sends the stage data.
            mngPhotonView.RPC("PhotonRcvWaitMultiDataReady", PhotonTargets.AllViaServer);

        }
    }

    //BossPhaseへの移行
    public void SndMoveBossPhase()
    {
        Debug.Log("PhotonManager::SndMoveBossPhase() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
        if (PhotonNetwork.isMasterClient)
        {
            // PhotonMoveBossPhase runs its listeners on arrival without waiting for replies; the
            // reset only prepares the count for later reports.
            waitMemberCount = 0;
            mngPhotonView.RPC("PhotonMoveBossPhase", PhotonTargets.AllViaServer);
        }
    }

    //ResultSceneへの移行
    public void SndMoveResult(bool clearedFlag)
    {
        Debug.Log("PhotonManager::SndMoveResult() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
        if (PhotonNetwork.isMasterClient)
        {
            waitMemberCount = 0;
            // Recounts members, adding those who left, because the barrier counts leavers as answered.
            dungeonMultiData.PlayerCount = photonController.RoomMenberCount + photonController.LeaveMemberCount;
            // Booleans travel as 1 or 0, and receivers treat only 1 as cleared.
            int clearedFlagToInt = clearedFlag ? 1 : 0;
            dungeonMultiData.IsQuestCleared = clearedFlag;
            // Each client then saves the member list and answers with
            // PhotonSaveMenberPhotonIdComp; once all have answered, the master broadcasts
            // PhotonMoveResult with the same flag.
            mngPhotonView.RPC("PhotonSaveMenberPhotonID", PhotonTargets.AllViaServer, clearedFlagToInt);
        }
    }


    public void SndWaitServerData()
    {
        // Replies target the master client, so nothing is sent when the master is gone.
        if (photonController.IsMasterAlive() == false)
        {
            return;
        }
        Debug.Log("PhotonManager::SndWaitServerData() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
        // Passes the player ID and whether this client is the master, as PhotonMoveCompReleasePhase expects.
        mngPhotonView.RPC("PhotonMoveCompReleasePhase", PhotonTargets.MasterClient, PhotonNetwork.player.ID, PhotonNetwork.isMasterClient);
    }
    //部屋の人数一致チェック
    public void SyncMoveCompReleasePhase()
    {
        if (photonController.IsMasterAlive() == false)
        {
            return;
        }
        Debug.Log("PhotonManager::SyncMoveCompReleasePhase() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
        // Sends the same reply as SndWaitServerData; the master's own reply starts the wait that
        // ends in PhotonUpdateQuestCode.
        mngPhotonView.RPC("PhotonMoveCompReleasePhase", PhotonTargets.MasterClient, PhotonNetwork.player.ID, PhotonNetwork.isMasterClient);
    }
    public void SyncInitCompBossPhase()
    {
        if (photonController.IsMasterAlive() == false)
        {
            return;
        }
        Debug.Log("PhotonManager::SyncMoveCompBossPhase() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
        // Reports boss-phase setup to the master; once all have reported, only the master invokes
        // its multiBossPhaseStart listeners.
        mngPhotonView.RPC("PhotonInitCompBossPhase", PhotonTargets.MasterClient, PhotonNetwork.player.ID, PhotonNetwork.isMasterClient);
    }
    public void SendLeaveRoom()
    {
        if (photonController.IsMasterAlive() == false)
        {
            return;
        }
        // Announces this client's own departure; on a non-master the matching ID makes
        // PhotonLeaveRoom fade, call the leave callback and disconnect.
        mngPhotonView.RPC("PhotonLeaveRoom", PhotonTargets.AllViaServer, PhotonNetwork.player.ID);
    }

    [PunRPC]
    private void PhotonDissolutionRoom()
    {
        Debug.Log("PhotonManager::PhotonDissolutionRoom() ");
        if (DissolutionRoom != null)
        {
            DissolutionRoom.Invoke();
            // Clearing after the call means a second dissolution RPC does nothing until
            // SetDissolutionRoom is called again.
            DissolutionRoom.RemoveAllListeners();
        }
        else {
            Debug.Log("PhotonManager::PhotonDissolutionRoom() DissolutionRoom is null erorr");
        }

    }

    [PunRPC]
    private void PhotonMoveReleasePhase()
    {
        // Each client records its own role as the phase starts, since this RPC reaches everyone
        // including the master.
        if (PhotonNetwork.isMasterClient)
        {
            dungeonMultiData.IsMaster = true;
        }
        else {
            dungeonMultiData.IsMaster = false;
        }
        Debug.Log("PhotonManager::PhotonMoveReleasePhase() ");
        if (shiftReleasePhase != null)
        {
            // UIds and decks are copied from the controller before the listeners run, so handlers
            // see the member lists as they are at this point.
            dungeonMultiData.PlayerUIds = photonController.GetPlayerUIdList();
            dungeonMultiData.PlayerDecks = photonController.GetPlayerDeckList();
            // Lobby join and leave listeners are removed so they no longer fire during the quest.
            this.RemovePlayerRoomConnected();
            this.RemovePlayerRoomDisconnected();
            shiftReleasePhase.Invoke();
            shiftReleasePhase.RemoveAllListeners();
        }
        else
        {
            Debug.Log("PhotonManager::PhotonMoveReleasePhase() shiftReleasePhase is null erorr");
        }
    }

    //最初のプレイヤーはすでにシーンに入っているため、ここで待機処理をする
    public void SndStartBossPhase(UnityEngine.Events.UnityAction call)
    {
        Debug.Log("PhotonManager::SndStartBossPhase()");
        // The listener is added before reporting, so it is already in place when
        // PhotonStartBossPhase arrives.
        shiftBossPhase.AddListener(call);
        mngPhotonView.RPC("PhotonBossPhaseStartWait", PhotonTargets.MasterClient, PhotonNetwork.isMasterClient);
    }

    [PunRPC]
    private void PhotonBossPhaseStartWait(bool isMaster)
    {
        // Every report counts, but only the master's own report starts the wait, so one wait runs
        // even though all members report.
        waitMemberCount++;
        if (isMaster)
        {
            StartCoroutine(WaitMemberAndRun("PhotonStartBossPhase", PhotonTargets.AllViaServer, null));
        }
    }

    /// <summary>
    /// Polls once per frame until replies plus recorded leavers reach dungeonMultiData.PlayerCount,
    /// then resets the counter, runs afterEvent and, unless rpcFuncStr is empty, sends that RPC
    /// without arguments. Example: with PlayerCount 3 and one leaver it completes after two
    /// replies. Replies arriving in later frames keep raising the counter while it waits.
    /// </summary>
    private IEnumerator WaitMemberAndRun(string rpcFuncStr, PhotonTargets photonTargets, UnityEngine.Events.UnityAction afterEvent)
    {
        while (true)
        {
            if (dungeonMultiData.PlayerCount <= waitMemberCount + photonController.LeaveMemberCount)
            {
                // Reset before the callbacks so any new round they start begins from zero.
                waitMemberCount = 0;
                if (afterEvent != null)
                {
                    // afterEvent runs before the RPC is sent, so local work such as setting a room
                    // property happens first.
                    afterEvent();
                }
                if (rpcFuncStr != string.Empty)
                {
                    mngPhotonView.RPC(rpcFuncStr, photonTargets);
                }
                yield break;
            }
            yield return null;
        }
    }

    [PunRPC]
    private void PhotonStartBossPhase()
    {
        // Skipped when the master has gone, which leaves the boss-phase listeners registered.
        if (photonController.IsMasterAlive() == false)
        {
            return;
        }
        shiftBossPhase.Invoke();
        shiftBossPhase.RemoveAllListeners();
    }

    [PunRPC]
    private void PhotonMoveBossPhase()
    {
        Debug.Log("PhotonManager::PhotonMoveBossPhase() ");
        if (shiftBossPhase != null)
        {
            shiftBossPhase.Invoke();
            shiftBossPhase.RemoveAllListeners();
        }
        else
        {
            Debug.Log("PhotonManager::PhotonMoveBossPhase() shiftBossPhase is null erorr");
        }
    }

    [PunRPC]
    private void PhotonMoveResult(int cleared)
    {
        Debug.Log("PhotonManager::PhotonMoveResult() ");
        if (resultCallback != null)
        {
            // Only 1 counts as cleared; any other integer becomes false.
            bool clearedFlag = (cleared == 1) ? true : false;
            resultCallback(clearedFlag);
        }
    }

    [PunRPC]
    private void PhotonLeaveRoom(int id)
    {
        Debug.Log("PhotonManager::PhotonLeaveRoom() ");
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("PhotonManager::PhotonLeaveRoom()  isMasterClient, LeaveClient:" + id + ", LeaveCount:" + photonController.LeaveMemberCount);
            if (resultCallback != null)
            {
                clientLeaveRoom(id);
            }
        }
        else
        {
            Debug.Log("PhotonManager::PhotonLeaveRoom()  anotherClient, LeaveClient:" + id + ", LeaveCount:" + photonController.LeaveMemberCount);
            // Non-masters act only on their own ID; notices about other players are just logged.
            if (PhotonNetwork.player.ID == id)
            {
                FadeManager.Instance.StartFadeIn(0.1f);
                clientLeaveRoom(id);
                // Disconnect runs after the fade and the leave callback have been started.
                photonController.Disconnect();
            }
        }
    }

    [PunRPC]
    private void PhotonMoveCompReleasePhase(int id, bool isMaster)
    {
        waitMemberCount++;
        if (isMaster)
        {
            // When all have replied, the master first sets the quest code as a room property and
            // then tells every client to update it.
            StartCoroutine(WaitMemberAndRun("PhotonUpdateQuestCode", PhotonTargets.AllViaServer, photonController.SetRoomCustomPropQuestCode));
        }
    }

    [PunRPC]
    private void PhotonUpdateQuestCode()
    {
        Debug.Log("PhotonManager::PhotonUpdateQuestCode() ");
        photonController.UpdateQuestCode();
    }

    [PunRPC]
    private void PhotonInitCompBossPhase(int pid, bool isMaster)
    {
        Debug.Log("PhotonManager::PhotonInitCompBossPhase() pid:" + pid);
        waitMemberCount++;
        if (isMaster)
        {
            // An empty RPC name means the wait sends nothing; it only runs InvokeMultiBossPhase on
            // the master.
            StartCoroutine(WaitMemberAndRun(string.Empty, PhotonTargets.AllViaServer, InvokeMultiBossPhase));
        }
    }

    private void InvokeMultiBossPhase()
    {
        // multiBossPhaseStart listeners run once and are then cleared.
        multiBossPhaseStart.Invoke();
        multiBossPhaseStart.RemoveAllListeners();
    }

    [PunRPC]
    private void PhotonSaveMenberPhotonID(int cleared)
    {
        if (photonController.IsMasterAlive() == false)
        {
            return;
        }
        // Each client takes a snapshot of the current member UIds for the result before
        // confirming.
        dungeonMultiData.ResultUids = photonController.GetPlayerUIdList();
        dungeonMultiData.IsQuestCleared = (cleared == 1) ? true : false;
        // The cleared value is echoed back as received, so the master's wait passes it on to
        // PhotonMoveResult.
        mngPhotonView.RPC("PhotonSaveMenberPhotonIdComp", PhotonTargets.MasterClient, PhotonNetwork.player.ID, PhotonNetwork.isMasterClient, cleared);
    }

    [PunRPC]
    private void PhotonSaveMenberPhotonIdComp(int pid, bool isMaster, int cleared)
    {
        bool masterClearedFlag;

        bool clearedFlag = (cleared == 1) ? true : false;
        // Each reply's flag is written into the master's IsQuestCleared as it is counted.
        dungeonMultiData.IsQuestCleared = clearedFlag;
        masterClearedFlag = clearedFlag;

        if (dungeonMultiData.IsQuestCleared == masterClearedFlag)
        {
            Debug.Log("PhotonManager::PhotonSaveMenberPhotonIDComp() pid:" + pid + ", dungeonMultiData.PlayerCount:" + dungeonMultiData.PlayerCount);
            waitMemberCount++;
            if (isMaster)
            {
                // The master's own reply starts the wait; when it ends, InvokeMultiBossPhase runs
                // and PhotonMoveResult is broadcast with the cleared value.
                StartCoroutine(WaitMemberAndRun2("PhotonMoveResult", PhotonTargets.AllViaServer, InvokeMultiBossPhase, cleared));
            }
        }
        else
        {
            Debug.LogError("PhotonManager::PhotonSaveMenberPhotonIDComp() differs from master result= " + masterClearedFlag);
        }
    }

    /// <summary>
    /// Same wait as WaitMemberAndRun, but the RPC is sent with arg1 as its single parameter, such
    /// as the 1 or 0 cleared value PhotonMoveResult expects; arg1 defaults to 0.
    /// </summary>
    private IEnumerator WaitMemberAndRun2(string rpcFuncStr, PhotonTargets photonTargets, UnityEngine.Events.UnityAction afterEvent, int arg1 = 0)
    {
        while (true)
        {
            if (dungeonMultiData.PlayerCount <= waitMemberCount + photonController.LeaveMemberCount)
            {
                waitMemberCount = 0;
                if (afterEvent != null)
                {
                    afterEvent();
                }
                if (rpcFuncStr != string.Empty)
                {
                    // RPCの引数
                    mngPhotonView.RPC(rpcFuncStr, photonTargets, arg1);
                }
                yield break;
            }
            yield return null;
        }
    }

    [PunRPC]
    private void PhotonRcvWaitMultiDataReady()
    {
        Debug.Log("PhotonManager::PhotonRcvWaitMultiDataReady() ");
        // Every client, master included, answers the master, which counts the replies in
        // PhotonRcvWaitMultiData.
        mngPhotonView.RPC("PhotonRcvWaitMultiData", PhotonTargets.MasterClient, PhotonNetwork.player.ID, PhotonNetwork.isMasterClient);
    }

    [PunRPC]
    private void PhotonRcvWaitMultiData(int pid, bool isMaster)
    {
        waitMemberCount++;
        Debug.Log("PhotonManager::PhotonRcvWaitMultiData() pid:" + pid + ", PlayerCount:" + dungeonMultiData.PlayerCount + ", waitMemberCount:" + waitMemberCount + ", photonController.leaveMemberCount:" + photonController.LeaveMemberCount);
        if (isMaster)
        {
            // The master's own reply starts the wait; SndSharedMultiData runs once everyone has
            // answered, and no extra RPC is sent.
            StartCoroutine(WaitMemberAndRun(string.Empty, PhotonTargets.AllViaServer, SndSharedMultiData));
        }
    }

    public void GetMultiQuestMemberList()
    {//人数分のPIDの取得

        // PhotonIDSet later indexes this array on every client after it arrives through
        // PhotonReceiveMultiData.
        dungeonMultiData.PlayerPIds = photonController.GetPlayerPhotonIds();
    }

    private void SndSharedMultiData()
    {
        // The data is only sent while the master is present.
        if (photonController.IsMasterAlive() == false)
        {
            Debug.Log("PhotonManager::SndSharedServerData() master is dead.");
            return;
        }

        Debug.Log("PhotonManager::SndSharedServerData() ");

        //エネミー情報、キャラクター情報はないので、空の配列を送る
        string[] enemyString = new string[dungeonMultiData.EnemyStatuses.Length];
        for (int i = 0; i < enemyString.Length; i++)
        {
            enemyString[i] = string.Empty;
        }
        string[] charaString = new string[dungeonMultiData.CharaStatuses.Length];
        for (int i = 0; i < charaString.Length; i++)
        {
            charaString[i] = string.Empty;
        }
        // The status arrays travel as custom types registered in PhotonSerializer, while the two
        // string arrays carry only empty strings sized to match them.
        mngPhotonView.RPC("PhotonReceiveMultiData", PhotonTargets.AllViaServer,
                    dungeonMultiData.StageDataInfo, enemyString, charaString, dungeonMultiData.CharaStatuses, dungeonMultiData.EnemyStatuses, dungeonMultiData.PlayerPIds, dungeonMultiData.PlayerUIds);
        for (int i = 0; i < dungeonMultiData.PlayerPIds.Length; i++)
        {
            Debug.Log("PhotonManager::SndSharedServerData() dungeonMultiData.PlayerPIds[" + i + "]=" + dungeonMultiData.PlayerPIds[i]);
        }
    }

    //登録座席数より少なく応答が来た場合に、受信側で座導を設定する
    [PunRPC]
    private void PhotonReceiveMultiData(DungeonMultiData.StageData stageData, string[] enemyString, string[] charaString, DungeonMultiData.CharaStatus[] charaStatus, DungeonMultiData.EnemyStatus[] enemyStatus, int[] pid, string[] uid)
    {
        Debug.Log("PhotonManager::PhotonReceiveMultiData() ");

        if (photonController.IsMasterAlive() == false)
        {
            return;
        }

        // Every client, including the master, overwrites its quest data with the master's copy, so
        // all members share the same stage, status and ID lists.
        dungeonMultiData.StageDataInfo = stageData;
        dungeonMultiData.CharaStatuses = charaStatus;
        dungeonMultiData.EnemyStatuses = enemyStatus;
        dungeonMultiData.PlayerPIds = pid;
        dungeonMultiData.PlayerUIds = uid;

        // The seat mapping is computed after PlayerPIds is replaced, so it reflects the master's
        // list.
        PhotonIDSet();

        // Confirms receipt to the master, which counts confirmations in PhotonServerDataComp.
        mngPhotonView.RPC("PhotonServerDataComp", PhotonTargets.MasterClient, PhotonNetwork.player.ID);
    }

    private void PhotonIDSet()
    {
        int[] posNum;
        // The row of ConstantValue.Photon.idOrder is chosen by member count minus one; for example
        // three IDs give playerCount 2 and pick row 2. Counts outside 1 to 3, such as a lone
        // player, log an error and fall back to row 0.
        int playerCount = dungeonMultiData.PlayerPIds.Length - 1;
        if ((0 < playerCount) && (playerCount < 4))
        {
            posNum = ConstantValue.Photon.idOrder[playerCount];
        }
        else
        {
            Debug.LogError("PhotonManager::PhotonServerDataComp() out of range error! playerCount:" + playerCount);
            posNum = ConstantValue.Photon.idOrder[0];
        }

        // Each of the four seats takes the PID at the index given by the chosen row, so every
        // index in that row must be below PlayerPIds.Length or an IndexOutOfRangeException is
        // thrown.
        dungeonMultiData.PlayerNumToPIdList = new int[4]{
        dungeonMultiData.PlayerPIds[posNum[0]],
        dungeonMultiData.PlayerPIds[posNum[1]],
        dungeonMultiData.PlayerPIds[posNum[2]],
        dungeonMultiData.PlayerPIds[posNum[3]]}
        ;
    }

    [PunRPC]
    private void PhotonServerDataComp(int pid)
    {
        Debug.Log("PhotonManager::PhotonServerDataComp() pid:" + pid);

        waitMemberCount++;
        // This check runs inline rather than in a coroutine, so the broadcast is sent by whichever
        // confirmation completes the count.
        if (dungeonMultiData.PlayerCount <= waitMemberCount + photonController.LeaveMemberCount)
        {
            waitMemberCount = 0;
            mngPhotonView.RPC("PhotonRcvServerDataComp", PhotonTargets.AllViaServer);
        }
    }

    [PunRPC]
    private void PhotonRcvServerDataComp()
    {
        Debug.Log("PhotonManager::PhotonRcvServerDataComp() ");
        if (this.sharedMultiData != null)
        {
            // Listeners run once and are then cleared, ending the data-sharing round.
            this.sharedMultiData.Invoke();
            this.sharedMultiData.RemoveAllListeners();
        }
        else
        {
            Debug.Log("PhotonManager::PhotonRcvServerDataComp() sharedMultiData is null erorr");
        }
    }
}
