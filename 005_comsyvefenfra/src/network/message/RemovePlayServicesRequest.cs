/*
 * Builds the RemovePlayServices request, one of the Secure request types, with the player id and
 * auth token under the short JSON keys "p" and "a". Both values are stored as passed, with no null
 * check.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class RemovePlayServicesRequest : Request
    {
        [JsonProperty("p")]
        public string PlayerId;
        
        [JsonProperty("a")]
        public string AuthToken;      
        
        public RemovePlayServicesRequest(string playerId, string authToken) : base(FraRequestTypes.Secure.RemovePlayServices)
        {
            PlayerId = playerId;
            AuthToken = authToken;
        }
    }
}
