/*
 * Requests the friend leaderboard and sends nothing beyond the GetFriendLeaderboard request type.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.ranking
{
	public class GetFriendLeaderboardRequest : Request
	{
		public GetFriendLeaderboardRequest() : base(FraRequestTypes.Normal.GetFriendLeaderboard)
		{

		}
	}
}
