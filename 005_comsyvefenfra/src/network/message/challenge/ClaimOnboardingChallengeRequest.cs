/*
 * Builds the ClaimOnboardingChallenge request for one challenge id, sent under key "a" exactly as
 * the caller passes it.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
    public class ClaimOnboardingChallengeRequest : Request
    {
        [JsonProperty("a")]
        public int ChallengeId;

        public ClaimOnboardingChallengeRequest(int challengeId) : base(FraRequestTypes.Normal.ClaimOnboardingChallenge)
        {
            ChallengeId = challengeId;
        }
    }
}
