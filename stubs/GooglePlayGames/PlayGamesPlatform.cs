// Stand-in for Google Play Games (namespaces GooglePlayGames, GooglePlayGames.BasicApi): signs in one local player.
// The player is a key pair kept per install under Application.persistentDataPath (made on the first sign-in); its id is
// "g" and the first 8 bytes of the public key's SHA-256 in hex. A server auth code is "publicKey.issuedAt.signature"
// (base64 key, Unix seconds, base64 ECDSA P-256/SHA-256 signature of the issued-at digits), so a server derives and
// checks the id from the code alone. Achievement progress is kept in memory; the achievements window is a log line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi {
	public enum CommonStatusCodes { Success, SuccessCached, SignInRequired }
}

namespace GooglePlayGames {
	using GooglePlayGames.BasicApi;

	public class PlayGamesLocalUser : ILocalUser {
		internal ECDsa Key;
		public string id { get; private set; } = string.Empty;
		public string userName { get; private set; } = string.Empty;
		public bool authenticated { get { return Key != null; } }

		/// <summary>Signs in the install's player, making its key on the first sign-in.</summary>
		public void Authenticate(Action<bool> callback) {
			string file = Path.Combine(Application.persistentDataPath, "play-games-key");
			ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
			if (File.Exists(file)) key.ImportPkcs8PrivateKey(Convert.FromBase64String(File.ReadAllText(file)), out _);
			else File.WriteAllText(file, Convert.ToBase64String(key.ExportPkcs8PrivateKey()));
			Key = key;
			id = "g" + Convert.ToHexString(SHA256.HashData(key.ExportSubjectPublicKeyInfo()), 0, 8).ToLowerInvariant();
			userName = "Player " + id.Substring(1, 4);
			PlayGamesPlatform.Log("Authenticate: signed in as " + id);
			if (callback != null) callback(true);
		}
	}

	public class PlayGamesPlatform : ISocialPlatform {
		private static PlayGamesPlatform _instance;
		private readonly PlayGamesLocalUser _user = new PlayGamesLocalUser();
		private readonly Dictionary<string, double> _progress = new Dictionary<string, double>();
		public static bool DebugLogEnabled { get; set; }
		public ILocalUser localUser { get { return _user; } }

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
			return _user.authenticated;
		}

		/// <summary>Keeps the highest progress reported per achievement.</summary>
		public void ReportProgress(string achievementId, double progress, Action<bool> callback) {
			bool ok = IsAuthenticated() && achievementId != null;
			if (ok) _progress[achievementId] = Math.Max(progress, _progress.TryGetValue(achievementId, out double old) ? old : 0);
			Log("ReportProgress(" + achievementId + ", " + progress + "): " + ok);
			if (callback != null) callback(ok);
		}

		public void ShowAchievementsUI() {
			Debug.Log("Google Play Games achievements of " + _user.id + ": " +
				(_progress.Count == 0 ? "none" : string.Join(", ", _progress.Select(p => p.Key + " " + p.Value + "%"))));
		}

		public void SignOut() {
			_user.Key = null;
			Log("SignOut");
		}

		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback) {
			ECDsa key = _user.Key;
			if (key == null) {
				Log("GetServerAuthCode: not signed in");
				callback(CommonStatusCodes.SignInRequired, string.Empty);
				return;
			}
			string issued = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			callback(CommonStatusCodes.Success, Convert.ToBase64String(key.ExportSubjectPublicKeyInfo()) + "." + issued + "." +
				Convert.ToBase64String(key.SignData(Encoding.ASCII.GetBytes(issued), HashAlgorithmName.SHA256)));
		}

		internal static void Log(string message) {
			if (DebugLogEnabled) Debug.Log("Google Play Games stand-in: " + message);
		}
	}
}
