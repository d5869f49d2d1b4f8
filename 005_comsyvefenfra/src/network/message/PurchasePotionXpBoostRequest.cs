/*
 * Asks the server to buy a potion XP boost and carries no fields.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class PurchasePotionXpBoostRequest : Request
	{
		public PurchasePotionXpBoostRequest() : base(FraRequestTypes.Normal.PurchasePotionXpBoost)
		{
			
		}
	}
}
