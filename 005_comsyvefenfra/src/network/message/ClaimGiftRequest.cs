/*
 * Sends a ClaimGift request with the gift id under key "i" and the gift type under key "g".
 */
using Newtonsoft.Json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message 
{
	public class ClaimGiftRequest : com.syvefen.core.network.json.Request
	{

		[JsonProperty("i")]
		public string GiftId;

		[JsonProperty("g")]
		public int GiftType;

		public ClaimGiftRequest(string giftId, int type) : base(FraRequestTypes.Normal.ClaimGift)
		{
			this.GiftId = giftId;
			this.GiftType = type;
		}
		
	}
}
