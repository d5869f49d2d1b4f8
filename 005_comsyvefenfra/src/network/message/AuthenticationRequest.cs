/*
 * Builds the authentication request from the stored account's player id, auth token and push
 * token, plus the running app's version, minimum build number, device identifier and platform
 * name. It also records the genuine-build result when the runtime can check it. All values are
 * filled in the constructor and sent under single-letter JSON property names.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.syvefen.fra.network.message
{
    public class AuthenticationRequest : Request
    {
        [JsonProperty("p")]
        public string PlayerId;

        /// An authentication token to prevent account hijacking
        [JsonProperty("a")]
        public string AuthToken;

        [JsonProperty("v")]
        public string Version;

        [JsonProperty("u")]
        public JObject PushToken;
        
        [JsonProperty("b")]
        public int BuildNumber;

        [JsonProperty("d")]
        public string DeviceId;

        [JsonProperty("e")]
        public string Platform;

        /// <summary>
        /// Nullable so it stays unset when the runtime cannot check whether the build is genuine.
        /// </summary>
        [JsonProperty("f")]
        public bool? GenuineBuild;

        public AuthenticationRequest() : base(FraRequestTypes.Normal.Autentication)
        {
            PlayerId = Storage.Instance.PlayerAccount.PlayerId;
            AuthToken = Storage.Instance.PlayerAccount.AuthToken;
            Version = Application.version;
            BuildNumber = ApplicationConfig.Instance.GetMinBuild();
            DeviceId = SystemInfo.deviceUniqueIdentifier;
            Platform = Application.platform.ToString();
            if (Application.genuineCheckAvailable)
            {
                GenuineBuild = Application.genuine;
            }

            SetPushToken();
        }

        /// <summary>
        /// Builds the token object only when a token is stored. It adds a platform code of 0 for
        /// iPhone or 1 for Android; on any other platform the object is discarded and a warning is
        /// logged, so PushToken stays null.
        /// </summary>
        private void SetPushToken()
        {
            string pushToken = Storage.Instance.PlayerAccount.PushToken;
            if (pushToken != null)
            {
                PushToken = new JObject
                {
                    ["t"] = pushToken,
                    
                };
                
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    PushToken["p"] = 0;
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    PushToken["p"] = 1;
                }
                else
                {
                    PushToken = null;
                    Loggers.Notification.Warn("Unknown platform for push notifications {0}", Application.platform);
                }
            }
        }
    }
}
