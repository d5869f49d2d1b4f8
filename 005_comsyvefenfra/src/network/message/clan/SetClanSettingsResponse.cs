using com.syvefen.core.log;
using com.syvefen.core.network.json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Only logs; no account state changes here.
    /// </summary>
    public class SetClanSettingsResponse : Response
    {
        public SetClanSettingsResponse()
        {
        }

        public override void Execute()
        {
            Loggers.Clan.Info("Set clan settings succesfully");
        }
    }
}
