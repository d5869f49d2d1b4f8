using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Joins a clan that is open, by its id.
    /// </summary>
    public class JoinOpenClanRequest : Request
    {
        [JsonProperty("a")] public string ClanId;

        public JoinOpenClanRequest(string clanId) : base(FraRequestTypes.Normal.JoinOpenClan)
        {
            ClanId = clanId;
        }
    }
}
