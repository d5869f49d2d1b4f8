using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.friends
{
    /// <summary>
    /// Base for responses that carry only a player id.
    /// </summary>
    internal class PlayerResponse : Response
    {
        [JsonProperty("p")] public string PlayerId;

        public PlayerResponse()
        {
        }
    }

    /// <summary>
    /// Adds no behaviour to PlayerResponse.
    /// </summary>
    internal class AcceptFriendResponse : PlayerResponse
    {
        public AcceptFriendResponse()
        {
        }
    }
}
