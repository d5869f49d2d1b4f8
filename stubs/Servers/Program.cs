// Stand-in servers: one program runs the entry-point (social), game and party server stand-ins on this
// machine, so the client can run without the game's real servers. Addresses and ports are settings.
using System;
using System.Threading;
using com.syvefen.fra.utils;

namespace Servers
{
    public class ServerSettings
    {
        public string Host = "127.0.0.1";
        public int EntryPointPort = 6689;
        public int HttpsPort = 6389;
        public int GamePort = 7790;
        public int GameUdpPort = 9991;
        public int PartyPort = 6788;
        // The oldest client build the servers accept; an older client is sent to update.
        public int MinBuild = 93;
        // The config version the authentication reply names (the bundled one unless set); a newer one sends the client
        // to download it.
        public string ConfigVersion = ApplicationConfig.LocalConfigVersion;
        // The version under which the HTTPS port serves the bundled config files (unless set, the one named above); under
        // any other every file the client asks for is a 404.
        public string ConfigFilesVersion;

        public static ServerSettings Parse(string[] args)
        {
            var s = new ServerSettings();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--host": s.Host = v; break;
                    case "--entry-port": s.EntryPointPort = int.Parse(v); break;
                    case "--https-port": s.HttpsPort = int.Parse(v); break;
                    case "--game-port": s.GamePort = int.Parse(v); break;
                    case "--game-udp-port": s.GameUdpPort = int.Parse(v); break;
                    case "--party-port": s.PartyPort = int.Parse(v); break;
                    case "--min-build": s.MinBuild = int.Parse(v); break;
                    case "--config-version": s.ConfigVersion = v; break;
                    case "--config-files-version": s.ConfigFilesVersion = v; break;
                    default: throw new ArgumentException("unknown setting " + args[i]);
                }
            }
            return s;
        }
    }

    /// <summary>The three stand-ins over one shared account store.</summary>
    public class ServerHost : IDisposable
    {
        public readonly ServerSettings Settings;
        public readonly AccountStore Store = new AccountStore();
        public EntryPointServer EntryPoint;
        public GameServer Game;
        public PartyServer Party;

        public ServerHost(ServerSettings settings)
        {
            Settings = settings;
        }

        public ServerHost Start()
        {
            EntryPoint = new EntryPointServer(Settings, Store);
            Game = new GameServer(Settings, Store);
            Party = new PartyServer(Settings, Store);
            EntryPoint.Start();
            Game.Start();
            Party.Start();
            return this;
        }

        public void Dispose()
        {
            EntryPoint?.Stop();
            Game?.Stop();
            Party?.Stop();
        }

        public static void Main(string[] args)
        {
            var settings = ServerSettings.Parse(args);
            using (new ServerHost(settings).Start())
            {
                Console.WriteLine("Stand-in servers on " + settings.Host + ": entry point tcp " + settings.EntryPointPort +
                    ", https " + settings.HttpsPort + ", game tcp " + settings.GamePort + " udp " + settings.GameUdpPort +
                    ", party tcp " + settings.PartyPort);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
