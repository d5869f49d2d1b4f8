/*
 * Reports a new onboarding state number and whether onboarding is finished. The constructor copies
 * both values into JSON keys "a" and "b".
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class NewOnboardingStateRequest : Request
    {
        [JsonProperty("a")] public int NewState;
		[JsonProperty("b")] public bool CompletedOnboarding;

        public NewOnboardingStateRequest(int newState, bool completedOnboarding) : base(FraRequestTypes.Normal.NewOnboardingState)
        {
            NewState = newState;
			CompletedOnboarding = completedOnboarding;
        }
    }
}
