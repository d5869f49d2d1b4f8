using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.friends
{
    /// <summary>
    /// Sends a friend request with ManuallyAdded always set to true.
    /// </summary>
    public class FriendRequest : Request
    {
        [JsonProperty("p")] public string PlayerId;

        [JsonProperty("s")] public bool ManuallyAdded;

        public FriendRequest(string playerId) : base(FraRequestTypes.Normal.FriendRequest)
        {
            PlayerId = playerId;
            ManuallyAdded = true;
        }
    }
}
