/*
 * Builds the SmackTalk request from a list of recipient ids under key "a" and one message id under
 * key "b".
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class SmackTalkRequest : Request
    {
        [JsonProperty("a")]
        public List<string> ToSendTo;
        
        [JsonProperty("b")]
        public int SmackTalkId;
        
        public SmackTalkRequest(List<string> toSendTo, int smackTalkId) : base(FraRequestTypes.Normal.SmackTalk)
        {
            // The list is kept by reference, not copied, so any later change the caller makes to
            // it shows up in this request.
            ToSendTo = toSendTo;
            SmackTalkId = smackTalkId;
        }
    }
}
