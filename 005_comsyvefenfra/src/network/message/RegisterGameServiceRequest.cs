/*
 * Asks the secure endpoint to link a platform game service id to the account identified by player
 * id and auth token.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
	public class RegisterGameServiceRequest : Request
	{
		[JsonProperty("p")] public string PlayerId;
		[JsonProperty("a")] public string AuthToken;
		[JsonProperty("r")] public string AppleGameCenterId;
		[JsonProperty("s")] public string GooglePlayServicesId;

		public RegisterGameServiceRequest(string playerId, string authToken, string appleGameCenterId, string googlePlayServicesId) : base(FraRequestTypes.Secure.RegisterGameServices)
		{
			PlayerId = playerId;
			AuthToken = authToken;
			AppleGameCenterId = appleGameCenterId;
			GooglePlayServicesId = googlePlayServicesId;
		}
	}
}
