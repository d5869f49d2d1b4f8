/*
 * These tests drive the client's real session flows through its own screens and messages: sign-in,
 * server-pushed exit scenes, push settings, name changes, Google linking, logout, onboarding
 * claims, the news page, console commands and protocol parsing. Most tests call SignIn first and
 * then act through components built in code, such as the settings screen from OpenSettings. They
 * then wait with Reply or Until, which run client frames until the reply or condition shows up.
 * Storage.Instance, SocialServer.Instance and PlayerPrefs are process-wide, so tests that set
 * PlayerPrefs keys delete them again.
 */
using System;
using System.Linq;
using System.Reflection;
using com.syvefen.core.log;
using com.syvefen.fra.config;
using com.syvefen.fra.gameServices;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.challenge;
using com.syvefen.fra.network.message.secure;
using com.syvefen.fra.scenes;
using com.syvefen.fra.scenes.settings;
using com.syvefen.fra.touchconsole;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using GooglePlayGames;
using Newtonsoft.Json.Linq;
using Opencoding.CommandHandlerSystem;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Logger = com.syvefen.core.log.Logger;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>The session, settings, onboarding and tools jobs, through the client's own screens and messages.</summary>
    public class SessionJobsTests : SocialTestBase
    {
        public SessionJobsTests()
        {
            // The base constructor has already built Globals, so this component lives on the
            // object that Dispose destroys after each test.
            _globals.AddComponent<MobileKeyboardController>();
        }

        /// <summary>The settings screen as its scene holds it, with the change-name popup, started.</summary>
        static SettingsGeneral OpenSettings()
        {
            var root = new GameObject("SettingsGeneral");
            // The root stays inactive until every part is filled, so the components' start-up code
            // never sees unset fields.
            root.SetActive(false);
            SettingsGeneral settings = root.AddComponent<SettingsGeneral>();
            settings.ChangeNamePopup = new GameObject("ChangeNamePopup", typeof(Canvas));
            settings.ChangeNamePopup.SetActive(false);
            settings.ChangeNamePopup.transform.SetParent(root.transform);
            // The popup is filled first and is already assigned, so Fill(settings) skips
            // ChangeNamePopup, because Fill only touches fields that are still null.
            Fill(settings.ChangeNamePopup.AddComponent<ChangeName>());
            Fill(settings);
            root.SetActive(true);
            // One frame lets the activated components run their frame start-up before the test
            // presses anything.
            UnityHost.RunFrame();
            return settings;
        }

        [Fact]
        public void RegisterThenAuthenticateFillsThePlayerAccount()
        {
            // Racer#1000 already exists, so a new Racer is given the next free code, 1001, as
            // asserted below.
            _store.Accounts["other"] = new Account { PlayerId = "other", AuthToken = "t", Username = "Racer", UsernameCode = 1000 };

            Account account = SignIn("Racer");

            PlayerAccount player = Storage.Instance.PlayerAccount;
            Assert.Equal("Racer", player.Username);
            Assert.Equal(1001, player.UsernameCode);
            // The client keeps the token the registration returned, so it matches the record the
            // server holds.
            Assert.Equal(account.AuthToken, player.AuthToken);
            Assert.Equal(account.Coins, player.SoftCurrency);
            // The pre-owned items of the bundled store config, and one outfit wearing its avatar.
            Assert.Contains(1006, player.ItemsOwned);
            Assert.Contains(10008, player.ItemsOwned);
            Assert.Equal(1006, player.Outfits.Single().Avatar);
        }

        [Fact]
        public void WrongTokenIsRefusedWith43()
        {
            Account account = SignIn("Racer");
            // The client disconnects before the token is changed, so the next Connect
            // authenticates with the wrong token.
            SocialServer.Instance.Disconnect();
            Storage.Instance.PlayerAccount.AuthToken = "stolen";
            // As after the first "Logged Out" prompt, so the reply reaches the scenes without another dialog.
            PlayerPrefs.SetInt("MarkPlayerPrefsForDeletion", 1);
            SocialServer.Instance.Connect();

            // Reply waits up to ten seconds of frames for the authentication reply and removes it
            // from the recorded replies.
            Assert.Equal(43, Reply<AuthenticationResponse>().ErrorCode);
            // PlayerPrefs outlive the test, so the flag is cleared before later tests start.
            PlayerPrefs.DeleteKey("MarkPlayerPrefsForDeletion");
            // The server's record keeps its own token; the client's change never reaches it.
            Assert.NotEqual("stolen", account.AuthToken);
        }

        /// <summary>
        /// Each row is a raw push as the server sends it, paired with the scene name that push must
        /// make active.
        /// </summary>
        [Theory]
        [InlineData("{\"m\":63,\"a\":\"Back soon\",\"b\":600}", "maintenance")]
        [InlineData("{\"m\":58,\"a\":3600}", "banned")]
        [InlineData("{\"m\":1,\"hf\":94}", "updateapp")] // a server minimum above this build's 93
        public void ServerPushesForceTheirExitScene(string push, string scene)
        {
            Account account = SignIn("Player");
            // The push goes to the connection of this player alone.
            _server.Push(account.PlayerId, JObject.Parse(push));

            Until(() => SceneManager.GetActiveScene().name == scene);
            // The update exit applies none of the reply's account.
            Assert.Equal("Player", Storage.Instance.PlayerAccount.Username);
        }

        [Fact]
        public void LeavingSettingsSendsTheChangedPushSettings()
        {
            Account account = SignIn("Quiet");
            var stored = Storage.Instance.Settings;
            // Both flags are read before the toggles, so the expected values are their opposites.
            bool friends = stored.FriendRequestNotificationsEnabled, clan = stored.ClanMOTD;

            SettingsGeneral settings = OpenSettings();
            settings.ToggleFriendRequest();
            settings.ToggleClanMOTD();
            // Destroying the screen is what sends the settings, as when the player leaves it.
            Object.Destroy(settings.gameObject);

            Until(() => account.PushSettings != null);
            // For example, friend requests on before the toggle become off, so "sb" must be 0.
            Assert.Equal(friends ? 0 : 1, (int)account.PushSettings["sb"]);
            Assert.Equal(clan ? 0 : 1, (int)account.PushSettings["sd"]);
            // The two settings that were not toggled must be sent with their stored values
            // unchanged.
            Assert.Equal(stored.GameInviteNotificationsEnabled ? 1 : 0, (int)account.PushSettings["sa"]);
            Assert.Equal(stored.NotificationsEnabled ? 1 : 0, (int)account.PushSettings["sc"]);
        }

        [Fact]
        public void NameChangeTakesTheNextFreeCodeOnlyOnce()
        {
            // Racer#1000 is taken, so renaming to Racer gives code 1001.
            _store.Accounts["other"] = new Account { PlayerId = "other", AuthToken = "t", Username = "Racer", UsernameCode = 1000 };
            Account account = SignIn("Rookie");
            SettingsGeneral settings = OpenSettings();
            ChangeName popup = settings.ChangeNamePopup.GetComponent<ChangeName>();

            settings.ChangeName();
            popup.UsernernameInputField.text = "Racer";
            popup.OnChangeNameButtonPress();
            Reply<ChangeUsernameResponse>();

            Assert.Equal(1001, Storage.Instance.PlayerAccount.UsernameCode);
            // The name label shows the code after the name, in grey.
            Assert.Equal("Racer<color=#888888>#1001</color>", settings.PlayerName.text);
            Assert.False(settings.ChangeNamePopup.activeSelf);
            Assert.Equal("Racer", account.Username);
            // The server spends the free change once it is used.
            Assert.False(account.FreeNameChange);
            // Opened again, the popup offers no second change.
            settings.ChangeName();
            Assert.False(popup.ChangeNameButton.activeSelf);
        }

        [Fact]
        public void RefusedNameChangeLetsThePlayerTryAgain()
        {
            Account account = SignIn("Rookie");
            // The server thread reads accounts too, so the change is made under the store's lock.
            lock (_store.Lock) account.FreeNameChange = false; // spent on another device
            SettingsGeneral settings = OpenSettings();
            ChangeName popup = settings.ChangeNamePopup.GetComponent<ChangeName>();

            settings.ChangeName();
            popup.UsernernameInputField.text = "Rookie2";
            popup.OnChangeNameButtonPress();

            // The server refuses with code 16, the popup shows its error, and the stored name
            // stays as it was.
            Assert.Equal(16, Reply<ChangeUsernameResponse>().ErrorCode);
            Assert.Equal("Invalid name, try again", popup.ErrorText.text);
            Assert.Equal("Rookie", Storage.Instance.PlayerAccount.Username);
            // The popup still accepts a second press, which sends a new request and gets the same
            // refusal.
            popup.OnChangeNameButtonPress();
            Assert.Equal(16, Reply<ChangeUsernameResponse>().ErrorCode);
        }

        [Fact]
        public void GameServiceButtonLinksTheGoogleAccountAndUnlinksIt()
        {
            Account account = SignIn("Linked");
            // A start whose account had no Google id leaves the game service signed out; a new process makes it anew.
            typeof(GameServicesSingleton).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            SettingsGeneral settings = OpenSettings();

            // With no Google id on the account, the first press links the signed-in Google user.
            settings.ConnectGameCenter();
            Assert.True(Reply<RegisterGameServiceResponse>().Success);
            Assert.Equal(((PlayGamesLocalUser)Social.localUser).id, account.GoogleId);
            Assert.True(Storage.Instance.PlayerAccount.SetBackEndGoogleId);
            Assert.Equal("Connected", settings.GamecenterButtonText.text);

            // Now linked, the same button unlinks the account, and the server clears its Google
            // id.
            settings.ConnectGameCenter();
            Reply<RemovePlayServicesResponse>();
            Assert.Null(account.GoogleId);
            Assert.Equal("Disconnected", settings.GamecenterButtonText.text);
        }

        [Fact]
        public void LogoutWipesTheAccountAndStartsOverAsANewPlayer()
        {
            SignIn("Leaver");
            SettingsGeneral settings = OpenSettings();

            settings.ShowLogoutPopup();
            Assert.Contains(Object.FindObjectsOfType<ModalDialogue>(), d => d.headerText.text == "Logout?");
            // Its Yes runs Logout; no input presses a button here.
            typeof(SettingsGeneral).GetMethod("Logout", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(settings, null);

            Assert.True(Storage.Instance.Settings.IsNewUser());
            Assert.Equal("", Storage.Instance.PlayerAccount.PlayerId);
            Assert.True(GameServicesSingleton.Get().Service().IsInvalidated());
            Until(() => SceneManager.GetActiveScene().name == "loadingassets");
        }

        [Fact]
        public void OnboardingChallengePaysOnceAndMovesTheStageOn()
        {
            // Claims from earlier tests are kept in this PlayerPrefs key, so it is cleared first.
            PlayerPrefs.DeleteKey("OnboardingChallenges");
            Account account = SignIn("Rookie");
            // The state is set on the server, and a new connection carries it to the client in the
            // authentication reply.
            lock (_store.Lock) account.OnboardingState = OnboardingState.WaitingForName;
            SocialServer.Instance.Disconnect();
            SocialServer.Instance.Connect();
            Reply<AuthenticationResponse>();
            int coins = Storage.Instance.PlayerAccount.SoftCurrency;

            // As the onboarding challenge panel claims "play a race".
            SocialServer.Instance.QueueRequest(new ClaimOnboardingChallengeRequest(1001));
            Assert.Equal(1001, Reply<ClaimOnboardingChallengeResponse>().ChallengeId);
            // The balance rises by exactly the configured reward for challenge 1001: the coins
            // before the claim plus rewardAmount.
            Assert.Equal(coins + Config.Instance.AwardConfig.OnboardingChallenges[1001].rewardAmount, Storage.Instance.PlayerAccount.SoftCurrency);
            Assert.Equal(OnboardingState.PowerupStep, Storage.Instance.OnboardingState.GetCurrentOnboardingState());
            // The server's record reaches the same stage shortly after the client does.
            Until(() => account.OnboardingState == OnboardingState.PowerupStep);
            // As the post-game counts a lost and then a won race: only the win meets "win a race".
            Storage.Instance.OnboardingState.PlayedAGame(false, false, false);
            Assert.False(Storage.Instance.OnboardingState.CompletedOnboardingChallenge(1003));
            Storage.Instance.OnboardingState.PlayedAGame(true, false, false);
            Assert.True(Storage.Instance.OnboardingState.CompletedOnboardingChallenge(1003));

            SocialServer.Instance.QueueRequest(new ClaimOnboardingChallengeRequest(1001));
            // A second claim of the same challenge is refused with code 45.
            Assert.Equal(45, Reply<ClaimOnboardingChallengeResponse>().ErrorCode);
            PlayerPrefs.DeleteKey("OnboardingChallenges");
        }

        [Fact]
        public void NewsButtonOpensTheNewsScreenWithTheServersPage()
        {
            Account me = SignIn("Reader");
            var menuObject = new GameObject("mainMenu");
            // The object stays inactive, so MainMenu does not start before NewsButton is assigned.
            menuObject.SetActive(false);
            MainMenu menu = menuObject.AddComponent<MainMenu>();
            menu.NewsButton = new GameObject("NewsButton");
            menu.CreateNewsNotification();
            Assert.True(menu.NewsButton.activeSelf);
            // The button's ChangeScene opens the news scene, whose file holds the web view.
            ChangeScene button = menu.NewsButton.AddComponent<ChangeScene>();
            (button.sceneToEnter, button.mode) = (ChangeScene.LoadableScene.WebView, LoadSceneMode.Additive);
            WebView news = null;
            // The handler builds the web view only when the webview scene loads and ignores any
            // other scene loaded meanwhile.
            Action<Scene, LoadSceneMode> loaded = (scene, mode) =>
            {
                if (scene.name != "webview") return;
                var view = new GameObject("WebView");
                view.SetActive(false);
                news = view.AddComponent<WebView>();
                (news.WebViewObject, news.BackButton) = (view.AddComponent<WebViewObject>(), new GameObject("BackButton"));
                view.SetActive(true);
            };
            // The handler is subscribed before the scene opens and removed afterwards, so it does
            // not outlive the test.
            SceneManager.sceneLoaded += loaded;
            menu.OnPressNewsButton();
            button.OpenScenes();
            // Shown once the page has loaded.
            Until(() => news != null && news.WebViewObject.Visible);
            SceneManager.sceneLoaded -= loaded;
            ChangeScene.UnloadScene(ChangeScene.LoadableScene.WebView);
            // The page comes from the HTTPS host and port set in the settings.
            Assert.StartsWith("https://" + _settings.Host + ":" + _settings.HttpsPort + "/", news.WebViewObject.Url);
            Assert.Contains("Today's themes", news.WebViewObject.Page);
            // The server records the time the news was seen, later than DateTime.MinValue.
            Until(() => me.NewsSeen > DateTime.MinValue);
        }

        [Fact]
        public void ConsoleCommandsSetLoggerLevelsAndQuality()
        {
            // This component loads the console commands that ExecuteCommand runs below.
            _globals.AddComponent<StaticCommandLoader>();
            try
            {
                Assert.True(CommandHandlers.ExecuteCommand("ChangeLogLevel Root Warn"));
                Assert.True(CommandHandlers.ExecuteCommand("ChangeLogLevel Sound Error"));
                // Setting Root changes every logger property of Loggers; the later Sound command
                // overrides only Sound.
                Assert.All(typeof(Loggers).GetProperties().Select(p => (Logger)p.GetValue(null)).Where(l => l != Loggers.Sound),
                    l => Assert.Equal(LogLevel.Warn, l.level));
                Assert.Equal(LogLevel.Error, Loggers.Sound.level);

                Assert.True(CommandHandlers.ExecuteCommand("ChangeQualitySettings \"Very High\""));
                // The quoted name "Very High" selects quality level 4.
                Assert.Equal(4, QualitySettings.GetQualityLevel());
                // Quality names must match exactly: another spelling changes nothing.
                CommandHandlers.ExecuteCommand("ChangeQualitySettings low");
                Assert.Equal(4, QualitySettings.GetQualityLevel());
            }
            finally
            {
                // Root goes back to Info even if an assertion above fails.
                CommandHandlers.ExecuteCommand("ChangeLogLevel Root Info");
            }
        }

        [Fact]
        public void SocialProtocolReadsEachChannelByItsOwnCodes()
        {
            // Code 1 is authentication on the socket and registration over HTTPS.
            Assert.Equal(43, Assert.IsType<AuthenticationResponse>(FraRequestMaps.Normal.Parse("{\"m\":1,\"r\":43}")).ErrorCode);
            // On the secure channel, code 1 reads "p" into playerId.
            Assert.Equal("id", Assert.IsType<RegisterResponse>(FraRequestMaps.Secure.Parse("{\"m\":1,\"r\":0,\"p\":\"id\",\"a\":\"tok\"}")).playerId);
            // Field "b" of the maintenance message becomes secondsRemaining, here 90.
            Assert.Equal(90, Assert.IsType<MaintenanceResponse>(FraRequestMaps.Normal.Parse("{\"m\":63,\"r\":0,\"a\":\"Soon\",\"b\":90}")).secondsRemaining);
            // Codes without a class on that channel.
            Assert.IsType<UnknownResponse>(FraRequestMaps.Normal.Parse("{\"m\":93,\"r\":0}"));
            // The same code 63 that means maintenance on the socket has no class over HTTPS.
            Assert.IsType<UnknownResponse>(FraRequestMaps.Secure.Parse("{\"m\":63,\"r\":0}"));

            // Requests carry their code in "m" and leave out unset fields.
            JObject request = JObject.Parse(new RegisterGameServiceRequest("id", "tok", null, "google").Serialize());
            // DeepEquals ignores key order; the null third argument leaves out its key.
            Assert.True(JToken.DeepEquals(JObject.Parse("{\"m\":27,\"p\":\"id\",\"a\":\"tok\",\"s\":\"google\"}"), request));
        }
    }
}
