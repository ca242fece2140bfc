// Stand-in for Photon's cloud (master server, lobby and game server in one): a plain TCP server on
// 127.0.0.1 holding the lobbies' room lists and the rooms with their players, custom properties,
// max players and open/visible flags, and relaying RPCs, instantiations and property changes
// between the clients of a room. Not Photon's protocol: one JSON object per line, both ways.
// Values (properties, RPC arguments) are the client's encoding, kept and passed on as they are;
// a JSON null value removes a property.
//
// Client -> server ("op"): connect {name}; lobby {lobby}; create {room, lobby, max, open, visible,
// props, lobbyProps, name, pprops}; join {room, name, pprops}; random {lobby, name, pprops}; leave;
// rpc {view, method, target, to, args}; inst {prefab, pos, rot, group, ids, data, scene};
// destroy {view}; props {actor (0: the room), set}; flags {open, visible}; kick {actor};
// friends {ids}; time.
// Server -> client ("ev"): connected; lobby {rooms}; rooms {rooms:[{name, count, max, open, props}]};
// joined {created, actor, master, room {name, max, open, visible, props}, players:[{actor, name,
// props}]} followed by the room's cached events; fail {op, code, msg}; left; enter {player};
// leave {actor, master}; rpc {sender, view, method, args}; inst {sender, ...}; destroy {sender, view};
// props {actor, set}; flags {open, visible}; kick {sender}; friends {list:[{name, online, room}]};
// time {ms}.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace PhotonServer
{
    public sealed class StandInPhotonServer
    {
        // Photon's error codes for failed room operations.
        public const int GameFull = 32765, GameClosed = 32764, GameDoesNotExist = 32758, GameIdAlreadyExists = 32766, NoRandomMatchFound = 32760;

        private sealed class Client
        {
            public TcpClient tcp;
            public StreamWriter writer;
            public string name = "";
            public string lobby;
            public Room room;
            public int actor;
            public JsonObject props = new JsonObject();
        }

        private sealed class Room
        {
            public string name, lobby;
            public int max, nextActor = 1, master;
            public bool open = true, visible = true;
            public JsonObject props = new JsonObject();
            public string[] lobbyProps = new string[0];
            public readonly List<Client> players = new List<Client>();
            public readonly List<JsonObject> cache = new List<JsonObject>();
        }

        private readonly int requestedPort;
        private readonly object gate = new object();
        private readonly List<Client> clients = new List<Client>();
        private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private TcpListener listener;
        private volatile bool running;

        /// <summary>port: the TCP port on 127.0.0.1; 0 picks a free one when Start runs.</summary>
        public StandInPhotonServer(int port) { requestedPort = port; }

        public int Port { get; private set; }

        /// <summary>"127.0.0.1:PORT": what PUN's setting (PHOTON_SERVER) takes.</summary>
        public string Address { get { return "127.0.0.1:" + Port; } }

        /// <summary>The rooms now open on the server, by name (for tests and logs).</summary>
        public string[] RoomNames { get { lock (gate) return rooms.Keys.ToArray(); } }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, requestedPort);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            running = true;
            new Thread(Accept) { IsBackground = true, Name = "PhotonServer accept" }.Start();
        }

        public void Stop()
        {
            running = false;
            try { listener.Stop(); } catch (SocketException) { }
            lock (gate)
            {
                foreach (Client c in clients.ToList()) c.tcp.Close();
                clients.Clear();
                rooms.Clear();
            }
        }

        private void Accept()
        {
            while (running)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                tcp.NoDelay = true;
                Client c = new Client { tcp = tcp, writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
                lock (gate) clients.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true, Name = "PhotonServer client" }.Start();
            }
        }

        private void Serve(Client c)
        {
            try
            {
                StreamReader reader = new StreamReader(c.tcp.GetStream(), Encoding.UTF8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0) continue;
                    JsonObject msg = JsonNode.Parse(line) as JsonObject;
                    if (msg == null) continue;
                    lock (gate) Handle(c, msg);
                }
            }
            catch (Exception) { }
            lock (gate) Drop(c);
        }

        private void Drop(Client c)
        {
            if (!clients.Remove(c)) return;
            LeaveRoom(c);
            c.tcp.Close();
        }

        private static void Send(Client c, JsonObject msg)
        {
            try { c.writer.WriteLine(msg.ToJsonString()); }
            catch (Exception) { c.tcp.Close(); }
        }

        private static JsonObject Ev(string ev) { return new JsonObject { ["ev"] = ev }; }

        private static string Str(JsonObject msg, string key) { JsonNode n = msg[key]; return n == null ? null : n.GetValue<string>(); }
        private static int Int(JsonObject msg, string key) { JsonNode n = msg[key]; return n == null ? 0 : n.GetValue<int>(); }
        private static bool Bool(JsonObject msg, string key, bool dflt) { JsonNode n = msg[key]; return n == null ? dflt : n.GetValue<bool>(); }

        private void Handle(Client c, JsonObject msg)
        {
            switch (Str(msg, "op"))
            {
                case "connect":
                    c.name = Str(msg, "name") ?? "";
                    Send(c, Ev("connected"));
                    break;
                case "lobby":
                    c.lobby = Str(msg, "lobby") ?? "";
                    // The lobby's room list comes with the answer, as Photon delivers both in one dispatch.
                    JsonObject joinedLobby = RoomList(c.lobby);
                    joinedLobby["ev"] = "lobby";
                    Send(c, joinedLobby);
                    break;
                case "create": Create(c, msg); break;
                case "join":
                    {
                        Room r;
                        rooms.TryGetValue(Str(msg, "room") ?? "", out r);
                        if (r == null) Fail(c, "join", GameDoesNotExist, "Game does not exist");
                        else if (!r.open) Fail(c, "join", GameClosed, "Game closed");
                        else if (r.max > 0 && r.players.Count >= r.max) Fail(c, "join", GameFull, "Game full");
                        else Enter(c, r, msg, false);
                        break;
                    }
                case "random":
                    {
                        string lobby = Str(msg, "lobby") ?? c.lobby ?? "";
                        Room r = rooms.Values.FirstOrDefault(x => x.lobby == lobby && x.open && x.visible && (x.max == 0 || x.players.Count < x.max));
                        if (r == null) Fail(c, "random", NoRandomMatchFound, "No match found");
                        else Enter(c, r, msg, false);
                        break;
                    }
                case "leave":
                    LeaveRoom(c);
                    Send(c, Ev("left"));
                    break;
                case "rpc": Rpc(c, msg); break;
                case "inst":
                    if (c.room == null) break;
                    msg.Remove("op");
                    msg["ev"] = "inst";
                    msg["sender"] = c.actor;
                    c.room.cache.Add((JsonObject)msg.DeepClone());
                    ToOthers(c, msg);
                    break;
                case "destroy":
                    if (c.room == null) break;
                    {
                        int view = Int(msg, "view");
                        JsonObject made = c.room.cache.FirstOrDefault(e => Str(e, "ev") == "inst" && e["ids"].AsArray().Any(id => id.GetValue<int>() == view));
                        int[] ids = made == null ? new[] { view } : made["ids"].AsArray().Select(id => id.GetValue<int>()).ToArray();
                        c.room.cache.RemoveAll(e => e == made || Str(e, "ev") == "rpc" && ids.Contains(Int(e, "view")));
                        JsonObject ev = Ev("destroy");
                        ev["sender"] = c.actor;
                        ev["view"] = view;
                        ToOthers(c, ev);
                    }
                    break;
                case "props": Props(c, msg); break;
                case "flags":
                    if (c.room == null) break;
                    c.room.open = Bool(msg, "open", c.room.open);
                    c.room.visible = Bool(msg, "visible", c.room.visible);
                    {
                        JsonObject ev = Ev("flags");
                        ev["open"] = c.room.open;
                        ev["visible"] = c.room.visible;
                        ToOthers(c, ev);
                    }
                    LobbyChanged(c.room.lobby);
                    break;
                case "kick":
                    if (c.room == null || c.room.master != c.actor) break;
                    {
                        Client target = c.room.players.FirstOrDefault(p => p.actor == Int(msg, "actor"));
                        JsonObject ev = Ev("kick");
                        ev["sender"] = c.actor;
                        if (target != null) Send(target, ev);
                    }
                    break;
                case "friends":
                    {
                        JsonArray list = new JsonArray();
                        foreach (JsonNode id in msg["ids"].AsArray())
                        {
                            string name = id.GetValue<string>();
                            Client f = clients.FirstOrDefault(x => x.name == name);
                            list.Add(new JsonObject { ["name"] = name, ["online"] = f != null, ["room"] = f != null && f.room != null ? f.room.name : "" });
                        }
                        JsonObject ev = Ev("friends");
                        ev["list"] = list;
                        Send(c, ev);
                    }
                    break;
                case "time":
                    {
                        JsonObject ev = Ev("time");
                        ev["ms"] = (int)clock.ElapsedMilliseconds;
                        Send(c, ev);
                    }
                    break;
            }
        }

        private static void Fail(Client c, string op, int code, string text)
        {
            JsonObject ev = Ev("fail");
            ev["op"] = op;
            ev["code"] = code;
            ev["msg"] = text;
            Send(c, ev);
        }

        private void Create(Client c, JsonObject msg)
        {
            string name = Str(msg, "room");
            if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString();
            if (rooms.ContainsKey(name)) { Fail(c, "create", GameIdAlreadyExists, "A game with the specified id already exist."); return; }
            Room r = new Room
            {
                name = name,
                lobby = Str(msg, "lobby") ?? c.lobby ?? "",
                max = Int(msg, "max"),
                open = Bool(msg, "open", true),
                visible = Bool(msg, "visible", true),
                props = (msg["props"] as JsonObject ?? new JsonObject()).DeepClone().AsObject(),
                lobbyProps = (msg["lobbyProps"] as JsonArray ?? new JsonArray()).Select(n => n.GetValue<string>()).ToArray(),
            };
            rooms[name] = r;
            Enter(c, r, msg, true);
        }

        private void Enter(Client c, Room r, JsonObject msg, bool created)
        {
            LeaveRoom(c);
            c.lobby = null;
            c.name = Str(msg, "name") ?? c.name;
            c.props = (msg["pprops"] as JsonObject ?? new JsonObject()).DeepClone().AsObject();
            RemoveNulls(c.props);
            c.actor = r.nextActor++;
            c.room = r;
            r.players.Add(c);
            if (r.players.Count == 1) r.master = c.actor;

            JsonObject ev = Ev("joined");
            ev["created"] = created;
            ev["actor"] = c.actor;
            ev["master"] = r.master;
            ev["room"] = new JsonObject { ["name"] = r.name, ["max"] = r.max, ["open"] = r.open, ["visible"] = r.visible, ["props"] = r.props.DeepClone() };
            ev["players"] = new JsonArray(r.players.Select(p => (JsonNode)PlayerJson(p)).ToArray());
            Send(c, ev);
            foreach (JsonObject cached in r.cache) Send(c, (JsonObject)cached.DeepClone());

            JsonObject enter = Ev("enter");
            enter["player"] = PlayerJson(c);
            ToOthers(c, enter);
            LobbyChanged(r.lobby);
        }

        private static JsonObject PlayerJson(Client p)
        {
            return new JsonObject { ["actor"] = p.actor, ["name"] = p.name, ["props"] = p.props.DeepClone() };
        }

        /// <summary>Takes the client out of its room: the others hear who left and who is master now; an empty room is removed.</summary>
        private void LeaveRoom(Client c)
        {
            Room r = c.room;
            if (r == null) return;
            // Unlike Photon, whose rooms clean up a leaving player's cached events by default
            // (CleanupCacheOnLeave), this stub leaves the player's cached instantiations and
            // buffered RPCs in the room's cache, so later joiners still receive them.
            r.players.Remove(c);
            c.room = null;
            if (r.players.Count == 0)
            {
                rooms.Remove(r.name);
            }
            else
            {
                if (r.master == c.actor) r.master = r.players.Min(p => p.actor);
                JsonObject ev = Ev("leave");
                ev["actor"] = c.actor;
                ev["master"] = r.master;
                foreach (Client p in r.players) Send(p, ev);
            }
            LobbyChanged(r.lobby);
        }

        private void Rpc(Client c, JsonObject msg)
        {
            Room r = c.room;
            if (r == null) return;
            string target = Str(msg, "target") ?? "All";
            int to = Int(msg, "to");
            JsonObject ev = Ev("rpc");
            ev["sender"] = c.actor;
            ev["view"] = Int(msg, "view");
            ev["method"] = Str(msg, "method");
            ev["args"] = msg["args"] == null ? new JsonArray() : msg["args"].DeepClone();
            if (target.Contains("Buffered")) r.cache.Add((JsonObject)ev.DeepClone());
            foreach (Client p in r.players.ToList())
            {
                bool send;
                if (to > 0) send = p.actor == to && p != c;
                else if (target == "MasterClient") send = p.actor == r.master && p != c;
                else if (target.EndsWith("ViaServer")) send = true;
                else send = p != c;
                if (send) Send(p, (JsonObject)ev.DeepClone());
            }
        }

        private void Props(Client c, JsonObject msg)
        {
            Room r = c.room;
            JsonObject set = msg["set"] as JsonObject;
            if (r == null || set == null) return;
            int actor = Int(msg, "actor");
            JsonObject target = actor == 0 ? r.props : r.players.Where(p => p.actor == actor).Select(p => p.props).FirstOrDefault();
            if (target == null) return;
            foreach (KeyValuePair<string, JsonNode> e in set) target[e.Key] = e.Value == null ? null : e.Value.DeepClone();
            RemoveNulls(target);
            JsonObject ev = Ev("props");
            ev["actor"] = actor;
            ev["set"] = set.DeepClone();
            ToOthers(c, ev);
            if (actor == 0) LobbyChanged(r.lobby);
        }

        private static void RemoveNulls(JsonObject o)
        {
            foreach (string key in o.Where(e => e.Value == null).Select(e => e.Key).ToList()) o.Remove(key);
        }

        private static void ToOthers(Client c, JsonObject ev)
        {
            foreach (Client p in c.room.players) if (p != c) Send(p, (JsonObject)ev.DeepClone());
        }

        /// <summary>The lobby's list: its visible rooms, full or closed ones too, with the properties the room shows in the lobby.</summary>
        private JsonObject RoomList(string lobby)
        {
            JsonArray list = new JsonArray();
            foreach (Room r in rooms.Values.Where(x => x.lobby == lobby && x.visible))
            {
                JsonObject props = new JsonObject();
                foreach (string key in r.lobbyProps) if (r.props[key] != null) props[key] = r.props[key].DeepClone();
                list.Add(new JsonObject { ["name"] = r.name, ["count"] = r.players.Count, ["max"] = r.max, ["open"] = r.open, ["props"] = props });
            }
            JsonObject ev = Ev("rooms");
            ev["rooms"] = list;
            return ev;
        }

        /// <summary>
        /// After any change, each client waiting in the lobby gets the whole room list again.
        /// Photon sends the full list only when a lobby is joined and afterwards reports only the
        /// rooms that changed.
        /// </summary>
        private void LobbyChanged(string lobby)
        {
            JsonObject list = null;
            foreach (Client c in clients.Where(x => x.lobby == lobby && x.room == null))
            {
                list = list ?? RoomList(lobby);
                Send(c, (JsonObject)list.DeepClone());
            }
        }
    }
}
