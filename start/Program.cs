using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host program: starts the game server stand-in (unless --server names one), loads the main
/// scene and runs frames at 60 per second until the game quits or --seconds have passed.
/// Options: --seconds N, --server URL, --data DIR (server stand-in data), --port N, --prefs DIR
/// (where PlayerPrefs are kept).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        double seconds = double.PositiveInfinity;
        string server = null, data = null, prefs = null;
        int port = 8790;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--seconds": seconds = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); break;
                case "--server": server = args[i + 1]; break;
                case "--data": data = args[i + 1]; break;
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--prefs": prefs = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }

        GameServer.StandInServer stand = null;
        if (server == null)
        {
            data = data ?? Path.Combine(AppContext.BaseDirectory, "server-data");
            stand = new GameServer.StandInServer(data, port);
            stand.Start();
            server = stand.BaseUrl;
        }

        EngineHost.Reset(prefs);
        MainScene.Register(server, server + "web/");
        MainScene.Load();

        Stopwatch clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds && !Application.quitRequested)
        {
            long frameStart = clock.ElapsedMilliseconds;
            EngineHost.Frame();
            int rest = (int)(EngineHost.FrameTime * 1000) - (int)(clock.ElapsedMilliseconds - frameStart);
            if (rest > 0) Thread.Sleep(rest);
        }

        EngineHost.Quit();
        if (stand != null) stand.Stop();
        return 0;
    }
}
