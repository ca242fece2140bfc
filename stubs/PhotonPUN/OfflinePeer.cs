// Stand-in for Photon PUN 1's networking peer: the room and lobby operations behind PhotonNetwork
// (IPunPeer), answered here by the offline room, and PUN's callbacks delivered by method name to
// the scripts, as its SendMonoMessage does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>What PhotonNetwork asks of a connection: matchmaking, and sending in-room events to the other clients.</summary>
internal interface IPunPeer
{
    bool Connect(string gameVersion);
    void Disconnect();
    bool JoinLobby(TypedLobby lobby);
    bool JoinRandomRoom();
    bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby);
    bool JoinRoom(string roomName);
    bool LeaveRoom();
    bool FindFriends(string[] userIds);
    bool CloseConnection(PhotonPlayer player);
    void FetchServerTimestamp();
    void SendRpc(PhotonView view, string methodName, PhotonTargets target, PhotonPlayer targetPlayer, object[] args);
    void SendInstantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, int[] viewIds, object[] data, bool sceneObject);
    void SendDestroy(PhotonView view);
    /// <summary>Changed properties of a player, or of the current room when player is null.</summary>
    void SendProperties(PhotonPlayer player, Hashtable changed);
    /// <summary>The current room's open and visible flags, changed by the master.</summary>
    void SendRoomFlags(bool open, bool visible);
}

/// <summary>PUN's offline mode: one local room at a time, this client alone in it as player 1 and master; nothing leaves the client.</summary>
internal class OfflinePeer : IPunPeer
{
    public bool Connect(string gameVersion) { return false; }

    public void Disconnect()
    {
        PhotonNetwork.offlineMode = false;
        PunCallbacks.Send("OnDisconnectedFromPhoton");
    }

    public bool JoinLobby(TypedLobby lobby) { return false; }
    public bool JoinRandomRoom() { return Enter("offline room", null, "JoinRandomRoom"); }
    public bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby) { return Enter(roomName, options, "CreateRoom"); }
    public bool JoinRoom(string roomName) { return Enter(roomName, null, "JoinRoom"); }

    private static bool Enter(string roomName, RoomOptions options, string operation)
    {
        if (PhotonNetwork.inRoom)
        {
            Debug.LogError(operation + " failed. In offline mode you still have to leave a room to enter another.");
            return false;
        }
        PhotonNetwork.EnteredRoom(new Room(roomName, options) { masterClientId = 1 }, 1, true);
        return true;
    }

    public bool LeaveRoom()
    {
        PhotonNetwork.LeftRoom(ClientState.ConnectedToMaster);
        return true;
    }

    public bool FindFriends(string[] userIds) { return false; }
    public bool CloseConnection(PhotonPlayer player) { return false; }
    public void FetchServerTimestamp() { }
    public void SendRpc(PhotonView view, string methodName, PhotonTargets target, PhotonPlayer targetPlayer, object[] args) { }
    public void SendInstantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, int[] viewIds, object[] data, bool sceneObject) { }
    public void SendDestroy(PhotonView view) { }
    public void SendProperties(PhotonPlayer player, Hashtable changed) { }
    public void SendRoomFlags(bool open, bool visible) { }
}

/// <summary>PUN's callbacks: a method called by name on every script of every active object, as Unity's SendMessage does.</summary>
internal static class PunCallbacks
{
    /// <summary>One argument is passed as it is, several as one object[].</summary>
    internal static void Send(string methodName, params object[] args)
    {
        object value = args.Length == 0 ? null : args.Length == 1 ? args[0] : args;
        List<GameObject> targets = new List<GameObject>();
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour)))
        {
            GameObject go = ((Component)o).gameObject;
            if (!targets.Contains(go)) targets.Add(go);
        }
        foreach (GameObject go in targets) SendTo(go, methodName, value);
    }

    /// <summary>Calls the method on each script of the object; the most derived class's method of that name wins, taking the value or nothing.</summary>
    internal static void SendTo(GameObject go, string methodName, object value)
    {
        if (go == null || !go.activeInHierarchy) return;
        foreach (UnityEngine.MonoBehaviour mb in go.GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo m = Receiver(mb.GetType(), methodName, value);
            if (m == null) continue;
            try
            {
                IEnumerator routine = m.Invoke(mb, m.GetParameters().Length == 0 ? new object[0] : new[] { value }) as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Runtime.Report(e.InnerException ?? e); }
        }
    }

    private static MethodInfo Receiver(Type type, string methodName, object value)
    {
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != methodName || m.IsGenericMethodDefinition) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) return m;
                if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
            }
        }
        return null;
    }
}
