/*
 * Reward pair for one entry of the consecutive-login table, read from JSON.
 */
using Newtonsoft.Json;

namespace com.syvefen.fra.config
{
    public class ConsecutiveChallengeConfig
    {
        [JsonProperty("softCurrencyReward")] public int SoftCurrencyReward;

        [JsonProperty("spinReward")] public int SpinReward;
    }
}
