// Stand-in for Google Play Games (namespaces GooglePlayGames, GooglePlayGames.BasicApi): sign-in never signs in.
// Activate makes it Unity's active social platform; its local user's Authenticate reports failure, the platform
// reports no authenticated user, every call that needs one reports failure, and no server auth code is handed out.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi {
	public enum CommonStatusCodes { Success, SuccessCached, SignInRequired }
}

namespace GooglePlayGames {
	using GooglePlayGames.BasicApi;

	public class PlayGamesLocalUser : ILocalUser {
		public string id { get { return string.Empty; } }
		public string userName { get { return string.Empty; } }
		public bool authenticated { get { return false; } }

		public void Authenticate(Action<bool> callback) {
			PlayGamesPlatform.Log("Authenticate: no Google Play Games here, not signed in");
			if (callback != null) callback(false);
		}
	}

	public class PlayGamesPlatform : ISocialPlatform {
		private static PlayGamesPlatform _instance;
		public static bool DebugLogEnabled { get; set; }
		public ILocalUser localUser { get; private set; }

		private PlayGamesPlatform() {
			localUser = new PlayGamesLocalUser();
		}

		public static PlayGamesPlatform Instance {
			get {
				if (_instance == null) _instance = new PlayGamesPlatform();
				return _instance;
			}
		}

		public static PlayGamesPlatform Activate() {
			Social.Active = Instance;
			Log("activated");
			return Instance;
		}

		public bool IsAuthenticated() {
			return localUser.authenticated;
		}

		public void ReportProgress(string achievementId, double progress, Action<bool> callback) {
			Log("ReportProgress(" + achievementId + ", " + progress + "): not signed in");
			if (callback != null) callback(false);
		}

		public void ShowAchievementsUI() {
			Log("ShowAchievementsUI: not signed in");
		}

		public void SignOut() {
			Log("SignOut: not signed in");
		}

		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback) {
			Log("GetServerAuthCode: not signed in");
			callback(CommonStatusCodes.SignInRequired, string.Empty);
		}

		internal static void Log(string message) {
			if (DebugLogEnabled) Debug.Log("Google Play Games stand-in: " + message);
		}
	}
}
