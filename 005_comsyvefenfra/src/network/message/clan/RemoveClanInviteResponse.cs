using com.syvefen.core.network.json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Carries no data and does nothing beyond the base response.
    /// </summary>
    public class RemoveClanInviteResponse : Response
    {
        public RemoveClanInviteResponse()
        {
        }
    }
}
