/*
 * Asks the server for a party server address and carries no fields beyond its request type.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class GetPartyServerRequest : Request
    {
        public GetPartyServerRequest() : base(FraRequestTypes.Normal.RequestPartyServer)
        {
        }
    }
}
