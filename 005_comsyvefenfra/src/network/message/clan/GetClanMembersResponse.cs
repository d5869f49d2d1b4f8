using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// The stored update is this object, so sorting afterwards still reaches it.
    /// </summary>
    public class GetClanMembersResponse : Response
    {
        [JsonProperty("a")]
        public List<ClanMember> ClanMembers;

        public GetClanMembersResponse()
        {
            
        }

        public override void Execute()
        {
            base.Execute();
            Loggers.Clan.Debug("Successfully got clan members {0}", ClanMembers != null ? ClanMembers.Count : 0);
            Storage.Instance.PlayerAccount.ClanLatestMembersUpdate = this;

            if (ClanMembers != null)
            {
                // Highest rating first; a rating tie keeps server order since OrderByDescending is
                // stable.
                ClanMembers = ClanMembers.OrderByDescending(o => o.Rating).ToList();
            }
        }
    }
}
