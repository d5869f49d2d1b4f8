/*
 * Sends a ClaimCrate request with the crate's id under JSON key "a".
 */
using Newtonsoft.Json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message
{
    public class ClaimCrateRequest : com.syvefen.core.network.json.Request
    {
        [JsonProperty("a")]
        public string CrateId;

        public ClaimCrateRequest(string crateId) : base(FraRequestTypes.Normal.ClaimCrate)
        {
            this.CrateId = crateId;
        }

    }
}
