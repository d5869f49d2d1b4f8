using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Server confirmation of a new clan; the creator joins it at the rank in the sync.
    /// </summary>
    public class CreateClanResponse : Response
    {
        [JsonProperty("a")] public string ClanId;

        [JsonProperty("b")] public JoinClanSync Sync;

        public CreateClanResponse()
        {
        }

        public override void Execute()
        {
            Loggers.Clan.Info("Created new clan {0}", ClanId);
            Storage.Instance.PlayerAccount.ClanState = Sync.ClanState;
            Storage.Instance.PlayerAccount.SetClanMembers(Sync.ClanMembers);
            Storage.Instance.PlayerAccount.ClanRank = Sync.ClanRank;
            // Creation cost is deducted locally to match the server; 50 hard currency becomes 40.
            Storage.Instance.PlayerAccount.HardCurrency -= 10;
            PlayerInfoHandler.Instance.Refresh();
        }
    }
}
