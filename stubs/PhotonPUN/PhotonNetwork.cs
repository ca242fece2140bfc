// Stand-in for Photon PUN 1 (PhotonNetwork): the client's state (connection, room, players, view
// ids) and its operations. Offline mode works as PUN's does: connected at once, rooms made locally
// with this client as master, RPCs run here. The room and lobby operations go through IPunPeer: the
// offline one, or OnlinePeer connected to the Photon server stand-in (stubs/PhotonServer) that
// PhotonServerSettings or PHOTON_SERVER names. EngineHost.Reset clears this static state.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    internal const int MaxViewIds = 1000;

    private static bool isOfflineMode;
    private static readonly IPunPeer offlinePeer = new OfflinePeer();
    /// <summary>The connection to the Photon server (stubs/PhotonServer) PhotonServerSettings names; made by ConnectUsingSettings.</summary>
    internal static IPunPeer online;
    /// <summary>Where ConnectUsingSettings connects; empty: the PHOTON_SERVER environment variable ("127.0.0.1:PORT").</summary>
    public static ServerSettings PhotonServerSettings = new ServerSettings();
    internal static ClientState state = ClientState.PeerCreated;
    internal static Room currentRoom;
    internal static readonly PhotonPlayer localPlayer = new PhotonPlayer(-1, "");
    internal static RoomInfo[] roomList = new RoomInfo[0];
    internal static int roomCount;
    internal static int friendsFetchedAt;
    internal static int serverTimeOffset;
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    private static readonly Dictionary<int, int> lastViewSubIds = new Dictionary<int, int>();

    public static float BackgroundTimeout = 60f;
    /// <summary>
    /// A plain auto-property here. PUN's setter also changes the send interval and lowers
    /// sendRateOnSerialize when that is above the new rate.
    /// </summary>
    public static int sendRate { get; set; } = 20;
    public static List<FriendInfo> Friends { get; internal set; }
    public static int FriendsListAge { get { return friendsFetchedAt == 0 ? 0 : Environment.TickCount - friendsFetchedAt; } }

    internal static IPunPeer Peer { get { return isOfflineMode ? offlinePeer : online; } }

    /// <summary>Setting true connects at once (OnConnectedToMaster); setting false drops the offline room silently.</summary>
    public static bool offlineMode
    {
        get { return isOfflineMode; }
        set
        {
            if (value == isOfflineMode) return;
            if (value && connected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
            isOfflineMode = value;
            currentRoom = null;
            localPlayer.id = -1;
            state = value ? ClientState.ConnectedToMaster : ClientState.PeerCreated;
            if (value) PunCallbacks.Send("OnConnectedToMaster");
        }
    }

    static PhotonNetwork() { EngineHost.Resetting += ResetState; }

    /// <summary>EngineHost.Reset: the connection is closed silently and PUN's static state forgotten.</summary>
    private static void ResetState()
    {
        OnlinePeer peer = online as OnlinePeer;
        if (peer != null) peer.Close();
        online = null;
        PhotonServerSettings = new ServerSettings();
        isOfflineMode = false;
        state = ClientState.PeerCreated;
        currentRoom = null;
        localPlayer.id = -1;
        localPlayer.NickName = "";
        localPlayer.customProperties.Clear();
        roomList = new RoomInfo[0];
        roomCount = 0;
        Friends = null;
        friendsFetchedAt = 0;
        serverTimeOffset = 0;
        views.Clear();
        lastViewSubIds.Clear();
        BackgroundTimeout = 60f;
        sendRate = 20;
        ExitGames.Client.Photon.PhotonPeer.customTypes.Clear();
    }

    /// <summary>True in offline mode, as PUN's is.</summary>
    public static bool connected { get { return isOfflineMode || state != ClientState.PeerCreated; } }
    public static ConnectionState connectionState { get { return connected ? ConnectionState.Connected : ConnectionState.Disconnected; } }
    public static ClientState connectionStateDetailed { get { return state; } }
    public static bool inRoom { get { return currentRoom != null; } }
    public static bool insideLobby { get { return state == ClientState.JoinedLobby; } }
    public static Room room { get { return currentRoom; } }
    public static PhotonPlayer player { get { return localPlayer; } }
    public static int countOfRooms { get { return roomCount; } }

    internal static int MasterClientId { get { return isOfflineMode ? localPlayer.id : currentRoom == null ? 0 : currentRoom.masterClientId; } }
    public static bool isMasterClient { get { return isOfflineMode || MasterClientId == localPlayer.id; } }

    /// <summary>The local player's NickName; an empty name is ignored, as PUN does.</summary>
    public static string playerName
    {
        get { return localPlayer.NickName; }
        set { if (!string.IsNullOrEmpty(value)) localPlayer.NickName = value; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return currentRoom == null ? new[] { localPlayer } : currentRoom.players.ToArray(); }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return currentRoom == null ? new PhotonPlayer[0] : currentRoom.players.FindAll(p => p != localPlayer).ToArray(); }
    }

    /// <summary>
    /// Counts this process's own Stopwatch plus serverTimeOffset. PUN's value is its estimate of
    /// the Photon server's clock, synchronized over the connection.
    /// </summary>
    public static int ServerTimestamp { get { return (int)clock.ElapsedMilliseconds + serverTimeOffset; } }
    public static double time { get { return (uint)ServerTimestamp / 1000.0; } }
    public static void FetchServerTimestamp() { if (Peer != null) Peer.FetchServerTimestamp(); }

    public static RoomInfo[] GetRoomList() { return isOfflineMode ? new RoomInfo[0] : roomList; }

    // ---- connection and matchmaking ---------------------------------------------------------
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (isOfflineMode)
        {
            offlineMode = false;
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
        }
        if (online == null)
        {
            string address = PhotonServerSettings.Resolve();
            if (string.IsNullOrEmpty(address))
            {
                Debug.LogError("ConnectUsingSettings failed: no Photon server is set (PhotonNetwork.PhotonServerSettings or PHOTON_SERVER).");
                return false;
            }
            online = new OnlinePeer(address);
        }
        return online.Connect(gameVersion);
    }

    public static void Disconnect() { if (Peer != null) Peer.Disconnect(); }

    public static bool JoinLobby(TypedLobby typedLobby) { return Ready("JoinLobby") && Peer.JoinLobby(typedLobby); }
    public static bool JoinRandomRoom() { return Ready("JoinRandomRoom") && Peer.JoinRandomRoom(); }
    public static bool JoinRoom(string roomName) { return Ready("JoinRoom") && Peer.JoinRoom(roomName); }
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Ready("CreateRoom") && Peer.CreateRoom(roomName, roomOptions, typedLobby);
    }
    public static bool LeaveRoom() { return Ready("LeaveRoom") && Peer.LeaveRoom(); }
    public static bool FindFriends(string[] friendsToFind) { return !isOfflineMode && Ready("FindFriends") && Peer.FindFriends(friendsToFind); }

    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!Ready("CloseConnection")) return false;
        if (!isMasterClient) { Debug.LogError("CloseConnection: Only the masterclient can kick another player."); return false; }
        if (kickPlayer == null) { Debug.LogError("CloseConnection: No such player connected!"); return false; }
        return Peer.CloseConnection(kickPlayer);
    }

    /// <summary>
    /// Any connected state passes, including being in a room already. PUN checks each operation
    /// against the server the client is on: for example, JoinRoom and CreateRoom fail unless the
    /// client is on the master server and ready.
    /// </summary>
    private static bool Ready(string operation)
    {
        if (connected) return true;
        Debug.LogError(operation + " failed. Client is not connected. State: " + state);
        return false;
    }

    /// <summary>The local client is in the room now: OnCreatedRoom (when it made it) and OnJoinedRoom follow.</summary>
    internal static void EnteredRoom(Room entered, int localId, bool created)
    {
        currentRoom = entered;
        localPlayer.id = localId;
        entered.AddPlayer(localPlayer);
        state = ClientState.Joined;
        if (created) PunCallbacks.Send("OnCreatedRoom");
        PunCallbacks.Send("OnJoinedRoom");
    }

    /// <summary>The local client is out of the room: OnLeftRoom follows.</summary>
    internal static void LeftRoom(ClientState newState)
    {
        currentRoom = null;
        localPlayer.id = -1;
        state = newState;
        PunCallbacks.Send("OnLeftRoom");
    }

    /// <summary>Merges the string-keyed entries of changes into target (a null value removes its key); returns those entries.</summary>
    internal static Hashtable MergeProperties(Hashtable target, Hashtable changes)
    {
        Hashtable merged = new Hashtable();
        if (changes == null) return merged;
        foreach (KeyValuePair<object, object> e in changes)
        {
            if (!(e.Key is string)) continue;
            merged[e.Key] = e.Value;
            if (e.Value == null) target.Remove(e.Key);
            else target[e.Key] = e.Value;
        }
        return merged;
    }

    // ---- RPCs --------------------------------------------------------------------------------
    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, PhotonPlayer targetPlayer, object[] parameters)
    {
        if (!Ready("RPC " + methodName)) return;
        if (currentRoom == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }
        if (view.viewID < 1)
        {
            Debug.LogError("Illegal view ID:" + view.viewID + " method: " + methodName + " GO:" + view.gameObject.name);
            return;
        }
        object[] args = parameters ?? new object[0];
        Peer.SendRpc(view, methodName, target, targetPlayer, args);
        bool here;
        if (targetPlayer != null) here = targetPlayer == localPlayer;
        else if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) here = false;
        else if (target == PhotonTargets.MasterClient) here = isMasterClient;
        else if (target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer) here = isOfflineMode;
        else here = true;
        if (here) view.ExecuteRpc(methodName, args);
    }

    // ---- networked objects -------------------------------------------------------------------
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return DoInstantiate(prefabName, position, rotation, group, null, false);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return DoInstantiate(prefabName, position, rotation, group, data, true);
    }

    /// <summary>Clones the prefab from Resources, gives each PhotonView a view id (the root gets one if it had none) and sends OnPhotonInstantiate to the new object.</summary>
    private static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data, bool sceneObject)
    {
        if (currentRoom == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
            return null;
        }
        if (sceneObject && !isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        PhotonView[] goViews = go.GetComponentsInChildren<PhotonView>(true);
        // PUN's Instantiate logs an error and returns null for a prefab without a PhotonView. This
        // stub adds a PhotonView to the instance instead and carries on.
        if (goViews.Length == 0)
        {
            Debug.LogWarning("Prefab " + prefabName + " has no PhotonView; one is added to the instance.");
            goViews = new[] { go.AddComponent<PhotonView>() };
        }
        int owner = sceneObject ? 0 : localPlayer.id;
        int[] ids = new int[goViews.Length];
        for (int i = 0; i < ids.Length; i++) ids[i] = AllocateViewId(owner);
        for (int i = 0; i < ids.Length; i++)
        {
            goViews[i].instantiationId = ids[0];
            goViews[i].viewID = ids[i];
        }
        Peer.SendInstantiate(prefabName, position, rotation, group, ids, data, sceneObject);
        PunCallbacks.SendTo(go, "OnPhotonInstantiate", new PhotonMessageInfo(goViews[0]));
        return go;
    }

    /// <summary>Another client's PhotonNetwork.Instantiate: the same prefab with the view ids it gave, and OnPhotonInstantiate.</summary>
    internal static void InstantiateReceived(string prefabName, Vector3 position, Quaternion rotation, int[] ids)
    {
        GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        PhotonView[] goViews = go.GetComponentsInChildren<PhotonView>(true);
        if (goViews.Length == 0) goViews = new[] { go.AddComponent<PhotonView>() };
        for (int i = 0; i < goViews.Length && i < ids.Length; i++)
        {
            goViews[i].instantiationId = ids[0];
            goViews[i].viewID = ids[i];
        }
        PunCallbacks.SendTo(go, "OnPhotonInstantiate", new PhotonMessageInfo(goViews[0]));
    }

    /// <summary>Another client's PhotonNetwork.Destroy.</summary>
    internal static void DestroyReceived(GameObject go)
    {
        foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true)) UnregisterView(v);
        UnityEngine.Object.Destroy(go);
    }

    internal static PhotonView FindView(int viewId)
    {
        PhotonView view;
        return views.TryGetValue(viewId, out view) && view != null ? view : null;
    }

    private static int AllocateViewId(int owner)
    {
        int sub;
        lastViewSubIds.TryGetValue(owner, out sub);
        for (int tries = 1; tries < MaxViewIds; tries++)
        {
            sub = sub % (MaxViewIds - 1) + 1;
            int id = owner * MaxViewIds + sub;
            if (!views.ContainsKey(id))
            {
                lastViewSubIds[owner] = sub;
                return id;
            }
        }
        throw new InvalidOperationException("AllocateViewID() failed: no view id left for player " + owner);
    }

    /// <summary>Removes a networked object: here at frame end, and in the room when this client may act for it.</summary>
    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) { Debug.LogError("Failed to 'network-remove' GameObject because it's null."); return; }
        PhotonView[] goViews = targetGo.GetComponentsInChildren<PhotonView>(true);
        if (goViews.Length == 0) { Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo); return; }
        PhotonView first = goViews[0];
        if (currentRoom != null && !first.IsMine) { Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + first.viewID); return; }
        if (first.instantiationId < 1) { Debug.LogError("Failed to 'network-remove' GameObject because it is missing a valid InstantiationId on view: " + first.viewID); return; }
        if (currentRoom != null) Peer.SendDestroy(first);
        foreach (PhotonView v in goViews) UnregisterView(v);
        UnityEngine.Object.Destroy(targetGo);
    }

    internal static void RegisterView(PhotonView view)
    {
        PhotonView old;
        if (views.TryGetValue(view.viewID, out old) && old != view && old != null)
            Debug.LogError("PhotonView ID duplicate found: " + view.viewID + ". New: " + view + " old: " + old + ". Destroying old entry, adding new.");
        views[view.viewID] = view;
    }

    internal static void UnregisterView(PhotonView view)
    {
        PhotonView known;
        if (views.TryGetValue(view.viewID, out known) && ReferenceEquals(known, view)) views.Remove(view.viewID);
    }
}
