using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Asks the server to remove the given player from the clan.
    /// </summary>
    public class KickPlayerFromClanRequest : Request
    {
        [JsonProperty("a")] public string PlayerId;

        public KickPlayerFromClanRequest(string playerId) : base(FraRequestTypes.Normal.KickPlayerFromClan)
        {
            PlayerId = playerId;
        }
    }
}
