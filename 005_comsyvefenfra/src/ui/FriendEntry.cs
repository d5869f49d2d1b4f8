/*
 * A row in the friends list that sends a friend request for its Friend. A session-wide set of
 * player ids blocks a second request to the same player. After sending, the row's button is greyed
 * out, its plus icon becomes the request-sent icon, and the button is disabled.
 */
using com.syvefen.fra.analytics;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message.friends;
using com.syvefen.fra.scenes;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class FriendEntry : MonoBehaviour
    {
        public Friend FriendResult;
        private Button _button;

        public Sprite RequestSentIcon;
        public Sprite ButtonGreyIcon;

        [Header("Shared")]
        public Text MainTextLabel;
        public Image Portrait;
        public Text SubTextLabel;

        [Header("Single Button")]
        public Image SingleButtonImage;
        public Image SingleButtonIconImage;
        public Button SingleButton;

        [Header("Multi Button")]
        public Button YesButton;
        public Button NoButton;

        protected void Awake()
        {
            // Takes the first Button found among this object and its children; the sprite swap
            // below assumes that Button has an Image and a child named "PlusIcon".
            _button = GetComponentInChildren<Button>();
        }

        public void SendFriendRequest()
        {
            // The check uses the static session set, not this row, so a request sent from any
            // other row for the same player also blocks this one.
            if (FriendResult != null && !Friends.FriendRequestsSentThisSession.Contains(FriendResult.PlayerId))
            {
                SocialServer.Instance.SendRequest(new FriendRequest(FriendResult.PlayerId));
                Friends.FriendRequestsSentThisSession.Add(FriendResult.PlayerId);
                _button.GetComponent<Image>().sprite = ButtonGreyIcon;
                _button.transform.Find("PlusIcon").GetComponent<Image>().sprite = RequestSentIcon;
                _button.interactable = false;

                // Analytics are logged only when a request is actually sent.
                FraAnalytics.FriendRequestSent();
            }
        }
    }
}
