/*
 * Sends a party invite for one friend, with the party server address and party id under keys "b"
 * and "c". The constructor also records a sent-invite analytics event, so every constructed
 * instance is counted whether or not it is sent.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class InviteFriendToPartyRequest : Request
    {
        [JsonProperty("a")] public string friendId;

        [JsonProperty("b")] public string partyServerAddress;

        [JsonProperty("c")] public string partyId;

        public InviteFriendToPartyRequest(string friendId, string partyServerAddress, string partyId) : base(FraRequestTypes.Normal.InviteFriendToParty)
        {
            this.friendId = friendId;
            this.partyServerAddress = partyServerAddress;
            this.partyId = partyId;

            analytics.FraAnalytics.PartyInviteSent();
        }
    }
}
