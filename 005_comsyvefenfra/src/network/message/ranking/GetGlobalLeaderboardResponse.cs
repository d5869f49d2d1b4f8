/*
 * Holds the global leaderboard under the same keys as the friend leaderboard: players under "a",
 * the default selection under "b" and the reset seconds under "c".
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.core.log;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.ranking
{
	public class GetGlobalLeaderboardResponse : Response
	{
		[JsonProperty("a")]
		public List<RankedPlayer> List;

		[JsonProperty("b")]
		public RankedPlayerDetails DefaultSelection;

		[JsonProperty("c")]
		public long SecondsUntilLeagueReset;

		public GetGlobalLeaderboardResponse() : base()
		{

		}

		public override void Execute()
		{
			// Updates the league countdown, then logs the default selection and the entry count at
			// debug level.
			Storage.Instance.LeagueResetTimer.SetSecondsRemaining(SecondsUntilLeagueReset);
			Loggers.Game.Debug("Got ranking list {0}, with {1} entries", DefaultSelection, List.Count);
		}
	}
}
