/*
 * Runs the device-linking dialog, which pairs this account with another device through a
 * short-lived code. GetCode requests a code. StartLinkDeviceResponse then fills the label and
 * starts a countdown that Update advances each frame, and the dialog closes when it reaches zero.
 * A code typed into EnteredCode triggers a fetch of a Google server auth token, and both are sent
 * in a CompleteLinkDeviceRequest. Panels are switched by hiding all of them first. Start closes
 * the dialog at once when the stored Google and Apple link flags rule linking out.
 */
using System;
using com.syvefen.fra.gameServices;
using com.syvefen.fra.globals;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message.secure;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using com.syvefen.core.network.json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
    public class LinkDevice : BaseScene
    {
        public GameObject RootPanel;
        public GameObject LinkApple;
        public GameObject LinkGoogle;
        public GameObject LinkCode;
        public GameObject LinkEnterCode;
        public GameObject LinkSamePlatform;

        public InputField CodeInput;
        public Text CodeLabel;
        public Text TimeRemaining;
        public Text LinkSamePlatformText;

        /// <summary>
        /// Set once a code arrives; until then Update leaves the countdown alone.
        /// </summary>
        private bool _receivedCode;
        /// <summary>
        /// Seconds left before the code expires, taken from the server and reduced by frame time.
        /// </summary>
        private float _timeRemaining;
        
        protected override void Start()
        {
            base.Start();

            // On Android, the first check needs a Google id and the second needs no Apple id. On
            // iOS, the first check needs no Google id and the second needs an Apple id. Any other
            // platform leaves both flags false and closes with the generic 'Game Service' message.
            var android = false;
            var ios = false;
            var platformName = "Game Service";
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    var backendGoogleIdSet = Storage.Instance.PlayerAccount.SetBackEndGoogleId;
                    var backendAppleIdNotSet = !Storage.Instance.PlayerAccount.SetBackEndAppleId;
                    android = backendGoogleIdSet;
                    ios = backendAppleIdNotSet;

                    platformName = "Google Play Services";
                    break;

                case RuntimePlatform.IPhonePlayer:
                    var backendAppleIdSet = Storage.Instance.PlayerAccount.SetBackEndAppleId;
                    var backendGoogleIdNotSet = !Storage.Instance.PlayerAccount.SetBackEndGoogleId;
                    ios = backendAppleIdSet;
                    android = backendGoogleIdNotSet;

                    platformName = "Game Center";
                    break;
            }

            // Failing the first check closes with a sign-in error; passing it but failing the
            // second closes as already linked.
            if (!android)
            {
                Close();
                ModalDialogue.CreateForceYes("Error", string.Format("You must sign in with {0} first", platformName));
            }
            else if (!ios)
            {
                Close();
                ModalDialogue.CreateForceYes("Already Linked", "Your Account is linked with both a Google account and a Game Center account.");
            }
        }

        internal void Update()
        {
            if (_receivedCode)
            {
                // Example: with 120 seconds left at 60 fps, each frame subtracts about 0.0167, so
                // the label changes about once a second.
                _timeRemaining -= Time.deltaTime;
                SetTimeRemaining();

                // Close unloads this scene, which also ends these Update calls.
                if (_timeRemaining <= 0)
                {
                    Close();
                    ModalDialogue.CreateForceYes("Error", "Times up! Please try again..");
                }
            }
        }

        public void ShowHowToReconnectSameDevicePopup()
        {
            HideAll();
            LinkSamePlatform.SetActive(true);
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    LinkSamePlatformText.text = "To play on multiple Android devices, please make "
                                                + "sure that you have signed in to your Google account"
                                                + " on this device. Then, sign in with your Google account"
                                                + " on the new device!";
                    break;
                case RuntimePlatform.IPhonePlayer:
                    LinkSamePlatformText.text = "To play on multiple iOS devices, please make "
                                                + "sure that you're logged into Game Center on this "
                                                + "device. Then, sign into Game Center on the new device!";
                    break;
                default:
                    LinkSamePlatformText.text = "This is currently not supported on " + Application.platform;
                    break;
            }
        }

        public void Close()
        {
            // Parses this object's scene name, ignoring case, into a LoadableScene value and
            // unloads it; Enum.Parse throws if the name matches no value.
            var loadableScene = (ChangeScene.LoadableScene)Enum.Parse(typeof(ChangeScene.LoadableScene), gameObject.scene.name, true);
            ChangeScene.UnloadScene(loadableScene);
        }

        private void HideAll()
        {
            RootPanel.SetActive(false);
            LinkApple.SetActive(false);
            LinkGoogle.SetActive(false);
            LinkCode.SetActive(false);
            LinkEnterCode.SetActive(false);
            LinkSamePlatform.SetActive(false);
        }

        public void Back()
        {
            HideAll();
            RootPanel.SetActive(true);
        }

        public void ThisIsTheOldDevice()
        {
            HideAll();
            // The editor behaves like Android here; on any other platform the page stays empty,
            // because every panel was hidden.
            if (Application.platform == RuntimePlatform.Android || Application.isEditor)
            {
                LinkApple.SetActive(true);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                LinkGoogle.SetActive(true);
            }
        }

        public void ThisIsTheNewDevice()
        {
            HideAll();
            LinkEnterCode.SetActive(true);
        }

        public void GetCode()
        {
            HideAll();
            ResetCodePage();
            LinkCode.SetActive(true);

            // The code page is shown empty first; the code and the real timer arrive later in
            // SuccessCallback.
            SocialServer.Instance.PostSecureRequest(
                new StartLinkDeviceRequest(
                    Storage.Instance.PlayerAccount.PlayerId,
                    Storage.Instance.PlayerAccount.AuthToken,
                    GetPlatform()
                )
            );
        }

        public void EnteredCode()
        {
            var code = CodeInput.text;
            // Exactly 12 characters are required, matching the three groups of four that
            // FormatCode displays. Any other length is ignored, and the field stays editable.
            if (code.Length == 12)
            {
                CodeInput.interactable = false;
                // The field stays locked until ErrorCallback reopens it after a failed completion;
                // GoogleCallback sends the request once the token is delivered.
                var gameService = GameServicesSingleton.Get().Service();

                ((AndroidGameService)gameService).StartGetServerAuthToken(GoogleCallback, null);
            }
        }

        private void GoogleCallback(string googleAuthToken)
        {
            // Re-reads the still-locked input, so the code sent is the one checked in EnteredCode;
            // the argument before the token is passed as null.
            var code = CodeInput.text;
            SocialServer.Instance.PostSecureRequest(
                new CompleteLinkDeviceRequest(
                    Storage.Instance.PlayerAccount.PlayerId,
                    Storage.Instance.PlayerAccount.AuthToken,
                    GetPlatform(),
                    code,
                    null,
                    googleAuthToken
                )
            );
        }

        private static int GetPlatform()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return 1;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return 0;
            }

            return -1;
        }

        private string FormatCode(string code)
        {
            // Splits a 12-character token into groups of four, e.g. ABCD1234WXYZ becomes "ABCD
            // 1234 WXYZ"; fewer than 12 characters makes Substring throw.
            return string.Format("{0} {1} {2}", code.Substring(0, 4), code.Substring(4, 4), code.Substring(8, 4));
        }

        private void ResetCodePage()
        {
            CodeLabel.text = string.Empty;
            // Shows a fixed 2 min 0 sec until the server's real remaining time arrives.
            TimeRemaining.text = string.Format("TIME LEFT TO LINK: {0} min {1} sec", 2, 0);
        }

        private void SetTimeRemaining()
        {
            // Uses the Minutes and Seconds components, so 95.4 seconds shows as 1 min 35 sec.
            var time = TimeSpan.FromSeconds(_timeRemaining);
            TimeRemaining.text = string.Format("TIME LEFT TO LINK: {0} min {1} sec", time.Minutes, time.Seconds);
        }

        public override void SuccessCallback(Response response)
        {
            base.SuccessCallback(response);

            if (response is CompleteLinkDeviceResponse)
            {
            }
            else if (response is StartLinkDeviceResponse)
            {
                // A code response displays the grouped token, loads the server's remaining seconds
                // and starts the countdown in Update.
                var r = (StartLinkDeviceResponse)response;
                CodeLabel.text = FormatCode(r.TokenToDisplay);
                _timeRemaining = r.SecondsRemaining;
                _receivedCode = true;
                SetTimeRemaining();
            }
        }

        public override void ErrorCallback(Response response)
        {
            base.ErrorCallback(response);

            // A failed completion unlocks the input for another try, while a failed code request
            // closes the dialog.
            if (response is CompleteLinkDeviceResponse)
            {
                CodeInput.interactable = true;
            }
            else if (response is StartLinkDeviceResponse)
            {
                Close();
            }
        }
    }
}
