/*
 * Applies an item purchase. An item not yet owned is added to the owned list. If the shop maps it
 * to an outfit slot, a new default outfit is also appended that copies the power-ups of the
 * current last outfit. Every currency in the server's current balances then overwrites the local
 * value, and the buy button is released on both success and failure.
 */
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;
using com.syvefen.fra.scenes;
using com.syvefen.fra.scenes.shop;
using UnityEngine.Assertions.Must;

namespace com.syvefen.fra.network.message
{
	public class PurchaseItemResponse : Response
	{
		[JsonProperty ("a")] public int IdBought;
		[JsonProperty ("b")] public int ItemId;
		[JsonProperty ("c")] public Dictionary<Product.ECurrency, int> CurrencySpent;
		[JsonProperty ("d")] public Dictionary<Product.ECurrency, int> CurrencyNow;

		public PurchaseItemResponse()
		{

		}

		public override void Execute()
		{
			Loggers.Player.Debug("Bought item {0} with {1} has remaingin {2}", ItemId, CurrencySpent, CurrencyNow);

			// The ownership check keeps a repeated reply from adding the item or an extra outfit
			// twice.
			if (!Storage.Instance.PlayerAccount.IsItemBought(ItemId)) {
				Storage.Instance.PlayerAccount.ItemsOwned.Add (ItemId);

                ShopProduct outfitSlotChanged;
                if (Shop.GetOutfitSlot(ItemId, out outfitSlotChanged)) {
                    // Count minus one is the last outfit's index. For example, with three outfits,
                    // index 2's power-ups seed the new fourth outfit. With no outfits the index is
                    // -1 and the lookup throws.
                    int currentMaxArenaOutfit = Storage.Instance.PlayerAccount.Outfits.Count - 1;

                    Outfit newOutfit = Outfit.GetDefaultOutfit();
                    newOutfit.PowerUpsList.AddRange(Storage.Instance.PlayerAccount.Outfits[currentMaxArenaOutfit].PowerUpsList);

                    Storage.Instance.PlayerAccount.Outfits.Add(newOutfit);
                }
            }

			// CurrencyNow must not be null. Each listed type is overwritten, and types not listed
			// keep their old values.
			foreach (Product.ECurrency type in CurrencyNow.Keys) {
				Storage.Instance.PlayerAccount.SetCurrency (type, CurrencyNow [type]);
			}

			BuyButton.WaitForServerResponse(false);
		}

		public override void ExecuteFailed()
		{
			// Only insufficient currency and already-owned errors are logged. Other errors just
			// release the button.
			if (ErrorCode == ErrorCodes.InsufficientCurrency) {
				Loggers.Game.Error ("Not Enough Money");
			} else if (ErrorCode == ErrorCodes.AlreadyOwnItem) {
				Loggers.Game.Error ("Already own item");
			}
			BuyButton.WaitForServerResponse(false);
		}
	}
}
