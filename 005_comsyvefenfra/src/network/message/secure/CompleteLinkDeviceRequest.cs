/*
 * Secure request that finishes linking a device by sending the player id, auth token, a platform
 * number, a token and both platform account identifiers.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.secure
{
	public class CompleteLinkDeviceRequest : Request
	{
		[JsonProperty("p")]
		public string PlayerId;
		
		[JsonProperty("a")]
		public string AuthToken;
		
		[JsonProperty("f")]
		public int Platform;
		
		[JsonProperty("t")]
		public string Token;

		[JsonProperty("r")]
		public string AppleGameCenterPlayerId;

		[JsonProperty("s")]
		public string GoogleRefreshToken;

		/// <summary>
		/// The parameters appleId and googleToken fill AppleGameCenterPlayerId under "r" and
		/// GoogleRefreshToken under "s".
		/// </summary>
		public CompleteLinkDeviceRequest(string playerId, string authToken, int platform, string token, string appleId, string googleToken) : base(FraRequestTypes.Secure.CompleteDeviceLink)
		{
			PlayerId = playerId;
			AuthToken = authToken;
			Platform = platform;
			Token = token;
			AppleGameCenterPlayerId = appleId;
			GoogleRefreshToken = googleToken;
		}
	}
}
