/*
 * Asks the server to replace the outfit at a given index, sending the index under key "i" and the
 * outfit, converted by GetOutfitStruct, under key "o".
 */
using Newtonsoft.Json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message
{
    public class ChangeOutfitRequest : com.syvefen.core.network.json.Request
    {
        [JsonProperty("i")]
        public int IndexToChange;

        [JsonProperty("o")]

        public OutfitStruct OutfitToSet;

        public ChangeOutfitRequest(int indexToChange, Outfit outfitToSet) : base(FraRequestTypes.Normal.ChangeOutfit)
        {
            this.IndexToChange = indexToChange;
            this.OutfitToSet = outfitToSet.GetOutfitStruct();
        }

    }
}
