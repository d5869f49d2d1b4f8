using System;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Clears every clan field on the account after a successful leave.
    /// </summary>
    public class LeaveClanResponse : Response
    {
        public LeaveClanResponse()
        {
        }

        public override void Execute()
        {
            base.Execute();
            var account = Storage.Instance.PlayerAccount;
            account.ClanState = null;
            account.SetClanMembers(null);
            account.ClanRank = ClanRank.Member;
            account.ClanLatestMembersUpdate = null;
            // Leaving also clears ClanDetails, which the kicked reset keeps.
            account.ClanDetails = null;
            account.ClanMessageUnreadBacklog = null;
            account.ClanMessageBacklog = null;
            account.ClanNextMembersLoad = DateTime.MinValue;
            account.ClanNextDetailLoad = DateTime.MinValue;
            account.ClanOtherXpBoostTimeLeft = 0;
            PlayerInfoHandler.Instance.Refresh();
            if (PartyModule.Instance.InParty())
            {
                PartyModule.Instance.NewPlayerLobbyState();
            }
        }
    }
}
