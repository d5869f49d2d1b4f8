/*
 * Runs the onboarding step where the player picks a username. Awake finds the input field and
 * error text by fixed hierarchy paths. Start prefills the name from the game service and shows a
 * welcome overlay when onboarding says no name has been set; otherwise it unloads its own scene.
 * SendUsernameToServer checks the name locally and then sends a ChangeUsernameRequest. The reply
 * arrives through SuccessCallback or ErrorCallback, and _waitingForServer blocks repeat sends in
 * between. On success the name is marked as set, an overlay points the player at the play button,
 * and the scene unloads.
 */
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.gameServices;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.scenes;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.scenes
{
    public class CreateUser : BaseScene
    {
        private InputField _username;
        private Text _errorText;
        /// <summary>
        /// Set when a request is sent and cleared only by ErrorCallback. After a success the scene
        /// is unloaded instead.
        /// </summary>
        private bool _waitingForServer = false;

        protected override void Awake()
        {
            base.Awake();

            // If an object in either path is renamed or moved, Find returns null and GetComponent
            // throws.
            _username = GameObject.Find("Canvas/Anchor/Background/UsernameInputField").GetComponent<InputField>();
            _errorText = GameObject.Find("Canvas/Anchor/Background/ErrorText").GetComponent<Text>();
        }

        protected override void Start()
        {
            base.Start();

            string username = string.Empty;
            _waitingForServer = false;

            var gameService = GameServicesSingleton.Get().Service();
            if (gameService.IsValid())
            {
                username = gameService.GetUsername();
            }
            // Spaces are removed and the name is cut to 15 characters, the same limit
            // SendUsernameToServer enforces. Example: "John Smith Jr" becomes "JohnSmithJr".
            if (username.Length > 0)
            {
                username = username.Replace(" ", string.Empty);
                // any alterations we need to make for making valid user names goes here
                if (username.Length > 15)
                {
                    username = username.Substring(0, 15);
                }
            }
            _username.text = username;

            // A null onboarding state also unloads the scene, as does a name that is already set.
            if (Storage.Instance.OnboardingState != null &&
                !Storage.Instance.OnboardingState.HasSatName)
            {
                FraAnalytics.CreatingUsername(1);
                CreateHelperWelcome();
            }
            else
            {
                ChangeScene.UnloadScene(ChangeScene.LoadableScene.createUser);
            }
        }

        private void CreateHelperWelcome()
        {
            var params1 = new OverlayParameters();
            params1.HelperText = "Congratulations! What should I call you?";
            ForceClickOverlay.CreateOverlay(params1);
        }

        /// <summary>
        /// Checks run in order: pending request, length from 3 to 15, equal to the current name,
        /// then connection. If the server is not connected and authenticated, nothing is sent and
        /// the error text is left unchanged.
        /// </summary>
        public void SendUsernameToServer()
        {
            if (_waitingForServer)
            {
                _errorText.text = "Please wait...";
            }
            else if (_username.text.Length < 3)
            {
                _errorText.text = "Name is too short";
            }
            else if (_username.text.Length > 15)
            {
                _errorText.text = "Name is too long";
            }
            else if (_username.text == Storage.Instance.PlayerAccount.Username)
            {
                _errorText.text = "Choose a new name";
            }
            else if (SocialServer.Instance.IsConnected() && SocialServer.Instance.Authenticated)
            {
                // Analytics step 2 of the username flow; step 1 is logged in Start and step 3 on
                // success.
                FraAnalytics.CreatingUsername(2);
                _waitingForServer = true;
                _errorText.text = "Please wait";
                SocialServer.Instance.SendRequest(
                    new ChangeUsernameRequest(_username.text));
            }
        }

        public void Update()
        {
        }

        /// <summary>
        /// Disables the settings button and creates an overlay that accepts presses only on the
        /// play button. If either button is missing, the error is logged and no overlay is shown.
        /// </summary>
        private void ShowLastStep()
        {
            var playPath = OnboardingSceneModifier.GetBasePathToObjects() + "PlayButtonSign/PlayButtonGroup/PlayButton";
            var simpleSettingsButtonPath = OnboardingSceneModifier.GetBasePathToObjects() +
                "PlayButtonSign/PlayButtonGroup/PlaySettingsButton";

            var goPlayButton = GameObject.Find(playPath);
            var goSettingsStart = GameObject.Find(simpleSettingsButtonPath);

            if (goPlayButton == null)
            {
                Debug.LogError("Could not find play button on path " + playPath);
                return;
            }
            if (goSettingsStart == null)
            {
                Debug.LogError("Could not find disableSettingsButton on path " + simpleSettingsButtonPath);
                return;
            }
            // Now we have a play button, figure out child number that contains animation for this specific button
            var buttonPlay = goPlayButton.GetComponent<Button>();
            var disableSettingsButton = goSettingsStart.GetComponent<Button>();
            disableSettingsButton.interactable = false;

            var params1 = new OverlayParameters();
            params1.ButtonToAllowPressesOn = buttonPlay;
            params1.HelperText = string.Format("Hi {0}!\nYou are now ready for adventure.\nGo out there and race the world!",
                Storage.Instance.PlayerAccount.Username);
            ForceClickOverlay.CreateOverlay(params1);
        }

        /// <summary>
        /// All three keyboard callbacks filter the text through InputChecker with the same
        /// arguments. Typing, submitting or cancelling therefore all leave filtered text in the
        /// field.
        /// </summary>
        public void PressedMobileKeyboardInputField()
        {
            MobileKeyboardController.OpenKeyboard(
                delegate(string textInProgress)
                {
                    var checkedInput = InputChecker.CheckInputString(textInProgress, true, true, false,
                                                                     _username.textComponent);
                    _username.text = checkedInput;
                },
                delegate(string textSubmitted)
                {
                    var checkedInput = InputChecker.CheckInputString(textSubmitted, true, true, false,
                                                                     _username.textComponent);
                    _username.text = checkedInput;
                },
                delegate(string textOnCancelled)
                {
                    var checkedInput = InputChecker.CheckInputString(textOnCancelled, true, true, false,
                                                                     _username.textComponent);
                    _username.text = checkedInput;
                });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Clears the keyboard controller's state when the scene is destroyed.
            MobileKeyboardController.Instance().Clear();
        }
        //Inherited Functions from game server

        public override void SuccessCallback(Response response)
        {
            // Only username responses are handled here; other response types are ignored.
            if (response is ChangeUsernameResponse)
            {
                FraAnalytics.CreatingUsername(3);
                // Set before the scene unloads so onboarding does not show this step again.
                Storage.Instance.OnboardingState.HasSatName = true;
                ShowLastStep();
                ChangeScene.UnloadScene(ChangeScene.LoadableScene.createUser);
                // The server doesn't send an username on the FetchPlayerAccountResponse at this point.
                // Patch the name so it's updated instantly.
                if (PlayerInfoHandler.Instance)
                {
                    // Refreshes the player info display so the new name shows without waiting for
                    // the server.
                    PlayerInfoHandler.Instance.Refresh();
                }
            }
        }

        /// <summary>
        /// When there was a problem with the request send by the client
        /// </summary>
        public override void ErrorCallback(Response response)
        {
            if (response is ChangeUsernameResponse)
            {
                // Clearing the flag lets the player edit the name and send it again.
                _waitingForServer = false;
                _errorText.text = "Invalid name, try again";
            }
        }
    }
}
