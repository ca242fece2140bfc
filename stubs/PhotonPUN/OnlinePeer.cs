// Stand-in for Photon PUN 1's connection to Photon's servers (NetworkingPeer and PhotonHandler):
// the IPunPeer that talks to the Photon server stand-in (stubs/PhotonServer) over TCP, one JSON
// object per line. A reader thread queues what arrives; PhotonHandler's Update hands it to the
// client's state and PUN's callbacks on the main thread, as PUN's dispatch in the frame loop does.
// Custom types go through PhotonPeer.RegisterType's serializers.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>Where PUN connects: PhotonServerSettings, or else the PHOTON_SERVER environment variable ("host:port"). No default.</summary>
public class ServerSettings
{
    public string ServerAddress;
    public int ServerPort;

    internal string Resolve()
    {
        if (!string.IsNullOrEmpty(ServerAddress)) return ServerPort > 0 ? ServerAddress + ":" + ServerPort : ServerAddress;
        return Environment.GetEnvironmentVariable("PHOTON_SERVER");
    }
}

/// <summary>PUN's hidden object whose Update dispatches the network input on the main thread.</summary>
internal class PhotonHandler : UnityEngine.MonoBehaviour
{
    private void Update()
    {
        OnlinePeer peer = PhotonNetwork.online as OnlinePeer;
        if (peer != null) peer.Dispatch();
    }
}

internal class OnlinePeer : IPunPeer
{
    private readonly string address;
    private readonly ConcurrentQueue<JsonObject> incoming = new ConcurrentQueue<JsonObject>();
    private TcpClient tcp;
    private StreamWriter writer;
    private GameObject handler;
    private bool leaving;
    private string lobbyName = "";

    internal OnlinePeer(string address) { this.address = address; }

    // ---- connection ---------------------------------------------------------------------------
    public bool Connect(string gameVersion)
    {
        if (tcp != null) { Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'."); return false; }
        int colon = address.LastIndexOf(':');
        try
        {
            tcp = new TcpClient();
            tcp.NoDelay = true;
            // TcpClient.Connect blocks the calling frame until the socket opens or fails. PUN's
            // connect returns at once and reports its progress through later callbacks.
            tcp.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
        }
        catch (Exception e)
        {
            tcp = null;
            // A failed connect here only logs and returns false, with no callback to the scripts.
            // PUN would call OnFailedToConnectToPhoton.
            Debug.LogError("Connect() to '" + address + "' failed: " + e.Message);
            return false;
        }
        writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        TcpClient mine = tcp;
        new Thread(() => Read(mine)) { IsBackground = true, Name = "PUN reader" }.Start();
        if (handler == null)
        {
            handler = new GameObject("PhotonMono");
            handler.AddComponent<PhotonHandler>();
            UnityEngine.Object.DontDestroyOnLoad(handler);
        }
        Op("connect", new JsonObject { ["name"] = PhotonNetwork.playerName, ["version"] = gameVersion });
        return true;
    }

    private void Read(TcpClient from)
    {
        try
        {
            StreamReader reader = new StreamReader(from.GetStream(), Encoding.UTF8);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                JsonObject msg = JsonNode.Parse(line) as JsonObject;
                if (msg != null) incoming.Enqueue(msg);
            }
        }
        catch (Exception) { }
        incoming.Enqueue(new JsonObject { ["ev"] = "closed", ["tcp"] = from.GetHashCode() });
    }

    public void Disconnect()
    {
        if (tcp == null) return;
        Close();
        if (PhotonNetwork.inRoom) PhotonNetwork.LeftRoom(ClientState.PeerCreated);
        else PhotonNetwork.state = ClientState.PeerCreated;
        PunCallbacks.Send("OnDisconnectedFromPhoton");
    }

    /// <summary>Closes the socket and forgets what is still queued; no callback (EngineHost.Reset, Disconnect).</summary>
    internal void Close()
    {
        if (tcp != null) tcp.Close();
        tcp = null;
        writer = null;
        JsonObject dropped;
        while (incoming.TryDequeue(out dropped)) { }
        if (handler != null) UnityEngine.Object.Destroy(handler);
        handler = null;
    }

