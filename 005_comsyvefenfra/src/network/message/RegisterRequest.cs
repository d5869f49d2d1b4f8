/*
 * Creates a new account through the secure register endpoint, sending the chosen username and
 * device details.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message
{
    public class RegisterRequest : Request
    {
        [JsonProperty("u")] public string Username;
        [JsonProperty("d")] public string DeviceId;
        [JsonProperty("l")] public string Language;
        [JsonProperty("a")] public string Architecture;
        [JsonProperty("i")] public string Model;
        [JsonProperty("p")] public string Platform;
        [JsonProperty("v")] public string Version;

        [JsonProperty("s")] public string GooglePlayServerAuthToken;
        [JsonProperty("r")] public string ApplePlayerId;

        /// <summary>
        /// The seven device and username strings are required positional arguments. The Google
        /// server auth token and Apple player id default to null, so a plain registration leaves
        /// them null unless the caller passes one.
        /// </summary>
        public RegisterRequest(string username, string deviceId, string language, string architecture, string model, 
            string platform, string version, string googleAuthToken = null, string applePlayerId = null) : base(FraRequestTypes.Secure.Register)
        {
            Username = username;
            DeviceId = deviceId;
            Language = language;
            Architecture = architecture;
            Model = model;
            Platform = platform;
            Version = version;
            GooglePlayServerAuthToken = googleAuthToken;
            ApplePlayerId = applePlayerId;
        }
    }
}
