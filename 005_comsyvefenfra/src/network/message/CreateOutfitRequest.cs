/*
 * Asks the server to create an outfit, sending the given outfit, converted by GetOutfitStruct,
 * under key "o".
 */
using Newtonsoft.Json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message
{
    public class CreateOutfitRequest : com.syvefen.core.network.json.Request
    {
        [JsonProperty("o")]
        public OutfitStruct OptionalOutfitToCreate;

        public CreateOutfitRequest(Outfit optionalOutfitToCreate) : base(FraRequestTypes.Normal.CreateOutfit)
        {
            this.OptionalOutfitToCreate = optionalOutfitToCreate.GetOutfitStruct();
        }

    }
}
