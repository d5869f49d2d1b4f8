/*
 * One row of a gift-recipient list that shows either a friend (SetData) or the player (SetMeData).
 * When pressed, it either assigns a crate gift to that person through Crate.SetGiftTo or queues a
 * SendGiftRequest for the overlay's gift. Each live cell registers in a static list so that
 * OnCrateStatus can refresh every crate counter at once. A press greys and disables the button and
 * starts _closeTime. When Update counts it down to zero, it restores the button, hides the
 * overlay, shows the crate avatars and clears Crate.
 */
using UnityEngine;
using com.syvefen.fra.model;
using UnityEngine.UI;
using System.Collections.Generic;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.utils;
using com.syvefen.fra.analytics;

namespace com.syvefen.fra.scenes.shop
{
	public class GiftCell : MonoBehaviour
	{
		Friend _friendData;
		Button _button;
		/// <summary>
		/// Holds the colour from the inspector, so a recipient who is no longer full gets it back
		/// after being shown in red.
		/// </summary>
		Color _fractionColor;

		/// <summary>
		/// Cells are added in Awake and removed in OnDestroy, so OnCrateStatus reaches only cells
		/// that still exist.
		/// </summary>
		static List<GiftCell> _cells = new List<GiftCell>();

		public ShopCrateInfo Crate
		{
			get;
			set;
		}

		public GiftFriendOverlay Overlay = null;
		
		public Sprite RequestSentIcon = null;
		public Sprite ButtonGreyIcon = null;
		
		public Image FriendIcon = null;
		public Text FriendName = null;
		public Text LastOnline = null;
		GameObject _overlay = null;

		/// <summary>
		/// Stays positive while a press is pending. During that time UpdateCrateStatus does not
		/// re-enable the button.
		/// </summary>
		float _closeTime = 0;
		public SpriteMapper SpriteMapper;
		public Text CrateFraction = null;
		

		protected void Awake()
		{
			_cells.Add(this);
			_button = GetComponentInChildren<Button>();
			if (CrateFraction)
				_fractionColor = CrateFraction.color;
		}

		void OnDestroy()
		{
			_cells.Remove(this);
		}

        // Use this for initialization
        internal void Start()
        {
            UpdateCrateStatus();
        }

		/// <summary>
		/// Looks up the owned count for the friend, or for the player in a SetMeData cell, with a
		/// missing id counting as 0. For example, with MaxItems 3, an owned count of 3 turns the
		/// text red and disables the button, while an owned count of 1 shows "ITEMS: 1 / 3".
		/// </summary>
		public void UpdateCrateStatus()
        {
            if(Crate && Crate.CrateItemsOwned != null)
            {
                CrateFraction.gameObject.SetActive(true);


                int maxItems = Crate.MaxItems;
                int crateItems = 0;

                string playerId;
                if (_friendData != null)
                    playerId = _friendData.PlayerId;
                else
                    playerId = Storage.Instance.PlayerAccount.PlayerId;

                if(Crate.CrateItemsOwned.ContainsKey(playerId))
                    crateItems = Crate.CrateItemsOwned[playerId];
                // A full recipient (count at or above the max, and above zero) turns red and
                // disables the button; otherwise the colour and button are restored.
                if(crateItems > 0 && crateItems >= maxItems)
                {
                    CrateFraction.color = Color.red;
                    _button.interactable = false;
                }
                else
                {
                    CrateFraction.color = _fractionColor;
                    if (_closeTime <= 0)
                        _button.interactable = true;
                }

                for (int position = 0; position < Crate.CrateItemsOwned.Count; position++)
                {
                    if (CrateFraction)
                        CrateFraction.text = "ITEMS: " + crateItems + " / " + maxItems;
                }
            }
            else
            {
                CrateFraction.gameObject.SetActive(false);
            }
        }

		/// <summary>
		/// Called when crate ownership changes, so that all visible rows update together.
		/// </summary>
		public static void OnCrateStatus()
		{
			for (int i = 0; i < _cells.Count; i++)
			{
				_cells[i].UpdateCrateStatus();
			}
		}

		public void SetData(Friend friendData, GameObject parent)
		{
			_friendData = friendData;
			FriendName.text = _friendData.Username;

			// An offline friend shows a grey last-online text, and any other state shows ONLINE.
			if(friendData.State == PlayerState.Offline)
			{
				LastOnline.text = Friends.GetLastOnlineText(friendData.LastOnline);
				LastOnline.color = Color.grey;
			}
			else
			{
                LastOnline.text = "ONLINE";
				LastOnline.color = new Color(0x01/255.0f, 0x8B/255.0f, 0x14/255.0f);
			}

			FriendIcon.sprite = SpriteMapper.GetPlayerIcon(_friendData.Picture);
			
			// The overlay is hidden when the close timer ends.
			_overlay = parent;
		}

		public void SetMeData(GameObject parent)
		{
			FriendName.text = Storage.Instance.PlayerAccount.Username;
			FriendIcon.sprite = SpriteMapper.GetPlayerIcon(Storage.Instance.PlayerAccount.Icon);
			LastOnline.text = string.Empty;
			_overlay = parent;
		}

		/// <summary>
		/// Counts down by frame time. On reaching zero it clamps to 0, removes the grey override
		/// sprites, re-enables the button and closes the overlay.
		/// </summary>
		void Update()
		{
			if(_closeTime > 0)
			{
				_closeTime -= Time.deltaTime;
				if(_closeTime <= 0)
				{
					_closeTime = 0;
					_button.GetComponent<Image>().overrideSprite = null;
					_button.transform.Find("Icon").GetComponent<Image>().overrideSprite = null;

					_button.interactable = true;
					_overlay.SetActive(false);

					if(Crate)
						Crate.ShowAvatars(true);

					Crate = null;
				}
			}
		}

		/// <summary>
		/// Greys and locks the button first, so a second tap cannot send twice before the timer
		/// ends.
		/// </summary>
		public void SendGiftToFriend()
		{
			_button.GetComponent<Image>().overrideSprite = ButtonGreyIcon;
			_button.transform.Find("Icon").GetComponent<Image>().overrideSprite = RequestSentIcon;
			_button.interactable = false;

			if(Crate != null)
			{
				string sendToPlayerId;
				string username;
				if(_friendData != null)
				{
					sendToPlayerId = _friendData.PlayerId;
					username = _friendData.Username;
				}
				else
				{
					sendToPlayerId = Storage.Instance.PlayerAccount.PlayerId;
					username = Storage.Instance.PlayerAccount.Username;
				}

				// The crate path only records the chosen recipient and closes after 0.1 seconds.
				Crate.SetGiftTo(sendToPlayerId, username);
				_closeTime = 0.1f;
			}
			else
			{
				if(_friendData != null)
				{
					// The direct path queues the gift for the overlay's gift id and logs analytics
					// only when a friend is set. A SetMeData cell sends nothing and just closes
					// after one second.
					SocialServer.Instance.QueueRequest(
						new SendGiftRequest(_friendData.PlayerId, Overlay.GiftId));

					FraAnalytics.SentGift();
				}
				_closeTime = 1;
			}
		}
	}
}
