// Stand-in for the game's server: starts the HTTP endpoints (port 3000), the game server (port 2060) and the tick.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Networking;

namespace GameServer
{
    static class Program
    {
        internal const int TicksPerSecond = 5;
        internal static readonly object Sync = new object();

        // A loopback address other than 127.0.0.1 (GILGOR_HOST, the client's own setting) lets two servers run on one machine.
        internal static readonly string Host = Environment.GetEnvironmentVariable("GILGOR_HOST") ?? "127.0.0.1";

        static void Main()
        {
            Data.Load(Path.Combine(AppContext.BaseDirectory, "data"));
            Message.InitMessagePackets();
            for (int i = 0; i < Data.Worlds.Count; i++)
                World.All.Add(new World(i, Data.Worlds[i]));

            Http.Start();
            TcpListener listener = new TcpListener(IPAddress.Parse(Host), 2060);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient tcp = listener.AcceptTcpClient();
                    tcp.NoDelay = true;
                    Console.WriteLine("tcp connection from " + tcp.Client.RemoteEndPoint);
                    new Thread(new Client(tcp).Run) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            Console.WriteLine("server stand-in: http://" + Host + ":3000, game on " + Host + ":2060");

            while (true)
            {
                Thread.Sleep(1000 / TicksPerSecond);
                lock (Sync)
                    foreach (World w in World.All)
                        w.Tick();
            }
        }
    }
}
