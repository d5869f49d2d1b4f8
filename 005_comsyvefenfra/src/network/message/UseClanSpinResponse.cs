/*
 * The response to a clan spin, carrying the SpinReward breakdown and a RewardContainer. Unlike
 * UseSpinResponse, its Execute leaves the spin count and all storage untouched.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class UseClanSpinResponse : Response
	{
		[JsonProperty("a")]
		public SpinReward SpinResult;
		
		[JsonProperty("b")]
		public RewardContainer Reward;
		
		public UseClanSpinResponse() : base()
		{
			//  De-serialised
		}

		public override void Execute()
		{
		}
	}
}
