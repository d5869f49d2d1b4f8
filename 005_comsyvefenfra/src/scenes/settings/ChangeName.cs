/*
 * Drives the settings panel for a one-time username change. It hides the input when the account
 * has no free change left, checks the typed name locally, and sends a ChangeUsernameRequest to the
 * social server. A busy flag blocks repeat requests until SetServerErrorFeedback clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.utils;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.scenes.settings
{
    public class ChangeName : MonoBehaviour
    {
        bool _waitingForServer;

        public InputField UsernernameInputField;
        public GameObject UsernernameInput;
        public GameObject ChangeNameButton;
        public Text InfoText;
        public Text ErrorText;

        void Start()
        {
            GetComponent<Canvas>().sortingLayerName = "UI";
        }

        void OnEnable()
        {
            if (!Storage.Instance.PlayerAccount.HaveFreeNameChange)
            {
                UsernernameInput.SetActive(false);
                ChangeNameButton.SetActive(false);
                InfoText.text = "You have already changed your name once, and can't change it again.";
                ErrorText.text = string.Empty;
            }
        }

        public void OnChangeNameButtonPress()
        {
            MobileKeyboardController.Instance().Clear();

            // The checks run in order and only the first failure is shown. A valid name has 3 to
            // 15 characters inclusive, so "ab" is too short and a 16-character name is too long.
            if (_waitingForServer)
            {
                ErrorText.text = "Please wait...";
            }
            else if (UsernernameInputField.text.Length < 3)
            {
                ErrorText.text = "Name is too short";
            }
            else if (UsernernameInputField.text.Length > 15)
            {
               ErrorText.text = "Name is too long";
            }
            else if (UsernernameInputField.text == Storage.Instance.PlayerAccount.Username)
            {
                ErrorText.text = "Choose a new name";
            }
            else if (SocialServer.Instance.IsConnected() && SocialServer.Instance.Authenticated)
            {
                _waitingForServer = true;
                ErrorText.text = "Please wait";
                SocialServer.Instance.SendRequest(new ChangeUsernameRequest(UsernernameInputField.text));
            }
        }

        public void PressedMobileKeyboardInputField()
        {
            // All three keyboard callbacks (typing, submit and cancel) pass the text through the
            // same InputChecker filter before writing it to the field.
            MobileKeyboardController.OpenKeyboard(textInProgress =>
            {
                string checkedStr = InputChecker.CheckInputString(textInProgress, true, true, false, UsernernameInputField.textComponent);
                UsernernameInputField.text = checkedStr;
            }, textSubmitted =>
            {
                string checkedStr = InputChecker.CheckInputString(textSubmitted, true, true, false, UsernernameInputField.textComponent);
                UsernernameInputField.text = checkedStr;
            }, textOnCancelled =>
            {
                string checkedStr = InputChecker.CheckInputString(textOnCancelled, true, true, false, UsernernameInputField.textComponent);
                UsernernameInputField.text = checkedStr;
            });
        }

        public void CloseChangeName()
        {
            // Hide keyboard, any pending key input.
            MobileKeyboardController.Instance().Clear();
            this.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Only clears the busy flag and shows a generic message; the response itself is not read.
        /// </summary>
        public void SetServerErrorFeedback(Response response)
        {
            _waitingForServer = false;
            ErrorText.text = "Invalid name, try again";
        }
    }
}
