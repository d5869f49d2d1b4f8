/*
 * A response with no payload fields. Its Execute override does nothing, so receiving it leaves all
 * client state unchanged.
 */
using com.syvefen.core.network.json;

namespace com.syvefen.fra.network.message
{
    public class RemovePlayServicesResponse : Response
    {
        public RemovePlayServicesResponse() : base()
        {
        }
        
        public override void Execute()
        {
        }
    }
}
