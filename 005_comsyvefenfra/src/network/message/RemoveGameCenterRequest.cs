/*
 * Builds the RemoveGameCenter request, one of the Secure request types, with the player id and
 * auth token under the short JSON keys "p" and "a". Both values are stored as passed, with no null
 * check.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class RemoveGameCenterRequest : Request
    {
        [JsonProperty("p")]
        public string PlayerId;
        
        [JsonProperty("a")]
        public string AuthToken;
        
        public RemoveGameCenterRequest(string playerId, string authToken) : base(FraRequestTypes.Secure.RemoveGameCenter)
        {
            PlayerId = playerId;
            AuthToken = authToken;
        }
    }
}
