// Stand-in for the Fyber ads SDK (namespace FyberPlugin): no ad is ever available. Every ad request is answered
// through FyberCallback.AdNotAvailable (or RequestFail before the SDK is started); no Ad is ever made.
using System;
using System.Collections.Generic;

namespace FyberPlugin {
	public enum AdFormat { REWARDED_VIDEO, INTERSTITIAL }

	public abstract class Ad {
		public AdFormat AdFormat { get; protected set; }
		public abstract void Start();
	}

	public class AdResult {
		public AdFormat AdFormat { get; private set; }
		public string Status { get; private set; }
		public string Message { get; private set; }
	}

	public class RequestError {
		public string Description { get; private set; }

		internal RequestError(string description) {
			Description = description;
		}
	}

	public static class FyberCallback {
#pragma warning disable CS0067 // never raised: no ad is ever available here
		public static event Action<string> NativeError;
		public static event Action<Ad> AdAvailable;
		public static event Action<AdFormat> AdNotAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;
#pragma warning restore CS0067

		internal static void Answer(AdFormat format) {
			if (!Fyber.Started) {
				if (RequestFail != null) RequestFail(new RequestError("Fyber SDK not started"));
			} else if (AdNotAvailable != null) {
				AdNotAvailable(format);
			}
		}
	}

	public class Fyber {
		internal static bool Started;
		public string AppId { get; private set; }
		public string SecurityToken { get; private set; }

		public static Fyber With(string appId) {
			return new Fyber { AppId = appId };
		}

		public Fyber WithSecurityToken(string securityToken) {
			SecurityToken = securityToken;
			return this;
		}

		public Settings Start() {
			Started = true;
			return new Settings();
		}
	}

	public class Settings {
		public bool NotifiesOnCompletion { get; private set; }
		public bool NotifiesOnReward { get; private set; }

		public void NotifyUserOnCompletion(bool notify) {
			NotifiesOnCompletion = notify;
		}

		public void NotifyUserOnReward(bool notify) {
			NotifiesOnReward = notify;
		}
	}

	public static class User {
		public static string AppVersion { get; private set; }
		public static readonly Dictionary<string, string> CustomValues = new Dictionary<string, string>();

		public static void SetAppVersion(string version) {
			AppVersion = version;
		}

		public static void PutCustomValue(string key, string value) {
			CustomValues[key] = value;
		}
	}

	public class RewardedVideoRequester {
		public static RewardedVideoRequester Create() {
			return new RewardedVideoRequester();
		}

		public void Request() {
			FyberCallback.Answer(AdFormat.REWARDED_VIDEO);
		}
	}

	public class InterstitialRequester {
		public static InterstitialRequester Create() {
			return new InterstitialRequester();
		}

		public void Request() {
			FyberCallback.Answer(AdFormat.INTERSTITIAL);
		}
	}
}
