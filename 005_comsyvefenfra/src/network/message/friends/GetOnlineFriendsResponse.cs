using System.Collections.Generic;
using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message.friends
{
    /// <summary>
    /// Queues online state changes and applies them once the friend list from login exists.
    /// </summary>
    public class GetOnlineFriendsResponse : Response
    {
        [JsonProperty("f")] public List<FriendStateChange> FriendStateChanges;

        public GetOnlineFriendsResponse()
        {
        }

        public override void Execute()
        {
            // An empty or null list changes nothing.
            if (FriendStateChanges == null || FriendStateChanges.Count <= 0) return;
            Storage.Instance.FriendsState.FriendStateChanges.AddRange(FriendStateChanges);

            // Before login friends arrive, changes are only queued for a later apply.
            if (Storage.Instance.FriendsState.FriendsFromAuthentication == null)
            {
                return;
            }

            Storage.Instance.FriendsState.ApplyFriendStateChanges();
        }
    }
}
