/*
 * Describes one step of an achievement as read from JSON, and picks the achievement id for the
 * running platform so that a caller such as AchievementState can pass it to the game service.
 */
using com.syvefen.core.log;
using com.syvefen.fra.config;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.model {

    public class AchievementStep {
        [JsonProperty("text")]
        public string Text;

        [JsonProperty("googleAchievementId")] 
        public string GoogleAchievementId;

        [JsonProperty("appleAchievementId")] 
        public string AppleAchievementId;

        [JsonProperty("playerIconAwarded")]
        public int PlayerIcon;

        public string GetPlatformAchievementId(RuntimePlatform platform)
        {

            if (platform == RuntimePlatform.Android)
            {
                return GoogleAchievementId;
            }
            else if (platform == RuntimePlatform.IPhonePlayer) {
                return AppleAchievementId;
            }
            else
            {
                // Only Android and IPhonePlayer map to an id; any other platform, the editor
                // included, logs a warning and yields null, which callers skip.
                Loggers.Config.Warn("No platform achievement {0} for {1}", Text, platform);
                return null;
            }
        }

    }

}
