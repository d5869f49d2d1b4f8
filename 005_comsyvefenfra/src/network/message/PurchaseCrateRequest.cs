/*
 * Buys a crate of the given type for a target player. The reply's CrateIfSentToSelf field covers
 * the case where the target is the buyer.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class PurchaseCrateRequest : Request
	{
		[JsonProperty ("a")] public int CrateType;
		[JsonProperty ("b")] public string TargetPlayer;

		public PurchaseCrateRequest(int crateType, string targetPlayer) : base (FraRequestTypes.Normal.PurchaseCrate)
		{
			CrateType = crateType;
			TargetPlayer = targetPlayer;
		}
	}
}
