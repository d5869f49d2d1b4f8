/*
 * Handles the outfit-creation reply by only logging the new outfit; no local outfit list is
 * updated here.
 */
using Newtonsoft.Json;
using com.syvefen.fra.model;
using com.syvefen.core.log;

namespace com.syvefen.fra.network.message
{
    public class CreateOutfitResponse : com.syvefen.core.network.json.Response
    {
        [JsonProperty("a")]
        public Outfit NewOutfitCreated;

        public override void Execute()
        {
            Loggers.Game.Info("Created new outfit {0}", NewOutfitCreated);
        }
    }
}
