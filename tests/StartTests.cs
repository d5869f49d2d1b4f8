using System;
using System.IO;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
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
        [Fact]
        public void BootRegistersAuthenticatesDropsAnOlderDownloadedConfigAndOpensTheMainMenu()
        {
            string[] files = { StoreConfiguration.Path, PowerupConfiguration.Path, AwardConfiguration.Path, MapConfiguration.Path, PlayerIconConfiguration.Path };
            string version = Config.GetPath(ConfigFileLocation.Downloaded, DownloadedVersion.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(version));
            foreach (string name in files)
                File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", Config.GetPath(ConfigFileLocation.Package, name) + ".json"), Config.GetPath(ConfigFileLocation.Downloaded, name), true);
            File.WriteAllText(version, "{\"downloadedVersion\":\"1.6.9\"}");
            var settings = new ServerSettings { EntryPointPort = 0, HttpsPort = 0, GamePort = 0, PartyPort = 0 };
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

                    SocialTestBase.Until(() => SceneManager.GetActiveScene().name == "mainmenu");
                    Assert.True(SocialServer.Instance.Authenticated);
                    Assert.Equal(servers.Store.Find(Storage.Instance.PlayerAccount.PlayerId).AuthToken, Storage.Instance.PlayerAccount.AuthToken);
                    // The server names the bundled config's version, so the older downloaded one is dropped.
                    Assert.False(File.Exists(version));
                    Assert.Equal(ApplicationConfig.LocalConfigVersion, Config.Instance.CurrentVersion);
                }
                finally
                {
                    SocialServer.Instance.SetShouldReconnect(false);
                    SocialServer.Instance.Disconnect();
                    UnityEngine.Object.DestroyImmediate(GameObject.Find("Globals"));
                }
            }
        }
    }
}
