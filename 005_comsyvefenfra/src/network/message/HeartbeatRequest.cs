/*
 * Sends a heartbeat message with no fields, tagged with the Heartbeat request type.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class HeartbeatRequest : Request
    {
        public HeartbeatRequest() : base(FraRequestTypes.Normal.Heartbeat)
        {
        }
    }
}
