/*
 * The response to a player report. It reads a single integer under key "a" into GiftType and adds
 * no Execute override of its own.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class ReportPlayerResponse : Response
    {
        [JsonProperty("a")]
        public int GiftType;

        public ReportPlayerResponse() : base()
        {
            //  De-serialised
        }
    }
}
