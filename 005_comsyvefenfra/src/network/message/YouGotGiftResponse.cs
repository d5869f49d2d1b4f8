using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.ui;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class YouGotGiftResponse : Response
	{
		[JsonProperty("p")]
		public string PlayerId;
		
		[JsonProperty("a")]
		public GiftModel Gift;
		
		[JsonProperty("f")]
		public string Username;

		public YouGotGiftResponse() : base()
		{
			//  De-serialised
		}

		/// <summary>
		/// A null gift does nothing, not even the notification count.
		/// </summary>
		public override void Execute()
		{
			if (Gift != null)
			{
				if (Config.Instance.StoreConfig.IsAccessoryGift(Gift.GiftId))
				{
					//  Store it in a persistent location, clear it when known received
					Storage.Instance.PlayerAccount.AccessoryGifts.GiftsReceived.Add(Gift);
				}
				else if (Config.Instance.StoreConfig.IsAvatarGift(Gift.GiftId))
				{
					//  Store it in a persistent location, clear it when known received
					Storage.Instance.PlayerAccount.AvatarGifts.GiftsReceived.Add(Gift);
				}
				else
				{
					//  Store it in a different persistent location, clear it when known received
					ShopProduct gift = Config.Instance.StoreConfig.GetProduct(Gift.GiftId);
					// A gift that is not an accessory, avatar or crate is not stored, but still
					// counts as a notification below.
					if (gift != null && gift.IsCrate())
					{
						Storage.Instance.PlayerAccount.CratesReceived.GiftsReceived.Add(Gift);
					}
				}

				// Raised for every non-null gift, whatever branch stored it.
				FriendsState.FriendNotifications++;
				
				//  Display notification
				if (Username != null)
				{
					Gift.FriendUsername = Username;
					NotificationDropdown.CreateGiftDropdown(Username);
				}
			}
		}
	}
}
