using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Asks the server to move a clan member to another rank.
    /// </summary>
    public class ChangeClanRankRequest : Request
    {
        [JsonProperty("a")] public string PlayerId;

        /// <summary>
        /// Serialized through the "b" key; the server decides whether the sender may set it.
        /// </summary>
        [JsonProperty("b")] public ClanRank TargetRank;

        public ChangeClanRankRequest(string playerId, ClanRank targetRank) : base(FraRequestTypes.Normal
            .ChangeClanRank)
        {
            PlayerId = playerId;
            TargetRank = targetRank;
        }
    }
}
