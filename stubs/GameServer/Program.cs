// Stand-in for the game's HTTP API server: command line entry (--data DIR --port N), runs until killed.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        private const int DefaultPort = 8790;

        public static int Main(string[] args)
        {
            string dataFolder = null;
            int port = DefaultPort;

            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if ((arg == "--data" || arg == "--port") && i + 1 >= args.Length)
                {
                    return Usage("missing value after " + arg);
                }
                if (arg == "--data")
                {
                    dataFolder = args[++i];
                }
                else if (arg == "--port")
                {
                    if (!int.TryParse(args[++i], out port) || port < 0 || port > 65535)
                    {
                        return Usage("bad port: " + args[i]);
                    }
                }
                else if (arg == "--help" || arg == "-h")
                {
                    Usage(null);
                    return 0;
                }
                else
                {
                    return Usage("unknown argument: " + arg);
                }
            }

            if (dataFolder == null)
            {
                dataFolder = "data";
            }
            if (!Directory.Exists(dataFolder))
            {
                return Usage("data folder not found: " + Path.GetFullPath(dataFolder));
            }

            StandInServer server = new StandInServer(dataFolder, port);
            server.Start();

            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                quit.Set();
            };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => quit.Set();

            quit.WaitOne();
            server.Stop();
            return 0;
        }

        private static int Usage(string error)
        {
            if (error != null)
            {
                Console.Error.WriteLine("GameServer: " + error);
            }
            Console.Error.WriteLine("usage: GameServer [--data DIR] [--port N]");
            Console.Error.WriteLine("  --data DIR  folder of JSON answer files (default: ./data)");
            Console.Error.WriteLine("  --port N    port on 127.0.0.1 (default: " + DefaultPort + "; 0 picks a free one)");
            return error != null ? 2 : 0;
        }
    }
}
