/*
 * Handles the outfit-change reply by only logging the changed index and the new outfit at debug
 * level; no local state is updated.
 */
using Newtonsoft.Json;
using com.syvefen.fra.model;
using com.syvefen.core.log;

namespace com.syvefen.fra.network.message
{
    public class ChangeOutfitResponse : com.syvefen.core.network.json.Response
    {
        [JsonProperty("a")]
        public int IndexChanged;

        [JsonProperty("b")]
        public Outfit NewOutfit;

        public override void Execute()
        {
            Loggers.Game.Debug("Changed outfit at index {0} to {1}", IndexChanged, NewOutfit);
        }
    }
}
