// Stand-in for Photon PUN 1 (PhotonView, PunRPC, PhotonMessageInfo, PhotonStream, Photon.MonoBehaviour,
// Photon.PunBehaviour, SupportLogging): a networked object's view id and its RPCs, run on the
// [PunRPC] methods of the object's scripts, and the base classes whose callbacks PUN calls by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

/// <summary>
/// This stub keeps only the view, while PUN's PhotonMessageInfo also carries the sending player and
/// a timestamp.
/// </summary>
public struct PhotonMessageInfo
{
    public readonly PhotonView photonView;
    internal PhotonMessageInfo(PhotonView view) { photonView = view; }
}

/// <summary>What OnPhotonSerializeView reads and writes; no view is synchronized here.</summary>
public class PhotonStream
{
    internal PhotonStream() { }
}

/// <summary>
/// In this stub the flag is only stored and nothing is ever logged, while PUN's SupportLogging logs
/// traffic statistics at intervals when it is set.
/// </summary>
public class SupportLogging : UnityEngine.MonoBehaviour
{
    public bool LogTrafficStats;
}

public class PhotonView : Photon.MonoBehaviour
{
    private static readonly Dictionary<Type, List<MethodInfo>> rpcMethods = new Dictionary<Type, List<MethodInfo>>();

    [SerializeField] private int viewIdField;
    internal int instantiationId;
    private bool didAwake;

    /// <summary>Owner's player ID times 1000 plus a number; 1 to 999 for scene objects. Registered with PhotonNetwork once awake.</summary>
    public int viewID
    {
        get { return viewIdField; }
        set
        {
            if (didAwake && viewIdField != 0) PhotonNetwork.UnregisterView(this);
            viewIdField = value;
            if (didAwake && value != 0) PhotonNetwork.RegisterView(this);
        }
    }

    internal int OwnerId { get { return viewIdField / PhotonNetwork.MaxViewIds; } }

    /// <summary>This client may act for the view: it owns it, or it is the master and the owner is not in the room.</summary>
    internal bool IsMine
    {
        get { return OwnerId == PhotonNetwork.player.ID || (PhotonPlayer.Find(OwnerId) == null && PhotonNetwork.isMasterClient); }
    }

    private void Awake()
    {
        didAwake = true;
        if (viewIdField != 0) PhotonNetwork.RegisterView(this);
    }

    private void OnDestroy() { PhotonNetwork.UnregisterView(this); }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, null, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, PhotonTargets.Others, targetPlayer, parameters);
    }

    /// <summary>Runs every [PunRPC] method of that name on this object's scripts whose parameters take the arguments (a PhotonMessageInfo may follow them).</summary>
    internal void ExecuteRpc(string methodName, object[] args)
    {
        int receivers = 0;
        foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
        {
            foreach (MethodInfo m in RpcMethods(mb.GetType()))
            {
                if (m.Name != methodName) continue;
                object[] callArgs = Arguments(m.GetParameters(), args);
                if (callArgs == null) continue;
                receivers++;
                try
                {
                    IEnumerator routine = m.Invoke(mb, callArgs) as IEnumerator;
                    if (routine != null) mb.StartCoroutine(routine);
                }
                catch (TargetInvocationException e) { Runtime.Report(e.InnerException ?? e); }
            }
        }
        if (receivers == 0)
            Debug.LogError("PhotonView with ID " + viewIdField + " has no method \"" + methodName + "\" marked with [PunRPC] that takes " + args.Length + " argument(s).");
    }

    private object[] Arguments(ParameterInfo[] ps, object[] args)
    {
        if (ps.Length == 1 && ps[0].ParameterType == typeof(object[]) && !(args.Length == 1 && args[0] is object[])) return new object[] { args };
        if (ps.Length < args.Length || ps.Length > args.Length + 1) return null;
        for (int i = 0; i < args.Length; i++)
        {
            Type t = ps[i].ParameterType;
            object a = args[i];
            bool fits = a == null ? !t.IsValueType || Nullable.GetUnderlyingType(t) != null
                : t.IsInstanceOfType(a) || (t.IsEnum && Enum.GetUnderlyingType(t) == a.GetType());
            if (!fits) return null;
        }
        if (ps.Length == args.Length) return args;
        if (ps[args.Length].ParameterType != typeof(PhotonMessageInfo)) return null;
        object[] withInfo = new object[ps.Length];
        args.CopyTo(withInfo, 0);
        withInfo[args.Length] = new PhotonMessageInfo(this);
        return withInfo;
    }

    private static List<MethodInfo> RpcMethods(Type type)
    {
        List<MethodInfo> list;
        if (rpcMethods.TryGetValue(type, out list)) return list;
        list = new List<MethodInfo>();
        for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.IsDefined(typeof(PunRPC), false) && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
        rpcMethods[type] = list;
        return list;
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = GetComponent<PhotonView>();
                return pvCache;
            }
        }
    }

    /// <summary>PUN's callbacks as virtual methods; PhotonNetwork calls them by name on every script.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        /// <summary>
        /// This stub declares only these callbacks as virtual, while PUN's PunBehaviour also has
        /// others, such as OnDisconnectedFromPhoton and OnPhotonCustomRoomPropertiesChanged.
        /// PunCallbacks finds methods by name, so here a subclass must declare such a callback
        /// itself, without override, to receive it.
        /// </summary>
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnPhotonInstantiate(PhotonMessageInfo info) { }
        public virtual void OnUpdatedFriendList() { }
    }
}
