using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.utils;
using Newtonsoft.Json;

/**
 * 
 * Developer-only
 * 
 **/

namespace com.syvefen.fra.network.message.dev
{
    /// <summary>
    /// Applies developer rewards, then finishes onboarding and goes to the main menu.
    /// </summary>
    public class SkipOnboardingResponse : Response
    {
        [JsonProperty("a")] public RewardContainer Rewards;

        [JsonProperty("b")] public int? NewPrestige;

        public SkipOnboardingResponse()
        {
        }

        public override void Execute()
        {
            if (Rewards != null)
            {
                Storage.Instance.PlayerAccount.GiveReward(Rewards);
                // Sets the level outright when the reward total differs from the current level.
                if (Rewards.TotalLevel != Storage.Instance.PlayerAccount.GetLevel())
                    Storage.Instance.PlayerAccount.SetLevel(Rewards.TotalLevel);
            }

            if (NewPrestige.HasValue)
            {
                Storage.Instance.PlayerAccount.Prestige = NewPrestige.Value;
            }

            // The state is completed before being cleared, and the main menu loads only if
            // onboarding was active.
            if (Storage.Instance.OnboardingState != null)
            {
                Storage.Instance.OnboardingState.OnboardingCompleted();
                Storage.Instance.OnboardingState = null;
                ChangeScene.LoadMainMenu();
            }
        }
    }
}
