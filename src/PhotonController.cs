/*
 * Wraps the NetworkConnector on the same GameObject, mostly passing state queries and room
 * settings straight through to it. On top of that it runs several flows: connecting with a
 * room-joined callback that creates the networked PhotonManager on the master client, rebuilding
 * DungeonMultiData's room list for random matching, friend rooms or a room code, and a
 * friend-search coroutine that waits for the friend list before rebuilding. It also keeps a
 * fixed-size list of player ids that left, which is reset whenever the connection or room changes.
 * Start must run first, because it fetches the connector and loading panel and creates the
 * create-event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class PhotonController : MonoBehaviour {
	/// <summary>
	/// Kept out of Unity serialization, so it is only set at runtime; it is destroyed through
	/// PhotonNetwork.Destroy before being cleared.
	/// </summary>
	[System.NonSerialized]
	public PhotonManager photonManager;
	NetworkConnector networkConnector;
    LoadingPanelController loadingPanelController;
    CommonPopupController commonPopupController;
    /// <summary>
    /// Listeners added with SetPhotonManagerCreatEvent run once in OnPhotonManagerCreat and are
    /// then removed.
    /// </summary>
    UnityEvent		photonManagerCreateEvent;
	/// <summary>
	/// Cleared by Connect unless offline mode is on; otherwise only changed through DoRestoreFlag.
	/// </summary>
	bool doRestoreFlag;
    public bool doSalvage;
	public GameObject menuHandle;

	/// <summary>
	/// Number of filled slots at the front of leaveMemberList; slots past this count hold 0 from
	/// allocation.
	/// </summary>
	int leaveMemberCount;
	/// <summary>
	/// Player ids of members who left, with room for ConstantValue.Quest.PlayerMaxNum entries;
	/// duplicates are rejected by AddLeaveMember.
	/// </summary>
	int[] leaveMemberList = null;

	/// <summary>
	/// These properties have empty setters, so assignments are ignored and every read goes back to
	/// the connector.
	/// </summary>
	public bool IsMasterClient{
		get { return networkConnector.IsMasterClient; }
		set{}
	}
	public int RoomMenberCount{
		get{ return networkConnector.RoomMenberCount;}
		set{}
	}
	public int PlayerId{
		get{ return networkConnector.PlayerId;}
		set{}
	}
	public string QuestCode{
		get{ return networkConnector.QuestCode;} 
		set{}
	}
	public bool IsConnect{
		get{ return networkConnector.IsConnect;}
		set{}
	}
	public bool InsideLobby{
		get{ return networkConnector.InsideLobby; }
		set{}
	}
	public bool InRoom{
		get{ return networkConnector.InRoom; }
		set{}
	}
    public RoomInfo Room {
        get { return networkConnector.Room; }
        set { }
    }

	public int RoomListAge {
		get { return networkConnector.RoomListAge; }
		set { }
	}

	/// <summary>
	/// Read-only view of the leave-list fill count; the setter ignores assignments.
	/// </summary>
	public int LeaveMemberCount {
		get { return leaveMemberCount; }
		set { }
	}

    /// <summary>
    /// Reads the shared DataContainer singleton on every access rather than caching it.
    /// </summary>
    private QuestStartData questStartData
    {
        get
        {
            return DataContainer.Instance.questStartData;
        }
    }

    private DungeonMultiData dungeonMultiData
    {
        get
        {
            return DataContainer.Instance.dungeonMultiData;
        }
    }

    // Use this for initialization
    void Start()
	{
		Debug.Log( "PhotonController::Start() " );
		// The connector and popup controller must sit on this same GameObject, and the loading
		// panel is found by the LoadingPanel tag.
		networkConnector =GetComponent<NetworkConnector>();
		loadingPanelController = GameObject.FindWithTag("LoadingPanel").GetComponent<LoadingPanelController>();
		photonManagerCreateEvent = new UnityEvent();
		commonPopupController = GetComponent<CommonPopupController>();
		doRestoreFlag = false;
		doSalvage = false;
		// Overwrites any Inspector value, so menuHandle starts each run as null.
		menuHandle = null;
		ResetLeaveMemberList ();
	}
    
    public void Connect()
	{
		Debug.Log( "PhotonController::Connect() " );
		// In offline mode the restore flag keeps whatever value it had.
		if (PhotonNetwork.offlineMode==false) {
			this.doRestoreFlag = false;
		}
		// An existing manager is destroyed first, because MakePhotonManager only instantiates when
		// photonManager is null.
		if (photonManager != null) {
			PhotonNetwork.Destroy (photonManager.gameObject);
			photonManager = null;
		}
		// The callback is registered before connecting, so MakePhotonManager runs once the room is
		// joined.
		SetRoomJoinedEvent(MakePhotonManager);
        this.loadingPanelController.EnableLoadingIconAndBackground();

        this.networkConnector.Connect();
    }

	public void ForceMakePhotonManager(){
		MakePhotonManager ();
	}
	/// <summary>
	/// Unlike DeletePhotonManager, this destroys the manager without checking for master status;
	/// the new one is still created only on the master client.
	/// </summary>
	public void RenewPhotonManager(){
		if (photonManager != null) {
			PhotonNetwork.Destroy (photonManager.gameObject);
		}
		photonManager = null;
		MakePhotonManager ();
		ResetLeaveMemberList ();
	}
	public bool DoRestoreFlag{
		get{return this.doRestoreFlag;}
		set{this.doRestoreFlag = value;}
	}

    public void DeleteLoadingPanel()
    {
        Debug.Log("PhotonController::DeleteLoadingPanel() ");
        this.loadingPanelController.DisableLoadingIconAndBackground(false);
    }

    public void Disconnect()
    {
        Debug.Log("PhotonController::Disconnect() ");
		// Does nothing unless connected. The manager is destroyed and the room data cleared before
		// the connector disconnects, so the networked object is removed while the connection still
		// exists.
		if(this.networkConnector.IsConnect){
            DeletePhotonManager();

			ResetLeaveMemberList();
            dungeonMultiData.Initialize();
            this.networkConnector.Disconnect ();
        }       
    }

	public void LeaveRoom()
	{
		Debug.Log( "PhotonController::LeaveRoom() " );
		networkConnector.LeaveRoom ();
		ResetLeaveMemberList();
	}

	public void CloseConnectionOther()
	{
		Debug.Log( "PhotonController::CloseConnectionAll() " );
		networkConnector.CloseConnectionOther ();
	}

	/// <summary>
	/// A failed room creation hides the loading panel and also drops the connection, while
	/// RoomJoinFailed only hides the panel.
	/// </summary>
	public void RoomCreateFailed()
	{
        Debug.Log("PhotonController::ConnectFailed() ");
        this.DeleteLoadingPanel();

		networkConnector.Disconnect ();
	}

	public void RoomJoinFailed()
	{
		Debug.Log( "PhotonController::RoomJoinFailed() " );
        this.DeleteLoadingPanel();
	}

    private void MakePhotonManager()
	{
		Debug.Log( "PhotonController::MakePhotonManager() PhotonNetwork.isMasterClient:"+PhotonNetwork.isMasterClient );
		// Only the master client creates the manager, and only when none is held.
		// PhotonNetwork.Instantiate loads the prefab from Resources by this path and spawns it for
		// the room in group 0.
		if (PhotonNetwork.isMasterClient && null == photonManager) {
			PhotonNetwork.Instantiate ("SamplePanels/Main/Quest/Window/Dungeon/PhotonManager", Vector3.zero, Quaternion.Euler (0, 0, 0), 0);
		}
		
	}

	private void DeletePhotonManager()
	{
		Debug.Log( "PhotonController::DeletePhotonManager() " );
		// On non-master clients the reference is left untouched.
		if ( PhotonNetwork.isMasterClient && null != photonManager) {
			Debug.Log( "PhotonController::DeletePhotonManager() PhotonNetwork.isMasterClient:"+PhotonNetwork.isMasterClient );
			PhotonNetwork.Destroy (photonManager.gameObject);
			photonManager = null;			
		}
	}

	public void SetPhotonManagerCreatEvent(UnityAction call)
	{
		Debug.Log( "PhotonController::SetPhotonManagerCreatEvent() " );
		photonManagerCreateEvent.AddListener(call);
	}

	/// <summary>
	/// Drops every listener added at runtime, so a pending callback will not fire on the next
	/// OnPhotonManagerCreat.
	/// </summary>
	public void DelPhotonManagerCreatEvent()
	{
		Debug.Log( "PhotonController::DelPhotonManagerCreatEvent() " );

		if(0 <= this.photonManagerCreateEvent.GetPersistentEventCount()){
			photonManagerCreateEvent.RemoveAllListeners ();
		}else{
			Debug.Log( "PhotonController::DelPhotonManagerCreatEvent() event is non error" );
		}
	}

	/// <summary>
	/// Invokes the queued callbacks and then clears them, so each registration fires at most once;
	/// the null branch covers calls made before Start has created the event.
	/// </summary>
	public void OnPhotonManagerCreat()
	{
		Debug.Log( "PhotonController::OnPhotonManagerCreat() " );

		if( null != photonManagerCreateEvent ) {
			photonManagerCreateEvent.Invoke();
			photonManagerCreateEvent.RemoveAllListeners ();
		}else{
			Debug.Log( "PhotonController::OnPhotonManagerCreat() photonManagerCreateEvent is null erorr" );
		}
	}

    public void SetOfflineMode(bool bSet)
    {
        Debug.Log("PhotonController::SetRoomName() bSet:"+bSet);

		// The leave list is cleared whenever the online or offline mode changes.
		ResetLeaveMemberList();
        this.networkConnector.SetOfflineMode(bSet);
    }

	/// <summary>
	/// Sets PhotonNetwork's flag directly, skipping both the connector and the leave-list reset
	/// done by SetOfflineMode.
	/// </summary>
	public void forceOffline(){
		PhotonNetwork.offlineMode = true;
	}

    public void SetRoomName(string roomName)
    {
        Debug.Log("PhotonController::SetRoomName() roomName:" + roomName);

        this.dungeonMultiData.RoomName = roomName;
    }


    public void SetRoomMaster(bool bSet)
    {
        Debug.Log("PhotonController::SetRoomMaster() bSet:" + bSet);

        this.networkConnector.SetRoomMaster(bSet);
    }
    
    public void SetIsVisible(bool bSet)
    {
        Debug.Log("PhotonController::SetIsVisible() bSet:" + bSet);

        this.networkConnector.SetIsVisible(bSet);
    }

    public void SetIsOpen(bool bSet)
    {
        Debug.Log("PhotonController::SetIsOpen() bSet:" + bSet);


        this.networkConnector.SetIsOpen(bSet);
    }

    /// <summary>
    /// Looks up the cached room list for an exact Name match. On a match, MultiRoomInfo becomes a
    /// one-entry array and RoomInfoNum 0 selects it, and the method returns true; with no match
    /// DungeonMultiData is left unchanged and it returns false.
    /// </summary>
    public bool SetCodeJoinRoom(string roomCode)
    {
        Debug.Log("PhotonController::SetCodeJoinRoom() roomCode:" + roomCode);

        bool ret = false;

		RoomInfo[] listRoomInfo = this.GetRoomList();
        for (int idx = 0; idx < listRoomInfo.Length; idx++)
        {
            if (listRoomInfo[idx].Name == roomCode)
            {
                this.dungeonMultiData.MultiRoomInfo = new DungeonMultiData.RoomInfo[1];
                // The room's display name and master name both come from the room's "userName"
                // custom property.
                this.dungeonMultiData.MultiRoomInfo[0].roomName = this.networkConnector.GetRoomCustomProperty("userName", listRoomInfo[idx]);
                this.dungeonMultiData.MultiRoomInfo[0].roomId = listRoomInfo[idx].Name;
                this.dungeonMultiData.MultiRoomInfo[0].roomMasterName = this.networkConnector.GetRoomCustomProperty("userName", listRoomInfo[idx]);
                this.dungeonMultiData.MultiRoomInfo[0].roomMasterUid = this.networkConnector.GetRoomCustomProperty("userId", listRoomInfo[idx]);
                this.dungeonMultiData.MultiRoomInfo[0].dungeonName = string.Empty;
                this.dungeonMultiData.MultiRoomInfo[0].menberNum = listRoomInfo[idx].PlayerCount;
                ret = true;
                this.dungeonMultiData.RoomInfoNum = 0;
                break;
            }
        }

        return ret;
    }

    public void SetRandomMatching(bool bSet)
    {
        Debug.Log("PhotonController::SetRandomMatching() bSet:" + bSet);

        // The flag is stored as the string constant strTrue or strFalse, which
        // UpdateRandomMatchingRoomList compares against; the same value is mirrored into
        // IsDispRandom.
        if (bSet)
        {
            this.networkConnector.SetRoomCustomProperty("isRandomMatching", ConstantValue.Photon.strTrue);
        }
        else
        {
            this.networkConnector.SetRoomCustomProperty("isRandomMatching", ConstantValue.Photon.strFalse);
        }

        this.dungeonMultiData.IsDispRandom = bSet;
    }

    public void SetFriendSearch(bool bSet)
    {
        Debug.Log("PhotonController::SetFriendSearch() bSet:" + bSet);

        if (bSet)
        {
            // UpdateFriendRoomList only lists rooms whose "isFriendSearch" property equals
            // strTrue.
            this.networkConnector.SetRoomCustomProperty("isFriendSearch", ConstantValue.Photon.strTrue);
        }
        else
        {
            this.networkConnector.SetRoomCustomProperty("isFriendSearch", ConstantValue.Photon.strFalse);
        }

        this.dungeonMultiData.IsDispFriend = bSet;
    }

    public void UpdatedFriendList(List<FriendInfo> friendInfo)
    {
        Debug.Log("PhotonController::UpdatedFriendList() ");
    }

    /// <summary>
    /// Builds MultiRoomInfo from the connector's friend info and room list. Two passes are used,
    /// first to count and then to fill, so every array is sized exactly.
    /// </summary>
    private void UpdateFriendRoomList()
    {
        Debug.Log("PhotonController::UpdateFriendRoomList() ");

		List<FriendInfo> friendInfo = this.networkConnector.FriendInfo;

        // オンラインかつルーム入室になっているフレンドをピックします
        int enableFriendNum = 0;
        for (int idx = 0; idx < friendInfo.Count; idx++)
        {
            Debug.Log("PhotonController::UpdatedFriendList() i:" + idx + ", friendInfo[i]["
                + "IsOnline:" + friendInfo[idx].IsOnline + ", "
                + "IsInRoom:" + friendInfo[idx].IsInRoom + ", "
                + "Name:" + friendInfo[idx].Name + ", "
                + "friendInfo[i].Room:" + friendInfo[idx].Room + "]"
                );

            // Only friends who are both online and inside a room can lead to a joinable room.
            if (friendInfo[idx].IsOnline && friendInfo[idx].IsInRoom)
            {
                enableFriendNum++;
            }
        }
        Debug.Log("PhotonController::UpdatedFriendList() enableFriendNum:" + enableFriendNum);
        // Holds friendInfo indices of qualifying friends; for friends [A online in room, B
        // offline, C online in room] it becomes {0, 2}.
        int[] enableFriendIdx = new int[enableFriendNum];
        enableFriendNum = 0;
        for (int idx = 0; idx < friendInfo.Count; idx++)
        {
            if (friendInfo[idx].IsOnline && friendInfo[idx].IsInRoom)
            {
                enableFriendIdx[enableFriendNum] = idx;
                enableFriendNum++;
            }
        }

        RoomInfo[] listRoomInfo = this.networkConnector.GetRoomList();

        // フレンド情報に一致するルームで、入室可能なものをピックします
        int enableRoomNum = 0;
        // A room counts when it is not full, its Name equals a qualifying friend's Room, and its
        // "isFriendSearch" property is strTrue. It is counted once per matching friend, so two
        // friends in the same room produce two entries.
        for (int roomIdx = 0; roomIdx < listRoomInfo.Length; roomIdx++)
        {
            for (int friendIdx = 0; friendIdx < enableFriendIdx.Length; friendIdx++)
            {
                if (listRoomInfo[roomIdx].MaxPlayers != listRoomInfo[roomIdx].PlayerCount
                    && listRoomInfo[roomIdx].Name == friendInfo[enableFriendIdx[friendIdx]].Room
					&& ConstantValue.Photon.strTrue == networkConnector.GetRoomCustomProperty("isFriendSearch", listRoomInfo[roomIdx])
                    )
                {
                    enableRoomNum++;
                }
            }
        }
        Debug.Log("PhotonController::UpdatedFriendList() enableRoomNum:" + enableRoomNum);

        // Stamps the list with the room-list age it was built from.
        this.dungeonMultiData.RoomInfoAge = this.RoomListAge;
        // The fill loop below must use exactly the same condition as the count loop, or it would
        // overrun this array or leave default entries.
        this.dungeonMultiData.MultiRoomInfo = new DungeonMultiData.RoomInfo[enableRoomNum];
        enableRoomNum = 0;
        for (int roomIdx = 0; roomIdx < listRoomInfo.Length; roomIdx++)
        {
            for (int friendIdx = 0; friendIdx < enableFriendIdx.Length; friendIdx++)
            {
                if (listRoomInfo[roomIdx].MaxPlayers != listRoomInfo[roomIdx].PlayerCount
					 && listRoomInfo[roomIdx].Name == friendInfo[enableFriendIdx[friendIdx]].Room
					&& ConstantValue.Photon.strTrue == networkConnector.GetRoomCustomProperty("isFriendSearch", listRoomInfo[roomIdx])
                    )
                {
                    // Prepending string.Empty turns a missing property (null) into "", unlike the
                    // roomMasterName line below.
                    this.dungeonMultiData.MultiRoomInfo[enableRoomNum].roomName = string.Empty + this.networkConnector.GetRoomCustomProperty("userName", listRoomInfo[roomIdx]);
                    this.dungeonMultiData.MultiRoomInfo[enableRoomNum].roomId = listRoomInfo[roomIdx].Name;
                    this.dungeonMultiData.MultiRoomInfo[enableRoomNum].roomMasterName = this.networkConnector.GetRoomCustomProperty("userName", listRoomInfo[roomIdx]);
                    this.dungeonMultiData.MultiRoomInfo[enableRoomNum].roomMasterUid = this.networkConnector.GetRoomCustomProperty("userId", listRoomInfo[roomIdx]);
                    this.dungeonMultiData.MultiRoomInfo[enableRoomNum].dungeonName = string.Empty;
                    this.dungeonMultiData.MultiRoomInfo[enableRoomNum].menberNum = listRoomInfo[roomIdx].PlayerCount;
                    enableRoomNum++;
                }
            }
        }   
    }

    private bool CodeRoomSearch(string roomName)
    {
        Debug.Log("PhotonController::CodeRoomSearch() roomName:" + roomName);

        bool bRet = false;

        // Returns the connector's result unchanged.
        if(this.networkConnector.CodeRoomSearch(roomName))
        {
            bRet = true;
        }
        else
        {
            bRet = false;
        }

        return bRet;
    }

    /// <summary>
    /// Joins a room by name if the connector finds it. On failure the loading panel is hidden and
    /// the method returns false.
    /// </summary>
    public bool JoinRoomByNumber(string roomName)
	{
		Debug.Log( "PhotonController::JoinRoomByNumber() roomName:"+roomName );

		bool bRet = false;

		if(this.CodeRoomSearch(roomName) )
		{
            Debug.Log("PhotonController::JoinRoomByNumber() roomName:" + roomName);
			// The name is stored in questStartData before the parameterless join call.
			this.questStartData.RoomName = roomName;
			this.networkConnector.JoinRoomByNumber ();
			bRet = true;
		}else{
			RoomJoinFailed();
			bRet = false;
		}

		return bRet;
    }

    /// <summary>
    /// Sends the uid of each friend in FriendData to the connector. The callback always receives
    /// true: at once when there are no friends or the connector refuses the search, and otherwise
    /// after IEFriendSearching. MultiRoomInfo is rebuilt only in that last case.
    /// </summary>
    public void FriendSearch(System.Action<bool> returnEvent)
    {
        FriendData friendData = DataContainer.Instance.friendData;
        Debug.Log("PhotonController::FriendSearch() friendNum:" + friendData.friendList.Length);

        int size = friendData.friendList.Length;
        string[] idList = new string[size];
        if (size == 0)
        {
            returnEvent.Invoke(true);
        }
        else
        {
            for (int i = 0; i < size; i++)
            {
                idList[i] = friendData.friendList[i].uid;
            }
            if (this.networkConnector.FriendSearch(idList))
            {
                StartCoroutine(this.IEFriendSearching(returnEvent));
            }
            else
            {
                returnEvent.Invoke(true);
            }
        }
    }

    /// <summary>
    /// Shows the loading panel, then checks once per frame until the connector stops waiting for
    /// the friend list. It then rebuilds the friend room list, hides the panel and invokes the
    /// callback.
    /// </summary>
    private IEnumerator IEFriendSearching(System.Action<bool> returnEvent)
    {
        Debug.Log("PhotonController::IEFriendSearching() ");

        this.loadingPanelController.EnableLoadingIconAndBackground();

        while (this.networkConnector.IsWaitFriendList)
        {
            yield return null;
        }

        this.UpdateFriendRoomList();

        this.loadingPanelController.DisableLoadingIconAndBackground(false);

        returnEvent.Invoke(true);
	}

    /// <summary>
    /// The action is handed to the connector, which runs it on room join; Connect uses this to hook
    /// in MakePhotonManager.
    /// </summary>
    public void SetRoomJoinedEvent(UnityEngine.Events.UnityAction action)
    {
        Debug.Log("PhotonController::SetRoomJoinedEvent() ");
        this.networkConnector.SetRoomJoinedEvent(action);
    }

    public void SetRoomLeftedEvent(UnityEngine.Events.UnityAction action)
    {
        Debug.Log("PhotonController::SetRoomJoinedEvent() ");
        this.networkConnector.SetRoomLeftedEvent(action);
    }

    /// <summary>
    /// These per-player getters return whatever array the connector returns.
    /// </summary>
    public string[] GetPlayerNameList()
    {
        Debug.Log("PhotonController::GetPlayerNameList() ");

        string[] playerNameList = this.networkConnector.GetPlayerNameList();

        return (playerNameList);
    }

    public string[] GetPlayerRankList()
    {
        Debug.Log("PhotonController::GetPlayerRankList() ");

        string[] playerRankList = this.networkConnector.GetPlayerRankList();

        return (playerRankList);
    }

    public string[] GetPlayerUIdList()
    {
        Debug.Log("PhotonController::GetPlayerUidList() ");

        string[] playerUidList = this.networkConnector.GetPlayerUidList();

        return (playerUidList);
    }
	public string[] GetPotentialList()
	{
		Debug.Log( "PhotonController::GetPotentialList() " );

		string[] playerDeckList = this.networkConnector.GetPotentialList();

		return( playerDeckList );
	}

    public string[] GetPlayerDeckList()
    {
        Debug.Log("PhotonController::GetPlayerDeckList() ");

        string[] playerDeckList = this.networkConnector.GetPlayerDeckList();

        return( playerDeckList );
    }

	public string[] GetPlayerDeckLeaderList()
	{
		Debug.Log( "PhotonController::GetPlayerDeckLeaderList() " );

		string[] leaderList = networkConnector.GetLeaderIconList ();

		return (leaderList);
    }
	public string[] GetCharaLevelList()
	{
		Debug.Log( "PhotonController::GetPlayerDeckLeaderList() " );

		string[] leaderList = networkConnector.GetCharaLevelList ();

		return (leaderList);
	}

    public string[] GetBaseJobList()
    {
        Debug.Log("PhotonController::GetPlayerDeckLeaderList() ");


        string[] leaderList = networkConnector.GetBaseJobList();

        return (leaderList);
    }

	public string[] GetPlayerDiceList()
	{
		Debug.Log( "PhotonController::GetPlayerDiceList() " );

		string[] diceList = networkConnector.GetDiceIconList ();

		return( diceList );
	}

    public string[] GetPlayerDeckJobList()
    {
        Debug.Log("PhotonController::GetPlayerDeckJobList() ");

        string[] jobList = networkConnector.GetJobIconList();

        return( jobList );
    }

    /// <summary>
    /// Uses the same count-then-fill pattern as UpdateFriendRoomList. A room qualifies when it is
    /// not full (for example, 4 of 4 players is skipped) and its "isRandomMatching" property equals
    /// strTrue.
    /// </summary>
    public void UpdateRandomMatchingRoomList()
    {
        Debug.Log("PhotonController::UpdateRandomMatchingRoomList() ");

        RoomInfo[] listRoomInfo = this.networkConnector.GetRoomList();
        int enableRoomNum = 0;
        for (int i = 0; i < listRoomInfo.Length; i++)
        {
            if (listRoomInfo[i].MaxPlayers != listRoomInfo[i].PlayerCount
				&& ConstantValue.Photon.strTrue == networkConnector.GetRoomCustomProperty( "isRandomMatching",listRoomInfo[i] ))
            {
                enableRoomNum++;
            }
        }

        this.dungeonMultiData.RoomInfoAge = this.RoomListAge;
        this.dungeonMultiData.MultiRoomInfo = new DungeonMultiData.RoomInfo[enableRoomNum];
        enableRoomNum = 0;
        // This condition must match the counting loop above exactly, or the index would run past
        // the array.
        for (int i = 0; i < listRoomInfo.Length; i++)
        {
            if (listRoomInfo[i].MaxPlayers != listRoomInfo[i].PlayerCount
				&& ConstantValue.Photon.strTrue == networkConnector.GetRoomCustomProperty( "isRandomMatching",listRoomInfo[i] ))
            {
                this.dungeonMultiData.MultiRoomInfo[enableRoomNum].roomName = this.networkConnector.GetRoomCustomProperty("userName", listRoomInfo[i]);
                this.dungeonMultiData.MultiRoomInfo[enableRoomNum].roomId = listRoomInfo[i].Name;
                this.dungeonMultiData.MultiRoomInfo[enableRoomNum].roomMasterName = this.networkConnector.GetRoomCustomProperty("userName", listRoomInfo[i]);
                this.dungeonMultiData.MultiRoomInfo[enableRoomNum].roomMasterUid = this.networkConnector.GetRoomCustomProperty("userId", listRoomInfo[i]);
                this.dungeonMultiData.MultiRoomInfo[enableRoomNum].dungeonName = string.Empty;
                this.dungeonMultiData.MultiRoomInfo[enableRoomNum].menberNum = listRoomInfo[i].PlayerCount;
                enableRoomNum++;
            }
        }
    }

	public bool UpdateRoomList()
	{
		Debug.Log( "PhotonController::UpdateRoomList() " );
		bool ret = this.networkConnector.UpdateRoomList();
		return ret;
	}

	public int[] GetPlayerPhotonIds()
	{
        Debug.Log("PhotonController::GetPlayerPhotonIds() ");

        int[] playerPhotonIds = this.networkConnector.GetPlayerPhotonIds();

        return playerPhotonIds;
    }

	public void SetRoomCustomPropQuestCode()
	{
        Debug.Log("PhotonController::SetRoomCustomPropQuestCode() ");

        // Publishes the locally selected quest code as the room property that UpdateQuestCode
        // reads back.
        this.networkConnector.SetRoomCustomProperty("questCode", this.questStartData.questCode);
    }

	public void UpdateQuestCode()
	{
        Debug.Log("PhotonController::UpdateQuestCode() ");

        // Reads "questCode" with a null room argument and overwrites the local quest code.
        this.questStartData.questCode = this.networkConnector.GetRoomCustomProperty("questCode", null);
    }

    public RoomInfo[] GetRoomList()
    {
        RoomInfo[] listRoomInfo = this.networkConnector.GetRoomList();
        return listRoomInfo;
    }

	/// <summary>
	/// Allocates a fresh zero-filled array rather than clearing the old one.
	/// </summary>
	public void ResetLeaveMemberList(){
		leaveMemberCount = 0;
		leaveMemberList = new int[ConstantValue.Quest.PlayerMaxNum];
	}
	/// <summary>
	/// Returns false when the list is full or the id is already present; otherwise it appends.
	/// Example: with {3,5} and count 2, Add(5) gives false, while Add(7) stores {3,5,7} and sets
	/// count to 3.
	/// </summary>
	public bool AddLeaveMember(int pid){
		if (ConstantValue.Quest.PlayerMaxNum <= leaveMemberCount) {
			return false;
		}
		for (int i = 0; i < leaveMemberCount; i++) {
			if (leaveMemberList [i] == pid) {
				return false;
			}
		}
		leaveMemberList [leaveMemberCount++] = pid;
		return true;
	}
	/// <summary>
	/// Index 0 returns the fill count, and indices 1 to 4 return slots 0 to 3, so 2 gives the
	/// second stored id. An unfilled slot returns 0, and any other index returns -1.
	/// </summary>
	public int GetLeaveMemberList(int it){
		if (it == 0) {
			return leaveMemberCount;
		} else if (0 < it && it < 5) {
			return leaveMemberList [it - 1];
		}
		return -1;
	}
	public bool IsMasterAlive(){
		return 	this.networkConnector.IsMasterAlive ();
	}
    public void changeStatus() {
        this.networkConnector.InitPlayerCustomProp();
    }
}
