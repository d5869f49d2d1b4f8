using com.syvefen.core.log;
using com.syvefen.core.network.json;

namespace com.syvefen.fra.network.message.clan
{
    /// <summary>
    /// Only logs; the member list changes when the kick event arrives.
    /// </summary>
    public class KickPlayerFromClanResponse : Response
    {
        public KickPlayerFromClanResponse()
        {
        }

        public override void Execute()
        {
            Loggers.Clan.Info("Kicked successfully");
        }
    }
}
