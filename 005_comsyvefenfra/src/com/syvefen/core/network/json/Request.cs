/*
 * Serves as the base for outgoing JSON messages: the request type is stored as an int under key
 * "m", and Serialize writes compact JSON that leaves out null fields.
 */
using com.syvefen.core.network.socket;

namespace com.syvefen.core.network.json
{
    public class Request
    {
        public Request(object requestType)
        {
            // This is an unboxing cast, so the argument must be a boxed int or an int-based enum;
            // any other type throws InvalidCastException.
            RequestType = (int) requestType;
        }

        [Newtonsoft.Json.JsonProperty("m")]
        public int RequestType;

        private static readonly Newtonsoft.Json.JsonSerializerSettings Settings = new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore };

        public string Serialize()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None, Settings);
        }
    }

    public class SingleRequest
    {
    }
}
