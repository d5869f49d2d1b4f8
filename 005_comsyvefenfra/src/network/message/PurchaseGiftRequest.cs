/*
 * Asks the server to buy the gift with the given id, sent under JSON key "i".
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class PurchaseGiftRequest : Request
	{
		[JsonProperty ("i")] public int GiftId;


		public PurchaseGiftRequest(int giftId) : base (FraRequestTypes.Normal.PurchaseGift)
		{
			GiftId = giftId;
		}
	}
}
