/*
 * Builds the ToggleRandomOutfit request. The caller passes the wanted random-outfit state
 * explicitly as a boolean, which is sent under key "a".
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class ToggleRandomOutfitRequest : Request
	{
		[JsonProperty("a")]
		public bool usingRandomOutfit;
		
		public ToggleRandomOutfitRequest(bool usingRandomOutfit) : base(FraRequestTypes.Normal.ToggleRandomOutfit)
		{
			this.usingRandomOutfit = usingRandomOutfit;
		}
	}
}
