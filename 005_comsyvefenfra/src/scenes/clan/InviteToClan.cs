/*
 * Lists players the user can invite to their clan. On Start it shows the user's friends who are
 * not already clan members. A search turns the text field into a PlayerSearchRequest, and the
 * response replaces the list through CreateElements. Each row's button sends an
 * InviteToClanRequest for that player and marks itself as sent. On-screen keyboard callbacks pass
 * text through InputChecker into the field, and submitting also runs the search. A permission
 * error on an invite shows a dialog.
 */
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.core.network.entrypoint;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.network.message.friends;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.clan
{
    public class InviteToClan : BaseScene
	{
	    public Transform ListToAddTo;
	    public GameObject ListElementPrefab;
	    public InputField TextField;
        public Sprite ButtonGreyIcon;
        public Sprite RequestSentIcon;
        public SpriteMapper SpriteMapper;
	    /// <summary>
	    /// Holds the matches from the most recent search response, as shown in the list.
	    /// </summary>
	    private List<Friend> _playerSearchResults;


	    protected override void Start()
	    {
	        base.Start();
            AddFriendsNotAlreadyInClan();
	    }

	    private void ClearList()
	    {
	        // Destroy takes effect at the end of the frame, so old rows still count as children
	        // until then.
	        for (int i = ListToAddTo.childCount - 1; i >= 0;  i--)
	        {
	            Destroy(ListToAddTo.GetChild(i).gameObject);
	        }
	    }


        public void SearchForPlayer()
        {
            // Resets the mobile keyboard controller before the field's text is read.
            MobileKeyboardController.Instance().Clear();
            string searchText = TextField.text;
            searchText = Friends.SanitizeInput(searchText);
            string username = Friends.GetUsernameComponent(searchText);
            username = Friends.AlphanumericFinder.Replace(username, string.Empty);
            // The Friends helpers split the sanitized input into a username and a numeric code; a
            // code above zero narrows the search to one player.
            int usernameCode = Friends.GetUsernameCodeComponent(searchText);

            if (Friends.ValidSearchText(username))
            {
                // Search on username with code, this should be a match
                if (usernameCode > 0)
                {
                    SocialServer.Instance.SendRequest(new PlayerSearchRequest(username, usernameCode));
                }
                else // Search on username - this will return a match for everyone with the same username, independent of username code
                {
                    SocialServer.Instance.SendRequest(new PlayerSearchRequest(username));
                }
            }
            else
            {
                Loggers.Clan.Info("Not valid search text for username");
            }

            // set the text value to our query, so it goes to the right player
            if(usernameCode > 0)
            {
                // Writes the normalized query back into the field. Username "bob" with code 1234
                // gives "bob#1234"; with no code, only "bob" remains.
                TextField.text = username + "#" + usernameCode;
            }
            else
            {
                TextField.text = username;
            }
        }

		public void PressedMobileKeyboardInputField()
		{
			// Each of the three callbacks (typing, submit, cancel) filters the text the same way
			// before writing it to the field; only submit also starts a search.
			MobileKeyboardController.OpenKeyboard(
				textInProgress => {
					string validText = InputChecker.CheckInputString(textInProgress, true, true, true, TextField.textComponent);
					TextField.text = validText;
				},
				textSubmitted => {
					string validText = InputChecker.CheckInputString(textSubmitted, true, true, true, TextField.textComponent);
					TextField.text = validText;
					SearchForPlayer();
				},
				textOnCancelled => {
					string validText = InputChecker.CheckInputString(textOnCancelled, true, true, true, TextField.textComponent);
					TextField.text = validText;
				}
			);
		}

        
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Clears the keyboard controller so its state does not carry past this scene.
			MobileKeyboardController.Instance().Clear();
		}

		private void CreateElements(List<Friend> toAdd)
	    {
	        // The list is cleared before the empty check, so a null or empty result leaves no
	        // rows.
	        ClearList();

            if(toAdd == null || toAdd.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < toAdd.Count; i++)
            {
                Friend friend = toAdd[i];
                GameObject friendListItem = Instantiate(ListElementPrefab);
                // Passing false keeps the prefab's local layout instead of its world position.
                friendListItem.transform.SetParent(ListToAddTo, false);
                FriendEntry friendEntry = friendListItem.GetComponent<FriendEntry>();
                friendEntry.FriendResult = friend;

                Text usernameLabel = friendListItem.GetComponentInChildren<Text>();
                usernameLabel.text = friend.Username.ToUpper() + "#" + friend.UsernameCode;
                Button button = friendListItem.GetComponentInChildren<Button>();
                // Removes any listeners that came with the prefab, so the button runs only the
                // invite handler.
                button.onClick.RemoveAllListeners();

                // Can't use the friend button here, because it does a lot of stuff we don't want 
                button.onClick.AddListener(
			        () =>
			        {
			            // Disabling the button and swapping its sprites lets each row send its
			            // invite only once and show that it was sent.
			            button.interactable = false;
                        button.GetComponent<Image>().sprite = ButtonGreyIcon;
                        button.transform.Find("PlusIcon").GetComponent<Image>().sprite = RequestSentIcon;
			            button.interactable = false;
                        // The friend variable is declared inside the loop, so each closure invites
                        // its own row's player.
                        SendInviteToClanRequest(friend.PlayerId);
			        }
                );
                friendListItem.transform.Find("Portrait").GetComponent<Image>().sprite = SpriteMapper.GetPlayerIcon(friend.Picture);
            }
	    }

        /// <summary>
	    /// Called when starting this scene to show all friends that isn't already in your clan.
	    /// This is using your AllFriends friends state
	    /// </summary>
	    public void AddFriendsNotAlreadyInClan()
	    {
	        // A player without a clan gets no starting list, so the view stays empty until a
	        // search is made.
	        if (!Storage.Instance.PlayerAccount.IsInClan())
	            return;

            // Get clan members
	        List<Friend> clanMembers = Storage.Instance.PlayerAccount.GetClanMembers();

            if (clanMembers == null || clanMembers.Count <= 0)
                return;

            // Get all friends, to have these to add afterwards
	        List<Friend> allFriends = Storage.Instance.FriendsState.AllFriends;

            if (allFriends == null || allFriends.Count <= 0)
                return;

            // Create a temp list
	        List<Friend> toAdd = new List<Friend>();
            // And add all friends there
	        toAdd.AddRange(allFriends);

            // For each clan member
	        for (int i = clanMembers.Count - 1; i >= 0; i--)
	        {
	            Friend clanMember = clanMembers[i];

                // For each already added friend
	            for (int j = toAdd.Count - 1; j >=0 ; j--)
	            {
	                Friend friend = toAdd[j];

                    // Remove this clan member
	                if (friend.PlayerId == clanMember.PlayerId)
	                {
	                    toAdd.RemoveAt(j);
	                }
	            }
	        }
            // Create these friends
	        CreateElements(toAdd);
	    }

        public void SendInviteToClanRequest(string playerId)
        {
            // A null or empty player id sends nothing.
            if(string.IsNullOrEmpty(playerId))
                return;

            SocialServer.Instance.SendRequest(new InviteToClanRequest(playerId));
        }


	    public override void SuccessCallback(Response response)
		{
			// Only search responses change the list; a successful invite leaves its row marked as
			// sent.
			if (response is PlayerSearchResponse)
			{
				_playerSearchResults = ((PlayerSearchResponse)response).Matches;
				CreateElements(_playerSearchResults);

			}
		}

        public override void ErrorCallback(Response response)
        {
            base.ErrorCallback(response);

            // When trying to invite if you're not chief or officer or lead
            if(response is InviteToClanResponse && response.ErrorCode == SocialServerErrorCodes.ClanInviteNoPermission)
            {
                // Any other error gets only the base class handling.
                ModalDialogue.CreateForceYes("NO PERMISSION", "YOU ARE NOT ALLOWED TO INVITE OTHER PLAYERS");
            }
        }
    }
}
