/*
 * Shows a yes/no/cancel dialogue built from the ModalDialogue prefab under Resources. Create and
 * CreateForceYes each instantiate a fresh copy and wire its buttons. Every wired button runs its
 * callback, if one was given, and then destroys the dialogue, so each instance handles exactly one
 * answer. DialogueExists lets callers check whether any dialogue is currently in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class ModalDialogue : MonoBehaviour
    {
        public Text headerText;
        public Text bodyText;

        public Button yesButton;
        public Button noButton;

        public Button cancelButton;
        public Button closingPanel;

        public static void Create(String headerText, String bodyText, Action yes, Action no = null, Action cancel = null)
        {
            var prefab = (GameObject) Resources.Load("Prefab/UI/ModalDialogue");
            var newGo = Instantiate(prefab);

            newGo.GetComponent<ModalDialogue>().Setup(headerText, bodyText, yes, no, cancel);
        }
        
        public static void CreateForceYes(String headerText, String bodyText, Action yes = null)
        {
            var prefab = (GameObject) Resources.Load("Prefab/UI/ModalDialogue");
            var newGo = Instantiate(prefab);

            newGo.GetComponent<ModalDialogue>().SetupForceYes(headerText, bodyText, yes);
        }

        public static bool DialogueExists()
        {
            return FindObjectOfType<ModalDialogue>() != null;
        }

        private void Setup(String headerText, String bodyText, Action yes, Action no, Action cancel)
        {
            this.headerText.text = headerText;
            this.bodyText.text = bodyText;

            // Listeners run in the order they were added, so each callback runs before
            // DestroyDialogue. A null callback is skipped by ?.Invoke.
            yesButton.onClick.AddListener(() => yes?.Invoke());
            noButton.onClick.AddListener(() => no?.Invoke());
            cancelButton.onClick.AddListener(() => cancel?.Invoke());

            // Clicking the closing panel counts as cancel.
            closingPanel.onClick.AddListener(() => cancel?.Invoke());

            yesButton.onClick.AddListener(DestroyDialogue);
            noButton.onClick.AddListener(DestroyDialogue);
            cancelButton.onClick.AddListener(DestroyDialogue);

            closingPanel.onClick.AddListener(DestroyDialogue);
        }

        /// <summary>
        /// This single-button variant hides the no and cancel buttons, relabels yes as OK and
        /// centres it by setting its anchored x to 0. The closing panel gets no listener here, so
        /// the dialogue closes only through OK.
        /// </summary>
        private void SetupForceYes(String headerText, String bodyText, Action yes)
        {
            this.headerText.text = headerText;
            this.bodyText.text = bodyText;

            yesButton.onClick.AddListener(() => yes?.Invoke());
            noButton.gameObject.SetActive(false);

            yesButton.onClick.AddListener(DestroyDialogue);
            yesButton.GetComponentInChildren<Text>().text = "OK";

            var rt = yesButton.GetComponent<RectTransform>();
            var position = rt.anchoredPosition3D;
            position.x = 0;
            rt.anchoredPosition3D = position;

            cancelButton.gameObject.SetActive(false);
        }

        private void DestroyDialogue()
        {
            Destroy(gameObject);
        }
    }
}
