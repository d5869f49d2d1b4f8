/*
 * Buys one item by id. The nullable coins and gems fields stay null with the one-argument
 * constructor, while the three-argument constructor sets both.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class PurchaseItemRequest : Request
	{
		[JsonProperty("i")] public int ItemToBuy;
		[JsonProperty("j")] public int? coins;
		[JsonProperty("k")] public int? gems;


		public PurchaseItemRequest(int itemToBuy) : base(FraRequestTypes.Normal.PurchaseItem)
		{
            ItemToBuy = itemToBuy;
		}

		public PurchaseItemRequest(int itemToBuy, int coins, int gems) : base(FraRequestTypes.Normal.PurchaseItem)
		{
			ItemToBuy = itemToBuy;
            this.coins = coins;
            this.gems = gems;
		}
	}
}
