using com.syvefen.core.log;
using com.syvefen.core.network.json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// The account is not updated here; rank changes reach the client as clan event messages.
    /// </summary>
    public class ChangeClanRankResponse : Response
    {
        public ChangeClanRankResponse()
        {
        }

        public override void Execute()
        {
            Loggers.Clan.Info("Change player rank successfully");
        }
    }
}
