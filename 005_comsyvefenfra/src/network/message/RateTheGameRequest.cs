/*
 * Sends the player's new rate-the-app state to the server under JSON key "a".
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class RateTheGameRequest : Request
    {
        [JsonProperty("a")] public RateAppState State;
        
        public RateTheGameRequest(RateAppState newState) : base(FraRequestTypes.Normal.SetRatedAppState)
        {
            State = newState;
        }
    }
}
