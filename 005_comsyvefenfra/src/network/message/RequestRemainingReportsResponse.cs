/*
 * The response that carries the player's report allowance as a ReportStatus under key "s". Its
 * count and unlock time may each be null.
 */
using com.syvefen.core.network.json;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class RequestRemainingReportsResponse : Response
    {
        [JsonProperty("s")]
        public ReportStatus CurrentReportStatus;
        
        public RequestRemainingReportsResponse() : base()
        {
            //  De-serialised
        }
    }
}
