using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// The other player of a multi test: a raw client of the Photon server stand-in in the test
/// process, speaking its line protocol (stubs/PhotonServer/StandInPhotonServer.cs) with values
/// encoded as the PUN stand-in encodes them ({"t":"s","v":...}).
/// </summary>
public sealed class PhotonTestClient : IDisposable
{
    private readonly TcpClient tcp;
    private readonly StreamWriter writer;
    private readonly List<JsonObject> received = new List<JsonObject>();

    public PhotonTestClient(string address, string name)
    {
        string[] parts = address.Split(':');
        tcp = new TcpClient(parts[0], int.Parse(parts[1]));
        writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        new Thread(Read) { IsBackground = true }.Start();
        Send(new JsonObject { ["op"] = "connect", ["name"] = name });
    }

    public static JsonObject Str(string s) { return new JsonObject { ["t"] = "s", ["v"] = s }; }
    public static JsonObject Int(int i) { return new JsonObject { ["t"] = "i", ["v"] = i }; }
    public static JsonObject Bool(bool b) { return new JsonObject { ["t"] = "b", ["v"] = b }; }
    public static JsonObject Float(float f) { return new JsonObject { ["t"] = "f", ["v"] = f }; }
    public static JsonObject Ints(params int[] a) { return new JsonObject { ["t"] = "I", ["v"] = new JsonArray(a.Select(i => (JsonNode)Int(i)).ToArray()) }; }
    public static JsonObject Bools(params bool[] a) { return new JsonObject { ["t"] = "Z", ["v"] = new JsonArray(a.Select(b => (JsonNode)Bool(b)).ToArray()) }; }

    /// <summary>An RPC of this player on a view, to the master (or "All", "Others" ...).</summary>
    public void Rpc(int view, string method, string target, params JsonNode[] args)
    {
        Send(new JsonObject { ["op"] = "rpc", ["view"] = view, ["method"] = method, ["target"] = target, ["args"] = new JsonArray(args) });
    }

    /// <summary>The player properties NetworkConnector.InitPlayerCustomProp sets.</summary>
    public static JsonObject PlayerProps(string name)
    {
        return new JsonObject
        {
            ["userName"] = Str(name), ["userId"] = Str(name), ["userDeckId"] = Int(7), ["userRank"] = Int(3),
            ["leaderIcon"] = Str("Chara/c1"), ["level"] = Int(10), ["baseJobId"] = Int(1), ["diceIcon"] = Str("Dice/d1"),
            ["jobIcon"] = Str("Job/j1"), ["potential"] = Str("1"),
        };
    }

    public void Send(JsonObject msg) { writer.WriteLine(msg.ToJsonString()); }

    private void Read()
    {
        try
        {
            StreamReader reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
            string line;
            while ((line = reader.ReadLine()) != null)
                lock (received) received.Add(JsonNode.Parse(line).AsObject());
        }
        catch (Exception) { }
    }

    /// <summary>The last event of that kind that matches, or null.</summary>
    public JsonObject Last(string ev, Func<JsonObject, bool> match = null)
    {
        lock (received) return received.LastOrDefault(m => (string)m["ev"] == ev && (match == null || match(m)));
    }

    public void Dispose() { tcp.Close(); }
}
