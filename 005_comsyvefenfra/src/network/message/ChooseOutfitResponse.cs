/*
 * Handles the ChooseOutfit reply by only logging the chosen index; the account's selected outfit
 * is not changed here.
 */
using Newtonsoft.Json;
using com.syvefen.fra.model;
using com.syvefen.core.log;

namespace com.syvefen.fra.network.message
{
    public class ChooseOutfitResponse : com.syvefen.core.network.json.Response
    {
        [JsonProperty("a")]
        public int IndexChoosed;

        public override void Execute()
        {
            Loggers.Game.Info("Choose outfit at index {0}", IndexChoosed);
        }
    }
}
