/*
 * Asks for one player's leaderboard details by the player id under key "p"; the response holds the
 * returned RankedPlayerDetails.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.ranking
{
	public class GetLeaderboardDetailsRequest : Request
	{
		[JsonProperty("p")]
		public string PlayerId;

		public GetLeaderboardDetailsRequest(string playerId) : base(FraRequestTypes.Normal.GetLeaderboardDetails)
		{
			PlayerId = playerId;
		}
	}

	public class GetLeaderboardDetailsResponse : Response
	{
		[JsonProperty("a")]
		public RankedPlayerDetails Player;

		public GetLeaderboardDetailsResponse() : base()
		{

		}

		/// <summary>
		/// Changes no state; Player is only kept on the response.
		/// </summary>
		public override void Execute()
		{

		}
	}
}
