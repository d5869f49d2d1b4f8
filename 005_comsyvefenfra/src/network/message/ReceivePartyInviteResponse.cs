/*
 * Handles a party invite sent by the server. The invite is stored and the friends notification
 * counter raised only when the inviter is not already in the player's current party and has no
 * pending invite. The invite dropdown and the analytics event run in every case.
 */
using System;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.ui;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class ReceivePartyInviteResponse : Response
	{
		[JsonProperty("p")] public string playerId;
		[JsonProperty("n")] public string inviterUsername;
		[JsonProperty("a")] public string serverAddress;
		[JsonProperty("i")] public string partyId;
		/// <summary>
		/// Unlike the other fields, this one has no short JSON key and is not assigned in this
		/// class.
		/// </summary>
		public DateTime ReceivedAtTimestamp;

		public ReceivePartyInviteResponse()
		{
		}

		public override void Execute()
		{
            Loggers.Party.Debug("Received Party invite from {0}", inviterUsername);

            var alreadyInParty = false;
            // Because of this check, a second invite from the same player is neither stored nor
            // counted again.
            var alreadyInvited = Storage.Instance.FriendsState.HasGameInviteFrom(playerId);

            var partyModule = PartyModule.Instance;

            // GetParty is called only while the player is in a party, so the member lookup never
            // runs without one.
            if (partyModule.InParty())
            {
                if (partyModule.GetParty().GetPlayer(playerId) != null)
                {
                    alreadyInParty = true;
                }
            }

            if(!alreadyInParty && !alreadyInvited)
                Storage.Instance.FriendsState.AddPartyInvite(this);

			if (!alreadyInParty && !alreadyInvited)
				FriendsState.FriendNotifications++;

            NotificationDropdown.CreateGameInviteDropdown(this);

			analytics.FraAnalytics.PartyInviteReceived();
		}
	}
}
