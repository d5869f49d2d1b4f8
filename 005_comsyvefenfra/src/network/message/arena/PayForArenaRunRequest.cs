/*
 * Builds the PayForArenaRun request in one of three forms: with no payment details, with a video
 * flag, or with coin and gem amounts.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.arena
{
	public class PayForArenaRunRequest : Request
	{
		/// <summary>
		/// The fields are nullable so that any payment form a constructor does not set stays null,
		/// not false or 0.
		/// </summary>
		[JsonProperty("a")]
		public bool? video;
		
		[JsonProperty("b")]
		public int? coins;
		
		[JsonProperty("c")]
		public int? gems;

		public PayForArenaRunRequest() : base(FraRequestTypes.Normal.PayForArenaRun)
		{
		}
		
		public PayForArenaRunRequest(bool video) : base(FraRequestTypes.Normal.PayForArenaRun)
		{
			this.video = video;
		}
		
		public PayForArenaRunRequest(int coins, int gems) : base(FraRequestTypes.Normal.PayForArenaRun)
		{
			this.coins = coins;
			this.gems = gems;
		}
	}
}
