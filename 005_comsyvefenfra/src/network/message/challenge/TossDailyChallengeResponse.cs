/*
 * Applies a tossed daily challenge. Execute replaces the stored challenge set and unlock countdown
 * with the server's values and grants no reward.
 */
using System;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
    public class TossDailyChallengeResponse : Response
    {
        [JsonProperty("a")]
        public int SlotClaimed;
        
        [JsonProperty("b")]
        public DailyChallenges DailyChallenges;
        
        [JsonProperty("c")]
        public long SecondsToNextDailyChallengeUnlock;

        public TossDailyChallengeResponse() : base()
        {
            //  De-serialised
        }

        public override void Execute()
        {
            Storage.Instance.DailyChallengeState.DailyChallenges = DailyChallenges;
            // Storing UtcNow alongside the seconds anchors the countdown to the moment this
            // response was applied.
            Storage.Instance.DailyChallengeState.UnlockTimeSampledAt = DateTime.UtcNow;
            Storage.Instance.DailyChallengeState.SecondsUntilNextUnlock = SecondsToNextDailyChallengeUnlock;
        }
    }
}
