/*
 * Applies a gift purchase. The remaining currency is set, then the store config decides whether
 * the gift id is an avatar or accessory gift, and that pool's GiftsToGive is replaced with the
 * server's count.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using Newtonsoft.Json;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes.shop;

namespace com.syvefen.fra.network.message
{
	public class PurchaseGiftResponse : Response
	{
		[JsonProperty ("a")] public int GiftId;
		[JsonProperty ("b")] public int GiftsToGive;
		[JsonProperty ("c")] public Product.ECurrency CurrencyUsed;
		[JsonProperty ("d")] public int CurrencyLeft;

		public PurchaseGiftResponse()
		{
			
		}

		public override void Execute ()
		{
			Storage.Instance.PlayerAccount.SetCurrency(CurrencyUsed, CurrencyLeft);
			// An id that matches neither kind updates only the currency. Both the success and
			// failure paths release the buy button.
			if (Config.Instance.StoreConfig.IsAvatarGift(GiftId))
				Storage.Instance.PlayerAccount.AvatarGifts.GiftsToGive = GiftsToGive;
			else if (Config.Instance.StoreConfig.IsAccessoryGift(GiftId))
				Storage.Instance.PlayerAccount.AccessoryGifts.GiftsToGive = GiftsToGive;

			BuyButton.WaitForServerResponse(false);
		}

		public override void ExecuteFailed ()
		{
			BuyButton.WaitForServerResponse(false);
		}
	}
}
