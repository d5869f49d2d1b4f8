using System.Collections.Generic;
using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Local leaderboard headers plus the default board details, shaped like the global response.
    /// </summary>
    public class GetClanLocalLeaderboardsResponse : Response
    {
        [JsonProperty("a")] public List<ClanLeaderboardHeader> List;

        [JsonProperty("b")] public ClanLeaderboardDetails Default;
        
        public GetClanLocalLeaderboardsResponse()
        {
            
        }
    }
}
