/*
 * Builds a secure login request from the signed platform identity values: id, signature,
 * timestamp, key URL and salt. The device id and platform name are read from Unity when the
 * request is constructed, not when it is sent.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.network.message
{
	public class LoginWithGameCenterRequest : Request
	{
		[JsonProperty("p")] public string GameCenterId;
		[JsonProperty("s")] public string Signature;
		[JsonProperty("t")] public long Timestamp;
		[JsonProperty("k")] public string PublicKeyUrl;
		[JsonProperty("l")] public string Salt;
		[JsonProperty("d")] public string DeviceId;
		[JsonProperty("e")] public string Platform;
        [JsonProperty("f")] public bool? GenuineBuild;

		public LoginWithGameCenterRequest(string gameCenterId, string signature, long timestamp, 
			string publicKeyUrl, string salt) 
			: base(FraRequestTypes.Secure.LoginGameCenter)
		{
			GameCenterId = gameCenterId;
			Signature = signature;
			Timestamp = timestamp;
            PublicKeyUrl = publicKeyUrl;
            Salt = salt;
            DeviceId = SystemInfo.deviceUniqueIdentifier;
            Platform = Application.platform.ToString();

            // GenuineBuild is a nullable bool, so it stays null rather than false on platforms
            // where Unity cannot run the genuine check.
            if (Application.genuineCheckAvailable) {
                GenuineBuild = Application.genuine;
            }
		}
	}
}
