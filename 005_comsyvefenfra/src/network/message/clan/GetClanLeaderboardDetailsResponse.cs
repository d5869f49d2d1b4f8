using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Holds one clan's leaderboard details; no account state changes.
    /// </summary>
    public class GetClanLeaderboardDetailsResponse : Response
    {
        [JsonProperty("a")] public ClanLeaderboardDetails Details;

        public GetClanLeaderboardDetailsResponse()
        {
        }
    }
}
