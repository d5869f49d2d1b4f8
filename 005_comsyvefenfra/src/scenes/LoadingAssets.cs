/*
 * Runs the start-up loading screen. It either signs in and registers a new player or loads a
 * returning one, then opens onboarding, the main menu or the config update scene once everything
 * is ready. Unity calls Awake, Start and then Update every frame. Server replies arrive through
 * SuccessCallback and ErrorCallback, which set the flags that Update polls. Each step raises a
 * shared target fill value that the bar creeps toward. Two countdowns end a stalled wait: one
 * falls back to plain registration, the other shows a quit-only dialog.
 */
using System;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.gameServices;
using com.syvefen.fra.globals;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.notifications;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.iap;
using com.syvefen.fra.model;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace com.syvefen.fra.scenes
{
    public class LoadingAssets : BaseScene
    {
        public SpriteMapper SpriteMapper;
        public Text VersionText;
        public Text LoadingText;
        public GameObject DeathAnimationController;

        /// <summary>
        /// Seconds allowed for a server reply after the network starts or a registration is sent;
        /// when they run out, Update disconnects and shows a dialog whose only answer quits.
        /// </summary>
        const float NetworkWaitTimeout = 15; // secs
        /// <summary>
        /// Seconds a new player waits on game-service sign-in before Update falls back to plain
        /// registration.
        /// </summary>
        const float GameCenterGooglePlayTimeout = 20;

        SocialServerModule _socialServerModule;
        /// <summary>
        /// Update picks the next scene only when this flag, _loadingComplete and
        /// Config.ConfigReadComplete are all true. The authentication reply sets this one; the end
        /// of LoadEverything sets the other.
        /// </summary>
        bool _authenticationComplete;
        bool _loadingComplete;
        Image _loadingBar;
        Text _statusText;
        /// <summary>
        /// Target for the visible bar. Steps raise it from 0.05 up to 1, and FillLoadbar closes the
        /// gap by 0.05 per frame.
        /// </summary>
        float _loadingBarFillAmount;
        /// <summary>
        /// Seconds left before the network timeout fires. Zero means no countdown, and any
        /// successful reply sets it back to zero.
        /// </summary>
        float _timeToConnect;
        /// <summary>
        /// True only while the new-player sign-in path is pending. It arms the game-service timeout
        /// and lets GotoCreateUserScene register just once.
        /// </summary>
        bool _creatingNewUser;
        /// <summary>
        /// Set only when the authentication reply arrives; Update compares it with the loaded
        /// config version.
        /// </summary>
        string _serverConfigVersion;
        string _username;

        /// <summary>
        /// Per-instance copies of the constants, counted down in Update and re-armed before each
        /// wait.
        /// </summary>
        float _networkWaitTimeout = NetworkWaitTimeout;
        float _gameCenterGooglePlayTimeout = GameCenterGooglePlayTimeout;

        protected override void Awake()
        {
            // GameObject.Find returns null when no object has this path, so GetComponent would
            // then throw.
            _loadingBar = GameObject.Find("Canvas/Anchor/LoadingBarBackground/LoadingBar").GetComponent<Image>();
            _statusText = GameObject.Find("Canvas/Anchor/LoadingBarBackground/LoadingText").GetComponent<Text>();

            _authenticationComplete = false;
            _loadingComplete = false;
            _loadingBarFillAmount = 0.05f;
            _timeToConnect = 0;
            _username = "Me";

            VersionText.text = Application.version;
        }

        /// <summary>
        /// Shared by every fallback: failed sign-in, login error, an unsendable login message and
        /// the timeout. Checking and then clearing the flag means only the first caller registers
        /// the player; later callers do nothing.
        /// </summary>
        void GotoCreateUserScene()
        {
            if (_creatingNewUser)
            {
                CreateNewUser();
                _creatingNewUser = false;
            }
        }

        /// <summary>
        /// Success callback of the server auth-token request; registers the player together with
        /// the token.
        /// </summary>
        void GoogleCallbackSendUsernameToServer(string googleAuthToken)
        {
            string receiptData = null;
            
            SocialServer.Instance.PostSecureRequest(new RegisterRequest(
                _username,
                SystemInfo.deviceUniqueIdentifier,
                Application.systemLanguage.ToString(),
                SystemInfo.processorType,
                SystemInfo.deviceModel,
                Application.platform.ToString(),
                Application.version,
                googleAuthToken,
                receiptData));
            
            Loggers.Player.Debug("Delayed google user created {0}", _username);
        }
        
        /// <summary>
        /// Failure callback of the same request; registers with the shorter RegisterRequest form,
        /// without a token.
        /// </summary>
        void GoogleCallbackGetAuthTokenFailed()
        {
            SocialServer.Instance.PostSecureRequest(new RegisterRequest(
                _username,
                SystemInfo.deviceUniqueIdentifier,
                Application.systemLanguage.ToString(),
                SystemInfo.processorType,
                SystemInfo.deviceModel,
                Application.platform.ToString(),
                Application.version));
        }

        void SetStatusText(string newText)
        {
            _statusText.text = newText;
        }

        /// <summary>
        /// Arms the network countdown before registering, so a silent server ends in the error
        /// dialog. A RegisterResponse in SuccessCallback starts LoadEverything.
        /// </summary>
        void CreateNewUser()
        {
            _loadingBarFillAmount = 0.3f;

            string receiptData = null;
            string googleAuthToken = null;
            
            GameService service = GameServicesSingleton.Get().Service();
            bool validGameService = service.IsValid();

            _timeToConnect = _networkWaitTimeout;
            
            // A valid service is cast to AndroidGameService. Registration then happens in one of
            // the two callbacks, so the return skips the direct request below.
            if (validGameService)
            {   
                // to avoid blocking the UI we wait for the callback before sending username.
                AndroidGameService androidGameService = ((AndroidGameService)service);
                androidGameService.StartGetServerAuthToken(GoogleCallbackSendUsernameToServer, GoogleCallbackGetAuthTokenFailed);
                return;
            }
            
            SocialServer.Instance.PostSecureRequest(new RegisterRequest(
                _username,
                SystemInfo.deviceUniqueIdentifier,
                Application.systemLanguage.ToString(),
                SystemInfo.processorType,
                SystemInfo.deviceModel,
                Application.platform.ToString(),
                Application.version,
                googleAuthToken,
                receiptData));

            Loggers.Player.Debug("New user created {0}", _username);
        }

        /// <summary>
        /// Runs after game-service authentication succeeds. The login result comes back through
        /// SuccessCallback, which loads, or ErrorCallback, which registers.
        /// </summary>
        void AskServerIfNewUser()
        {
            _loadingBarFillAmount = 0.2f;
            // Restarts the full fallback countdown for the login round trip.
            _gameCenterGooglePlayTimeout = GameCenterGooglePlayTimeout;

            // If the login message cannot be sent, registration starts at once instead of waiting
            // for the timeout.
            var success = GameServicesSingleton.Get().SendTryLoginMessage(GotoCreateUserScene);
            if (!success)
            {
                GotoCreateUserScene();
            }
            else
            {
                // we are waiting for the server response in SuccessCallback
            }
        }
        
        protected override void Start()
        {
            // Must be found here, before LoadEverything calls StartNetworkLogic on it.
            _socialServerModule = GameObject.Find("Globals").GetComponent<SocialServerModule>();
            _loadingBarFillAmount = 0.1f;

            base.Start();

            // A stored flag of 1 wipes all PlayerPrefs before the rest of start-up reads settings.
            if (PlayerPrefs.GetInt("MarkPlayerPrefsForDeletion") == 1)
            {
                PlayerPrefs.DeleteAll();
            }

            // With no connectivity nothing else starts.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
               ModalDialogue.CreateForceYes( 
                   "No network detected", 
                   "Please turn on WiFi or cellular network on your device",
                   Application.Quit);
               return;
            }

            if (Storage.Instance.Settings.IsNewUser())
            {
                Debug.Log("new user");
                _gameCenterGooglePlayTimeout = GameCenterGooglePlayTimeout;
                _creatingNewUser = true;

                // An invalidated game service skips sign-in and registers straight away.
                if (GameServicesSingleton.Get().Service().IsInvalidated())
                {
                    GotoCreateUserScene();
                }
                else
                {
                    _loadingBarFillAmount = 0.15f;
                    _gameCenterGooglePlayTimeout = GameCenterGooglePlayTimeout;

                    // On success, asks the server whether this player is known; on failure,
                    // registers a new player.
                    GameServicesSingleton.Get().Service().Authenticate(
                        AskServerIfNewUser, 
                        GotoCreateUserScene);
                }
            }
            else
            {
                // Returning players skip registration; the coroutine starts the network itself.
                _creatingNewUser = false;
                StartCoroutine(LoadEverything());
                FraAnalytics.UseVersion();
            }
        }

        /// <summary>
        /// Chooses the back-end player id for the running platform: the Apple id on iPhone, the
        /// Google id on Android, otherwise none. For example, on Android an empty GooglePlayerId
        /// leaves it null even if ApplePlayerId is set.
        /// </summary>
        void StartGameCenter(AuthenticationResponse authenticationResponse)
        {
            GameService service = GameServicesSingleton.Get().Service();
            string remoteBackEndPlayerId = null;

            if (Application.platform == RuntimePlatform.IPhonePlayer && !string.IsNullOrEmpty(authenticationResponse.ApplePlayerId))
            {
                remoteBackEndPlayerId = authenticationResponse.ApplePlayerId;
            }
            else if (Application.platform == RuntimePlatform.Android && !string.IsNullOrEmpty(authenticationResponse.GooglePlayerId))
            {
                remoteBackEndPlayerId = authenticationResponse.GooglePlayerId;
            }

            if (remoteBackEndPlayerId != null)
            {
                if (!service.IsInvalidated())
                {
                    service.SetStoredBackEndPlayerId(remoteBackEndPlayerId);
                    Loggers.GameServices.Info("Starting Game Services because back end says we have this key " + remoteBackEndPlayerId);
                    // since this is automatic, we don't have any callbacks to worry about
                    GameServicesSingleton.Get().Service().Authenticate(null, null);
                }
                else
                {
                    Loggers.GameServices.Info("Got authentication response, but the service has been previously invalidated, do not start game network");
                }
            }
        }

        public override void SuccessCallback(Response response)
        {
            // Any successful reply stops the network countdown.
            _timeToConnect = 0;

            if (response is AuthenticationResponse)
            {
                // Captured here so Update can compare it with the loaded config version once
                // loading ends.
                _serverConfigVersion = ApplicationConfig.Instance.ServerConfigVersion;
                AuthenticationResponse authenticationResponse = (AuthenticationResponse)response;
                
                StartGameCenter(authenticationResponse);
                LoadResourcesBasedOnAuthMessage();
                _authenticationComplete = true;
            }
            else if (response is LoginWithGameCenterResponse)
            {
                // The login and register replies all mark onboarding done and then start the
                // staged loading.
                Storage.Instance.Settings.OnboardingComplete();
                StartCoroutine(LoadEverything());
            }
            else if (response is LoginWithGoogleGamesResponse)
            {
                Storage.Instance.Settings.OnboardingComplete();
                StartCoroutine(LoadEverything());
            }
            else if (response is RegisterResponse)
            {
                Storage.Instance.Settings.OnboardingComplete();
                StartCoroutine(LoadEverything());
            }
        }

        /// <summary>
        /// Only login failures fall back to registration; other error responses are ignored here.
        /// </summary>
        public override void ErrorCallback(Response response)
        {
            if (response is LoginWithGameCenterResponse)
            {
                GotoCreateUserScene();
            }
            else if (response is LoginWithGoogleGamesResponse)
            {
                GotoCreateUserScene();
            }
        }

        public void Update()
        {
            // Counts down only while the new-player path is pending. LoadEverything and
            // GotoCreateUserScene clear the flag, which stops it.
            if (_creatingNewUser && _gameCenterGooglePlayTimeout > 0) 
            {
                _gameCenterGooglePlayTimeout -= Time.deltaTime;
                if (_gameCenterGooglePlayTimeout <= 0)
                {
                    Debug.LogWarning("GameCenterGooglePlay timeout: go to create new user manually. Plattfrom: " + Application.platform);
                    GotoCreateUserScene();
                }
            }
            
            FillLoadbar();

            // If the loaded version equals the server's, the player goes to onboarding or the main
            // menu. If the server version matches the literal below, downloaded files are deleted
            // and the config is reloaded. Any other mismatch opens the config update scene. The
            // flags stay true, so this check runs again on each later frame.
            if (_authenticationComplete && _loadingComplete && Config.ConfigReadComplete)
            {
                if (Config.Instance.CurrentVersion == _serverConfigVersion)
                {
                    if (Player.IsFirstOnboardingLevel())
                    {
                        MoveToOnboarding();
                    }
                    else
                    {
                        MoveToMainMenu();
                    }
                }
                else if("1.7.0" == _serverConfigVersion)
                {
                    ConfigUpdate.DeleteDownloadedFiles();
                    Config.Reload();
                }
                else
                {
                    MoveToConfigUpdateScene();
                }
            }
            else if (_timeToConnect > 0)
            {
                _timeToConnect -= Time.deltaTime;
                if (_timeToConnect <= 0)
                {
                    _timeToConnect = 0;
                    // Reconnection is switched off before disconnecting, then the quit-only dialog
                    // is shown.
                    SocialServer.Instance.SetShouldReconnect(false);
                    SocialServer.Instance.Disconnect();
                   
                    ModalDialogue.CreateForceYes(
                            "Network error",
                   "Can't reach Arena servers. \nPlease try again later",
                   Application.Quit);
                }
            }
        }

        /// <summary>
        /// Spreads start-up work over several frames, yielding between steps so the bar can redraw,
        /// and each step raises the target fill. Clearing _creatingNewUser first stops the
        /// game-service timeout. The final step sets _loadingComplete, which Update waits for.
        /// </summary>
        System.Collections.IEnumerator LoadEverything()
        {
            _creatingNewUser = false;
            
            yield return null;
            // Arms the network countdown and connects before the config reload and resource
            // loading below.
            StartNetworkLogic();
            _loadingBarFillAmount = 0.4f;

            yield return null;
            ReadConfigFiles();
            _loadingBarFillAmount = 0.5f;

            yield return null;
			// Runs one frame after the config reload.
			StartAds();
            LoadResources();
            _loadingBarFillAmount = 0.6f;

            yield return null;
            StartFacebook();
            _loadingBarFillAmount = 0.7f;
            
            // Short real-time pauses let the bar catch up between the heavier steps.
            yield return new WaitForSeconds(0.05f);
            StartNotifications();
            _loadingBarFillAmount = 0.8f;

            yield return null;
            LoadIAP();
             _loadingBarFillAmount = 0.9f;
            
            yield return new WaitForSeconds(0.05f);
            _loadingBarFillAmount = 0.95f;
            LoadDeathAnimationsController();

            yield return null;
            _loadingBarFillAmount = 1f;
            _loadingComplete = true;
        }

        /// <summary>
        /// Stopping coroutines keeps LoadEverything from running further steps after this scene is
        /// destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopAllCoroutines();
        }

        void MoveToOnboarding()
        {
            ChangeScene.LoadScene(ChangeScene.LoadableScene.onboarding, false);
            ChangeScene.LoadScene(ChangeScene.LoadableScene.OnboardingMap);
        }

        void MoveToMainMenu()
        {
            ChangeScene.LoadMainMenu();
        }

        void MoveToConfigUpdateScene()
        {
            ChangeScene.LoadScene(ChangeScene.LoadableScene.configUpdate, false);
        }
        
        void StartNetworkLogic()
        {
            // The countdown starts before the module initializes, so a server that never answers
            // ends in the network error dialog.
            _timeToConnect = _networkWaitTimeout;
            _socialServerModule.Initialize();
        }

        void StartNotifications()
        {
            Notifications.Init();
        }

        /// <summary>
        /// Adds 0.05 per frame until the bar reaches the target. For example, going from 0.1 to a
        /// target of 0.4 takes about six frames and shows 15% up to 40%. Rounding keeps float drift
        /// such as 0.35000002 out of the label.
        /// </summary>
        void FillLoadbar()
        {
            if (_loadingBar.fillAmount < _loadingBarFillAmount)
            {
                _loadingBar.fillAmount += (0.05f);
                int percent = (int)Math.Round(_loadingBar.fillAmount * 100f);
                LoadingText.text = percent + "%"; 
            }
        }

        void LoadDeathAnimationsController()
        {
            Instantiate(DeathAnimationController);
        }

        void StartFacebook()
        {
        }
        
        void StartAds()
        {
        }
        
        void LoadResources()
        {
            NotificationManager.LoadNotificationResources();
            CurrencyJuiceSounds.LoadSoundResources();
            CurrencyJuiceAnimation.LoadCoinParticleResources();
            PopupText.LoadPopupTextGameObjectResources();

        }

        /// <summary>
        /// Does nothing when the config files are flagged corrupt. Otherwise it requests the player
        /// icon sprite and copies the store, power-up, outfit-slot and crate lists from the config
        /// into Shop.
        /// </summary>
        void LoadResourcesBasedOnAuthMessage()
        {
            if (Config.CorruptConfigFiles)
                return;
           	
			SpriteMapper.GetPlayerIcon(Storage.Instance.PlayerAccount.Icon);
            Shop.Products = Config.Instance.StoreConfig.All;
            Shop.Powerups = Config.Instance.PowerupConfig.Store;
            Shop.OutfitSlots = Config.Instance.StoreConfig.outfitSlots;
            Shop.Crates = Config.Instance.StoreConfig.crates;
        }

        void ReadConfigFiles()
        {
            Config.Reload();
        }
        
        void LoadIAP()
        {
            InAppPurchase.GetInstance().InitializePurchasing();
        }
    }
}
