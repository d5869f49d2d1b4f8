/*
 * Secure request that starts linking a device, sending the player id, auth token and a platform
 * number under keys "p", "a" and "f".
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.secure
{
	public class StartLinkDeviceRequest : Request
	{
		[JsonProperty("p")]
		public string PlayerId;
		
		[JsonProperty("a")]
		public string AuthToken;
		
		[JsonProperty("f")]
		public int Platform;

		public StartLinkDeviceRequest(string playerId, string authToken, int platform) : base(FraRequestTypes.Secure.StartDeviceLink)
		{
			PlayerId = playerId;
			AuthToken = authToken;
			Platform = platform;
		}
	}
}