    private bool Op(string op, JsonObject msg = null)
    {
        if (writer == null) return false;
        msg = msg ?? new JsonObject();
        msg["op"] = op;
        // Each operation is written and flushed as soon as it is made. PUN instead queues outgoing
        // operations and sends them from its handler, paced by PhotonNetwork.sendRate.
        try { writer.WriteLine(msg.ToJsonString()); return true; }
        catch (Exception e) { Debug.LogError("Photon: sending " + op + " failed: " + e.Message); return false; }
    }

    // ---- operations ---------------------------------------------------------------------------
    public bool JoinLobby(TypedLobby lobby)
    {
        lobbyName = lobby == null || lobby.Name == null ? "" : lobby.Name;
        return Op("lobby", new JsonObject { ["lobby"] = lobbyName });
    }

    public bool JoinRandomRoom() { return Op("random", Me(new JsonObject { ["lobby"] = lobbyName })); }

    public bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        options = options ?? new RoomOptions();
        JsonObject msg = Me(new JsonObject
        {
            ["room"] = roomName,
            ["lobby"] = lobby == null || lobby.Name == null ? lobbyName : lobby.Name,
            ["max"] = (int)options.MaxPlayers,
            ["open"] = options.IsOpen,
            ["visible"] = options.IsVisible,
            ["props"] = EncodeProps(options.CustomRoomProperties),
            ["lobbyProps"] = new JsonArray((options.CustomRoomPropertiesForLobby ?? new string[0]).Select(k => (JsonNode)JsonValue.Create(k)).ToArray()),
        });
        return Op("create", msg);
    }

    public bool JoinRoom(string roomName) { return Op("join", Me(new JsonObject { ["room"] = roomName })); }

    /// <summary>The local player's name and properties, sent with each room entry.</summary>
    private static JsonObject Me(JsonObject msg)
    {
        msg["name"] = PhotonNetwork.playerName;
        msg["pprops"] = EncodeProps(PhotonNetwork.player.CustomProperties);
        return msg;
    }

    public bool LeaveRoom()
    {
        if (!PhotonNetwork.inRoom) return false;
        leaving = true;
        return Op("leave");
    }

    public bool FindFriends(string[] userIds)
    {
        return Op("friends", new JsonObject { ["ids"] = new JsonArray(userIds.Select(id => (JsonNode)JsonValue.Create(id)).ToArray()) });
    }

    public bool CloseConnection(PhotonPlayer player) { return Op("kick", new JsonObject { ["actor"] = player.ID }); }
    public void FetchServerTimestamp() { Op("time"); }

    public void SendRpc(PhotonView view, string methodName, PhotonTargets target, PhotonPlayer targetPlayer, object[] args)
    {
        Op("rpc", new JsonObject
        {
            ["view"] = view.viewID,
            ["method"] = methodName,
            ["target"] = target.ToString(),
            ["to"] = targetPlayer == null ? 0 : targetPlayer.ID,
            ["args"] = EncodeArray(args),
        });
    }

    public void SendInstantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, int[] viewIds, object[] data, bool sceneObject)
    {
        Op("inst", new JsonObject
        {
            ["prefab"] = prefabName,
            ["pos"] = Encode(position),
            ["rot"] = Encode(rotation),
            ["group"] = (int)group,
            ["ids"] = new JsonArray(viewIds.Select(i => (JsonNode)JsonValue.Create(i)).ToArray()),
            ["data"] = data == null ? null : EncodeArray(data),
            ["scene"] = sceneObject,
        });
    }

    public void SendDestroy(PhotonView view) { Op("destroy", new JsonObject { ["view"] = view.instantiationId }); }

    public void SendProperties(PhotonPlayer player, Hashtable changed)
    {
        if (changed.Count == 0) return;
        Op("props", new JsonObject { ["actor"] = player == null ? 0 : player.ID, ["set"] = EncodeProps(changed) });
    }

    public void SendRoomFlags(bool open, bool visible) { Op("flags", new JsonObject { ["open"] = open, ["visible"] = visible }); }

    // ---- the frame loop's dispatch --------------------------------------------------------------
    internal void Dispatch()
    {
        JsonObject msg;
        // Queued messages are handled whenever any are waiting. Unlike PUN, nothing on this path
        // checks PhotonNetwork.isMessageQueueRunning, so incoming messages are not held back while
        // a scene loads.
        while (tcp != null && incoming.TryDequeue(out msg))
        {
            try { Handle(msg); }
            catch (Exception e) { Runtime.Report(e); }
        }
    }

    private static string Str(JsonObject m, string key) { JsonNode n = m[key]; return n == null ? null : n.GetValue<string>(); }
    private static int Int(JsonObject m, string key) { JsonNode n = m[key]; return n == null ? 0 : n.GetValue<int>(); }

    private static void SetRoomList(JsonObject msg)
    {
        List<RoomInfo> list = new List<RoomInfo>();
        foreach (JsonNode n in msg["rooms"].AsArray())
        {
            JsonObject r = n.AsObject();
            RoomInfo info = new RoomInfo { name = Str(r, "name"), playerCount = Int(r, "count"), maxPlayers = (byte)Int(r, "max") };
            PhotonNetwork.MergeProperties(info.customProperties, DecodeProps(r["props"] as JsonObject));
            list.Add(info);
        }
        PhotonNetwork.roomList = list.ToArray();
        PhotonNetwork.roomCount = list.Count;
    }

    private void Handle(JsonObject msg)
    {
        Room room = PhotonNetwork.currentRoom;
        switch (Str(msg, "ev"))
        {
            case "connected":
                PhotonNetwork.state = ClientState.ConnectedToMaster;
                // This always calls OnConnectedToMaster. PUN with autoJoinLobby, which is on by
                // default, would instead join the default lobby and call OnJoinedLobby.
                PunCallbacks.Send("OnConnectedToMaster");
                break;
            case "lobby":
                // The answer carries the lobby's room list: both callbacks come in the same frame.
                SetRoomList(msg);
                PhotonNetwork.state = ClientState.JoinedLobby;
                PunCallbacks.Send("OnJoinedLobby");
                PunCallbacks.Send("OnReceivedRoomListUpdate");
                break;
            case "rooms":
                SetRoomList(msg);
                if (PhotonNetwork.insideLobby) PunCallbacks.Send("OnReceivedRoomListUpdate");
                break;
            case "joined":
                {
                    JsonObject r = msg["room"].AsObject();
                    RoomOptions options = new RoomOptions { MaxPlayers = (byte)Int(r, "max"), CustomRoomProperties = DecodeProps(r["props"] as JsonObject) };
                    Room entered = new Room(Str(r, "name"), options);
                    entered.open = r["open"].GetValue<bool>();
                    entered.visible = r["visible"].GetValue<bool>();
                    entered.masterClientId = Int(msg, "master");
                    int actor = Int(msg, "actor");
                    foreach (JsonNode n in msg["players"].AsArray())
                        if (Int(n.AsObject(), "actor") != actor) entered.AddPlayer(Player(n.AsObject()));
                    PhotonNetwork.EnteredRoom(entered, actor, msg["created"].GetValue<bool>());
                    break;
                }
            case "fail":
                {
                    object[] codeAndMsg = { (short)Int(msg, "code"), Str(msg, "msg") };
                    string op = Str(msg, "op");
                    PunCallbacks.Send(op == "create" ? "OnPhotonCreateRoomFailed" : op == "random" ? "OnPhotonRandomJoinFailed" : "OnPhotonJoinRoomFailed", new object[] { codeAndMsg });
                    break;
                }
            case "left":
                leaving = false;
                if (PhotonNetwork.inRoom) PhotonNetwork.LeftRoom(ClientState.ConnectedToMaster);
                // As at connect, this always calls OnConnectedToMaster. PUN with autoJoinLobby
                // would return to the lobby and call OnJoinedLobby instead.
                PunCallbacks.Send("OnConnectedToMaster");
                break;
            case "enter":
                if (room == null || leaving) break;
                {
                    PhotonPlayer p = Player(msg["player"].AsObject());
                    room.AddPlayer(p);
                    PunCallbacks.Send("OnPhotonPlayerConnected", p);
                }
                break;
            case "leave":
                if (room == null || leaving) break;
                {
                    PhotonPlayer p = PhotonPlayer.Find(Int(msg, "actor"));
                    if (p == null) break;
                    int master = Int(msg, "master");
                    if (master != room.masterClientId)
                    {
                        room.masterClientId = master;
                        PunCallbacks.Send("OnMasterClientSwitched", PhotonPlayer.Find(master));
                    }
                    room.RemovePlayer(p);
                    PunCallbacks.Send("OnPhotonPlayerDisconnected", p);
                }
                break;
            case "rpc":
                if (room == null || leaving) break;
                {
                    PhotonView view = PhotonNetwork.FindView(Int(msg, "view"));
                    string method = Str(msg, "method");
                    if (view == null) { Debug.LogWarning("Received RPC \"" + method + "\" for viewID " + Int(msg, "view") + " but this PhotonView does not exist!"); break; }
                    view.ExecuteRpc(method, DecodeArray(msg["args"].AsArray()));
                }
                break;
            case "inst":
                if (room == null || leaving) break;
                {
                    int[] ids = msg["ids"].AsArray().Select(n => n.GetValue<int>()).ToArray();
                    PhotonNetwork.InstantiateReceived(Str(msg, "prefab"), (Vector3)Decode(msg["pos"]), (Quaternion)Decode(msg["rot"]), ids);
                }
                break;
            case "destroy":
                if (room == null || leaving) break;
                {
                    PhotonView view = PhotonNetwork.FindView(Int(msg, "view"));
                    if (view != null) PhotonNetwork.DestroyReceived(view.gameObject);
                }
                break;
            case "props":
                if (room == null || leaving) break;
                {
                    int actor = Int(msg, "actor");
                    Hashtable set = DecodeProps(msg["set"] as JsonObject);
                    if (actor == 0)
                    {
                        Hashtable changed = PhotonNetwork.MergeProperties(room.customProperties, set);
                        PunCallbacks.Send("OnPhotonCustomRoomPropertiesChanged", changed);
                    }
                    else
                    {
                        PhotonPlayer p = PhotonPlayer.Find(actor);
                        if (p == null) break;
                        Hashtable changed = PhotonNetwork.MergeProperties(p.customProperties, set);
                        PunCallbacks.Send("OnPhotonPlayerPropertiesChanged", p, changed);
                    }
                }
                break;
            case "flags":
                if (room == null) break;
                room.open = msg["open"].GetValue<bool>();
                room.visible = msg["visible"].GetValue<bool>();
                break;
            case "kick":
                // PUN: the master's CloseConnection makes the client leave the room.
                if (room != null && !leaving) PhotonNetwork.LeaveRoom();
                break;
            case "friends":
                {
                    List<FriendInfo> friends = new List<FriendInfo>();
                    foreach (JsonNode n in msg["list"].AsArray())
                    {
                        JsonObject f = n.AsObject();
                        friends.Add(new FriendInfo { Name = Str(f, "name"), IsOnline = f["online"].GetValue<bool>(), Room = Str(f, "room") });
                    }
                    PhotonNetwork.Friends = friends;
                    PhotonNetwork.friendsFetchedAt = Environment.TickCount;
                    PunCallbacks.Send("OnUpdatedFriendList");
                }
                break;
            case "time":
                PhotonNetwork.serverTimeOffset = Int(msg, "ms") - (PhotonNetwork.ServerTimestamp - PhotonNetwork.serverTimeOffset);
                break;
            case "closed":
                if (tcp == null || Int(msg, "tcp") != tcp.GetHashCode()) break;
                Close();
                leaving = false;
                // OnLeftRoom may switch to offline mode, which sets the state of its own.
                if (PhotonNetwork.inRoom) PhotonNetwork.LeftRoom(ClientState.PeerCreated);
                else PhotonNetwork.state = ClientState.PeerCreated;
                // A lost connection only calls OnDisconnectedFromPhoton. PUN first calls
                // OnConnectionFail with the cause of the loss.
                PunCallbacks.Send("OnDisconnectedFromPhoton");
                break;
        }
    }

    private static PhotonPlayer Player(JsonObject o)
    {
        PhotonPlayer p = new PhotonPlayer(Int(o, "actor"), Str(o, "name"));
        PhotonNetwork.MergeProperties(p.customProperties, DecodeProps(o["props"] as JsonObject));
        return p;
    }

    // ---- values -----------------------------------------------------------------------------------
    // A value is {"t": type, "v": value}; null is JSON null. Types: s string, i int, l long, f float,
    // d double, b bool, y byte, h short, c char; an enum as its underlying value; A object[],
    // I int[], S string[], F float[], Z bool[], Y byte[] (base64), H Hashtable ([[key, value] ...]),
    // V3 Vector3, V2 Vector2, Q Quaternion, X a type registered with PhotonPeer.RegisterType
    // ({"t": "X", "code": n, "v": base64}), XA an array of such a type ({"t": "XA", "code": n, "v": [base64 ...]}).

    internal static JsonObject EncodeProps(Hashtable props)
    {
        JsonObject o = new JsonObject();
        if (props == null) return o;
        foreach (KeyValuePair<object, object> e in props)
            if (e.Key is string) o[(string)e.Key] = Encode(e.Value);
        return o;
    }

    internal static Hashtable DecodeProps(JsonObject o)
    {
        Hashtable props = new Hashtable();
        if (o == null) return props;
        foreach (KeyValuePair<string, JsonNode> e in o) props[e.Key] = Decode(e.Value);
        return props;
    }

    private static JsonArray EncodeArray(IEnumerable items)
    {
        JsonArray a = new JsonArray();
        foreach (object item in items) a.Add(Encode(item));
        return a;
    }

    private static object[] DecodeArray(JsonArray a) { return a.Select(Decode).ToArray(); }

    private static JsonObject T(string type, JsonNode value) { return new JsonObject { ["t"] = type, ["v"] = value }; }

    internal static JsonNode Encode(object value)
    {
        Array typed = value as Array;
        if (typed != null && typed.GetType().GetElementType() != typeof(object))
        {
            ExitGames.Client.Photon.PhotonPeer.CustomType element = Custom(typed.GetType().GetElementType());
            if (element != null)
            {
                JsonArray items = new JsonArray();
                foreach (object item in typed) items.Add(item == null ? null : JsonValue.Create(Convert.ToBase64String(element.serialize(item))));
                JsonObject o = T("XA", items);
                o["code"] = (int)element.code;
                return o;
            }
        }
        switch (value)
        {
            case null: return null;
            case string s: return T("s", s);
            case int i: return T("i", i);
            case long l: return T("l", l);
            case float f: return T("f", f);
            case double d: return T("d", d);
            case bool b: return T("b", b);
            case byte y: return T("y", y);
            case short h: return T("h", h);
            case char c: return T("c", (int)c);
            case byte[] bytes: return T("Y", Convert.ToBase64String(bytes));
            case int[] ints: return T("I", EncodeArray(ints));
            case string[] strings: return T("S", EncodeArray(strings));
            case float[] floats: return T("F", EncodeArray(floats));
            case bool[] bools: return T("Z", EncodeArray(bools));
            case object[] objects: return T("A", EncodeArray(objects));
            case Vector3 v: return T("V3", new JsonArray(v.x, v.y, v.z));
            case Vector2 v: return T("V2", new JsonArray(v.x, v.y));
            case Quaternion q: return T("Q", new JsonArray(q.x, q.y, q.z, q.w));
            case Hashtable table:
                {
                    JsonArray pairs = new JsonArray();
                    foreach (KeyValuePair<object, object> e in table) pairs.Add(new JsonArray(Encode(e.Key), Encode(e.Value)));
                    return T("H", pairs);
                }
        }
        Type type = value.GetType();
        if (type.IsEnum) return Encode(Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
        ExitGames.Client.Photon.PhotonPeer.CustomType custom = Custom(type);
        if (custom != null)
        {
            JsonObject o = T("X", Convert.ToBase64String(custom.serialize(value)));
            o["code"] = (int)custom.code;
            return o;
        }
        throw new ArgumentException("cannot serialize(): " + type);
    }

    private static ExitGames.Client.Photon.PhotonPeer.CustomType Custom(Type type)
    {
        return ExitGames.Client.Photon.PhotonPeer.customTypes.Find(t => t.type == type);
    }

    private static ExitGames.Client.Photon.PhotonPeer.CustomType Custom(JsonObject o)
    {
        byte code = (byte)Int(o, "code");
        ExitGames.Client.Photon.PhotonPeer.CustomType custom = ExitGames.Client.Photon.PhotonPeer.customTypes.Find(t => t.code == code);
        if (custom == null) throw new InvalidOperationException("Photon: no custom type registered with code " + code);
        return custom;
    }

    internal static object Decode(JsonNode node)
    {
        JsonObject o = node as JsonObject;
        if (o == null) return null;
        JsonNode v = o["v"];
        switch (Str(o, "t"))
        {
            case "s": return v.GetValue<string>();
            case "i": return v.GetValue<int>();
            case "l": return v.GetValue<long>();
            case "f": return v.GetValue<float>();
            case "d": return v.GetValue<double>();
            case "b": return v.GetValue<bool>();
            case "y": return v.GetValue<byte>();
            case "h": return v.GetValue<short>();
            case "c": return (char)v.GetValue<int>();
            case "Y": return Convert.FromBase64String(v.GetValue<string>());
            case "I": return v.AsArray().Select(n => (int)Decode(n)).ToArray();
            case "S": return v.AsArray().Select(n => (string)Decode(n)).ToArray();
            case "F": return v.AsArray().Select(n => (float)Decode(n)).ToArray();
            case "Z": return v.AsArray().Select(n => (bool)Decode(n)).ToArray();
            case "A": return DecodeArray(v.AsArray());
            case "V3": { JsonArray a = v.AsArray(); return new Vector3(a[0].GetValue<float>(), a[1].GetValue<float>(), a[2].GetValue<float>()); }
            case "V2": { JsonArray a = v.AsArray(); return new Vector2(a[0].GetValue<float>(), a[1].GetValue<float>()); }
            case "Q": { JsonArray a = v.AsArray(); return new Quaternion(a[0].GetValue<float>(), a[1].GetValue<float>(), a[2].GetValue<float>(), a[3].GetValue<float>()); }
            case "H":
                {
                    Hashtable table = new Hashtable();
                    foreach (JsonNode pair in v.AsArray()) table[Decode(pair[0])] = Decode(pair[1]);
                    return table;
                }
            case "X": return Custom(o).deserialize(Convert.FromBase64String(v.GetValue<string>()));
            case "XA":
                {
                    ExitGames.Client.Photon.PhotonPeer.CustomType custom = Custom(o);
                    JsonArray a = v.AsArray();
                    Array items = Array.CreateInstance(custom.type, a.Count);
                    for (int i = 0; i < a.Count; i++)
                        if (a[i] != null) items.SetValue(custom.deserialize(Convert.FromBase64String(a[i].GetValue<string>())), i);
                    return items;
                }
        }
        throw new InvalidOperationException("Photon: unknown value type " + Str(o, "t"));
    }
}
