using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Server reply to accepting a clan invite; applies the join sync to the stored account.
    /// </summary>
    public class AcceptClanResponse : Response
    {
        [JsonProperty("a")] public ClanInvite ClanInvite;

        [JsonProperty("b")] public JoinClanSync Sync;

        public AcceptClanResponse()
        {
        }

        public override void Execute()
        {
            base.Execute();
            Loggers.Clan.Info("Successfully accepted clan ");
            // Sync must be present; a null Sync throws here before any account field changes.
            Storage.Instance.PlayerAccount.ClanState = Sync.ClanState;
            Storage.Instance.PlayerAccount.SetClanMembers(Sync.ClanMembers);
            Storage.Instance.PlayerAccount.ClanState = Sync.ClanState;
            PlayerInfoHandler.Instance.Refresh();
            // A player already in a party resends their lobby state so it carries the new clan.
            if (PartyModule.Instance.InParty())
            {
                PartyModule.Instance.NewPlayerLobbyState();
            }
        }
    }
}
