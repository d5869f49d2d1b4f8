using com.syvefen.core.log;
using com.syvefen.core.network.json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Only logs; the new text arrives as a Motd clan event.
    /// </summary>
    public class SetClanMotdResponse : Response
    {
        public SetClanMotdResponse()
        {
        }

        public override void Execute()
        {
            Loggers.Clan.Info("Set MOTD succesfully");
        }
    }
}
