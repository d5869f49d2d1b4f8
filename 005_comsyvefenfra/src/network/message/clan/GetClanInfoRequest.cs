using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Requests public info for the clan with the given id.
    /// </summary>
    public class GetClanInfoRequest : Request
    {
        [JsonProperty("a")] public string ClanId;

        public GetClanInfoRequest(string clanId) : base(FraRequestTypes.Normal.GetClanInfo)
        {
            ClanId = clanId;
        }
    }
}
