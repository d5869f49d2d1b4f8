/*
 * Applies a claimed onboarding challenge. Execute grants the rewards when they are present and
 * non-empty, then tells the stored onboarding state which challenge id was claimed.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
    public class ClaimOnboardingChallengeResponse : Response
    {
        [JsonProperty("a")]
        public int ChallengeId;

        [JsonProperty("b")]
        public RewardContainer Rewards;
        
        public ClaimOnboardingChallengeResponse()
        {
            //  De-serialised
        }

        public override void Execute()
        {
            if (Rewards != null && Rewards.ContainsReward())
            {
                Storage.Instance.PlayerAccount.GiveReward(Rewards);
            }

            // The onboarding state may be null, in which case only the rewards are applied.
            if (Storage.Instance.OnboardingState != null)
            {
                Storage.Instance.OnboardingState.OnClaimedOnboardingChallenge(ChallengeId);
            }
        }
    }
}
