/*
 * Builds the UpdatePushSettings request from the locally stored notification settings. Each of the
 * four boolean switches is sent as 1 when enabled and 0 when disabled, under keys "sa" to "sd".
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class UpdateSettingsRequest : Request
    {
        [JsonProperty("sa")]
        public int GameInvites;

        [JsonProperty("sb")]
        public int FriendRequests;

        [JsonProperty("sc")]
        public int GeneralUpdates;

        [JsonProperty("sd")]
        public int ClanUpdates;

        public UpdateSettingsRequest() : base(FraRequestTypes.Normal.UpdatePushSettings)
        {
            // The values are read from Storage.Instance.Settings once, at construction. Update the
            // stored settings before creating the request, because later edits are not reflected
            // in it.
            GameInvites = Storage.Instance.Settings.GameInviteNotificationsEnabled ? 1 : 0;
            FriendRequests = Storage.Instance.Settings.FriendRequestNotificationsEnabled ? 1 : 0;
            GeneralUpdates = Storage.Instance.Settings.NotificationsEnabled ? 1 : 0;
            ClanUpdates = Storage.Instance.Settings.ClanMOTD ? 1 : 0;
        }
    }
}
