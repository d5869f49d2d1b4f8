/*
 * Fills a grid with one button per configured player icon and lets the player pick one, after
 * marking all icons as seen and refreshing the main menu's icon badge.
 */
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.partyserver;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.scenes
{
	public class Icons : BaseScene
	{
		public Transform GridLayout;

		public GameObject IconPrefab;

		public SpriteMapper SpriteMapper;

		private int _selectedIcon;

		protected override void Start()
		{
			base.Start();
			Storage.Instance.PlayerAccount.SetSeenPlayerIconCount();

			var mainMenu = MainMenu.Instance();
			if (mainMenu != null) {
				mainMenu.CreatePlayerIconNotification();
			}

			var iconList = Config.Instance.IconConfig.GetPlayerIconList();
			for (var i = 0; i < iconList.Count; i++)
			{
				var iconId = iconList[i];
				// An id of -1 marks a list slot with no icon. The index i still advances, so later
				// notification indexes keep matching the config list.
				if (iconId == -1) continue;

				var iconButton = Instantiate(IconPrefab);
				iconButton.transform.SetParent(GridLayout, false);
				var iconImage = iconButton.GetComponent<Image>();
				iconImage.sprite = SpriteMapper.GetPlayerIcon(iconId);

				var selectIcon = iconButton.GetComponent<Button>();
				selectIcon.onClick.RemoveAllListeners();
				iconButton.GetComponent<NotificationIcon>().ApplyPlayerIconIndexNotification(i);

				selectIcon.onClick.AddListener(delegate
																			 {
				                               	// Each listener captures its own iconId. A click
				                               	// saves the choice locally, tells the party,
				                               	// refreshes the player info and sends the choice to
				                               	// the social server.
				                               	_selectedIcon = iconId;
																				Storage.Instance.PlayerAccount.Icon = _selectedIcon;
																				PartyModule.Instance.PlayerChangedOutfit();
																				PlayerInfoHandler.Instance.Refresh();
																				SocialServer.Instance.SendRequest(new SetPlayerIconRequest(_selectedIcon));
																			});
			}
			NotificationIcon.PlayerIconIndex.Clear();
		}
	}
}
