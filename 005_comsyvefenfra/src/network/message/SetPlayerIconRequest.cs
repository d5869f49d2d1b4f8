/*
 * Builds the SetPlayerIcon request. It holds a single integer icon value under key "a", stored
 * exactly as the caller passes it.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class SetPlayerIconRequest : Request
	{
		[JsonProperty("a")]
		public int PlayerIcon;
		
		public SetPlayerIconRequest(int playerIcon) : base(FraRequestTypes.Normal.SetPlayerIcon)
		{
			PlayerIcon = playerIcon;
		}
	}
}
