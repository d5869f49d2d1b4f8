/*
 * Empty acknowledgement of the rating state, so base handling applies.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message
{
    public class RateTheGameResponse : Response
    {
        public RateTheGameResponse()
        {
        }
    }
}
