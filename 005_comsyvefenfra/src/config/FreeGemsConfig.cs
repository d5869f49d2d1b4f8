/*
 * One free-gem offer read from JSON: display texts and image, goal, link, and the currency and
 * reward values.
 */
using Newtonsoft.Json;

namespace com.syvefen.fra.config
{
    public class FreeGemsConfig
    {
        [JsonProperty("id")] public int Id;
        [JsonProperty("title")] public string Title;
        [JsonProperty("text")] public string Text;
        [JsonProperty("image")] public int Image;
        [JsonProperty("goal")] public int Goal;
        [JsonProperty("link")] public string Link;
        [JsonProperty("currency")] public int Currency;
        [JsonProperty("reward")] public int Reward;
    }
}
