/*
 * Builds ClaimDailyReward requests for five reward types through static factories, which the
 * private constructor forces callers to use. CreateClaimReward picks the factory that matches a
 * RewardType. Only the XP boost chest uses an extra value, the XP gained, sent under key "b".
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
    public class ClaimDailyRewardRequest : Request
    {
        [JsonProperty("a")]
        public RewardType Type;

        [JsonProperty("b")]
        public int XpToMultiply;

        /// <summary>
        /// This constructor is private so every instance comes from a factory that sets Type.
        /// XpToMultiply stays 0 unless the XP boost factory sets it.
        /// </summary>
        private ClaimDailyRewardRequest() : base(FraRequestTypes.Normal.ClaimDailyReward)
        {
            
        }

        public static ClaimDailyRewardRequest CreateClaimCoinChest()
        {
            return new ClaimDailyRewardRequest
            {
                Type = RewardType.CoinChest,
            };
        }

        public static ClaimDailyRewardRequest CreateClaimGemChest()
        {
            return new ClaimDailyRewardRequest
            {
                Type = RewardType.GemChest,
            };
        }

        /// <summary>
        /// xpGained is sent as XpToMultiply, the only factory that sets it.
        /// </summary>
        public static ClaimDailyRewardRequest CreateClaimXpBoostChest(int xpGained)
        {
            return new ClaimDailyRewardRequest
            {
                Type = RewardType.XpBoostChest,
                XpToMultiply = xpGained
            };
        }

        public static ClaimDailyRewardRequest CreateClaimCoinVideo()
        {
            return new ClaimDailyRewardRequest
            {
                Type = RewardType.CoinVideo,
            };
        }
        
        public static ClaimDailyRewardRequest CreateClaimGemVideo()
        {
            return new ClaimDailyRewardRequest
            {
                Type = RewardType.GemVideo,
            };
        }

        /// <summary>
        /// Compares the type against each of the five known values in turn. xpGained defaults to 0
        /// and is passed on only for XpBoostChest; for example, (XpBoostChest, 120) produces
        /// XpToMultiply 120.
        /// </summary>
        public static Request CreateClaimReward(RewardType rewardTypeChestToCreate, int xpGained = 0)
        {
            if (rewardTypeChestToCreate == RewardType.CoinChest)
            {
                return CreateClaimCoinChest();
            }
            
            if (rewardTypeChestToCreate == RewardType.GemChest)
            {
                return CreateClaimGemChest();
            }
            
            if (rewardTypeChestToCreate == RewardType.XpBoostChest)
            {
                return CreateClaimXpBoostChest(xpGained);
            }
            
            if (rewardTypeChestToCreate == RewardType.CoinVideo)
            {
                return CreateClaimCoinVideo();
            }
            
            if (rewardTypeChestToCreate == RewardType.GemVideo)
            {
                return CreateClaimGemVideo();
            }

            // Any other type produces a request whose Type is the default RewardType value and
            // whose XpToMultiply is 0.
            return new ClaimDailyRewardRequest();
        }
    }
}
