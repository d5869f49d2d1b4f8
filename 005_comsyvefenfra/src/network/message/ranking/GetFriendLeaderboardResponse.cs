/*
 * Holds the friend leaderboard: the ranked players, the default selected player's details and the
 * seconds until the league reset.
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.ranking
{
	public class GetFriendLeaderboardResponse : Response
	{
		[JsonProperty("a")]
		public List<RankedPlayer> List;

		[JsonProperty("b")]
		public RankedPlayerDetails DefaultSelection;
		[JsonProperty("c")]
		public long SecondsUntilLeagueReset;

		public GetFriendLeaderboardResponse() : base()
		{

		}

		public override void Execute()
		{
			// The ranking data stays on the response; only the reset countdown is pushed into
			// storage.
			Storage.Instance.LeagueResetTimer.SetSecondsRemaining(SecondsUntilLeagueReset);
		}
	}
}
