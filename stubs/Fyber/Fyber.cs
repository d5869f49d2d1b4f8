// Stand-in for the Fyber ads SDK (namespace FyberPlugin): a rewarded video and an interstitial are always ready. Every
// ad request is answered with FyberCallback.AdAvailable (or RequestFail before the SDK is started); starting the Ad
// "shows" it at once (nothing is drawn) and reports AdStarted, then AdFinished as watched to the end.
using System;
using System.Collections.Generic;

namespace FyberPlugin {
	public enum AdFormat { REWARDED_VIDEO, INTERSTITIAL }

	public abstract class Ad {
		public AdFormat AdFormat { get; protected set; }
		public abstract void Start();
	}

	/// <summary>An ad that plays to its end the moment it is started.</summary>
	internal class ReadyAd : Ad {
		internal ReadyAd(AdFormat format) {
			AdFormat = format;
		}

		public override void Start() {
			UnityEngine.Debug.Log("Fyber stand-in: " + AdFormat + " shown");
			FyberCallback.Played(this);
		}
	}

	public class AdResult {
		public AdFormat AdFormat { get; private set; }
		public string Status { get; private set; }
		public string Message { get; private set; }

		internal AdResult(AdFormat format, string status, string message) {
			AdFormat = format;
			Status = status;
			Message = message;
		}
	}

	public class RequestError {
		public string Description { get; private set; }

		internal RequestError(string description) {
			Description = description;
		}
	}

	public static class FyberCallback {
#pragma warning disable CS0067 // never raised: the SDK never fails and always has an ad here
		public static event Action<string> NativeError;
		public static event Action<AdFormat> AdNotAvailable;
#pragma warning restore CS0067
		public static event Action<Ad> AdAvailable;
		public static event Action<RequestError> RequestFail;
		public static event Action<Ad> AdStarted;
		public static event Action<AdResult> AdFinished;

		internal static void Answer(AdFormat format) {
			if (!Fyber.Started) {
				if (RequestFail != null) RequestFail(new RequestError("Fyber SDK not started"));
			} else if (AdAvailable != null) {
				AdAvailable(new ReadyAd(format));
			}
		}

		internal static void Played(Ad ad) {
			if (AdStarted != null) AdStarted(ad);
			if (AdFinished != null) AdFinished(new AdResult(ad.AdFormat, "OK", "CLOSE_FINISHED"));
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
