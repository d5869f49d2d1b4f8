/*
 * Builds the TossDailyChallenge request for one challenge slot, sent under key "s". The slot
 * number is passed through without a range check.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
    public class TossDailyChallengeRequest : Request
    {
        [JsonProperty("s")]
        public int SlotToToss;
        
        public TossDailyChallengeRequest(int slotToToss) : base(FraRequestTypes.Normal.TossDailyChallenge)
        {
            SlotToToss = slotToToss;
        }
    }
}
