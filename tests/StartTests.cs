using System;
using System.Threading;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The client booted in-process as the start boots it, against the stand-in servers on 127.0.0.1.</summary>
    [Collection("Client")]
    public class StartTests
    {
        [Fact]
        public void BootRegistersAuthenticatesAndOpensTheMainMenu()
        {
            var settings = new ServerSettings { EntryPointPort = 0, HttpsPort = 0, GamePort = 0, PartyPort = 0 };
            using (var servers = new ServerHost(settings).Start())
            {
                PlayerPrefs.DeleteAll();
                Start.Program.Boot(settings.Host);
                // The client's ports are fixed; the test's stand-in listens on free ones.
                SocialServer.Instance.TargetPort = settings.EntryPointPort;
                SocialServer.Instance.TargetPOSTAddress = "https://" + settings.Host + ":" + settings.HttpsPort;

                DateTime end = DateTime.UtcNow.AddSeconds(20);
                while (SceneManager.GetActiveScene().name != "mainmenu" && DateTime.UtcNow < end)
                {
                    UnityHost.RunFrame();
                    Thread.Sleep(10);
                }

                Assert.Equal("mainmenu", SceneManager.GetActiveScene().name);
                Assert.True(SocialServer.Instance.Authenticated);
                Account account = servers.Store.Find(Storage.Instance.PlayerAccount.PlayerId);
                Assert.NotNull(account);
                Assert.Equal(account.AuthToken, Storage.Instance.PlayerAccount.AuthToken);
                SocialServer.Instance.SetShouldReconnect(false);
                SocialServer.Instance.Disconnect();
                UnityEngine.Object.DestroyImmediate(GameObject.Find("Globals"));
            }
        }
    }
}
