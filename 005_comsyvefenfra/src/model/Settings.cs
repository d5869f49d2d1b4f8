/*
 * Persists user preferences in Unity PlayerPrefs as 0/1 integers and exposes them as bool
 * properties. Each property reads its key once, caches the result in a nullable field, and from
 * then on serves the cache. Setters write PlayerPrefs and the cache together. The constructor
 * first seeds any missing keys with defaults and then applies the sound flag to the global audio
 * volume, so a new instance always starts with the listener volume matching the stored sound
 * setting.
 */
using UnityEngine;
using com.syvefen.fra.utils;
using com.syvefen.fra.map;

namespace com.syvefen.fra.model
{
	public class Settings
	{
		/// <summary>
		/// This class assigns it only when the graphics key is absent on construction; otherwise it
		/// stays at its default value.
		/// </summary>
		public GraphicsSetting GraphicSettings;

		/// <summary>
		/// Null means not read yet; the matching property loads it from PlayerPrefs on first
		/// access. Once a value is cached, later edits made to PlayerPrefs outside this instance
		/// are not seen.
		/// </summary>
		private bool? _dailyChallengeNotificationsEnabled;
		private bool? _timedNotificationsEnabled;
		private bool? _notificationsEnabled;
		private bool? _gameInvitesNotificationsEnabled;
		private bool? _friendRequestNotificationsEnabled;
		
#pragma warning disable 414
		private bool? _gameInvitesDropdown;
#pragma warning restore 414
		
		private bool? _chatEnabled;
		private bool? _musicEnabled;
		private bool? _soundEnabled;

		private bool? _bonusChestOnlyWifi;
		private bool? _clanMOTD;
		/// <summary>
		/// Held in memory only; unlike the other settings it is never written to PlayerPrefs.
		/// </summary>
		public bool HideNewsFeed = false;
		
		/// <summary>
		/// Seeding runs first so that any getter reached afterwards, including SoundEnabled inside
		/// UpdateSoundVoulume, reads the seeded value rather than its own fallback.
		/// </summary>
		public Settings() {
			SetDefaultSettingValuesIfNotSet();
			UpdateSoundVoulume();
		}

		/// <summary>
		/// GetInt returns 0 for a missing key, and the constructor seeds 0, so a user counts as new
		/// until OnboardingComplete stores 1.
		/// </summary>
		public bool IsNewUser() {
			return PlayerPrefs.GetInt("completedOnboarding") == 0;
		}

		public void OnboardingComplete() {
			PlayerPrefs.SetInt("completedOnboarding", 1);
		}
		
		public bool DailyChallengeNotificationsEnabled {
			get {
				if (_dailyChallengeNotificationsEnabled == null) {
					// A stored 1 means enabled; any other stored value reads as disabled, and a
					// missing key falls back to 1.
					_dailyChallengeNotificationsEnabled = PlayerPrefs.GetInt("notificationsDailyChallenges", 1) == 1;
				}
				return _dailyChallengeNotificationsEnabled.Value;
			}
			set {
				PlayerPrefs.SetInt("notificationsDailyChallenges", value ? 1 : 0);
				_dailyChallengeNotificationsEnabled = value;
			}
		}

		public bool ArenaNotificationsEnabled {
			get {
				if (_timedNotificationsEnabled == null) {
					_timedNotificationsEnabled = PlayerPrefs.GetInt("timedNotifications", 1) == 1;
				}
				return _timedNotificationsEnabled.Value;
			}
			set {
				PlayerPrefs.SetInt("timedNotifications", value ? 1 : 0);
				_timedNotificationsEnabled = value;

			}
		}

		public bool NotificationsEnabled {
			get {
				if (_notificationsEnabled == null) {
					_notificationsEnabled = PlayerPrefs.GetInt("notifications", 1) == 1;
				}
				return _notificationsEnabled.Value;
			}
			set {
				PlayerPrefs.SetInt("notifications", value ? 1 : 0);
				_notificationsEnabled = value;
			}
		}
		public bool GameInviteNotificationsEnabled
		{
			get
			{
				if (_gameInvitesNotificationsEnabled == null)
				{
					_gameInvitesNotificationsEnabled = PlayerPrefs.GetInt("gameInvitesNotifications", 1) == 1;
				}
				return _gameInvitesNotificationsEnabled.Value;
			}
			set
			{
				PlayerPrefs.SetInt("gameInvitesNotifications", value ? 1 : 0);
				_gameInvitesNotificationsEnabled = value;
			}
		}

		public bool FriendRequestNotificationsEnabled
		{
			get
			{
				if (_friendRequestNotificationsEnabled == null)
				{
					_friendRequestNotificationsEnabled = PlayerPrefs.GetInt("showedFriendNotification", 1) == 1;
				}
				return _friendRequestNotificationsEnabled.Value;
			}
			set
			{
				PlayerPrefs.SetInt("showedFriendNotification", value ? 1 : 0);
				_friendRequestNotificationsEnabled = value;
			}
		}

