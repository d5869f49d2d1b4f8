using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Holds one clan's info; the account is not updated.
    /// </summary>
    public class GetClanInfoResponse : Response
    {
        [JsonProperty("a")] public ClanInfoResponse ClanInfo;

        public GetClanInfoResponse()
        {
        }
    }
}
