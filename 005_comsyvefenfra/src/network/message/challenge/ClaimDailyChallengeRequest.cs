/*
 * Builds the ClaimDailyChallenge request for one challenge slot, sent under key "s". The slot
 * number is passed through without a range check.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
    public class ClaimDailyChallengeRequest : Request
    {
        [JsonProperty("s")]
        public int SlotToClaim;

        public ClaimDailyChallengeRequest(int slotToClaim) : base(FraRequestTypes.Normal.ClaimDailyChallenge)
        {
            SlotToClaim = slotToClaim;
        }
    }
}
