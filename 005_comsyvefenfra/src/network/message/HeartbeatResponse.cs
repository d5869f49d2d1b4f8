/*
 * Empty reply to a heartbeat that overrides nothing, so base handling applies.
 */
using com.syvefen.core.network.json;

namespace com.syvefen.fra.network.message
{
    public class HeartbeatResponse : Response
    {
        public HeartbeatResponse()
        {
        }
    }
}
