/*
 * Requests the local leaderboard and sends only the GetLocalLeaderboard request type.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.ranking
{
	public class GetLocalLeaderboardRequest : Request
	{
		public GetLocalLeaderboardRequest() : base(FraRequestTypes.Normal.GetLocalLeaderboard)
		{

		}
	}
}
