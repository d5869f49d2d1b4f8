/*
 * Applies a crate purchase by setting the remaining balance of the currency used. When the reply
 * includes a crate for the buyer, that crate is added to the received gifts and the friends
 * notification counter goes up by one. Crates bought for others change only the balance.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class PurchaseCrateResponse : Response
	{
		[JsonProperty ("a")] public int CrateType;
		[JsonProperty ("b")] public Product.ECurrency CurrencyUsed;
		[JsonProperty ("c")] public int CurrencyRemaining;
		[JsonProperty ("d")] public GiftModel CrateIfSentToSelf;

        public PurchaseCrateResponse()
        {
        }

        public override void Execute()
        {
            Storage.Instance.PlayerAccount.SetCurrency(CurrencyUsed, CurrencyRemaining);

			if (CrateIfSentToSelf != null) {
				Storage.Instance.PlayerAccount.CratesReceived.GiftsReceived.Add (CrateIfSentToSelf);

				FriendsState.FriendNotifications++;
			}
        }
	}
}
