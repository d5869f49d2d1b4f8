/*
 * Builds the RequestDailyChallenges request, which carries no fields beyond its request type.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.challenge
{
	public class GetDailyChallengesRequest : Request
	{
		public GetDailyChallengesRequest() : base(FraRequestTypes.Normal.RequestDailyChallenges)
		{
		}
	}
}
