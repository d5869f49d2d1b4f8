namespace com.syvefen.fra.model
{
    /// <summary>
    /// A daily reward, a chest or a rewarded video. Sent as an integer (ClaimDailyReward "a" and "b");
    /// 0 is Invalid, so a missing value never reads as a reward; NoReward is the same value.
    /// </summary>
    public enum RewardType
    {
        Invalid = 0,
        CoinChest = 1,
        GemChest = 2,
        XpBoostChest = 3,
        CoinVideo = 4,
        GemVideo = 5,
        ConsecutiveLoginVideo = 6,
        StarterPack = 7,
        NoReward = Invalid
    }
}
