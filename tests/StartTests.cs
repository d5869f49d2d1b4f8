using System;
using System.IO;
using com.syvefen.fra.config;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.scenes;
using com.syvefen.fra.utils;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The client booted in-process as the start boots it, against the stand-in servers on 127.0.0.1.</summary>
    public class StartTests
    {
        static readonly string[] Files = { StoreConfiguration.Path, PowerupConfiguration.Path, AwardConfiguration.Path, MapConfiguration.Path, PlayerIconConfiguration.Path };

        [Fact]
        public void BootRegistersAuthenticatesDropsAnOlderDownloadedConfigAndOpensTheMainMenu()
        {
            string version = Config.GetPath(ConfigFileLocation.Downloaded, DownloadedVersion.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(version));
            foreach (string name in Files)
                File.Copy(Bundled(name), Config.GetPath(ConfigFileLocation.Downloaded, name), true);
            File.WriteAllText(version, "{\"downloadedVersion\":\"1.6.9\"}");
            BootToTheMainMenu(new ServerSettings(), servers =>
            {
                Assert.True(SocialServer.Instance.Authenticated);
                Assert.Equal(servers.Store.Find(Storage.Instance.PlayerAccount.PlayerId).AuthToken, Storage.Instance.PlayerAccount.AuthToken);
                // The server names the bundled config's version, so the older downloaded one is dropped.
                Assert.False(File.Exists(version));
                Assert.Equal(ApplicationConfig.LocalConfigVersion, Config.Instance.CurrentVersion);
            });
        }

        [Fact]
        public void ANewerConfigVersionIsDownloadedAndReadAfterTheRestart()
        {
            // The main menu comes only after the config update screen has fetched the files and restarted the loading screen.
            BootToTheMainMenu(new ServerSettings { ConfigVersion = "1.8.0" }, servers =>
            {
                Assert.Equal("1.8.0", Config.Instance.CurrentVersion);
                foreach (string name in Files)
                    Assert.Equal(File.ReadAllText(Bundled(name)), File.ReadAllText(Config.GetPath(ConfigFileLocation.Downloaded, name)));
            });
        }

        static string Bundled(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", Config.GetPath(ConfigFileLocation.Package, name) + ".json");
        }

        static void BootToTheMainMenu(ServerSettings settings, Action<ServerHost> check)
        {
            settings.EntryPointPort = settings.HttpsPort = settings.GamePort = settings.PartyPort = 0;
            using (var servers = new ServerHost(settings).Start())
            {
                PlayerPrefs.DeleteAll();
                // ChangeScene's record of loaded scenes outlives an earlier boot in this process; a restart clears it.
                ChangeScene.LoadScene(ChangeScene.LoadableScene.loadingAssets);
                try
                {
                    Start.Program.Boot(settings.Host);
                    // The client's ports are fixed; the test's stand-in listens on free ones.
                    SocialServer.Instance.TargetPort = settings.EntryPointPort;
                    SocialServer.Instance.TargetPOSTAddress = "https://" + settings.Host + ":" + settings.HttpsPort;
                    // The first frame loads the boot's scenes.
                    UnityHost.RunFrame();

                    SocialTestBase.Until(() => SceneManager.GetActiveScene().name == "mainmenu");
                    check(servers);
                }
                finally
                {
                    SceneManager.sceneLoaded -= Start.Program.BuildScene;
                    ConfigUpdate.DeleteDownloadedFiles();
                    SocialServer.Instance.SetShouldReconnect(false);
                    SocialServer.Instance.Disconnect();
                    UnityEngine.Object.DestroyImmediate(GameObject.Find("Globals"));
                    UnityEngine.Object.DestroyImmediate(DeathAnimationController.Instance.gameObject);
                }
            }
        }
    }
}
