/*
 * Builds the ClaimAchievements request for a single achievement id, sent under key "a" exactly as
 * the caller passes it.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
	public class ClaimAchievementRequest : Request
	{
		[JsonProperty("a")]
		public int AchievementId;

		public ClaimAchievementRequest(int toClaim) : base(FraRequestTypes.Normal.ClaimAchievements)
		{
			AchievementId = toClaim;
		}
	}
}
