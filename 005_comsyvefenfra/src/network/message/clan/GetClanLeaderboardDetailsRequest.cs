using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Requests the leaderboard details of one clan by id.
    /// </summary>
    public class GetClanLeaderboardDetailsRequest : Request
    {
        [JsonProperty("a")] public string ClanId;

        public GetClanLeaderboardDetailsRequest(string clanId) : base(FraRequestTypes.Normal
            .GetClanLeaderboardDetails)
        {
            ClanId = clanId;
        }
    }
}
