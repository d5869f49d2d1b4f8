/*
 * The response to SendGift. It carries a gift type back under key "a" and adds no Execute
 * behaviour of its own.
 */
using com.syvefen.core.network.json;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class SendGiftResponse : Response
    {
        [JsonProperty("a")]
        public int GiftType;
        
        public SendGiftResponse() : base()
        {
            //  De-serialised
        }
    }
}
