/*
 * Builds a secure login request from a refresh token. It adds the device id and platform name that
 * Unity reports when the request is constructed.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.network.entrypoint;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.network.message
{
	public class LoginWithGoogleGamesRequest : Request
	{
		[JsonProperty("t")] public string RefreshToken;
		[JsonProperty("d")] public string DeviceId;
		[JsonProperty("e")] public string Platform;
        [JsonProperty("f")] public bool? GenuineBuild;

		public LoginWithGoogleGamesRequest(string refreshToken) 
			: base(FraRequestTypes.Secure.LoginGooglePlayGames)
		{
			RefreshToken = refreshToken;
            DeviceId = SystemInfo.deviceUniqueIdentifier;
            Platform = Application.platform.ToString();
            // Left null when Unity cannot check whether the build is genuine, so null means
            // unchecked rather than not genuine.
            if( Application.genuineCheckAvailable )
            {
                GenuineBuild = Application.genuine;
            }
		}
	}
}
