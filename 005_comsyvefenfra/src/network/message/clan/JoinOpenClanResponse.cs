using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Server confirmation of joining an open clan, with the member sync.
    /// </summary>
    public class JoinOpenClanResponse : Response
    {
        [JsonProperty("a")] public string ClanId;

        [JsonProperty("b")] public JoinClanSync Sync;

        public JoinOpenClanResponse()
        {
        }

        public override void Execute()
        {
            Loggers.Clan.Info("Joined open clan!");
            Storage.Instance.PlayerAccount.ClanState = Sync.ClanState;
            Storage.Instance.PlayerAccount.SetClanMembers(Sync.ClanMembers);
            Storage.Instance.PlayerAccount.ClanState = Sync.ClanState;
            // Stays null when no member is a supporter, so the boost value is left as it was.
            long? first = null;

            // find if any player in the clan is a supporter, sets the longest timespan left
            for (var i = 0; i < Sync.ClanMembers.Count; i++)
                if (Sync.ClanMembers[i].IsSupporter())
                {
                    var newestTime = Sync.ClanMembers[i].GetSupporterSecondsLeft();
                    // Takes the largest seconds left; 300 and 900 give 900.
                    if (first == null || first != null && first < newestTime) first = newestTime;
                }

            // set the duration of the boost if one was found
            if (first != null) Storage.Instance.PlayerAccount.ClanOtherXpBoostTimeLeft = (int) first;

            PlayerInfoHandler.Instance.Refresh();
            if (PartyModule.Instance.InParty())
            {
                PartyModule.Instance.NewPlayerLobbyState();
            }
        }
    }
}
