using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.ui;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Pushed when another player invites this account to a clan.
    /// </summary>
    public class GotInviteToClanResponse : Response
    {
        [JsonProperty("a")] public ClanInviteDetails InviteDetails;

        public GotInviteToClanResponse()
        {
        }

        public override void Execute()
        {
            base.Execute();
            if (InviteDetails != null)
            {
                var isNewInvite = true;

                // A clan id already in the list counts as a repeat: no new count, entry or
                // dropdown.
                if (Storage.Instance.PlayerAccount.ClanInvites == null)
                {
                    Storage.Instance.PlayerAccount.ClanInvites = new List<ClanInviteDetails>();
                }
                else
                {
                    var existingInvites = Storage.Instance.PlayerAccount.ClanInvites;
                    for (var i = 0; i < existingInvites.Count; i++)
                        if (existingInvites[i].ClanState.Id == InviteDetails.ClanState.Id)
                        {
                            isNewInvite = false;
                            break;
                        }
                }

                if (isNewInvite)
                {
                    // The counter, the stored list and the dropdown change together only for a new
                    // clan id.
                    FriendsState.FriendNotifications++;
                    Storage.Instance.PlayerAccount.ClanInvites.Add(InviteDetails);
                    NotificationDropdown.CreateClanInviteDropdown(InviteDetails);
                }
            }

            Loggers.Clan.Info("Successfully got invitation to clan ");
        }
    }
}
