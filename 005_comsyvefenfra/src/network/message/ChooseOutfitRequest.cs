/*
 * Sends a ChooseOutfit request with the outfit index under JSON key "i".
 */
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class ChooseOutfitRequest : com.syvefen.core.network.json.Request
    {
        [JsonProperty("i")]
        public int IndexToChoose;

        public ChooseOutfitRequest(int indexToChoose) : base(network.entrypoint.FraRequestTypes.Normal.ChooseOutfit)
        {
            this.IndexToChoose = indexToChoose;
        }

    }
}
