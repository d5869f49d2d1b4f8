using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Invites the given friend to the sender's clan.
    /// </summary>
    public class InviteToClanRequest : Request
    {
        [JsonProperty("p")] public string FriendId;

        public InviteToClanRequest(string friendId) : base(FraRequestTypes.Normal.InviteToClan)
        {
            FriendId = friendId;
        }
    }
}
