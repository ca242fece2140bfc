// Stand-in for Photon's cloud, run on its own: `dotnet run --project stubs/PhotonServer -- [port]`
// (0 or nothing = a free port). Prints the address to give PUN (PHOTON_SERVER) and runs until Enter
// (or, with no input attached, until stopped).
using System;

namespace PhotonServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 0;
            StandInPhotonServer server = new StandInPhotonServer(port);
            server.Start();
            Console.WriteLine("PHOTON_SERVER=" + server.Address);
            Console.Out.Flush();
            if (Console.ReadLine() == null) System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            server.Stop();
            return 0;
        }
    }
}
