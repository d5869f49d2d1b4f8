/*
 * Requests the global leaderboard and sends nothing beyond the GetGlobalLeaderboard request type.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.ranking
{
	public class GetGlobalLeaderboardRequest : Request
	{
		public GetGlobalLeaderboardRequest() : base(FraRequestTypes.Normal.GetGlobalLeaderboard)
		{

		}
	}
}
