/*
 * Drives the main menu scene. Awake registers the object as the static instance and fills the
 * badge count table. Start reports presence to the social and party servers and may send the
 * player to the prestige, purchase-recovery, onboarding or push-invite flows. Each frame it
 * refreshes both play buttons once a minute and carries out a pending shop jump. SuccessCallback
 * reacts to server responses by type, then refreshes friend and chat badges for every response.
 * The play button checks the connection, party role, 2v2 clan rules and member readiness before
 * sending a game-server request, at most once per second.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.ads;
using com.syvefen.fra.config;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gameServices;
using com.syvefen.fra.globals;
using com.syvefen.fra.model;
using com.syvefen.fra.network;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.arena;
using com.syvefen.fra.network.message.challenge;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.network.message.dev;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes.shop;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PlayerState = com.syvefen.fra.model.PlayerState;

namespace com.syvefen.fra.scenes {
	/// <summary>
	/// Most state lives in Storage.Instance and in static fields, so values such as the one-minute
	/// refresh stamp and the shop jump flag persist when the scene is reloaded.
	/// </summary>
	public class MainMenu : BaseScene
	{
		public ArenaButtonHandler ArenaButtonHandler;
		public PlayButtonHandler PlayButtonHandler;
		public MainMenuPlayerAreaHandler PlayerAreaHandler;
		public List<SpineSetupController> Avatars = new List<SpineSetupController>();

		/// <summary>
		/// Canvas groups rather than GameObjects, so SetUpBonusButtons can hide or show them with
		/// ToggleCanvasGroup without deactivating them.
		/// </summary>
		public CanvasGroup BonusXpButton;
		public CanvasGroup BonusGemButton;

		public DailyChallenge DailyChallengeController;
		public Image DailyChallengeNotificationButton;
		public UnityEngine.Sprite DailyChallengeNotificationEnabled;
		public UnityEngine.Sprite DailyChallengeNotificationDisabled;
		public Text DailyChallengeNotificationText;

		public Transform AnchorTransform;

		public GameObject AchievementButton;

		public GameObject NewsButton;

		public GameObject SkipOnboardingButton;

		public Text NumSpins;

		public Text FriendCounter;

		public PlayerInfoHandler PlayerInfoHandler;

		public CanvasGroup ChatButtonCanvasGroup;
		public GameObject FriendButton;

		/// <summary>
		/// Time of the last play-button refresh. Update compares against it to refresh once a
		/// minute. Starting at DateTime.MinValue makes the first comparison exceed a minute unless
		/// a refresh has already stamped it.
		/// </summary>
		private static DateTime _lastTimeUpdatedText = DateTime.MinValue;
		/// <summary>
		/// Set in Awake and cleared in OnDestroy, so Instance() returns null while no menu scene is
		/// alive.
		/// </summary>
		private static MainMenu _instance = null;

		public UnityEngine.AudioSource SoundSwipe;

		/// <summary>
		/// Set from outside this class. UpdateGoto reads it every frame and clears it only after
		/// the scroll anchor at position 1.0 exists, so the jump is retried until then.
		/// </summary>
		public static bool GoToShop
		{
			get; internal set;
		}

		public static bool InstantLoadShop
		{
			get; internal set;
		}

		// This is a big ugly hack, but because the shop scene was added after initial launch we need to be able to determine if all
		// of the stuff got loaded or not.
		public static bool AllMainSceneLoaded { get; set; }

		/// <summary>
		/// Resets AllMainSceneLoaded and registers the static instance before the base Awake runs.
		/// The badge table must be filled here, before Start calls CheckForNotification, because
		/// UpdateNotifcations reads its keys directly.
		/// </summary>
		protected override void Awake()
		{
			AllMainSceneLoaded = false;

			_instance = this;

			base.Awake();
			this.SetDailyChallengeChallengeButtonState();

			this.LoadNotifications();
		}

		protected override void Start()
		{
			this.StartMenuBar();

			GamePlayCamera.IsInGame(false);
			// The sky colour (89, 193, 255) is written as channels divided by 255 to get Unity's 0
			// to 1 range.
			Camera.main.backgroundColor = new Color(89/255.0f, 193 / 255.0f, 1);

			base.Start();

			this.UpdateBothPlayButtons();

			// The flag is cleared right after the prestige scene is requested, so the offer
			// appears on only one menu entry.
			if (Storage.Instance.PlayerAccount.ShowPrestigeOffer)
			{
				ChangeScene.LoadScene(ChangeScene.LoadableScene.prestige, true);
				Storage.Instance.PlayerAccount.ShowPrestigeOffer = false;
			}

			// The social server is told whether the player is in a party before the party bubble
			// state is set to ONLINE.
			if (PartyModule.Instance.InParty())
			{
				SocialServer.Instance.SendPlayerStateRequest(PlayerState.InFriendParty);
				PartyModule.Instance.OnReturnToMainMenuWithParty();
			} else
			{
				SocialServer.Instance.SendPlayerStateRequest(PlayerState.Online);
			}

			PartyModule.Instance.PlayerChangedBubbleState(com.syvefen.fra.network.partyserver.PlayerState.ONLINE);

			this.CheckClickedNotification();

			// Pending store receipts take the player to the recovery scene before any other menu
			// flow.
			if (Storage.Instance.InAppPurchaseRecovery.HasPendingReceipts())
			{
				ChangeScene.LoadScene(ChangeScene.LoadableScene.RecoverIap);
			}

			this.CheckForOnboardingSetName();
			this.CheckForOnboardingFriendInfo();

			// In bot mode the play button is pressed automatically after two seconds. Invoke looks
			// the method up by its name string, so renaming OnPlayButtonPressed would silently
			// stop this.
			if (ApplicationConfig.Instance.Bot)
			{
				this.Invoke("OnPlayButtonPressed", 2);
			}

			this.CheckForNotification();

			// The kick notice is shown from the locally stored message. The server is then asked
			// to clear its kick state, and the local copy is set to null, so the notice is not
			// shown again on the next start.
			if (Storage.Instance.PlayerAccount.KickedWhileOffline())
			{
				ClanMessageResponse.CreateWasKickedMessageAndResetAccount(Storage.Instance.PlayerAccount.KickedMessage.Player.Username);
				SocialServer.Instance.SendRequest(new Request(FraRequestTypes.Normal.ClearClanKickState));
				Storage.Instance.PlayerAccount.KickedMessage = null;
			}
		}

		/// <summary>
		/// Builds every menu-bar badge once on scene start. The chat button is hidden when chat is
		/// turned off in settings.
		/// </summary>
		private void StartMenuBar()
		{
			this.UpdateFriendCounter();
			this.CreateFriendButtonNotification();
			this.CreateChatNotification();
			this.CreateShopNotification();
			this.CreateClanNotification();
			this.CreateNewsNotification();
			this.CreatePlayerIconNotification();
			if (!Storage.Instance.Settings.ChatEnabled)
			{
				ChatButtonCanvasGroup.ToggleCanvasGroup(false);
			}
		}

		/// <summary>
		/// Counts online friends, then adds online clan members who are not friends. A clan member
		/// is also skipped when GetFriendForId finds them, so no player is counted twice. Example:
		/// 3 online friends and 2 online clan members, one of whom GetFriendForId finds, gives 4.
		/// </summary>
		public void UpdateFriendCounter()
		{
			int friendCount = 0;
			if (null != Storage.Instance.FriendsState)
			{
				List<Friend> friends = Storage.Instance.FriendsState.FriendsFromAuthentication;

				for (int i = 0, len = friends.Count; i < len; ++i)
				{
					Friend friend = friends[i];
					if (PlayerState.Offline != friend.State)
					{
						friendCount++;
					}
				}
			}

			// Clan members are added only when both the account and the friends state exist,
			// because the duplicate check needs FriendsState.
			if (null != Storage.Instance.PlayerAccount && null != Storage.Instance.FriendsState)
			{
				List<Friend> clanMembers = Storage.Instance.PlayerAccount.GetClanMembersNotFriends();
				if (null != clanMembers)
				{
					for (int i = 0, len = clanMembers.Count; i < len; ++i)
					{
						Friend clanMember = clanMembers[i];
						if (PlayerState.Offline != clanMember.State)
						{
							if (null == Storage.Instance.FriendsState.GetFriendForId(clanMember.PlayerId, false))
							{
								++friendCount;
							}
						}
					}
				}
			}

			FriendCounter.text = friendCount.ToString();
		}

		/// <summary>
		/// The badge shows the friend notifications above the baseline saved in PlayerPrefs,
		/// floored at 0, plus pending party invites. Example: 5 notifications with a saved baseline
		/// of 7 and 2 invites gives 0 + 2 = 2.
		/// </summary>
		public void CreateFriendButtonNotification()
		{
			if (this.FriendButton)
			{
				FriendsState.RecalculateFriendNotifications();
				int friendNotifications = (FriendsState.FriendNotifications - PlayerPrefs.GetInt("FriendsState.FriendNotifications", 0));
				int invites = Storage.Instance.FriendsState.GetPartyInvites().Count;
				NotificationManager.CreateRedNotification("Friends", this.FriendButton.transform, Mathf.Max(0, friendNotifications) + invites);
			}
		}

		/// <summary>
		/// Sums unread party chat and unread clan chat, counting each only while the player is in a
		/// party or clan. The chat button is looked up by its hierarchy path, so the badge is
		/// silently skipped if that path changes.
		/// </summary>
		public void CreateChatNotification()
		{
			int chatUnReadCount = 0;
			if (PartyModule.Instance.InParty())
			{
				chatUnReadCount += PartyModule.Instance.GetUnreadChatMessagesCount();
			}
			if (Storage.Instance.PlayerAccount.IsInClan())
			{
				chatUnReadCount += Storage.Instance.PlayerAccount.GetUnreadChatMessageCount();
			}

			GameObject go = GameObject.Find("Canvas/Anchor/ChatButton");
			if (go)
			{
				NotificationManager.CreateRedNotification("Chat", go.transform, chatUnReadCount);
			}
		}

		/// <summary>
		/// When the news feed is hidden, the button is deactivated and its badge destroyed.
		/// Otherwise the unread count is shown with an offset of -80 on x.
		/// </summary>
		public void CreateNewsNotification()
		{
			if (Storage.Instance.Settings.HideNewsFeed)
			{
				NewsButton.SetActive(false);
				NotificationManager.DestroyNotification("News");
			} else
			{
				NewsButton.SetActive(true);
				int unReadCount = Storage.Instance.PlayerAccount.UnreadNewsItems;
				NotificationManager.CreateGreenNotification("News", NewsButton.transform, unReadCount, null, new Vector3(-80, 0, 0));
			}
		}

		public void OnPressNewsButton()
		{
			SocialServer.Instance.SendRequest(new Request(FraRequestTypes.Normal.SetNewsTimestamp));
		}

		/// <summary>
		/// The clan badge is a flag, not a count. It shows 1 whenever the clan has a challenge tier
		/// above 0 waiting to be claimed.
		/// </summary>
		public void CreateClanNotification()
		{
			int unreadQuestRewards = 0;
			PlayerAccount account = Storage.Instance.PlayerAccount;
			if (account.IsInClan() && (null != account.ClanDetails) && (0 < account.ClanDetails.ClanChallengeTierToClaim))
			{
				unreadQuestRewards = 1;
			}

			GameObject clanButton = GameObject.Find("Canvas/Anchor/NavbarMid/ClanButton");
			if (clanButton)
			{
				NotificationManager.CreateGreenNotification("Clan", clanButton.transform, unreadQuestRewards, null, new Vector3(-130, 0.0f, 0));
			}
		}

		/// <summary>
		/// If the portrait button cannot be found by path, any old badge is destroyed so it does
		/// not stay on a missing target.
		/// </summary>
		public void CreatePlayerIconNotification()
		{
			int unseenPlayerIconCount = Storage.Instance.PlayerAccount.GetUnseenPlayerIconCount();
			GameObject playerIconButton = GameObject.Find("Canvas/Anchor/InfoBar/PlayerInfo/PortraitButton");
			if (playerIconButton)
			{
				NotificationManager.CreateGreenNotification("PlayerIcon", playerIconButton.transform, unseenPlayerIconCount, null, new Vector3(-105, -18, 0));
			} else
			{
				NotificationManager.DestroyNotification("PlayerIcon");
			}
		}

		public void CreateShopNotification()
		{
			// Any existing shop navbar badge is removed before a new one can be created.
			NotificationManager.DestroyNotification("ShopNavbar");

			int newItems = 0;
			if (newItems > 0)
			{
				GameObject shopButton = GameObject.Find("Canvas/Anchor/NavbarMid/ShopButton");
				if (shopButton)
				{
					NotificationManager.CreateGreenNotification("ShopNavbar", shopButton.transform, newItems, null, new Vector3(0, 0));
				}
			}
		}

		public void ShowFriendsOverlay()
		{
			ChangeScene.LoadScene(ChangeScene.LoadableScene.Friends, additive: true, backCounts: true);
		}

		public void ShowChatOverlay()
		{
			ChangeScene.LoadScene(ChangeScene.LoadableScene.Chat, additive: true, backCounts: true);
		}

		/// <summary>
		/// Opens the name-entry scene only while onboarding is waiting for a name that has not yet
		/// been set. A null onboarding state skips this.
		/// </summary>
		private void CheckForOnboardingSetName()
		{
			if (null != Storage.Instance.OnboardingState && 
				Storage.Instance.OnboardingState.GetCurrentOnboardingState() == OnboardingState.WaitingForName &&
				!Storage.Instance.OnboardingState.HasSatName)
			{
				ChangeScene.LoadScene(ChangeScene.LoadableScene.createUser, true);
			}
		}

		private void CheckForOnboardingFriendInfo()
		{
			// The flag is cleared before the overlay is created, so the friend hint shows only
			// once. The overlay allows presses only on the friend button, so FriendButton must
			// have a Button component.
			if (Storage.Instance.PlayerAccount.ShowExtraFriendInfo)
			{
				Storage.Instance.PlayerAccount.ShowExtraFriendInfo = false;
				ForceClickOverlay.CreateOverlay(new OverlayParameters() 
				{
					HelperText = "You can play with friends!\nClick here to find them.",
					AvatarOffset = 200,
					HelperClickPosition = new Vector3(150, 78),
					ButtonToAllowPressesOn = FriendButton.GetComponent<Button>()
				});
			}
		}

		/// <summary>
		/// Handles a party invite stored when the player opened a push notification. It is cleared
		/// first so it is handled once. It is acted on only when the player is not already in a
		/// party.
		/// </summary>
		private void CheckClickedNotification()
		{
			if (null != Storage.Instance.ClickedNotification)
			{
				ReceivePartyInviteResponse invite = Storage.Instance.ClickedNotification;
				Storage.Instance.ClickedNotification = null;

				if (!PartyModule.Instance.InParty())
				{
					Loggers.Party.Info("Joined party because of clicked push notification.");
					// Other game invites from the same player are dropped, and any current party
					// is left before joining the invite's server and party.
					Storage.Instance.FriendsState.RemoveAllGameInvitesFrom(invite.playerId);
					PartyModule.Instance.LeaveParty();
					PartyModule.Instance.JoinParty(invite.serverAddress, invite.partyId);
				}
			}
		}

		/// <summary>
		/// Unity calls this with false when the app resumes. Daily challenges are refreshed only
		/// when there is no onboarding state or onboarding is completed.
		/// </summary>
		void OnApplicationPause(Boolean applicationIsPaused)
		{
			if (!applicationIsPaused)
			{
				// The app was just resumed... we probably were clicked from a push notification.
				CheckClickedNotification();
				if (null == Storage.Instance.OnboardingState || Storage.Instance.OnboardingState.GetCurrentOnboardingState() == OnboardingState.Completed)
				{
					this.DailyChallengeController.RefreshDailyChallenges();
				}
			}
		}

		/// <summary>
		/// The spin counter's parent object is shown only when the player has at least one spin.
		/// The text is updated in either case.
		/// </summary>
		void RefreshSpins()
		{
			int spins = Storage.Instance.PlayerAccount.Spins;
			this.NumSpins.gameObject.transform.parent.gameObject.SetActive(spins > 0);

			this.NumSpins.text = spins.ToString();
		}

		/// <summary>
		/// Runs each time the menu becomes the active scene. It rebuilds bonus buttons, spins,
		/// avatars and XP boosters, and rolls the consecutive-login day forward if the reset time
		/// has passed.
		/// </summary>
		public override void OnEnterScene()
		{
			base.OnEnterScene();
			this.SetUpBonusButtons();
			this.RefreshSpins();
			this.UpdateAvatar();

			RefreshConsecutiveLogin();

			if (this.PlayerInfoHandler != null)
			{
				this.PlayerInfoHandler.SetUpAndSortXpBoosters();
			}
		}

		private void UpdateAvatar()
		{
			this.PlayerAreaHandler.UpdatePlayers();
		}

		public void UpdateBothPlayButtons()
		{
			this.UpdateArenaButton();
			this.UpdatePlayButton();
		}

		/// <summary>
		/// Stamping the time here means any call to UpdateBothPlayButtons also restarts the
		/// one-minute timer in Update.
		/// </summary>
		private void UpdateArenaButton()
		{
			_lastTimeUpdatedText = DateTime.UtcNow;
			this.ArenaButtonHandler.OnUpdate();
		}

		private void UpdatePlayButton()
		{
			this.PlayButtonHandler.OnUpdate();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_instance = null;
		}

		/// <summary>
		/// Returns null when no menu is loaded, so callers must check before use.
		/// </summary>
		public static MainMenu Instance()
		{
			return _instance;
		}

		public static void PlaySwipe()
		{
			// Unity's bool conversion treats a destroyed instance or source as false, so this is a
			// no-op outside the menu.
			if (_instance && _instance.SoundSwipe && _instance.SoundSwipe.enabled)
			{
				_instance.SoundSwipe.Play();
			}
		}

		/// <summary>
		/// Two parts run every frame: the shop jump check and the achievement button check. The
		/// play buttons and spins refresh only when more than a minute has passed since the last
		/// stamp.
		/// </summary>
		public void Update()
		{
			DateTime currentTime = DateTime.UtcNow;

			if ((currentTime - _lastTimeUpdatedText).TotalMinutes > 1)
			{
				// refresh arena three lights once every minute
				_lastTimeUpdatedText = currentTime;
				this.UpdateBothPlayButtons();
				this.RefreshSpins();
			}

			this.UpdateGoto();
			this.CheckAchivementButtonState();
		}

		private void CheckAchivementButtonState()
		{
			GameService service = GameServicesSingleton.Get().Service();
			// Achievements are offered only on Android or iOS and only while the game service
			// reports itself valid.
			bool isValid = service.IsValid() && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer);

			bool activeSelf = AchievementButton.activeSelf;
			// SetActive is called only when the state differs, to avoid touching the object every
			// frame.
			if (isValid != activeSelf)
			{
				AchievementButton.SetActive(isValid);
			}
		}

		/// <summary>
		/// Scrolls the menu to the shop end (1.0). The flag is cleared only once the anchor there
		/// exists, so that anchor receives OnEnterScene once.
		/// </summary>
		private void UpdateGoto()
		{
			if (GoToShop)
			{
				SceneController.Instance.SetScrollRectScroll(1.0f, true);

				ScrollAnchor anchor = ScrollAnchor.GetAnchor(1.0f);
				if (anchor)
				{
					MainMenu.GoToShop = false;
					anchor.OnEnterScene();
				}
			}
		}

		/// <summary>
		/// Does nothing without a current consecutive-login entry. When the reset time has passed,
		/// the streak grows only if the reward was claimed and the menu is opened within one day
		/// after the reset. A fresh entry then replaces the old one.
		/// </summary>
		public void RefreshConsecutiveLogin()
		{
			PlayerAccount account = Storage.Instance.PlayerAccount;
			ConsecutiveLogin consecutiveLogin = account.CurrentConsecutiveLogin;

			if (null == consecutiveLogin)
			{
				return;
			}

			DateTime utcNow = DateTime.UtcNow;
			DateTime resetTime = account.NextConsecutiveLoginUnlockAt;
			// The next unlock moves forward in whole days from the old reset time, to the first
			// one after now. Say the reset was Monday 08:00 and the menu opens Wednesday 10:00.
			// The next unlock becomes Thursday 08:00, and the count is set to 0 because a day
			// was missed.
			if (utcNow > resetTime)
			{
				if (null != account.CurrentConsecutiveLogin && 1 == account.CurrentConsecutiveLogin.Claimed && utcNow <= resetTime.AddDays(1))
				{
					// only increment if we claimed our reward... So it doesn't increment because we missed the C. Login reward
					account.ConsecutiveLoginCount++;
				} else
				{
					account.ConsecutiveLoginCount = 0;
				}

				account.CurrentConsecutiveLogin = new ConsecutiveLogin();
				// Example: reset Monday 08:00, now Monday 20:00 with the reward claimed. The count
				// goes up, and floor(0.5)+1 = 1 day puts the next unlock at Tuesday 08:00.
				account.NextConsecutiveLoginUnlockAt = resetTime.AddDays(Math.Floor((utcNow - resetTime).TotalDays) + 1);
			}
		}

		private bool AnyGemVideosLeft()
		{
			DailyRewards dailyRewards = Storage.Instance.PlayerAccount.RemainingDailyRewards;
			if (dailyRewards.RemainingDailyGemVideos > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Both buttons are hidden first, so at most one is shown. Neither is shown below level 5
		/// or when ads are suppressed.
		/// </summary>
		private void SetUpBonusButtons()
		{
			BonusXpButton.ToggleCanvasGroup(false);
			BonusGemButton.ToggleCanvasGroup(false);

			if (!Storage.Instance.PlayerAccount.IsLevelOrAboveCheckPrestige(5))
			{
				return;
			}

			if (AdInterface.Instance.ShouldNotShowAdButton())
			{
				return;
			}

			// While an XP bonus is running, the gem video button may replace it, but only with
			// videos left and at level 7 or above. Example: level 6 with XP time left shows
			// neither button. Any level from 5 with no XP time shows the XP button.
			if (Storage.Instance.PlayerAccount.BonusXpTimeLeft > 0)
			{
				if (this.AnyGemVideosLeft() && Storage.Instance.PlayerAccount.IsLevelOrAboveCheckPrestige(7))
				{
					BonusGemButton.ToggleCanvasGroup(true);
				}
			} else
			{
				BonusXpButton.ToggleCanvasGroup(true);
			}
		}

		/// <summary>
		/// Returns true after showing the dialog, so callers can stop at once.
		/// </summary>
		public static bool ShowDisconnectAlert()
		{
			if (!SocialServer.Instance.IsConnected())
			{
				ModalDialogue.CreateForceYes("Disconnected", "Please try again later.");
				return true;
			}
			return false;
		}

		/// <summary>
		/// Solo players build a request from the chosen mode. A party member who is not the leader
		/// only gets a notice. The leader validates the party, tells the party server to start
		/// finding a game, and builds the request with the party size.
		/// </summary>
		public void OnPlayButtonPressed()
		{
			if (ShowDisconnectAlert())
			{
				return;
			}

			GetGameServerRequest getGameServerRequest;

			PartyModule partyInstance = PartyModule.Instance;

			bool inParty = partyInstance.InParty();
			bool isPartyLeader = partyInstance.IsPartyLeader();
			if (inParty)
			{
				if (isPartyLeader)
				{
					// The leader cancels any arena state and pushes the current game mode to the
					// party before validating it.
					PartyModule.Instance.CancelArena();

					GameMode partyGameMode = Storage.Instance.GameStateData.Settings.CurrentGameMode;
					PartyModule.Instance.SetGameMode(partyGameMode);

					bool twoVsTwo = partyGameMode == GameMode.TwoVersusTwo;
					bool twotwoPossible = partyInstance.GetParty().Count() == 2;
					bool inClan = Storage.Instance.PlayerAccount.IsInClan();

					List<PlayerLobbyState> players = partyInstance.GetParty().Players();

					// Clan Battle needs exactly 2 party members, and the other member, not the
					// player, must be in the player's clan member list. A null clan list counts as
					// not in a clan.
					if (twoVsTwo && inClan && twotwoPossible)
					{
						List<Friend> clanMembers = Storage.Instance.PlayerAccount.GetClanMembers();
						if (null == clanMembers)
						{
							inClan = false;
						} else
						{
							bool anyClanMembers = false;
							for (int i = 0; i < players.Count; ++i)
							{
								PlayerLobbyState lobbyState = players[i];
								if (lobbyState.playerId.Equals(Storage.Instance.PlayerAccount.PlayerId))
								{
									continue;
								}

								for (int j = 0; j < clanMembers.Count; ++j)
								{
									if (clanMembers[j].PlayerId.Equals(lobbyState.playerId))
									{
										anyClanMembers = true;
										break;
									}
								}
								if (anyClanMembers)
								{
									break;
								}
							}

							inClan = anyClanMembers;
						}
					}

					if (twoVsTwo)
					{
						if (!twotwoPossible || !inClan)
						{
							ModalDialogue.CreateForceYes("Clan Battle", "Clan Battles requires a group of 2 players from the same clan");
							return;
						}
					}

					bool anyPlayerNotReady = false;
					bool anyPlayerInShop = false;
					// A member in a game blocks the start at once. A member in the shop only asks
					// for confirmation, and the scan continues in case a later member is in a
					// game.
					for (int i = 0; i < players.Count; ++i)
					{
						com.syvefen.fra.network.partyserver.PlayerState state = players[i].state;
						if (state == com.syvefen.fra.network.partyserver.PlayerState.IN_GAME)
						{
							anyPlayerNotReady = true;
							break;
						}
						if (state == com.syvefen.fra.network.partyserver.PlayerState.IN_STORE)
						{
							anyPlayerInShop = true;
						}
					}

					if (anyPlayerNotReady)
					{
						ModalDialogue.CreateForceYes("WAIT", "EVERYONE IS NOT READY TO START, TRY AGAIN WHEN EVERYONE IS READY");
						return;
					}
					else if (anyPlayerInShop)
					{
						// The confirmed start sends the FIND_GAME state and the request directly,
						// so it skips the one-second throttle and the finding-game check below.
						ModalDialogue.Create("WAIT?", "SOMEONE IS IN SHOP, START ANYWAY?", delegate () {
							getGameServerRequest = new GetGameServerRequest(partyGameMode);
							PartyServerMessage requestStartMessage = new PartyServerMessage();
							requestStartMessage.type = MessageType.SET_PREGAME_STATE;
							requestStartMessage.setPregameStateMessage = new SetPregameStateMessage();
							requestStartMessage.setPregameStateMessage.pregameState = SetPregameStateMessage.PregameState.FIND_GAME;
							partyInstance.Send(requestStartMessage);
							getGameServerRequest.PartyMembers = partyInstance.GetParty().Count();
							SocialServer.Instance.SendRequest(getGameServerRequest);
							ChangeScene.LoadScene(ChangeScene.LoadableScene.findingGame);
						});
						return;
					}

					// The FIND_GAME pregame message goes out here, before the throttle check, so
					// only the game-server request and the scene change are throttled.
					getGameServerRequest = new GetGameServerRequest(partyGameMode);
					PartyServerMessage requestStartMessage2 = new PartyServerMessage();
					requestStartMessage2.type = MessageType.SET_PREGAME_STATE;
					requestStartMessage2.setPregameStateMessage = new SetPregameStateMessage();
					requestStartMessage2.setPregameStateMessage.pregameState = SetPregameStateMessage.PregameState.FIND_GAME;
					partyInstance.Send(requestStartMessage2);
					getGameServerRequest.PartyMembers = partyInstance.GetParty().Count();
				} else
				{
					this.OnPartyMemberPlayButtonPressed();
					return;
				}
			} else
			{
				GameMode gameMode = Storage.Instance.GameStateData.Settings.CurrentGameMode;
				// Solo play allows only quick play and Custom. Every other mode,
				// including 2v2, needs a party and is rejected.
				if (gameMode == GameMode.QuickPlay)
				{
					getGameServerRequest = GetGameServerRequest.RequestQuickPlayGame();
				}
				else if (gameMode == GameMode.Custom)
				{
					getGameServerRequest = new GetGameServerRequest(gameMode);
				} else
				{
					ModalDialogue.CreateForceYes("Clan Battle", "Clan Battles requires a group of 2 players from the same clan");
					return;
				}
			}

			// Requests are sent only when more than one second has passed since the last accepted
			// click and the finding-game scene is not already loaded.
			if (DateTime.UtcNow > Storage.Instance.PlayerAccount.LastStartGameClickTime.AddSeconds(1) && !SceneIsLoaded.FindingGame())
			{
				// only send updating once every second, so the button can't be spammed.
				Storage.Instance.PlayerAccount.LastStartGameClickTime = DateTime.UtcNow;
				SocialServer.Instance.SendRequest(getGameServerRequest);
				ChangeScene.LoadScene(ChangeScene.LoadableScene.findingGame);
			}
		}

		public void OnPartyMemberPlayButtonPressed()
		{
			ModalDialogue.CreateForceYes("Wait for leader to start", "Party leader starts the game");
		}

		/// <summary>
		/// Custom settings open for solo players and party leaders. Other party members get a
		/// notice.
		/// </summary>
		public void OnSettingsButtonPressed()
		{
			PartyModule partyInstance = PartyModule.Instance;

			bool inParty = partyInstance.InParty();
			bool isPartyLeader = partyInstance.IsPartyLeader();
			if (inParty)
			{
				if (isPartyLeader)
				{
					ChangeScene.LoadScene(ChangeScene.LoadableScene.customGameSettings, additive: true, backCounts: true);
				} else
				{
					ModalDialogue.CreateForceYes(string.Empty, "Only Party Leader can change game settings");
				}
			} else
			{
				ChangeScene.LoadScene(ChangeScene.LoadableScene.customGameSettings, additive: true, backCounts: true);
			}
		}

		/// <summary>
		/// The claim request is handed to the ad interface together with the gem reward type,
		/// rather than sent here.
		/// </summary>
		public void OnBonusGemButtonPressed()
		{
			if (ShowDisconnectAlert())
			{
				return;
			}

			Request claimReward = ClaimDailyRewardRequest.CreateClaimReward(RewardType.GemVideo);
			AdInterface.Instance.ShowVideo(claimReward, RewardType.GemVideo);
		}

		public void OnBonusExpButtonPressed()
		{
			if (ShowDisconnectAlert())
			{
				return;
			}
			Request claimReward = new ClaimXpBonusVideoRequest();
			AdInterface.Instance.ShowVideo(claimReward, "XpBonusVideo");
		}

		/// <summary>
		/// Flips the stored setting, then redraws the button sprite and text to match.
		/// </summary>
		public void ToggleNotificationsForNewDailyChallengesReady()
		{
			bool currentState = Storage.Instance.Settings.DailyChallengeNotificationsEnabled;
			Storage.Instance.Settings.DailyChallengeNotificationsEnabled = !currentState;

			this.SetDailyChallengeChallengeButtonState();
		}

		private void SetDailyChallengeChallengeButtonState()
		{
			bool currentState = Storage.Instance.Settings.DailyChallengeNotificationsEnabled;
			if (currentState)
			{
				this.DailyChallengeNotificationButton.sprite = this.DailyChallengeNotificationEnabled;
				this.DailyChallengeNotificationText.text = "TELL ME WHEN QUESTS ARE READY!";
			} else
			{
				this.DailyChallengeNotificationButton.sprite = this.DailyChallengeNotificationDisabled;
				this.DailyChallengeNotificationText.text = "DON'T TELL ME ABOUT NEW QUESTS!";
			}
		}

		public void OnPressAchievements()
		{
			SocialServer.Instance.SendRequest(new GetAchievementsRequest());
		}

		/// <summary>
		/// Two independent else-if chains handle responses by type, after a separate spin check.
		/// The friend counter, friend badge, chat badge and XP boosters are then refreshed for
		/// every response, whatever its type.
		/// </summary>
		public override void SuccessCallback(Response response)
		{
			if (response is UseSpinResponse)
			{
				RefreshSpins();
			}

			if (response is PurchaseItemResponse)
			{
				// A purchase is followed by a heartbeat request to the social server.
				SocialServer.Instance.SendRequest(new HeartbeatRequest());
			}
			else if (response is ClaimXpBonusVideoResponse)
			{
				SetUpBonusButtons();
			}
			else if (response is ClaimDailyRewardResponse)
			{
				ClaimDailyRewardResponse claimResponse = (ClaimDailyRewardResponse)response;
				if (claimResponse.RewardTypeClaimed == RewardType.GemVideo)
				{
					this.SetUpBonusButtons();

					// Coins fly from the gem button to the gem currency element's target position,
					// using the hard currency amount the server returned.
					GameObject currency = PlayerAccount.GetCurrencyElement(Product.ECurrency.GEMS);
					ScrollElement currencyEl = currency.GetComponent<ScrollElement>();

					CurrencyJuiceAnimation.CreateCoinAnimation(this.AnchorTransform, this.BonusGemButton.transform.position, currencyEl.TargetPosition(), claimResponse.RewardValue.HardCurrencyReward, Product.ECurrency.GEMS);
				}
			}
			else if (response is GetDailyChallengesResponse)
			{
				this.DailyChallengeController.RefreshDailyChallenges();
			}
			else if (response is ClaimDailyChallengeResponse)
			{
				ClaimDailyChallengeResponse responseCast = (ClaimDailyChallengeResponse)response;
				this.DailyChallengeController.ReceiveClaimDailyChallenges(responseCast.SlotClaimed, responseCast.Rewards);
			}
			else if (response is ClaimOnboardingChallengeResponse)
			{
				ClaimOnboardingChallengeResponse responseCast = (ClaimOnboardingChallengeResponse)response;

				// Every onboarding challenge object in the scene receives the claim, and each
				// receives the same challenge id and rewards.
				OnboardingDailyChallenge[] objects = GameObject.FindObjectsOfType<OnboardingDailyChallenge>();
				foreach(OnboardingDailyChallenge obj in objects)
				{
					obj.ReceiveClaimDailyChallenges(responseCast.ChallengeId, responseCast.Rewards);
				}
			}

			if (response is ClaimConsecutiveLoginResponse)
			{
				// The login state is rolled forward before the challenges are refreshed, so they
				// are drawn with the new day.
				this.RefreshConsecutiveLogin();
				this.DailyChallengeController.RefreshDailyChallenges();
			}
			else if (response is TossDailyChallengeResponse)
			{
				this.DailyChallengeController.RefreshDailyChallenges();
			}
			else if (response is ClaimArenaRunResponse)
			{
				// This is there because we need to update the timer for the Arena after watching an add... otherwise it requests a new ad immediately.
				_lastTimeUpdatedText = DateTime.UtcNow;

				this.UpdateBothPlayButtons();
			}
			else if (response is AuthenticationResponse)
			{
				_lastTimeUpdatedText = DateTime.UtcNow;
				this.UpdateBothPlayButtons();
			}
			else if (response is NewOnboardingStateResponse)
			{
				_lastTimeUpdatedText = DateTime.UtcNow;
				this.UpdateBothPlayButtons();
			}
			else if (response is PayForArenaRunResponse)
			{
				_lastTimeUpdatedText = DateTime.UtcNow;
				this.UpdateBothPlayButtons();
			}
			else if (response is SkipOnboardingResponse)
			{
				if (PlayerInfoHandler.Instance != null)
				{
					PlayerInfoHandler.Instance.Refresh();
				}
			}
			
			this.UpdateFriendCounter();
			this.CreateFriendButtonNotification();
			this.CreateChatNotification();

			if (this.PlayerInfoHandler != null)
			{
				this.PlayerInfoHandler.SetUpAndSortXpBoosters();
			}
		}

		/// <summary>
		/// Badge counts by notification type. The keys are added once in LoadNotifications, and
		/// UpdateNotifcations and GetNumNotifications index it directly.
		/// </summary>
		private Dictionary<NotificationIcon.ENotificationType, int> _notifications = new Dictionary<NotificationIcon.ENotificationType, int>();
		/// <summary>
		/// Set to true here when a golden shop item on sale differs from the last featured one.
		/// </summary>
		public static bool GoldenNotification = false;

		/// <summary>
		/// Stores each shop category's count and sums them for the menu-bar badge. nNotifsOut is
		/// passed to every collector but is not read here.
		/// </summary>
		public void CheckForNotification()
		{
			int nNotifications = 0;

			int nNotifsOut = 0;

			nNotifications += Notification(NotificationIcon.ENotificationType.SHOP_POWERUPS, ShopOverlay.CollectNotifications(NotificationIcon.ENotificationType.SHOP_POWERUPS, ref nNotifsOut));
			nNotifications += Notification(NotificationIcon.ENotificationType.SHOP_OTHER, ShopOverlay.CollectNotifications(NotificationIcon.ENotificationType.SHOP_OTHER, ref nNotifsOut));
			nNotifications += Notification(NotificationIcon.ENotificationType.SHOP_SKINS, ShopOverlay.CollectNotifications(NotificationIcon.ENotificationType.SHOP_SKINS, ref nNotifsOut));
			nNotifications += Notification(NotificationIcon.ENotificationType.SHOP_CLOTHING, ShopOverlay.CollectNotifications(NotificationIcon.ENotificationType.SHOP_CLOTHING, ref nNotifsOut));
			nNotifications += Notification(NotificationIcon.ENotificationType.SHOP_ANIMALS, ShopOverlay.CollectNotifications(NotificationIcon.ENotificationType.SHOP_ANIMALS, ref nNotifsOut));

			int nFeaturedGolden = PlayerPrefs.GetInt("lastgoldenfeatured", -1);
			int nItemOnSale = ShopOverlay.GoldenItemOnSale();

			// -1 means no golden item is on sale. It is also the PlayerPrefs default when nothing
			// was featured yet. A sale item that differs from the saved one adds one to the total.
			if (nItemOnSale != -1 && nItemOnSale != nFeaturedGolden)
			{
				GoldenNotification = true;
				nNotifications++;
			}

			// Caps the menu-bar count at two digits. Example: 40+30+20+10+5 = 105 becomes 99.
			nNotifications = Mathf.Min(nNotifications, 99);
			Notification(NotificationIcon.ENotificationType.MENUBAR_POWERUPS, nNotifications);
            
			this.UpdateNotifcations();
		}

		public void UpdateNotifcations()
		{
			// An empty table means LoadNotifications has not run. Returning early avoids a
			// KeyNotFoundException on the lookups below.
			if (_notifications.Count == 0)
			{
				Debug.LogWarning("UpdateNotifcations() notifications not initialized");
				return;
			}

			NotificationIcon.Notify(_notifications[NotificationIcon.ENotificationType.MENUBAR_POWERUPS], NotificationIcon.ENotificationType.MENUBAR_POWERUPS);
			NotificationIcon.Notify(_notifications[NotificationIcon.ENotificationType.SHOP_POWERUPS], NotificationIcon.ENotificationType.SHOP_POWERUPS);
			NotificationIcon.Notify(_notifications[NotificationIcon.ENotificationType.SHOP_ANIMALS], NotificationIcon.ENotificationType.SHOP_ANIMALS);
			NotificationIcon.Notify(_notifications[NotificationIcon.ENotificationType.SHOP_CLOTHING], NotificationIcon.ENotificationType.SHOP_CLOTHING);
			NotificationIcon.Notify(_notifications[NotificationIcon.ENotificationType.SHOP_SKINS], NotificationIcon.ENotificationType.SHOP_SKINS);
			NotificationIcon.Notify(_notifications[NotificationIcon.ENotificationType.SHOP_OTHER], NotificationIcon.ENotificationType.SHOP_OTHER);
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so this must run only once per instance. Awake
		/// guarantees that.
		/// </summary>
		private void LoadNotifications()
		{
			_notifications.Add(NotificationIcon.ENotificationType.MENUBAR_POWERUPS, 0);
			_notifications.Add(NotificationIcon.ENotificationType.SHOP_POWERUPS, 0);
			_notifications.Add(NotificationIcon.ENotificationType.SHOP_OTHER, 0);
			_notifications.Add(NotificationIcon.ENotificationType.SHOP_ANIMALS, 0);
			_notifications.Add(NotificationIcon.ENotificationType.SHOP_CLOTHING, 0);
			_notifications.Add(NotificationIcon.ENotificationType.SHOP_SKINS, 0);
			_notifications.Add(NotificationIcon.ENotificationType.CLOTHING_HATS, 0);
			_notifications.Add(NotificationIcon.ENotificationType.CLOTHING_NECK, 0);
			_notifications.Add(NotificationIcon.ENotificationType.CLOTHING_BODY, 0);
			_notifications.Add(NotificationIcon.ENotificationType.CLOTHING_FEET, 0);
			_notifications.Add(NotificationIcon.ENotificationType.CLOTHING_GLASSES, 0);
			_notifications.Add(NotificationIcon.ENotificationType.CLOTHING_HANDS, 0);
			_notifications.Add(NotificationIcon.ENotificationType.CLOTHING_TRAILS, 0);
		}

		/// <summary>
		/// Overwrites the stored count and returns it, so callers can sum counts while storing
		/// them.
		/// </summary>
		public int Notification(NotificationIcon.ENotificationType type, int num)
		{
			_notifications[type] = num;
			return num;
		}

		/// <summary>
		/// Throws KeyNotFoundException for a type that LoadNotifications did not add.
		/// </summary>
		public int GetNumNotifications(NotificationIcon.ENotificationType type)
		{
			return _notifications[type];
		}

		public override void ErrorCallback(Response response)
		{
			if (response is PurchaseItemResponse)
			{
			}
		}

		public void OnSkipOnboardingButtonPress()
		{
		}
	}
}
