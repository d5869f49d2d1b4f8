/*
 * Sends a ClaimArenaRun request that carries nothing beyond its request type.
 */
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message
{
    public class ClaimArenaRunRequest : com.syvefen.core.network.json.Request
    {
        public ClaimArenaRunRequest() : base(FraRequestTypes.Normal.ClaimArenaRun)
        {
        }
    }
}
