using System.Collections.Generic;
using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// List of global clan leaderboard headers plus the default board details. No Execute override,
    /// so no account state changes.
    /// </summary>
    public class GetClanGlobalLeaderboardsResponse : Response
    {
        [JsonProperty("a")] public List<ClanLeaderboardHeader> List;

        [JsonProperty("b")] public ClanLeaderboardDetails Default;
        
        public GetClanGlobalLeaderboardsResponse()
        {
            
        }
    }
}
