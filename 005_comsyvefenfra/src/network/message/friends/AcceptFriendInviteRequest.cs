using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.friends
{
    /// <summary>
    /// Accepts a pending friend request from the given player.
    /// </summary>
    public class AcceptFriendInviteRequest : Request
    {
        [JsonProperty("p")] public string PlayerId;

        public AcceptFriendInviteRequest(string playerId) : base(FraRequestTypes.Normal
            .AcceptFriendRequest)
        {
            PlayerId = playerId;
        }
    }
}
