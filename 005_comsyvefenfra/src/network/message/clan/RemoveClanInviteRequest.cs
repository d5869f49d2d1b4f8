using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// The server identifies an invite by its clan id and the invited player id.
    /// </summary>
    public class RemoveClanInviteRequest : Request
    {
        [JsonProperty("a")] public ClanInvite ClanInvite;

        public RemoveClanInviteRequest(ClanInviteDetails clanInvite) : base(FraRequestTypes.Normal
            .RemoveClanInvite)
        {
            // Invite details must include ClanState and Player or this throws.
            ClanInvite = new ClanInvite
            {
                ClanId = clanInvite.ClanState.Id,
                PlayerId = clanInvite.Player.PlayerId
            };
        }
    }
}
