/*
 * Tracks how many of each daily chest and video reward are left today, plus the games played
 * today. A fresh set for a new day starts every counter at the award config's maximum.
 */
using com.syvefen.fra.config;
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    public class DailyRewards
    {
        [JsonProperty(PropertyName = "fa")]
        public int RemainingDailyCoinChests;

        [JsonProperty(PropertyName = "fb")]
        public int RemainingDailyGemChests;

        [JsonProperty(PropertyName = "fc")]
        public int RemainingDailyXpBoostChests;

        [JsonProperty(PropertyName = "ff")]
        public int RemainingDailyXpBonusVideos;

        [JsonProperty(PropertyName = "fd")]
        public int RemainingDailyCoinVideos;

        [JsonProperty(PropertyName = "fe")]
        public int RemainingDailyGemVideos;

        [JsonProperty(PropertyName = "g")]
        public int GamesPlayedToday;

        /// <summary>
        /// Maps a reward type to its remaining counter. Types not matched by these checks fall
        /// through and return 0, so a new reward type needs its own branch here.
        /// </summary>
        public int GetRemainingRewardsForType(RewardType type)
        {
            if (type == RewardType.CoinChest) return RemainingDailyCoinChests;
            if (type == RewardType.GemChest) return RemainingDailyGemChests;
            if (type == RewardType.XpBoostChest) return RemainingDailyXpBoostChests;
            if (type == RewardType.CoinVideo) return RemainingDailyCoinVideos;
            if (type == RewardType.GemVideo) return RemainingDailyGemVideos;
            return 0;
        }

        /// <summary>
        /// Each remaining counter starts at the Max of its matching award config entry, so
        /// consuming rewards presumably counts down from that ceiling. This reads Config.Instance,
        /// so the config must be loaded before a new day is created.
        /// </summary>
        public static DailyRewards CreateDailyRewardsForNewDay()
        {
            var newDailyRewards = new DailyRewards();

            var awardConfiguration = Config.Instance.AwardConfig;
            newDailyRewards.RemainingDailyCoinChests = awardConfiguration.DailyCoinChests.Max;
            newDailyRewards.RemainingDailyGemChests = awardConfiguration.DailyGemChests.Max;
            newDailyRewards.RemainingDailyXpBoostChests = awardConfiguration.DailyXpBoostChests.Max;

            newDailyRewards.RemainingDailyXpBonusVideos = awardConfiguration.DailyXpBonusVideos.Max;
            newDailyRewards.RemainingDailyCoinVideos = awardConfiguration.DailyCoinVideos.Max;
            newDailyRewards.RemainingDailyGemVideos = awardConfiguration.DailyGemVideos.Max;

            //Reset the games played today counter
            newDailyRewards.GamesPlayedToday = 0;

            return newDailyRewards;
        }
    }
}
