/*
 * Builds the SendGift request for one friend and one gift type under keys "f" and "g". The gift
 * type is a raw integer and is passed through without checks.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class SendGiftRequest : Request
    {
        [JsonProperty("f")]
        public string FriendId;
        
        [JsonProperty("g")]
        public int GiftType;
        
        public SendGiftRequest(string friendId, int giftType) : base(FraRequestTypes.Normal.SendGift)
        {
            FriendId = friendId;
            GiftType = giftType;
        }
    }
}
