/*
 * Limit, reward size and chances for one daily reward type, read from JSON.
 */
using Newtonsoft.Json;

namespace com.syvefen.fra.config
{
    public class DailyRewardConfig
    {
        [JsonProperty("max")] public int Max;

        [JsonProperty("reward")] public int Reward;

        [JsonProperty("likelihood")] public float Likelihood;

        [JsonProperty("likelihood100")] public float Likelihood100;
    }
}
