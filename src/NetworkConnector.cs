/*
 * Drives a Photon PUN session for multiplayer quest rooms, from connecting through the lobby to
 * creating, joining and leaving rooms. Callers choose a role with SetRoomMaster and SetOfflineMode
 * before Connect. The Photon callbacks then run in a chain: OnConnectedToMaster, OnJoinedLobby,
 * OnReceivedRoomListUpdate, and then either CreateRoom for the master or JoinRoomByNumber for a
 * guest, ending in OnJoinedRoom. The room name travels through questStartData.RoomName in the
 * shared DataContainer singleton: the master draws a random number that is not in the cached room
 * list, and a guest joins the name already stored there. Each player's deck data is published as
 * Photon custom properties and read back as arrays sorted by actor ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Photon;

public class NetworkConnector : PunBehaviour
{
    /// <summary>
    /// Set in Start by looking up the object tagged PhotonController. Join, create and friend-list
    /// results are reported through it.
    /// </summary>
    private PhotonController photonController;

    /// <summary>
    /// One-shot listeners. OnJoinedRoom invokes them and then removes them all, so each registered
    /// call runs for one join only.
    /// </summary>
    private UnityEvent Joined;
    /// <summary>
    /// Holds at most one listener, because SetRoomLeftedEvent clears the event before adding.
    /// OnLeftRoom fires it once and clears it, and Disconnect clears it without firing.
    /// </summary>
    private UnityEvent Lefted;
    /// <summary>
    /// Lobby joined in OnConnectedToMaster when online. Its room list feeds the room-number
    /// uniqueness check.
    /// </summary>
    private TypedLobby typedLobby;
    /// <summary>
    /// Serves both as the template passed to CreateRoom and as the local copy of IsOpen/IsVisible.
    /// UpdateRoomOption pushes those two to the live room. It is replaced with a fresh instance in
    /// Initialize and InitRoomSettings.
    /// </summary>
    private RoomOptions roomOptions;

    /// <summary>
    /// Read only by Connect, so changing it affects only the next connection.
    /// </summary>
    private bool setOfflineMode;
    /// <summary>
    /// Decides the OnJoinedLobby branch: true waits for a room list and creates a room, false joins
    /// the room named in questStartData.
    /// </summary>
    private bool isRoomMaster;
    /// <summary>
    /// Arms a one-time room list refresh. The next OnReceivedRoomListUpdate consumes it and, for
    /// the master, starts room creation.
    /// </summary>
    private bool isWaitRoomList;
    private bool isWaitFriendList;
    /// <summary>
    /// Room list snapshot taken by UpdateRoomList. It is null until the first refresh inside a
    /// lobby.
    /// </summary>
    private RoomInfo[] roomInfo;

    /// <summary>
    /// Bounds of the random room number. The upper bound is inclusive, because MakeRoom passes
    /// maxRoomNum + 1 to the exclusive int Random.Range, so 10000 through 90000 can be drawn.
    /// </summary>
    private readonly int minRoomNum = 10000;
    private readonly int maxRoomNum = 90000;
    /// <summary>
    /// Applied as RoomOptions.MaxPlayers whenever roomOptions is rebuilt.
    /// </summary>
    private readonly byte maxUserNum = 4;
    /// <summary>
    /// Number of random candidates MakeRoom tries per frame before yielding.
    /// </summary>
    private readonly int roomNameCreateNum = 10;
    /// <summary>
    /// Number of extra CreateRoom attempts after server-side failures. With tryRoomCreateCnt
    /// starting at 0, failures at counts 0 through 4 retry, and the failure at count 5 gives up, so
    /// there are 6 attempts in total.
    /// </summary>
    private readonly int roomCreateNum = 5;
    /// <summary>
    /// Time limit in seconds, summed from Time.deltaTime across the frames MakeRoom spends looking
    /// for a free room name.
    /// </summary>
    private readonly float roomCreateTryTime = 3f;

    private readonly bool isOpenDeault = true;
    private readonly bool isVisibleDefault = true;
    /// <summary>
    /// Compared with PhotonNetwork.FriendsListAge, which is in milliseconds, so a new friend lookup
    /// is allowed once more than 10 seconds have passed.
    /// </summary>
    private readonly int friendListInterval = 10 * 1000;

    //ルーム作成試行回数
    private int tryRoomCreateCnt;
    //ルームリスト世代
    private int roomListAgeOld;
    /// <summary>
    /// Generation counter, raised by each room list update and by forced refreshes. roomListAgeOld
    /// records the generation held in roomInfo, and a difference means the cache is stale.
    /// </summary>
    private int roomListAgeNow;
    /// <summary>
    /// realtimeSinceStartup at the last roomInfo refresh. It drives the forced refresh in
    /// UpdateRoomList.
    /// </summary>
    private float lastUpdateTime;
    //マスターが生存しているかフラグ
    private bool isMasterAlive;
    //画面遷移中フラグ
    private bool isReEntry;
    /// <summary>
    /// These accessors look up the DataContainer singleton on every use rather than caching a
    /// reference, so they always see its current data objects.
    /// </summary>
    private UserData userData
    {
        get
        {
            return SingletonMonoBehaviour<DataContainer>.Instance.userData;
        }
    }

    private DeckData deckData
    {
        get
        {
            return SingletonMonoBehaviour<DataContainer>.Instance.deckData;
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

    //ゲーム開始時に初期化
    private void Awake()
    {
        // A placeholder player name is set until Connect or room creation replaces it with the
        // user's Uid.
        Debug.Log("NetworkConnector::Awake()");

        PhotonNetwork.playerName = "default";

        //初期化
        Initialize();

        //クラス、列挙型のシリアライズ化
        PhotonSerializer.Register();
    }

    /** 初期化 */
    public void Initialize()
    {
        // Creating new events discards any listeners registered earlier.
        this.Joined = new UnityEvent();
        this.Lefted = new UnityEvent();

        //オフラインモードを解除
        setOfflineMode = false;
        isRoomMaster = false;

        //ロビーは今の所デフォルトロビーに無指定で入る
        typedLobby = new TypedLobby();
        typedLobby.Name = "dratania";
        typedLobby.Type = LobbyType.Default;

        roomOptions = new RoomOptions();
        //ルーム人数を設定
        roomOptions.MaxPlayers = maxUserNum;

        // Armed from the start so that the first room list after joining a lobby fills the cache.
        isWaitRoomList = true;
        isWaitFriendList = false;
        tryRoomCreateCnt = 0;
        roomListAgeOld = 0;
        roomListAgeNow = 0;
        lastUpdateTime = Time.realtimeSinceStartup;
        isMasterAlive = true;
        isReEntry = false;
    }

    //シーン開始時に１回だけ実行
    private void Start()
    {
        // The SetIsOpen/SetIsVisible calls below only take effect on a live room when this client
        // is master inside one. Otherwise they just reset roomOptions.
        Debug.Log("NetworkConnector::Start()");

        //PhotonControllerのオブジェクトを取得
        photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
        //ルーム参加拒否状態解除
        SetIsOpen(isOpenDeault);
        //ルーム公開状態解除
        SetIsVisible(isVisibleDefault);

        isReEntry = false;
    }

    /** マスターに接続した時 */
    public override void OnConnectedToMaster()
    {
        Debug.Log("NetworkConnector::OnConnectedToMaster() PhotonNetwork.offlineMode:" + PhotonNetwork.offlineMode);

        // Offline mode skips the lobby and room list entirely, because no server rooms exist to
        // check names against.
        if (PhotonNetwork.offlineMode)
        {
            //プレイヤー名を設定
            PhotonNetwork.playerName = userData.Uid;

            // 到着しているルームを探し、見つからなければ新規作成する。
            PhotonNetwork.JoinRandomRoom();
        }
        else
        {
            // ロビー入室処理 
            PhotonNetwork.JoinLobby(typedLobby);
        }
    }

    /** ロビーに入室完了時 */
    public override void OnJoinedLobby()
    {
        Debug.Log("NetworkConnector::OnJoinedLobby() PhotonNetwork[offlineMode:" + PhotonNetwork.offlineMode + ", isRoomMaster:" + isRoomMaster + ", countOfRooms:" + PhotonNetwork.countOfRooms + "]");

        JoinPlayerListView();
        // Resetting both counters to 0 means UpdateRoomList does not refresh until an update
        // raises roomListAgeNow or the forced-refresh time passes.
        roomListAgeOld = 0;
        roomListAgeNow = 0;

        // The offline path never joins a lobby, so reaching this point offline only logs.
        if (PhotonNetwork.offlineMode)
        {
            // パラメータエラー
            Debug.Log("NetworkConnector::OnJoinedLobby() PhotonNetwork.offlineMode:" + PhotonNetwork.offlineMode + ", parameter error");
            //マスター処理の場合
        }
        else if (isRoomMaster)
        {
            // マスターとして新規ルーム作成
            isWaitRoomList = true;
            tryRoomCreateCnt = 0;
        }
        else
        {
            // A guest joins only when a room name was stored beforehand. With an empty name it
            // stays in the lobby with nothing joined.
            photonController.DeleteLoadingPanel();
            if (string.Empty != questStartData.RoomName)
            {
                Debug.Log("NetworkConnector::OnJoinedLobby() questStartData.RoomName:" + questStartData.RoomName);
                JoinRoomByNumber();
            }
            else
            {
                // クエスト画面からくる正常時はここに流れてこない
            }
        }

    }

    /**ルームリスト更新時*/
    public override void OnReceivedRoomListUpdate()
    {
        Debug.Log("NetworkConnector::OnReceivedRoomListUpdate() " +
                  "isWaitRoomList:" + isWaitRoomList + ", isRoomMaster:" + isRoomMaster + ", roomListAgeNow:" + roomListAgeNow + "->" + (roomListAgeNow + 1));

        // Every update raises the generation. Only the first update after arming isWaitRoomList
        // refreshes the cache. For example, roomListAgeNow goes from 0 to 1 while roomListAgeOld
        // is 0, so UpdateRoomList fetches the list and sets roomListAgeOld to 1.
        roomListAgeNow++;
        if (isWaitRoomList)
        {
            UpdateRoomList();
            isWaitRoomList = false;

            //マスター処理の場合はルームリストを元に新しいルーム作成
            if (isRoomMaster) CreateRoom();
        }
    }

    /**ルーム検索失敗時*/
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("NetworkConnector::OnPhotonRandomJoinFailed() " +
                  "codeAndMsg[]:" + codeAndMsg);

        // Both random-join and named-join failures go to the same handler, and neither is retried
        // here.
        photonController.RoomJoinFailed();
    }

    /**ルーム入室失敗時*/
    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("NetworkConnector::OnPhotonJoinRoomFailed() " +
                  "codeAndMsg[]:" + codeAndMsg);

        photonController.RoomJoinFailed();
    }

    /**ルームに入室成功Event*/
    public override void OnJoinedRoom()
    {
        Debug.Log("NetworkConnector::OnJoinedRoom() roomOptions.MaxPlayers:" + roomOptions.MaxPlayers +
            ", PhotonNetwork[room:" + PhotonNetwork.room + ", offlineMode:" + PhotonNetwork.offlineMode + ", playerName:" + PhotonNetwork.playerName + "]");

        // Clearing questStartData.RoomName stops a later lobby join from rejoining this room. The
        // actual room name is kept in dungeonMultiData instead.
        tryRoomCreateCnt = 0;
        questStartData.RoomName = string.Empty;
        dungeonMultiData.RoomName = PhotonNetwork.room.Name;

        //マスタークライアントの場合のみオプション設定
        if (PhotonNetwork.isMasterClient)
        {
            // MakeRoom creates the room closed and hidden. Restoring the defaults here opens the
            // room to others only after its creator is inside.
            InitRoomJoinSettings();
            if (!isReEntry)
            {
                //ルーム検索出来ないバグ対応（多重してしまった）
                photonController.DeleteLoadingPanel();

            }
        }

        JoinPlayerListView();

        //プレイヤー入室後に処理を始める
        if (this.Joined != null)
        {
            this.Joined.Invoke();
            this.Joined.RemoveAllListeners();
        }

        isReEntry = false;

    }

    /**PhotonPlayer入室完了*/
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // These keys are the player properties published by InitPlayerCustomProp.
        Debug.Log("NetworkConnector::OnPhotonPlayerConnected() newPlayer.ID:" + newPlayer.ID);
        Debug.Log("NetworkConnector::OnPhotonPlayerConnected() userName:" + newPlayer.CustomProperties["userName"]);
        Debug.Log("NetworkConnector::OnPhotonPlayerConnected() userId:" + newPlayer.CustomProperties["userId"]);
        Debug.Log("NetworkConnector::OnPhotonPlayerConnected() userDeckId:" + newPlayer.CustomProperties["userDeckId"]);
    }

    /**PhotonPlayer退去完了*/
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Debug.Log("NetworkConnector::OnPhotonPlayerDisconnected() otherPlayer.ID:" + otherPlayer.ID);
    }

    /**ルームから退室完了時*/
    public override void OnLeftRoom()
    {
        Debug.Log("NetworkConnector::OnLeftRoom() ");

        //プレイヤーから抜けた後に処理を始める
        if (this.Lefted != null)
        {
            this.Lefted.Invoke();
            this.Lefted.RemoveAllListeners();
        }
    }

    /** マスタークライアントがインスタンス化を行った時 */
    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        Debug.Log("NetworkConnector::OnPhotonInstantiate()");
        // クエスト作成する人は、ここから開始
        Debug.Log(info.photonView.gameObject.name);
    }

    /** ルームの作成に失敗した時 */
    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("NetworkConnector::OnPhotonCreateRoomFailed() " + codeAndMsg);

        // codeAndMsg holds Photon's error code and message.
        for (int i = 0; i < codeAndMsg.Length; i++)
        {
            Debug.Log("NetworkConnector::OnPhotonCreateRoomFailed() error:" + codeAndMsg[i]);
        }

        //ルーム作成通信を規定回数試行
        if (roomCreateNum > tryRoomCreateCnt)
        {
            tryRoomCreateCnt++;
            // 生成した部屋を見つけることができなかったので、再度作成
            CreateRoom();
        }
        else
        {
            Debug.Log("NetworkConnector::OnPhotonCreateRoomFailed() retry count over");
            photonController.RoomCreateFailed();
        }

    }


    //フレンド取得時
    public override void OnUpdatedFriendList()
    {
        Debug.Log("NetworkConnector::OnUpdatedFriendList() " +
                  "PhotonNetwork.Friends.Count:" + PhotonNetwork.Friends.Count + ", PhotonNetwork.playerName:" + PhotonNetwork.playerName);
        // Answers a FindFriends request from FriendSearch and clears the wait flag that
        // FriendSearch set.
        photonController.UpdatedFriendList(PhotonNetwork.Friends);
        isWaitFriendList = false;
    }

    private void OnGUI()
    {

    }
    /*------- 制御 -------*/
    /** ルーム参加情報を初期化 */
    private void InitRoomSettings()
    {
        // Resets per-room state after leaving or disconnecting. The new RoomOptions drops the
        // IsOpen/IsVisible values and custom properties, and isMasterAlive is set to true again
        // for the next session. The room list counters and isWaitRoomList are left as they are.
        Debug.Log("NetworkConnector::InitRoomSettings() ");

        PhotonNetwork.playerName = string.Empty;
        //オフラインモードを解除
        setOfflineMode = false;
        isRoomMaster = false;

        tryRoomCreateCnt = 0;
        roomOptions = new RoomOptions();
        //ルーム人数を設定
        roomOptions.MaxPlayers = maxUserNum;
        isMasterAlive = true;

        // The DataContainer check lets this run safely when the singleton is absent, such as
        // during scene teardown.
        if (null != SingletonMonoBehaviour<DataContainer>.Instance)
        {
            if(null != dungeonMultiData)dungeonMultiData.RoomName = string.Empty;
            if(null != questStartData)questStartData.questCode = string.Empty;
        }

    }
    private void InitRoomJoinSettings()
    {
        Debug.Log("NetworkConnector::InitRoomJoinSettings() ");

        //ルーム公開状態解除
        SetIsOpen(isOpenDeault);
        //ルームの可視性を設定
        SetIsVisible(isVisibleDefault);
    }

    /** ルーム情報リストを更新 */
    public bool UpdateRoomList()
    {
        // Returns true only when roomInfo was refreshed on this call. Outside a lobby it returns
        // false and keeps the previous snapshot.
        Debug.Log("NetworkConnector::UpdateRoomList() ");

        bool rBool = false;
        //ロビー入室している場合のみ
        if (PhotonNetwork.insideLobby)
        {
            //ルームリスト変更時
            if (roomListAgeOld != roomListAgeNow)
            {
                roomInfo = PhotonNetwork.GetRoomList();
                roomListAgeOld = roomListAgeNow;
                lastUpdateTime = Time.realtimeSinceStartup;
                rBool = true;
            }
            //ルームリスト最終更新時間が一定時間経過の場合
            else if (Time.realtimeSinceStartup - lastUpdateTime > ConstantValue.Photon.forcedUpdateTime)
            {
                Debug.Log("NetworkConnector::UpdateRoomList() [lastUpdateTime:" + lastUpdateTime + "] -> [Time.realtimeSinceStartup:" + Time.realtimeSinceStartup + "]");
                roomInfo = PhotonNetwork.GetRoomList();
                roomListAgeNow++;
                roomListAgeOld = roomListAgeNow;
                lastUpdateTime = Time.realtimeSinceStartup;
                rBool = true;
            }
            else
            {
                Debug.Log("NetworkConnector::UpdateRoomList() roomListAgeOld:" + roomListAgeOld + ", roomListAgeNow:" + roomListAgeNow + ", roomListAge is not Update!");
            }
        }
        else
        {
            Debug.Log("NetworkConnector::UpdateRoomList() PhotonNetwork.insideLobby:" + PhotonNetwork.insideLobby + ", not insideLobby Error");
        }

        return rBool;
    }

    /** ルーム設定更新 */
    private void UpdateRoomOption()
    {
        // Only the master client inside a room may change these room flags. In any other state the
        // values stay in roomOptions and apply at the next CreateRoom.
        if (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.room.IsOpen = roomOptions.IsOpen;
            PhotonNetwork.room.IsVisible = roomOptions.IsVisible;
        }

    }

    /** ルーム作成プロパティ初期化 */
    private void InitRoomCustomProp()
    {
        //ルームのプロパティ定義
        roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
        // Room properties identify the creator by name, Uid and level. The two flags start as the
        // ConstantValue false string.
        roomOptions.CustomRoomProperties.Add("userName", userData.UserName);
        roomOptions.CustomRoomProperties.Add("userId", userData.Uid);
        roomOptions.CustomRoomProperties.Add("isRandomMatching", ConstantValue.Photon.strFalse);
        roomOptions.CustomRoomProperties.Add("isFriendSearch", ConstantValue.Photon.strFalse);
        roomOptions.CustomRoomProperties.Add("userLevel", userData.Level);
        //ランダム表示フラグを初期化
        dungeonMultiData.IsDispRandom = false;

        // Every key is listed for the lobby, so room list entries carry all of them, and
        // GetRoomCustomProperty can read them from a RoomInfo.
        string[] strRoom = roomOptions.CustomRoomProperties.Select(x => x.Key.ToString()).ToArray();
        roomOptions.CustomRoomPropertiesForLobby = strRoom;

        // Before the room exists, the properties reach the server through roomOptions in
        // CreateRoom. Inside a room they are pushed directly.
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.room.SetCustomProperties(roomOptions.CustomRoomProperties);
        }
    }

    /** プレイヤープロパティ初期化 */
    public void InitPlayerCustomProp()
    {
        // Values come from the selected deck, with its first character treated as the leader. This
        // requires userDecks[SelectDeckNum] to exist and have at least one character. The
        // Get...List methods read these keys back for every player.
        ExitGames.Client.Photon.Hashtable customProp = new ExitGames.Client.Photon.Hashtable();
        customProp.Add("userName", userData.UserName);
        customProp.Add("userId", userData.Uid);
        customProp.Add("userDeckId", deckData.userDecks[deckData.SelectDeckNum].id);
        // The key "userRank" holds userData.Level, which GetPlayerRankList returns.
        customProp.Add("userRank", userData.Level);
        customProp.Add("leaderIcon", deckData.userDecks[deckData.SelectDeckNum].userDeckCharacters[0].image2);
        customProp.Add("level", deckData.userDecks[deckData.SelectDeckNum].userDeckCharacters[0].level);
        customProp.Add("baseJobId", deckData.userDecks[deckData.SelectDeckNum].userDeckCharacters[0].baseJobId);
        customProp.Add("diceIcon", deckData.userDecks[deckData.SelectDeckNum].userDeckCharacters[0].diceImage1);
        customProp.Add("jobIcon", deckData.userDecks[deckData.SelectDeckNum].userDeckCharacters[0].jobImage);
        customProp.Add("potential", deckData.userDecks[deckData.SelectDeckNum].userDeckCharacters[0].potentialLevel);
        PhotonNetwork.player.SetCustomProperties(customProp);
    }

    // ルーム検索
    private bool CheckExistRoomName(string roomName)
    {
        bool rb = false;
        Debug.Log("NetworkConnector::CheckExistRoomName() PhotonNetwork.insideLobby:" + PhotonNetwork.insideLobby);
        // With no snapshot, the name counts as not found. MakeRoom then accepts its first
        // candidate without any uniqueness check.
        if (roomInfo == null)
        {
            Debug.Log("NetworkConnector::CheckExistRoomName() roomInfo is null error");
            return rb;
        }
        else
        {
            Debug.Log("NetworkConnector::CheckExistRoomName() roomInfo.Length:" + roomInfo.Length);
            //ルームの検索
            for (int i = 0; i < roomInfo.Length; ++i)
            {
                // Exact, case-sensitive name comparison over the whole cached list.
                if (roomInfo[i].Name == roomName)
                {
                    rb = true;
                    break;
                }
            }
        }

        return rb;
    }

    //ルーム作成（マスター）
    private void CreateRoom()
    {
        //マスター生存フラグをONに
        isMasterAlive = true;

        Debug.Log("NetworkConnector::CreateRoom() ");

        StartCoroutine(MakeRoom());
    }

    //ルーム名（部屋番号）を決める
    IEnumerator MakeRoom()
    {
        int roomNum = 0;
        string roomName = string.Empty;
        bool isLoop = true;
        float tryTime = 0;
        // Cleared first, so an empty name after the loop means no free number was found.
        questStartData.RoomName = string.Empty;

        //have valid room name
        //全て0で作成してバグったため、ループさせて作る
        while (isLoop)
        {
            //一行0のバグが発生した時のために作成失敗を10回試行
            for (int i = 0; i < roomNameCreateNum; i++)
            {
                //5桁のルーム番号を作る(10000から90000)
                roomNum = UnityEngine.Random.Range(minRoomNum, maxRoomNum + 1);
                roomName = roomNum.ToString();

                if (!CheckExistRoomName(roomName))
                {
                    questStartData.RoomName = roomName;
                    isLoop = false;
                    break;
                }
            }

            //リトライ時間制限
            yield return null;
            tryTime += Time.deltaTime;
            if (roomCreateTryTime < tryTime)
            {
                photonController.RoomCreateFailed();
                isLoop = false;
            }

        }

        // The player name and properties are published before creation so that the room and its
        // members see them on arrival. The room is created closed and hidden, and OnJoinedRoom
        // reopens it.
        if (string.Empty != questStartData.RoomName)
        {
            PhotonNetwork.playerName = userData.Uid;
            InitPlayerCustomProp();
            InitRoomCustomProp();
            SetIsOpen(false);
            SetIsVisible(false);
            //ルーム作成
            PhotonNetwork.CreateRoom(questStartData.RoomName, roomOptions, null);
        }
        else
        {
            //fail state
        }
    }

    //ルーム参加（数字から）
    public void JoinRoomByNumber()
    {
        // The result arrives through OnJoinedRoom or OnPhotonJoinRoomFailed.
        Debug.Log("NetworkConnector::JoinRoomByNumber() questStartData.RoomName:" + questStartData.RoomName);

        //ルーム公開状態解除
        SetIsOpen(isOpenDeault);
        SetIsVisible(isVisibleDefault);
        // Player properties are set before joining so that existing members receive them together
        // with the new player.
        InitPlayerCustomProp();
        PhotonNetwork.JoinRoom(questStartData.RoomName);
    }

    //プレイヤーリスト表示
    private void JoinPlayerListView()
    {
        // Diagnostic listing of players, called after joining a lobby and after joining a room.
        Debug.Log("NetworkConnector::JoinPlayerListView() PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length);

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            Debug.Log("NetworkConnector::JoinPlayerListView() i:" + i + ", PhotonNetwork.playerList[i].name:" + PhotonNetwork.playerList[i].NickName);
        }
    }

    /** ルームプロパティ取得 */
    public string GetRoomCustomProperty(string property, RoomInfo roomInfo = null)
    {
        Debug.Log("NetworkConnector::GetRoomCustomProperty() PhotonNetwork.inRoom:" + PhotonNetwork.inRoom + ", property:" + property);
        string rStr;
        // An explicit RoomInfo, such as one from the room list, takes priority. Without one, the
        // current room is read. In all other cases the result is an empty string.
        if (null != roomInfo)
        {
            rStr = roomInfo.CustomProperties[property].ToString();
            Debug.Log("NetworkConnector::GetRoomCustomProperty() rStr:" + rStr);
        }
        else if (PhotonNetwork.inRoom)
        {
            rStr = PhotonNetwork.room.CustomProperties[property].ToString();
            Debug.Log("NetworkConnector::GetRoomCustomProperty() rStr:" + rStr);
        }
        else
        {
            rStr = string.Empty;
            Debug.Log("NetworkConnector::GetRoomCustomProperty() roomInfo is null or not inRoom error");
        }
        return rStr;
    }

    /** ルームプロパティ変更 */
    public void SetRoomCustomProperty(string property, string param)
    {
        Debug.Log("NetworkConnector::SetRoomCustomProperty() " +
                  "PhotonNetwork[inRoom:" + PhotonNetwork.inRoom + ", isMasterClient:" + PhotonNetwork.isMasterClient + "], " +
                  "property:" + property + ", param:" + param);

        if (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
        {
            // roomOptions.CustomRoomProperties is replaced with a single-entry table. Photon's
            // SetCustomProperties updates only the keys it is given, so the room's other
            // properties remain. Calls from a non-master client, or from outside a room, do
            // nothing.
            roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
            roomOptions.CustomRoomProperties.Add(property, param);
            PhotonNetwork.room.SetCustomProperties(roomOptions.CustomRoomProperties);
            Debug.Log("NetworkConnector::SetRoomCustomProperty() " +
                      "room[property:" + property + ", param:" + PhotonNetwork.room.CustomProperties[property] + "]");
        }

    }

    /** ルーム参加完了時のイベント登録 */
    public void SetRoomJoinedEvent(UnityAction call)
    {
        Debug.Log("NetworkConnector::SetRoomJoinedEvent() ");
        // Listeners accumulate until the next OnJoinedRoom, unlike the leave event, which keeps
        // only the latest listener.
        this.Joined.AddListener(call);
    }

    /** ルーム抜けた後処理のイベント登録 */
    public void SetRoomLeftedEvent(UnityAction call)
    {
        Debug.Log("NetworkConnector::SetRoomLeftedEvent() ");
        this.Lefted.RemoveAllListeners();
        this.Lefted.AddListener(call);
    }

    /** ルーム作成者かどうか */
    public void SetRoomMaster(bool bSet)
    {
        Debug.Log("NetworkConnector::SetRoomMaster() isRoomMaster:" + isRoomMaster + ",-> bSet:" + bSet);
        // Must be set before the lobby is joined, because OnJoinedLobby decides between creating
        // and joining based on this flag.
        isRoomMaster = bSet;
    }

    /** オフラインモードの有効無効 */
    public void SetOfflineMode(bool bSet)
    {
        Debug.Log("NetworkConnector::SetOfflineMode() setOfflineMode:" + setOfflineMode + ",-> bSet:" + bSet);
        // Affects only the next Connect. The UpdateRoomOption call just re-sends the current open
        // and visible flags.
        setOfflineMode = bSet;
        UpdateRoomOption();
    }

    /** ルーム参加拒否設定 */
    public void SetIsOpen(bool bSet)
    {
        Debug.Log("NetworkConnector::SetIsOpen() roomOptions.IsOpen:" + roomOptions.IsOpen + ",-> bSet:" + bSet);
        // Stored in roomOptions and pushed live by UpdateRoomOption only when this client is
        // master inside a room.
        roomOptions.IsOpen = bSet;
        UpdateRoomOption();
    }

    /** ルーム可視性設定 */
    public void SetIsVisible(bool bSet)
    {
        Debug.Log("NetworkConnector::SetIsVisible() roomOptions.IsVisible:" + roomOptions.IsVisible + ",-> bSet:" + bSet);
        roomOptions.IsVisible = bSet;
        UpdateRoomOption();
    }

    /** プレイヤーデータ設定 */
    public void SetPhotonPlayerData(bool bSet)
    {
        Debug.Log("NetworkConnector::SetPhotonPlayerData() userData.Uid:" + userData.Uid + ", bSet:" + bSet);

        //playerNameを設定
        if (bSet)
        {
            // GetPlayerUidList reads NickName, so it returns Uids only for players whose name was
            // set this way, by Connect, or by MakeRoom.
            PhotonNetwork.playerName = userData.Uid;
        }
        else
        {
            PhotonNetwork.playerName = string.Empty;
        }
    }

    //ルーム番号(コード)検索結果
    public void SetCodeJoinRoom(string roomCode)
    {
        Debug.Log("NetworkConnector::SetCodeJoinRoom() roomCode:" + roomCode);
    }

    /** フレンド1IDで検索 */
    public bool FriendSearch(string[] friendsToFind )
    {
        Debug.Log("NetworkConnector::FriendSearch() ");

        //対戦相手の検索失敗したかどうかのフラグ
        bool rBool = false;
        isWaitFriendList = true;

        //フレンドリスト更新最終日から一定時間経過後
        if (0 == PhotonNetwork.FriendsListAge || friendListInterval < PhotonNetwork.FriendsListAge)
        {
            // https://doc-api.photonengine.io/ja/pun/current/class_photon_network.html#a9a3f53da5be8b556987bf97eeec5d6f9
            // Find friends by unique userId. Users without unique userId can't be searched and their online state can't be updated.
            if (PhotonNetwork.FindFriends(friendsToFind))
            {
                //結果はOnUpdatedFriendListで通知される
                rBool = true;
            }
            else
            {
                // FindFriends refused the request, so no OnUpdatedFriendList will arrive, and the
                // wait flag is cleared here.
                isWaitFriendList = false;
                rBool = false;
            }
        }
        else
        {
            Debug.Log("NetworkConnector::FriendSearch() interval error PhotonNetwork.FriendsListAge:" + PhotonNetwork.FriendsListAge);
            //通知なし
            isWaitFriendList = false;
            rBool = true;
        }

        return rBool;
    }

    /** マスターサーバーへ接続開始 */
    public void Connect()
    {
        Debug.Log("NetworkConnector::Connect() PhotonNetwork.player:" + PhotonNetwork.player + ", PhotonNetwork.offlineMode:" + PhotonNetwork.offlineMode
                   + ", PhotonNetwork.playerName:" + PhotonNetwork.playerName);

        // In offline mode, setting PUN's offlineMode raises OnConnectedToMaster locally, which
        // takes the JoinRandomRoom branch.
        if (setOfflineMode)
        {
            //オフライン接続を行う
            PhotonNetwork.offlineMode = true;
        }
        else
        {
            // The player name is set to the Uid before connecting so that the server and other
            // players see it.
            PhotonNetwork.playerName = userData.Uid;
            // マスターサーバー接続処理
            //http://doc.exitgames.com/ja/photon-server/GameServerSettings#.E8.A8.AD.E5.AE.9A.E3.83.95.E3.82.A1.E3.82.A4.E3.83.AB.E3.81.AE.E5.88.A9.E7.94.A8.E6.96.B9.E6.B3.95
            PhotonNetwork.ConnectUsingSettings("v1.0.0");
            // sendRate is in sends per second.
            PhotonNetwork.sendRate = 30;
        }
    }

    /** マスターサーバーから切断開始 */
    public void Disconnect()
    {
        // Clearing Lefted first means a disconnect does not run the last registered leave handler.
        this.Lefted.RemoveAllListeners();
        Debug.Log("NetworkConnector::Disconnect() ");

        // The master first closes the room and drops the other players, then disconnects only once
        // it is alone. A non-master disconnects at once.
        if (PhotonNetwork.isMasterClient)
        {
            //プレイヤー少数で作成したルームへの入室防止
            SetIsOpen(false);
            //マスターの場合は他プレイヤーへのコネクションを切る
            CloseConnectionOther();

            StartCoroutine(WaitDisconnect());
        }
        else
        {
            // マスターサーバー切断処理
            PhotonNetwork.Disconnect();
            InitRoomSettings();
        }
    }

    /**他プレイヤー退去待ち*/
    IEnumerator WaitDisconnect()
    {
        bool isLoop = true;
        Debug.Log("NetworkConnector::WaitDisconnect() ");

        // Polls once per frame until PhotonNetwork.otherPlayers is empty, and only then
        // disconnects and resets the room state.
        while (isLoop)
        {
            //部屋のメンバー0人を確認
            if (PhotonNetwork.otherPlayers.Length == 0)
            {
                //自分が部屋参加中
                Debug.Log("NetworkConnector::WaitDisconnect() PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
                isLoop = false;
            }
            yield return null;
        }

        //部屋を削除してマスター切断
        PhotonNetwork.Disconnect();
        InitRoomSettings();
    }

    // ルーム切断 Connectをしていれば、どの画面からでもLobby画面に戻ることができる
    public void LeaveRoom()
    {
        Debug.Log("NetworkConnector::LeaveRoom() PhotonNetwork.inRoom:" + PhotonNetwork.inRoom);

        // InitRoomSettings runs right away, before Photon reports OnLeftRoom, which then fires the
        // leave listener.
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
            InitRoomSettings();
        }

    }

    /** 他のプレイヤーとのコネクションを閉じる */
    public void CloseConnectionOther()
    {
        Debug.Log("NetworkConnector::CloseConnectionAll() PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        PhotonPlayer[] photonOtherPlayers = PhotonNetwork.otherPlayers;
        for (int i = 0; i < photonOtherPlayers.Length; i++)
        {
            Debug.Log("NetworkConnector::CloseConnectionAll() photonOtherPlayers[i].ID:" + photonOtherPlayers[i].ID);
            // Photon only honours CloseConnection from the master client, and this method is
            // called from Disconnect only when this client is master.
            if (PhotonNetwork.player.ID != photonOtherPlayers[i].ID)
            {
                PhotonNetwork.CloseConnection(photonOtherPlayers[i]);
            }
        }

        Debug.Log("NetworkConnector::CloseConnectionAll() PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        for (int i = 0; i < PhotonNetwork.otherPlayers.Length; i++)
        {
            Debug.Log("NetworkConnector::CloseConnectionAll() photonOtherPlayers[i].CustomProperties[\"userName\"]:" + photonOtherPlayers[i].CustomProperties["userName"]);
        }

    }

    /** プレイヤー名リストを取得 */
    public string[] GetPlayerNameList()
    {
        Debug.Log("NetworkConnector::GetPlayerNameList() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        // Every Get...List method follows this pattern. It reads one value and the actor ID for
        // each player, then Array.Sort(keys, items) orders both arrays by ascending ID. For
        // example, IDs [3,1,2] with names [c,a,b] become [1,2,3] and [a,b,c], so index i is the
        // same player across all the lists and GetPlayerPhotonIds.
        string[] playerNames = new string[PhotonNetwork.playerList.Length];
        int[] playerIDs = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            // Every player needs the properties from InitPlayerCustomProp before these lists are
            // read.
            playerNames[i] = PhotonNetwork.playerList[i].CustomProperties["userName"].ToString();
            playerIDs[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetPlayerNameList() " +
                      "playerNames:" + playerNames[i] + ", ID:" + playerIDs[i] + ", i:" + i);
        }
        Array.Sort(playerIDs, playerNames);

        Debug.Log("NetworkConnector::GetPlayerNameList() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        return playerNames;
    }

    /** プレイヤーランクリストを取得 */
    public string[] GetPlayerRankList()
    {
        Debug.Log("NetworkConnector::GetPlayerRankList() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        string[] playerNames = new string[PhotonNetwork.playerList.Length];
        int[] playerIDs = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            // Reads "userRank", which holds the player's level, as set by InitPlayerCustomProp.
            playerNames[i] = PhotonNetwork.playerList[i].CustomProperties["userRank"].ToString();
            playerIDs[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetPlayerNameList() " +
                      "playerNames:" + playerNames[i] + ", ID:" + playerIDs[i] + ", i:" + i);
        }
        Array.Sort(playerIDs, playerNames);

        Debug.Log("NetworkConnector::GetPlayerNameList() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        return playerNames;
    }
    /** リーダーのアイコンリストを取得 */
    public string[] GetLeaderIconList()
    {
        Debug.Log("NetworkConnector::GetLeaderIconList() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        string[] playerNames = new string[PhotonNetwork.playerList.Length];
        int[] playerIDs = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            // Leader icon of the first character in each player's selected deck.
            playerNames[i] = PhotonNetwork.playerList[i].CustomProperties["leaderIcon"].ToString();
            playerIDs[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetLeaderIconList() " +
                      "playerNames:" + playerNames[i] + ", ID:" + playerIDs[i] + ", i:" + i);
        }
        Array.Sort(playerIDs, playerNames);

        Debug.Log("NetworkConnector::GetLeaderIconList() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        return playerNames;
    }

    /** キャラレベルのリストを取得 */
    public string[] GetCharaLevelList()
    {
        Debug.Log("NetworkConnector::GetLeaderIconList() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        string[] playerNames = new string[PhotonNetwork.playerList.Length];
        int[] playerIDs = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            // Level of each player's leader character, returned as text and sorted by actor ID.
            playerNames[i] = PhotonNetwork.playerList[i].CustomProperties["level"].ToString();
            playerIDs[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetLeaderIconList() " +
                      "playerNames:" + playerNames[i] + ", ID:" + playerIDs[i] + ", i:" + i);
        }
        Array.Sort(playerIDs, playerNames);

        Debug.Log("NetworkConnector::GetLeaderIconList() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        return playerNames;
    }

    /** リーダーの基礎ジョブIDリストを取得 */
    public string[] GetBaseJobList()
    {
        Debug.Log("NetworkConnector::GetLeaderIconList() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        string[] playerNames = new string[PhotonNetwork.playerList.Length];
        int[] playerIDs = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            // Base job ID of each player's leader character, in actor-ID order.
            playerNames[i] = PhotonNetwork.playerList[i].CustomProperties["baseJobId"].ToString();
            playerIDs[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetLeaderIconList() " +
                      "playerNames:" + playerNames[i] + ", ID:" + playerIDs[i] + ", i:" + i);
        }
        Array.Sort(playerIDs, playerNames);

        Debug.Log("NetworkConnector::GetLeaderIconList() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        return playerNames;
    }
    /** ダイスのアイコンリストを取得 */
    public string[] GetDiceIconList()
    {
        Debug.Log("NetworkConnector::GetLeaderDiceList() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        string[] playerNames = new string[PhotonNetwork.playerList.Length];
        int[] playerIDs = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            // Dice image of each player's leader character.
            playerNames[i] = PhotonNetwork.playerList[i].CustomProperties["diceIcon"].ToString();
            playerIDs[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetLeaderIconList() " +
                      "playerNames:" + playerNames[i] + ", ID:" + playerIDs[i] + ", i:" + i);
        }
        Array.Sort(playerIDs, playerNames);

        Debug.Log("NetworkConnector::GetLeaderIconList() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        return playerNames;
    }

    /** ジョブのアイコンリストを取得 */
    public string[] GetJobIconList()
    {
        Debug.Log("NetworkConnector::GetJobIconList() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        string[] playerNames = new string[PhotonNetwork.playerList.Length];
        int[] playerIDs = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            // Job image of each player's leader character.
            playerNames[i] = PhotonNetwork.playerList[i].CustomProperties["jobIcon"].ToString();
            playerIDs[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetJobIconList() " +
                      "playerNames:" + playerNames[i] + ", ID:" + playerIDs[i] + ", i:" + i);
        }
        Array.Sort(playerIDs, playerNames);

        Debug.Log("NetworkConnector::GetJobIconList() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        return playerNames;
    }

    /** プレイヤーID名を取得 */
    public string[] GetPlayerUidList()
    {
        Debug.Log("NetworkConnector::GetPlayerUidList() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        string[] playerUids = new string[PhotonNetwork.playerList.Length];
        int[] playerIDs = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            // NickName rather than a custom property, which holds the Uid wherever this class set
            // the player name.
            playerUids[i] = PhotonNetwork.playerList[i].NickName;
            playerIDs[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetPlayerUidList() " +
                      "playerUids:" + playerUids[i] + ", ID:" + playerIDs[i] + ", i:" + i);
        }
        Array.Sort(playerIDs, playerUids);

        Debug.Log("NetworkConnector::GetPlayerUidList() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        return playerUids;
    }

    /** ポテンシャルのリストを取得 */
    public string[] GetPotentialList()
    {
        Debug.Log("NetworkConnector::GetPlayerUidList() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        string[] playerUids = new string[PhotonNetwork.playerList.Length];
        int[] playerIDs = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            // Potential level of each player's leader character, in the same actor-ID order.
            playerUids[i] = PhotonNetwork.playerList[i].CustomProperties["potential"].ToString();
            playerIDs[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetPlayerUidList() " +
                      "potentials:" + playerUids[i] + ", ID:" + playerIDs[i] + ", i:" + i);
        }
        Array.Sort(playerIDs, playerUids);

        Debug.Log("NetworkConnector::GetPlayerUidList() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        return playerUids;
    }

    /** プレイヤーデッキIDを取得 */
    public string[] GetPlayerDeckList()
    {
        Debug.Log("NetworkConnector::GetPlayerDeckList() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        string[] playerDecks = new string[PhotonNetwork.playerList.Length];
        int[] playerIDs = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            // Deck ID of each player's selected deck.
            playerDecks[i] = PhotonNetwork.playerList[i].CustomProperties["userDeckId"].ToString();
            playerIDs[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetPlayerDeckList() " +
                      "playerDecks:" + playerDecks[i] + ", ID:" + playerIDs[i] + ", i:" + i);
        }
        Array.Sort(playerIDs, playerDecks);

        Debug.Log("NetworkConnector::GetPlayerDeckList() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);

        return playerDecks;
    }

    /** プレイヤーのPhotonサーバーID取得 */
    public int[] GetPlayerPhotonIds()
    {
        Debug.Log("NetworkConnector::GetPlayerPhotonIds() " +
                  "PhotonNetwork.playerList.Length:" + PhotonNetwork.playerList.Length + ", PhotonNetwork.otherPlayers.Length:" + PhotonNetwork.otherPlayers.Length);
        int[] playerPhotonIds = new int[PhotonNetwork.playerList.Length];
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            playerPhotonIds[i] = PhotonNetwork.playerList[i].ID;
            Debug.Log("NetworkConnector::GetPlayerPhotonIds() " +
                      "playerPhotonIds:" + playerPhotonIds[i] + ", i:" + i);
        }
        // Sorting the IDs alone gives the same ascending order as the keys in the other lists.
        Array.Sort(playerPhotonIds);

        return playerPhotonIds;
    }

    /** ルーム情報リスト更新して取得 */
    public RoomInfo[] GetRoomList()
    {
        Debug.Log("NetworkConnector::GetRoomList() ");
        // If UpdateRoomList skips the refresh, the previous snapshot is returned, or null before
        // the first refresh in a lobby.
        UpdateRoomList();
        RoomInfo[] rRoomInfo = roomInfo;
        return rRoomInfo;
    }

    /** ルーム名（合言葉）検索結果 */
    public bool CodeRoomSearch(string roomName)
    {
        Debug.Log("NetworkConnector::CodeRoomSearch() roomName:" + roomName);
        //対戦相手の検索失敗したかどうかのフラグ
        bool rBool = false;

        //ルームリスト更新
        UpdateRoomList();

        //ルームの検索
        if (CheckExistRoomName(roomName))
        {
            rBool = true;
        }
        return rBool;
    }

    /** 自分がマスタークライアントかどうか（マスタークライアント生存している場合取得可能） */
    public bool IsMasterClient
    {
        get
        {
            // After any master switch this returns false, even for a client that Photon has made
            // the new master.
            return PhotonNetwork.isMasterClient && isMasterAlive;
        }
        set
        {
            ;
        }
    }
    /** プレイヤーID取得 */
    public int PlayerId
    {
        get
        {
            return PhotonNetwork.player.ID;
        }
        set
        {
            ;
        }
    }
    /** 所属しているルームのクエストコード取得 */
    public string QuestCode
    {
        get
        {
            // Requires being inside a room. It reads the "questCode" property as stored on the
            // current room.
            return PhotonNetwork.room.CustomProperties["questCode"].ToString();
        }
        set
        {
            ;
        }
    }
    /** ルームメンバーの数 */
    public int RoomMenberCount
    {
        set
        {
            ;
        }
        get
        {
            int rCount = 0;
            // Returns 0 outside a room.
            if (PhotonNetwork.inRoom)
            {
                rCount = PhotonNetwork.room.PlayerCount;
            }
            return rCount;
        }
    }
    /** photonサーバーに接続中か */
    public bool IsConnect
    {
        get
        {
            return PhotonNetwork.connected;
        }
    }
    /** ロビーに入室中か */
    public bool InsideLobby
    {
        get
        {
            return PhotonNetwork.insideLobby;
        }
    }
    /** ルームに入室中か */
    public bool InRoom
    {
        get
        {
            return PhotonNetwork.inRoom;
        }
    }
    /** フレンド情報取得更新中か */
    public bool IsWaitFriendList
    {
        get
        {
            return isWaitFriendList;
        }
        set
        {
            isWaitFriendList = value;
        }
    }
    /** フレンド情報取得 */
    public List<FriendInfo> FriendInfo
    {
        get
        {
            return PhotonNetwork.Friends;
        }
        set
        {
            ;
        }
    }
    /** 所属しているルーム情報取得 */
    public RoomInfo Room
    {
        get
        {
            return PhotonNetwork.room;
        }
        set
        {
            ;
        }
    }

    /** ルームリスト変更を確認する世代情報 */
    public int RoomListAge
    {
        get
        {
            // Callers can compare this generation between calls to tell whether the room list
            // changed.
            return roomListAgeNow;
        }
        set
        {
            ;
        }
    }


    //ルームメンバーが抜けた時
    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        //ルーム退出時にもイベント発生
        if (!isMasterAlive) return;

        Debug.Log("NetworkConnector:OnMasterClientSwitched() new MasterClient" + newMasterClient);
        // Any change of master is treated as the original master being gone, which makes
        // IsMasterClient and IsMasterAlive report false for all clients.
        isMasterAlive = false;
        Debug.Log("マスターが接続切断したためクエストを終了します" + newMasterClient);

        base.OnMasterClientSwitched(newMasterClient);
    }

    /** マスターが生きているかどうか */
    public bool IsMasterAlive()
    {
        // Lets callers check for a lost master without the master-client test that IsMasterClient
        // adds.
        return isMasterAlive;
    }
}
