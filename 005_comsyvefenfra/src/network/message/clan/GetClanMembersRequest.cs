using Newtonsoft.Json;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Carries no fields; the server answers with the member list.
    /// </summary>
    public class GetClanMembersRequest : Request
    {
        public GetClanMembersRequest() : base(FraRequestTypes.Normal.GetClanMembers)
        {

        }
    }
}