		public bool DropdownDuringGameplay {
			get {
					if (_gameInvitesDropdown == null) {
					_gameInvitesDropdown = PlayerPrefs.GetInt("dropdownDuringGameplay", 1)  == 1;
					}
					return _gameInvitesDropdown.Value;
				}
				set {
					PlayerPrefs.SetInt("dropdownDuringGameplay", value ? 1 : 0);
					_gameInvitesDropdown = value;
				}
		}

		public bool ChatEnabled {
			get {
				if (_chatEnabled == null) {
					_chatEnabled = PlayerPrefs.GetInt("chat", 1) == 1;
				}
				return _chatEnabled.Value;
			}
			set {
				PlayerPrefs.SetInt("chat", value ? 1 : 0);
				_chatEnabled = value;
			}
		}

		public bool MusicEnabled {
			get {
				if (_musicEnabled == null) {
					_musicEnabled = PlayerPrefs.GetInt("music", 1) == 1;
				}
				return _musicEnabled.Value;
			}
			set {
				PlayerPrefs.SetInt("music", value ? 1 : 0);
				_musicEnabled = value;
			}
		}

		public bool SoundEnabled {
			get {
				if (_soundEnabled == null) {
					_soundEnabled = PlayerPrefs.GetInt("sound", 1) == 1;
				}
				return _soundEnabled.Value;
			}
			// Writing this flag also mutes or unmutes all audio through UpdateSoundVoulume;
			// MusicEnabled has no such side effect here.
			set {
				PlayerPrefs.SetInt("sound", value ? 1 : 0);
				_soundEnabled = value;

				UpdateSoundVoulume();
			}
		}

		/// <summary>
		/// Sets the global AudioListener volume to 1 when sound is enabled and to 0 otherwise,
		/// reading the flag through the cached property.
		/// </summary>
		void UpdateSoundVoulume(){
			if (SoundEnabled) {
				AudioListener.volume = 1.0f;
			} else {
				AudioListener.volume = 0.0f;
			}
		}

		public bool BonusChestOnlyWifi {
			get {
				if (_bonusChestOnlyWifi == null) {
					// Although this fallback is 1, the constructor seeds the key with 0 when it is
					// missing, so a fresh install reads false here.
					_bonusChestOnlyWifi = PlayerPrefs.GetInt("bonuschestonlywifi", 1) == 1;
				}
				return _bonusChestOnlyWifi.Value;
			}
			set {
				PlayerPrefs.SetInt("bonuschestonlywifi", value ? 1 : 0);
				_bonusChestOnlyWifi = value;
			}
		}

		public bool ClanMOTD {
			get {
				if (_clanMOTD == null) {
					_clanMOTD = PlayerPrefs.GetInt("clanMOTD", 1) == 1;
				}
				return _clanMOTD.Value;
			}
			set {
				PlayerPrefs.SetInt("clanMOTD", value ? 1 : 0);
				_clanMOTD = value;
			}
		}

		/// <summary>
		/// Writes a default for each listed key only when that key is absent, so stored choices are
		/// never overwritten. Every key defaults to 1 except graphics (2, paired with
		/// GraphicsSetting.Medium), bonuschestonlywifi (0) and completedOnboarding (0).
		/// </summary>
		private void SetDefaultSettingValuesIfNotSet() {
			if (!PlayerPrefs.HasKey("graphics")) {
				PlayerPrefs.SetInt("graphics", 2);
				this.GraphicSettings = GraphicsSetting.Medium;
			}
			if (!PlayerPrefs.HasKey("chat")) {
				PlayerPrefs.SetInt("chat", 1);
			}
			if (!PlayerPrefs.HasKey("bonuschestonlywifi")) {
				PlayerPrefs.SetInt("bonuschestonlywifi", 0);
			}
			if (!PlayerPrefs.HasKey("completedOnboarding")) {
				PlayerPrefs.SetInt("completedOnboarding", 0);
			}
			if (!PlayerPrefs.HasKey("sound")) {
				PlayerPrefs.SetInt("sound", 1);
			}
			if (!PlayerPrefs.HasKey("music")) {
				PlayerPrefs.SetInt("music", 1);
			}
			if (!PlayerPrefs.HasKey("notifications")) {
				PlayerPrefs.SetInt("notifications", 1);
			}
			if (!PlayerPrefs.HasKey("gameInvitesNotifications")) {
				PlayerPrefs.SetInt("gameInvitesNotifications", 1);
			}
			if (!PlayerPrefs.HasKey("dropdownDuringGameplay")) {
				PlayerPrefs.SetInt("dropdownDuringGameplay", 1);
			}
			if (!PlayerPrefs.HasKey("timedNotifications")) {
				PlayerPrefs.SetInt("timedNotifications", 1);
			}
			if (!PlayerPrefs.HasKey("notificationsDailyChallenges")) {
				PlayerPrefs.SetInt("notificationsDailyChallenges", 1);
			}
			if (!PlayerPrefs.HasKey("showedFriendNotification")) {
				PlayerPrefs.SetInt("showedFriendNotification", 1);
			}
			if (!PlayerPrefs.HasKey("clanMOTD")) {
				PlayerPrefs.SetInt("clanMOTD", 1);
			}
		}
	}
}
