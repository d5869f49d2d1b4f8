using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gameServices;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.secure;
using com.syvefen.fra.scenes;
using com.syvefen.fra.utils;
using Newtonsoft.Json.Linq;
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
        readonly ServerSettings _settings = new ServerSettings { EntryPointPort = 0, HttpsPort = 0, GamePort = 0, PartyPort = 0 };

        /// <summary>One start of the client up to the main menu: a new process but for the install's PlayerPrefs and files.</summary>
        void StartClient()
        {
            StopClient();
            // ChangeScene's record of loaded scenes outlives an earlier boot in this process; a restart clears it.
            ChangeScene.LoadScene(ChangeScene.LoadableScene.loadingAssets);
            typeof(GameServicesSingleton).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Start.Program.Boot(_settings.Host);
            // The client's ports are fixed; the test's stand-in listens on free ones.
            SocialServer.Instance.TargetPort = _settings.EntryPointPort;
            SocialServer.Instance.TargetPOSTAddress = "https://" + _settings.Host + ":" + _settings.HttpsPort;
            // The first frame loads the boot's scenes.
            UnityHost.RunFrame();
            SocialTestBase.Until(() => SceneManager.GetActiveScene().name == "mainmenu");
            Assert.True(SocialServer.Instance.Authenticated);
        }

        static void StopClient()
        {
            SceneManager.sceneLoaded -= Start.Program.BuildScene;
            SocialServer.Instance.SetShouldReconnect(false);
            SocialServer.Instance.Disconnect();
            GameObject globals = GameObject.Find("Globals");
            if (globals != null) UnityEngine.Object.DestroyImmediate(globals);
            if (DeathAnimationController.Instance != null) UnityEngine.Object.DestroyImmediate(DeathAnimationController.Instance.gameObject);
        }

        [Fact]
        public void BootSignsInRegistersDropsAnOlderDownloadedConfigAndTheSecondStartKeepsTheAccount()
        {
            string version = Config.GetPath(ConfigFileLocation.Downloaded, DownloadedVersion.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(version));
            foreach (string name in Files)
                File.Copy(Bundled(name), Config.GetPath(ConfigFileLocation.Downloaded, name), true);
            File.WriteAllText(version, "{\"downloadedVersion\":\"1.6.9\"}");
            using (var servers = new ServerHost(_settings).Start())
            {
                PlayerPrefs.DeleteAll();
                try
                {
                    StartClient();
                    Account account = servers.Store.Find(Storage.Instance.PlayerAccount.PlayerId);
                    Assert.Equal(account.AuthToken, Storage.Instance.PlayerAccount.AuthToken);
                    // Signed in to Google Play Games and registered with the id its auth code proves.
                    Assert.True(GameServicesSingleton.Get().Service().IsValid());
                    Assert.Equal(GameServicesSingleton.Get().Service().GetPlayerId(), account.GoogleId);
                    // The server names the bundled config's version, so the older downloaded one is dropped.
                    Assert.False(File.Exists(version));
                    Assert.Equal(ApplicationConfig.LocalConfigVersion, Config.Instance.CurrentVersion);

                    StartClient();
                    Assert.Equal(account.PlayerId, Storage.Instance.PlayerAccount.PlayerId);
                    Assert.Single(servers.Store.Accounts);
                    // The back end's Google id is the one signed in again, so the game service stays valid.
                    Assert.True(GameServicesSingleton.Get().Service().IsValid());
                    Assert.Equal(account.GoogleId, GameServicesSingleton.Get().Service().GetPlayerId());
                }
                finally
                {
                    StopClient();
                }
            }
        }

        [Fact]
        public void ANewerConfigVersionIsDownloadedAndReadAfterTheRestart()
        {
            _settings.ConfigVersion = "1.8.0";
            using (new ServerHost(_settings).Start())
            {
                PlayerPrefs.DeleteAll();
                try
                {
                    // The main menu comes only after the config update screen has fetched the files and restarted the loading screen.
                    StartClient();
                    Assert.Equal("1.8.0", Config.Instance.CurrentVersion);
                    foreach (string name in Files)
                        Assert.Equal(File.ReadAllText(Bundled(name)), File.ReadAllText(Config.GetPath(ConfigFileLocation.Downloaded, name)));
                }
                finally
                {
                    StopClient();
                    ConfigUpdate.DeleteDownloadedFiles();
                }
            }
        }

        static string Bundled(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", Config.GetPath(ConfigFileLocation.Package, name) + ".json");
        }

        /// <summary>A secure request of another device's client, over HTTPS to the stand-in.</summary>
        JObject Post(Request request)
        {
            using (var http = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator }))
                return JObject.Parse(http.PostAsync(SocialServer.Instance.TargetPOSTAddress, new StringContent(request.Serialize())).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void LinkCodeOfAnOldDeviceMovesThisDevicesGoogleIdToTheOldAccountThatTheRestartSignsInTo()
        {
            using (var servers = new ServerHost(_settings).Start())
            {
                PlayerPrefs.DeleteAll();
                try
                {
                    StartClient();
                    Account fresh = servers.Store.Find(Storage.Instance.PlayerAccount.PlayerId);
                    string google = fresh.GoogleId;
                    // The old device, an iPhone with Game Center, registers and shows its code.
                    JObject old = Post(new RegisterRequest("Old", "old-device", "English", "cpu", "model", "IPhonePlayer", "1.0", null, "apple-old"));
                    string code = (string)Post(new StartLinkDeviceRequest((string)old["p"], (string)old["a"], 0))["a"];

                    SocialTestBase.DialoguePrefab();
                    var scene = new GameObject("LinkDevice");
                    scene.SetActive(false);
                    LinkDevice link = SocialTestBase.Fill(scene.AddComponent<LinkDevice>());
                    scene.SetActive(true);
                    UnityHost.RunFrame();
                    link.ThisIsTheNewDevice();
                    link.CodeInput.text = code;
                    link.EnteredCode();
                    SocialTestBase.Until(() => PlayerPrefs.GetInt("MarkPlayerPrefsForDeletion") == 1);
                    Assert.Equal(google, servers.Store.Find((string)old["p"]).GoogleId);
                    Assert.Null(fresh.GoogleId);

                    // The restart the success dialogue asks for wipes this device's account and signs in with Google.
                    StartClient();
                    Assert.Equal((string)old["p"], Storage.Instance.PlayerAccount.PlayerId);
                    Assert.Equal(google, GameServicesSingleton.Get().Service().GetPlayerId());
                }
                finally
                {
                    StopClient();
                }
            }
        }
    }
}
