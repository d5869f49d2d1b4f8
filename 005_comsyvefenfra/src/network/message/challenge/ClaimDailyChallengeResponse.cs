/*
 * Applies a claimed daily challenge. Execute replaces the stored challenge set and unlock
 * countdown with the server's values, then grants Rewards only when it is present and non-empty.
 */
using System;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
    public class ClaimDailyChallengeResponse : Response
    {
        [JsonProperty("a")]
        public int SlotClaimed;
        
        [JsonProperty("b")]
        public DailyChallenges DailyChallenges;
        
        [JsonProperty("c")]
        public long SecondsToNextDailyChallengeUnlock;
        
        [JsonProperty("d")]
        public RewardContainer Rewards;
        
        public ClaimDailyChallengeResponse() : base()
        {
            //  De-serialised
        }

        public override void Execute()
        {
            Storage.Instance.DailyChallengeState.DailyChallenges = DailyChallenges;
            // The countdown is stored together with the UTC moment it was received, so elapsed
            // time can be measured from that sample.
            Storage.Instance.DailyChallengeState.UnlockTimeSampledAt = DateTime.UtcNow;
            Storage.Instance.DailyChallengeState.SecondsUntilNextUnlock = SecondsToNextDailyChallengeUnlock;

            if (Rewards != null && Rewards.ContainsReward())
            {
                Storage.Instance.PlayerAccount.GiveReward(Rewards);
            }
        }
    }
}
