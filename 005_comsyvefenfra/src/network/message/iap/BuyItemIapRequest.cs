/*
 * Requests to buy an item through an in-app purchase: a base class carries the player id, auth
 * token and item id, and the platform subclasses add the receipt, with Android also adding the
 * encoded signature.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.iap
{
	public class BuyItemIapRequest : Request
	{
		[JsonProperty("p")]
		public string PlayerId;
		
		[JsonProperty("a")]
		public string AuthToken;
		
		[JsonProperty("x")]
		public int ItemId;

		/// <summary>
		/// Takes the request type as a parameter so that each subclass chooses its own Secure
		/// entry, either IapItemIos or IapItemAndroid.
		/// </summary>
		public BuyItemIapRequest(FraRequestTypes.Secure request, string playerId, string authToken, int itemId) : base(request)
		{
			PlayerId = playerId;
			AuthToken = authToken;
			ItemId = itemId;
		}
	}

	public class BuyItemIapIosRequest : BuyItemIapRequest
	{
		[JsonProperty("r")]
		public string Receipt;

		public BuyItemIapIosRequest(string playerId, string authToken, int itemId, string receipt) : base(FraRequestTypes.Secure.IapItemIos, playerId, authToken, itemId)
		{
			Receipt = receipt;
		}
	}

	public class BuyItemIapAndroidRequest : BuyItemIapRequest
	{
		/// <summary>
		/// Declared on each subclass under key "r", not on the base class.
		/// </summary>
		[JsonProperty("r")]
		public string Receipt;

		[JsonProperty("e")]
		public string EncodedSignature;

		public BuyItemIapAndroidRequest(string playerId, string authToken, int itemId, string receipt, string encodedSignature) : base(FraRequestTypes.Secure.IapItemAndroid, playerId, authToken, itemId)
		{
			Receipt = receipt;
			EncodedSignature = encodedSignature;
		}
	}
}
