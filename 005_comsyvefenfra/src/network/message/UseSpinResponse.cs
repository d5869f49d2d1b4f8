/*
 * Defines SpinReward, the per-spin breakdown of coin, XP, multiplier, gift and optional item
 * results. It also defines UseSpinResponse, which carries that breakdown together with a
 * RewardContainer and the number of spins left.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class SpinReward
	{
		[JsonProperty("a")]
		public int CoinIndex;
		
		[JsonProperty("b")]
		public int CoinReward;
		
		[JsonProperty("c")]
		public int XpIndex;
		
		[JsonProperty("d")]
		public int XpReward;
		
		[JsonProperty("e")]
		public int MultiplierIndex;
		
		[JsonProperty("f")]
		public int Multiplier;

		[JsonProperty("g")]
		public GiftModel Gift;

		/// <summary>
		/// This field is nullable, so a spin whose JSON has no item reward leaves it null rather
		/// than 0.
		/// </summary>
		[JsonProperty("h")]
		public int? ItemReward;
	}

	public class UseSpinResponse : Response
	{
		[JsonProperty("a")]
		public SpinReward SpinResult;
		
		[JsonProperty("b")]
		public RewardContainer Reward;
		
		[JsonProperty("c")]
		public int RemainingSpins;	
		
		public UseSpinResponse() : base()
		{
			//  De-serialised
		}

		public override void Execute()
		{
			// The server's remaining count replaces the local value outright instead of being
			// decremented locally.
			Storage.Instance.PlayerAccount.Spins = RemainingSpins;
		}
	}
}
