/*
 * Drives a settings scene in which each public handler flips one flag in
 * Storage.Instance.Settings, runs any side effect that setting needs, and then calls UpdateStates
 * to repaint every toggle image from the stored values. Toggles for settings that are kept on the
 * server set _syncableSettingsChanged, and OnDestroy sends one UpdateSettingsRequest only if that
 * flag is set, so several changes in one visit cost a single request. The platform game-service
 * row is built by UpdateGameCenterButtonText on Start and on resume. ConnectGameCenter unlinks a
 * valid service or starts linking through the server. Name-change results come back through the
 * BaseScene success and error callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.core.network.json;
using com.syvefen.fra.gameServices;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using com.syvefen.core.log;

namespace com.syvefen.fra.scenes.settings
{
public class SettingsGeneral : BaseScene
{
	/// <summary>
	/// UpdateStates puts ToggleOnIcon or ToggleOffIcon into each toggle image.
	/// UpdateGameCenterButtonText uses AppleIcon on iPhone and TransparentIcon on unsupported
	/// platforms.
	/// </summary>
	[Header("Referance images")]
	public Sprite ToggleOnIcon = null;
	public Sprite ToggleOffIcon = null;
	public Sprite AppleIcon = null;
	public Sprite TransparentIcon = null;

	[Header("Info text")]
	public Text PlayerName = null;
	public Text AppVersion = null;
	
	[Header("General")]
	public Image BonusChest = null;
	public Image Sound = null;
	public Image Music = null;

	public GameObject ChangeNamePopup = null;

	[Header("Account")]
	public GameObject GamecenterObject;
	public Text GamecenterText = null;
	public Text GamecenterButtonText = null;
	public Text FacebookButtonText = null;
	public Image GamecenterIcon = null;

	[Header("Notifications")]
	public Image FriendRequest = null;
	public Image GameInvite = null;
	public Image DropdownDuringGameplay = null;
	public Image ArenaOpening = null;
	public Image ClanMOTD = null;
	public Image Quests = null;
	public Image GeneralUpates = null;

	[Header("Parental Settings")]

	public Image Chat;
	/// <summary>
	/// Found by tag in Start and may be absent. In that case the CanvasGroup stays null and
	/// ToggleChat skips showing or hiding the button.
	/// </summary>
	private GameObject _chatButton;
	private CanvasGroup _chatButtonCanvasGroup;

	private ChangeName _changeNameScript;
	/// <summary>
	/// Set only by the general-updates, friend-request, game-invite and clan-message toggles, and
	/// read once in OnDestroy to decide whether to send the sync request.
	/// </summary>
	private bool _syncableSettingsChanged = false;
	
	/// <summary>
	/// Cleared in OnDestroy so UpdateGameCenterButtonText, which is also reached from the service
	/// callback GoogleCallback, stops touching UI once the scene is being torn down.
	/// </summary>
	bool _sceneActive = true;

	// Use this for initialization
	override protected void Start() 
	{
		base.Start();

		_sceneActive = true;
		// FindWithTag gives null when no object has the tag, and Unity's implicit bool on Object
		// turns that into false here.
		_chatButton = GameObject.FindWithTag("ChatButton");
		if(_chatButton)
			_chatButtonCanvasGroup = _chatButton.GetComponent<CanvasGroup>();

		UpdateGameCenterButtonText();

		UpdateStates();
		SetAppVersion();
		SetPlayerName();

		// Cached so ErrorCallback can hand server errors for a name change to the popup's script.
		_changeNameScript = ChangeNamePopup.GetComponent<ChangeName>();
	}

	private void SetPlayerName()
	{
		int playerCode = Storage.Instance.PlayerAccount.UsernameCode;
		// Rich text greys the numeric suffix, for example Username "Ann" with code 42 displays as
		// Ann followed by a grey #42.
		PlayerName.text = Storage.Instance.PlayerAccount.Username + "<color=#888888>#" + playerCode + "</color>";
	}

	private void SetAppVersion()
	{
		// Application.version is the player-settings version string. The newline puts it on a
		// second line under the title.
		AppVersion.text = "Fun Run Arena \nV " + Application.version;
	}
		
	// Update is called once per frame
	void Update () 
	{
	}

	/// <summary>
	/// Wipes PlayerPrefs and local Storage and invalidates the game service before reloading the
	/// asset-loading scene, so the reload starts from empty state as a new account.
	/// </summary>
	void Logout()
	{
		PlayerPrefs.DeleteAll();
		Storage.ClearStorage();
		//Invalidate and login
		GameServicesSingleton.Get().Service().Invalidate();

		ChangeScene.LoadScene(ChangeScene.LoadableScene.loadingAssets);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_sceneActive = false;
		// Settings are flushed once here rather than on every toggle.
		if(_syncableSettingsChanged)
			WriteSyncableSettings();
	}

	private void WriteSyncableSettings()
	{
		// Sends one request covering every syncable change made while the scene was open.
		SocialServer.Instance.SendRequest(new UpdateSettingsRequest());
	}

	public void ChangeName()
	{
		// The result of the popup arrives in SuccessCallback or ErrorCallback as a
		// ChangeUsernameResponse.
		ChangeNamePopup.SetActive(true);
	}

	public void NeedHelp()
	{
		string url = "http://support.example/hc/en-us/categories/201526229-Fun-Run-Arena";
		// Hands the help page to the system browser.
		Application.OpenURL(url);
	}

	public void Feedback()
	{
		string email = "funrunarena-feedback@mail.example";
		// EscapeURL percent-encodes the subject and body so that spaces, the newline and the '#'
		// before the username code survive inside the mailto query string.
		string subject = WWW.EscapeURL("[Fun Run Arena Feedback]");
		string body = WWW.EscapeURL("User: " + Storage.Instance.PlayerAccount.Username + "#" + Storage.Instance.PlayerAccount.UsernameCode + "\nVersion: " + Application.version);
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	public void ShowLogoutPopup()
	{
		// Logout runs only if the player confirms the dialog.
		ModalDialogue.Create(
			"Logout?",
			"This will remove your account and you must start anew!", 
			() => Logout());
	}

	void OnApplicationPause(bool applicationIsPaused) 
	{
		// If we're returning to the game, update the ui of the settings menu in case some setting has changed
		// in the system settings.
		if(!applicationIsPaused)
		{
			UpdateGameCenterButtonText();
		}
	}

	/// <summary>
	/// Sets the platform label, and on iPhone or unsupported platforms also the icon, from
	/// Application.platform. It then sets the status text from the service state. On Android the
	/// icon is left unchanged. When the service is valid on iPhone, the whole GamecenterObject row
	/// is hidden.
	/// </summary>
	private void UpdateGameCenterButtonText()
	{
		if(!_sceneActive)
			return;

		string platform;
		string connectionTarget;
		RuntimePlatform gameplatform = Application.platform;
		bool isPlatformSupported = true;
		
		if(gameplatform == RuntimePlatform.Android)
			platform = "Google Play Games";
		else if(gameplatform == RuntimePlatform.IPhonePlayer)
		{
			platform = "Game Center";
			GamecenterIcon.sprite = AppleIcon;
		}
		else
		{
			platform = "No Game Center/Google Play";
			GamecenterIcon.sprite = TransparentIcon;
			isPlatformSupported = false;
		}
		
		GameService gameService = GameServicesSingleton.Get().Service();
		if(gameService.IsValid())
		{
			connectionTarget = "Connected";
			if(gameplatform == RuntimePlatform.IPhonePlayer)
				GamecenterObject.SetActive(false);
		}
		else if(gameService.IsInvalidated())
			connectionTarget = "Disconnected";
		else
		{
			if(isPlatformSupported)
				connectionTarget = "Disconnected";
			else
				connectionTarget = "Disconnected";
		}
		
		GamecenterButtonText.text = connectionTarget;
		GamecenterText.text = platform;
	}

	/// <summary>
	/// Shows a per-platform explanation only, and does not change any link.
	/// </summary>
	public void LinkDevice()
	{
		RuntimePlatform gameplatform = Application.platform;

		if(gameplatform == RuntimePlatform.Android)
			ModalDialogue.CreateForceYes("LINK DEVICE","To play on multiple Android devices, please make sure that you have signed in to your Google account in the game's settings. Cross platform linking will come soon.", null);
		else if(gameplatform == RuntimePlatform.IPhonePlayer)
			ModalDialogue.CreateForceYes("LINK DEVICE","To play on multiple iOS devices, please make sure that you're logged into Game Center on this device. Cross platform linking will come soon.", null);
		else
			ModalDialogue.CreateForceYes("LINK DEVICE","This is currently not supported on "+ gameplatform, null);
	}

    public void ConnectFacebook()
    {
        Debug.LogWarning("Not implemented yet");
    }

	/// <summary>
	/// Asks the server to drop the game-service link for this player, authenticated with the stored
	/// player id and auth token.
	/// </summary>
	private void RemoveGameServiceLink()
	{
		SocialServer.Instance.PostSecureRequest(
			new RemovePlayServicesRequest(
			Storage.Instance.PlayerAccount.PlayerId, 
			Storage.Instance.PlayerAccount.AuthToken));
	}

	/// <summary>
	/// Requests a server auth token from the Android game service. GoogleCallback receives the
	/// token on success, and GoogleFailed shows an error otherwise.
	/// </summary>
	private void ConnectToGameService()
	{
		GameService service = GameServicesSingleton.Get().Service();
		
		AndroidGameService androidservice = (AndroidGameService)service;
		
		androidservice.GetServerAuthTokenWhenInvalid(GoogleCallback,GoogleFailed);
	}

	void GoogleCallback(string googleAuthToken)
	{
		// Registers the Google token with the server; the null argument is the slot not used for
		// this platform.
		SocialServer.Instance.PostSecureRequest(
			new RegisterGameServiceRequest(
			Storage.Instance.PlayerAccount.PlayerId, 
			Storage.Instance.PlayerAccount.AuthToken,
			null,
			googleAuthToken));

		// Records locally that the backend now holds a Google id, and then refreshes the status
		// label.
		Storage.Instance.PlayerAccount.SetBackEndGoogleId = true;
		UpdateGameCenterButtonText();
	}

	void GoogleFailed()
	{
		ModalDialogue.CreateForceYes("Play Services Error","Could not link Google Play Services to your account. Please login to Play Services, restart the app, and try again",null);
	}

	void AppleCallback(string publicKeyUrl, string timestamp, string signature, string salt)
	{
	}

	void AppleFailed()
	{
		ModalDialogue.CreateForceYes("Game Center Error","Could not link Apple Game Center to your account. Please login to Game Center, restart the app, and try again", null);
	}

	/// <summary>
	/// Takes one of three paths. A valid service is logged out and unlinked. An invalidated service
	/// is unlinked and then relinked on Android or iPhone. A service in neither state is linked on
	/// a supported platform, and elsewhere an invalid-platform dialog is shown.
	/// </summary>
	public void ConnectGameCenter()
	{
		GameService service = GameServicesSingleton.Get().Service();
		RuntimePlatform platform = Application.platform;
		bool validServicePlatform = (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer);

		if(service.IsValid())
		{
			Loggers.GameServices.Info("Already linked");

			service.Logout();
			RemoveGameServiceLink();

			UpdateGameCenterButtonText();
		}
		else if(service.IsInvalidated())
		{
			RemoveGameServiceLink();

			if(validServicePlatform)
				ConnectToGameService();
			else
				UpdateGameCenterButtonText();

			Loggers.GameServices.Info("Can't link, invalidated service");
		}
		else if(validServicePlatform)
		{
			ConnectToGameService();
			Loggers.GameServices.Info("Send link message");
		}
		else
		{
			ModalDialogue.CreateForceYes("Invalid platform","Can not link to Game Center/Google Play on "+ platform, null);
			Loggers.GameServices.Info("Invalid platform "+ platform);
		}
	}

	/// <summary>
	/// Besides the stored flag, shows or hides the tagged chat button through its CanvasGroup when
	/// one was found in Start.
	/// </summary>
	public void ToggleChat()
	{
		Storage.Instance.Settings.ChatEnabled = !Storage.Instance.Settings.ChatEnabled;

		if(_chatButtonCanvasGroup)
			CanvasGroupUtil.ToggleCanvasGroup(_chatButtonCanvasGroup, Storage.Instance.Settings.ChatEnabled);

		UpdateStates();
	}

	public void ToggleSound()
	{
		Storage.Instance.Settings.SoundEnabled = !Storage.Instance.Settings.SoundEnabled;
		UpdateStates();
	}

	public void ToggleMusic()
	{
		Storage.Instance.Settings.MusicEnabled = !Storage.Instance.Settings.MusicEnabled;

		// The music player is looked up in the scene and may be absent. It is told to reapply the
		// setting so playback follows the new value at once.
		audio.MusicHandler musicHandler = FindObjectOfType<audio.MusicHandler>();
		if(musicHandler != null)
			musicHandler.OnUpdateMusicSettings();

		UpdateStates();
	}

	public void ToggleBonusChest()
	{
		Storage.Instance.Settings.BonusChestOnlyWifi = !Storage.Instance.Settings.BonusChestOnlyWifi;
		UpdateStates();
	}

	public void ToggleDropdownDuringGameplay()
	{
		Storage.Instance.Settings.DropdownDuringGameplay = !Storage.Instance.Settings.DropdownDuringGameplay;
		UpdateStates();
	}

	/// <summary>
	/// One of the synced settings, so the flag makes OnDestroy send the update.
	/// </summary>
	public void ToggleGeneralNotification()
	{
		Storage.Instance.Settings.NotificationsEnabled = !Storage.Instance.Settings.NotificationsEnabled;
		_syncableSettingsChanged = true;
		UpdateStates();
	}

	public void ToggleArenaReminders()
	{
		Storage.Instance.Settings.ArenaNotificationsEnabled = !Storage.Instance.Settings.ArenaNotificationsEnabled;
		UpdateStates();
	}

	public void ToggleFriendRequest()
	{
		Storage.Instance.Settings.FriendRequestNotificationsEnabled = !Storage.Instance.Settings.FriendRequestNotificationsEnabled;
		_syncableSettingsChanged = true;
		UpdateStates();
	}

	public void ToggleGameInvites()
	{
		Storage.Instance.Settings.GameInviteNotificationsEnabled = !Storage.Instance.Settings.GameInviteNotificationsEnabled;
		_syncableSettingsChanged = true;
		UpdateStates();
	}

	public void ToggleClanMOTD()
	{
		Storage.Instance.Settings.ClanMOTD = !Storage.Instance.Settings.ClanMOTD;
		_syncableSettingsChanged = true;
		UpdateStates();
	}

	public void ToggleQuest()
	{
		Storage.Instance.Settings.DailyChallengeNotificationsEnabled = !Storage.Instance.Settings.DailyChallengeNotificationsEnabled;
		UpdateStates();
	}
	
	/// <summary>
	/// Called after every toggle and on Start, it reads all flags afresh. For example,
	/// BonusChestOnlyWifi being true shows the off sprite on BonusChest.
	/// </summary>
	private void UpdateStates()
	{
		// bonus chest setting is inverted
		BonusChest.sprite = (Storage.Instance.Settings.BonusChestOnlyWifi ? ToggleOffIcon : ToggleOnIcon);

		Sound.sprite = (Storage.Instance.Settings.SoundEnabled ? ToggleOnIcon : ToggleOffIcon);
		Music.sprite = (Storage.Instance.Settings.MusicEnabled ? ToggleOnIcon : ToggleOffIcon);

		FriendRequest.sprite = (Storage.Instance.Settings.FriendRequestNotificationsEnabled ? ToggleOnIcon : ToggleOffIcon);
		GameInvite.sprite = (Storage.Instance.Settings.GameInviteNotificationsEnabled ? ToggleOnIcon : ToggleOffIcon);
		DropdownDuringGameplay.sprite = (Storage.Instance.Settings.DropdownDuringGameplay ? ToggleOnIcon : ToggleOffIcon);
		ArenaOpening.sprite = (Storage.Instance.Settings.ArenaNotificationsEnabled ? ToggleOnIcon : ToggleOffIcon);
		ClanMOTD.sprite = (Storage.Instance.Settings.ClanMOTD ? ToggleOnIcon : ToggleOffIcon);
		Quests.sprite = (Storage.Instance.Settings.DailyChallengeNotificationsEnabled ? ToggleOnIcon : ToggleOffIcon);
		GeneralUpates.sprite = (Storage.Instance.Settings.NotificationsEnabled ? ToggleOnIcon : ToggleOffIcon);

		Chat.sprite = (Storage.Instance.Settings.ChatEnabled ? ToggleOnIcon : ToggleOffIcon);
	}

	/// <summary>
	/// A successful name change uses up the free change, closes the popup and redraws the name.
	/// Other response types are ignored here, and the base method is not called.
	/// </summary>
	public override void SuccessCallback(Response response)
	{
		if (response is ChangeUsernameResponse)
		{
			Storage.Instance.PlayerAccount.HaveFreeNameChange = false;
			ChangeNamePopup.SetActive(false);
			SetPlayerName();
		}
	}

	/// <summary>
	/// The base handling runs first, and a name-change error is then also shown inside the popup.
	/// </summary>
	public override void ErrorCallback(Response response)
	{
		base.ErrorCallback(response);

		if (response is ChangeUsernameResponse)
		{
			_changeNameScript.SetServerErrorFeedback(response);
		}
	}
}
}
