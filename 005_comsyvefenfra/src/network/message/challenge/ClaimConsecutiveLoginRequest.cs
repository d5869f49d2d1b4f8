/*
 * Builds the ClaimConsecutiveLogin request for one login day, with a flag for whether the player
 * watched an ad, under keys "d" and "a".
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
    public class ClaimConsecutiveLoginRequest : Request
    {
        [JsonProperty("d")]
        public int DayToClaim;
        
        [JsonProperty("a")]
        public bool SeenAd;

        public ClaimConsecutiveLoginRequest(int day, bool seenAd) : base(FraRequestTypes.Normal.ClaimConsecutiveLogin)
        {
            DayToClaim = day;
            SeenAd = seenAd;
        }
    }
}
