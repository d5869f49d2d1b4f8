/*
 * Builds the AcceptClan request by copying the clan id and player id from the invite details into
 * a new ClanInvite. The details object and its ClanState and Player must all be non-null, or
 * construction throws.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.clan
{
	public class AcceptClanRequest : Request
	{
		[JsonProperty("a")]
		public ClanInvite ClanInvite;

		public AcceptClanRequest(ClanInviteDetails clanInvite) : base(FraRequestTypes.Normal.AcceptClan)
		{
			ClanInvite = new ClanInvite
			{
				ClanId = clanInvite.ClanState.Id,
				PlayerId = clanInvite.Player.PlayerId
			};
		}
	}
}
