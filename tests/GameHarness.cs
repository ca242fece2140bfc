using System;
using System.IO;
using GameServer;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game start for a test: a copy of the sample server data (which the test may change), the
/// server stand-in on a free port of 127.0.0.1, PlayerPrefs in a fresh folder, and the main scene.
/// </summary>
public sealed class GameHarness : IDisposable
{
    public readonly string DataDir;
    public readonly string PrefsDir;
    public readonly StandInServer Server;

    public GameHarness(string prefsDir = null)
    {
        string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        DataDir = Path.Combine(root, "data");
        PrefsDir = prefsDir ?? Path.Combine(root, "prefs");
        CopyDir(Path.Combine(AppContext.BaseDirectory, "server-data"), DataDir);
        Server = new StandInServer(DataDir, 0);
        Server.Start();
        EngineHost.Reset(PrefsDir);
    }

    /// <summary>Writes (or, with null, removes) an answer file of the server, e.g. "users/get".</summary>
    public void SetAnswer(string path, string json)
    {
        string file = Path.Combine(DataDir, path + ".json");
        if (json == null) { File.Delete(file); return; }
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, json);
    }

    /// <summary>Loads the main scene, as the host program does.</summary>
    public void Boot()
    {
        MainScene.Register(Server.BaseUrl, Server.BaseUrl + "web/");
        MainScene.Load();
    }

    /// <summary>Quits the game and starts it again on the same PlayerPrefs folder.</summary>
    public void Restart()
    {
        EngineHost.Quit();
        EngineHost.Reset(PrefsDir);
        Boot();
    }

    public bool RunUntil(Func<bool> condition, int maxFrames = 3000) { return EngineHost.RunUntil(condition, maxFrames); }

    public void Dispose()
    {
        EngineHost.Reset();
        Server.Stop();
    }

    private static void CopyDir(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
        foreach (string d in Directory.GetDirectories(from)) CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
    }
}
