/*
 * Holds the local leaderboard along with a country string under "c"; unlike the friend and global
 * responses it carries no reset seconds, and Execute does nothing.
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.ranking
{
	public class GetLocalLeaderboardResponse : Response
	{
		[JsonProperty("a")]
		public List<RankedPlayer> List;
		
		[JsonProperty("b")]
		public RankedPlayerDetails DefaultSelection;

		[JsonProperty("c")]
		public string Country;

		public GetLocalLeaderboardResponse() : base()
		{

		}

		public override void Execute()
		{
		}
	}
}
