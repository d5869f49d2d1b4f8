/*
 * Builds the RequestAchievements request, which carries no fields beyond its request type.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.challenge
{
    public class GetAchievementsRequest : Request
    {
        public GetAchievementsRequest() : base(FraRequestTypes.Normal.RequestAchievements)
        {
        }
    }
}
