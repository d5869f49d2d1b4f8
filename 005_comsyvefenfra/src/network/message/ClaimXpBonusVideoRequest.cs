/*
 * Sends a ClaimXpBonusVideo request with no fields beyond its type.
 */
using Newtonsoft.Json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message
{
    public class ClaimXpBonusVideoRequest : com.syvefen.core.network.json.Request
    {
        public ClaimXpBonusVideoRequest() : base(FraRequestTypes.Normal.ClaimXpBonusVideo)
        {

        }
    }
}
