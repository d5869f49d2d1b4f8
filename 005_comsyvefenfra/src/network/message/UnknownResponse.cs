/*
 * A fallback response. Its Execute logs a warning naming the RequestType inherited from the base
 * class and changes no state.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;

namespace com.syvefen.fra.network.message
{
    public class UnknownResponse : Response
    {
        public UnknownResponse() : base()
        {
            //  De-serialised
        }

        public override void Execute()
        {
            Loggers.NetworkSocial.Warn("Unknown response received: {0}", RequestType);
        }
    }
}
