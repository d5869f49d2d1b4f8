/*
 * An incoming smack talk message that carries the sender id and the message id. Execute only
 * writes both to the game logger and touches neither storage nor any UI.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class SmackTalkResponse : Response
    {
        [JsonProperty("a")]
        public string SenderPlayerId;
        
        [JsonProperty("b")]
        public int SmackTalkId;
        
        public SmackTalkResponse()
        {
            //  De-serialised
        }

        public override void Execute()
        {
            Loggers.Game.Info("SmackTalkResponse {0} from {1}", SmackTalkId, SenderPlayerId);
        }
    }
}
