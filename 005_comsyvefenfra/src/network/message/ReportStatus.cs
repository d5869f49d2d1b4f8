using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class ReportStatus
    {
        /// <summary>
        /// Reports remaining to the player
        /// </summary>
        [JsonProperty("r")]
        public int? RemainingReports;
        
        /// <summary>
        /// Null when absent from the JSON; nullable so a missing value stays distinct from zero.
        /// </summary>
        [JsonProperty("t")]
        public long? TimeToNextUnlock;
    }
}
