using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Only logs; the sent line arrives back as a clan message.
    /// </summary>
    public class SendClanChatResponse : Response
    {
        public SendClanChatResponse()
        {
        }

        public override void Execute()
        {
            base.Execute();
            Loggers.Clan.Info("Successfully sent chat to clan ");
        }
    }
}
