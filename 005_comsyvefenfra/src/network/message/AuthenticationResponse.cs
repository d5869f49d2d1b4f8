/*
 * Applies the server's login reply to the client. A version gate runs first and can send the
 * player to the update scene. After it passes, Execute copies the decoded fields into the shared
 * Storage singleton: arena, theme, daily challenge, player account, store, friends, clan,
 * onboarding and gift state. It then marks the SocialServer as authenticated, logs analytics and
 * sends follow-up requests. Newtonsoft fills the fields from short JSON keys before Execute runs,
 * and ExecuteFailed handles a rejected auth token by forcing the app to quit.
 * AuthenticationBitFlag holds bit helpers for packed integers, and BanResponse sends a banned
 * player to the ban scene with the time left.
 */
using Newtonsoft.Json;
using com.syvefen.fra.utils;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using UnityEngine;
using com.syvefen.fra.ui;
using com.syvefen.fra.scenes;
using com.syvefen.fra.map;
using com.syvefen.fra.analytics;
using System.Collections.Generic;
using System;
using com.syvefen.fra.ads;
using com.syvefen.fra.network.entrypoint;

namespace com.syvefen.fra.network.message
{
    public class AuthenticationResponse : com.syvefen.core.network.json.Response
    {
        /// <summary>
        /// Username and UsernameCode are written straight to the player account;
        /// ChangeUsernameResponse later overwrites the same pair.
        /// </summary>
        [JsonProperty("u")]
        public string Username;

        [JsonProperty("t")]
        public int UsernameCode;

        [JsonProperty("d")]
        public int SoftCurrency;

        [JsonProperty("h")]
        public int HardCurrency;

        [JsonProperty("fb")]
        public int Spins;

        /// <summary>
        /// Friends and FriendRequests must be non-null, because both are passed to List.AddRange,
        /// which throws ArgumentNullException on null.
        /// </summary>
        [JsonProperty("f")]
        public List<Friend> Friends;

        [JsonProperty("q")]
        public List<Friend> FriendRequests;

        /// <summary>
        /// Only presence matters here: a non-null Apple or Google id, even an empty one, marks that
        /// back-end id as set on the account.
        /// </summary>
        [JsonProperty("gb")]
        public string ApplePlayerId;

        [JsonProperty("gc")]
        public string GooglePlayerId;

        [JsonProperty("fd")]
        public DailyChallenges DailyChallenges;

        /// <summary>
        /// A countdown in seconds, stored together with DateTime.UtcNow as the moment it was
        /// sampled.
        /// </summary>
        [JsonProperty("fe")]
        public long SecondsToNextDailyChallengeUnlock;

        [JsonProperty("fz")]
        public ArenaRunModel ActiveArenaRun;

        [JsonProperty("hb")]
        public long TimeToArenaCloses;

        [JsonProperty("hc")]
        public int NumberOfArenaRuns;

        [JsonProperty("hd")]
        public int BooleanBitFlags;

        [JsonProperty("he")]
        public int ServerVersion;

        /// <summary>
        /// Compared with the local minimum build; a larger value blocks the rest of Execute and
        /// loads the update scene.
        /// </summary>
        [JsonProperty("hf")]
        public int ServerMinVersion;

        [JsonProperty("fm")]
        public int CurrentLeague;

        [JsonProperty("fk")]
        public int Level;

        [JsonProperty("fl")]
        public int Experience;

        [JsonProperty("fc")]
        public int gamesPlayed;

        [JsonProperty("hh")]
        public int Rating;

        [JsonProperty("ft")]
        public ClanState ClanState;

        [JsonProperty("fs")]
        public List<Friend> ClanMembers;

        [JsonProperty("fr")]
        public List<ClanInviteDetails> ClanInvites;

        [JsonProperty("fu")]
        public ClanRank ClanRank;

        [JsonProperty("fv")]
        public ClanInviteDetails KickedMessage;

        [JsonProperty("o")]
        public List<SaleModel> ActiveSales;

        /// <summary>
        /// Assigned to the account as is, so a duplicate id in the JSON collapses into one set
        /// entry.
        /// </summary>
        [JsonProperty("i")]
        public HashSet<int> ItemsOwned;

        [JsonProperty("hi")]
        public int SelectedOutfitIndex;

        [JsonProperty("hj")]
        public List<Outfit> Outfits;

        [JsonProperty("fh")]
        public DailyRewards RemainingDailyRewards;

        [JsonProperty("hk")]
        public int Prestige;

        [JsonProperty("fi")]
        public ConsecutiveLogin ActiveConsecutiveLogin;

        /// <summary>
        /// Null when the server sends no count; it is passed unchanged to SetConsecutiveLoginState.
        /// </summary>
        [JsonProperty("fj")]
        public int? ConsecutiveLoginCount;

        [JsonProperty("hl")]
        public Theme PrimaryTheme;

        [JsonProperty("hm")]
        public Theme SecondaryTheme;

        [JsonProperty("hn")]
        public Theme NextTheme;

        [JsonProperty("ho")]
        public long ThemeChangeTimer;

        /// <summary>
        /// Null means the server sends no onboarding state. A value at or above Completed is
        /// reported back to the server, and a lower value builds local onboarding state.
        /// </summary>
        [JsonProperty("hp")]
        public int? OnboardingState;

        [JsonProperty("hq")]
        public int XpBonusTimeRemaining;

        [JsonProperty("hr")]
        public List<int> OnboardingChallengesClaimed;

        [JsonProperty("hs")]
        public bool UsingRandomOutfit;

        [JsonProperty("ht")]
        public int NumberOfRemainingFreeArenaRunsThisCycle;

        [JsonProperty("hu")]
        public int XpClanSelfBonusTimeRemaining;

        [JsonProperty("hv")]
        public int XpClanOtherBonusTimeRemaining;

        /// <summary>
        /// Only a true value is copied, so false or a missing value leaves the account's current
        /// flag as it was.
        /// </summary>
        [JsonProperty("as")]
        public bool? PromptRateApp;

        [JsonProperty("hw")]
        public int MinutesBeforeNewConsecutiveLogin;

        [JsonProperty("hx")]
        public int TopConsecutiveLoginCount;

        [JsonProperty("fg")]
        public int? RemainingAccessoryGiftsToSend;

        [JsonProperty("hy")]
        public List<GiftModel> AccessoryGiftsReceived;

        [JsonProperty("hz")]
        public int? RemainingAvatarGiftsToSend;

        [JsonProperty("ia")]
        public List<GiftModel> AvatarGiftsReceived;

        [JsonProperty("ib")]
        public int Country;

        [JsonProperty("ic")]
        public List<int> IconsManuallyUnlocked;

        [JsonProperty("id")]
        public int ActiveIcon;

        [JsonProperty("ie")]
        public bool FreeNameChange;

        [JsonProperty("if")]
        public bool MadeIAP;

        /// <summary>
        /// Seconds of potion boost. A null value becomes 0, and any other value is narrowed to int.
        /// </summary>
        [JsonProperty("ig")]
        public long? XpPotionBonusTimeRemaining;

        /// <summary>
        /// Used as the server config version only outside the editor and only when it is non-empty.
        /// </summary>
        [JsonProperty("ih")]
        public string configVersion;

        [JsonProperty("ii")]
        public int UnreadClanChatMessages;

        [JsonProperty("ij")]
        public List<GiftModel> cratesReceived;

        [JsonProperty("ik")]
        public int UnreadNewsItems;

        [JsonProperty("il")]
        public bool HideNewsFeed;

        [JsonProperty("im")]
        public string NewsFeedUrl;

        public override void Execute()
        {
            // This check comes before any Storage write in this method. Example: ServerMinVersion
            // 12 with GetMinBuild() returning 11 loads the update scene and returns.
            if (ServerMinVersion > ApplicationConfig.Instance.GetMinBuild())
            {
                ChangeScene.LoadScene(ChangeScene.LoadableScene.updateApp);
                return;
            }

            ApplicationConfig.Instance.SetServerVersion(ServerVersion);
            // In the editor the local config version is always used, even when the server sends
            // one.
            if (!string.IsNullOrEmpty(configVersion) && !Application.isEditor)
            {
                ApplicationConfig.Instance.ServerConfigVersion = configVersion;
            }
            else
            {
                ApplicationConfig.Instance.ServerConfigVersion = ApplicationConfig.LocalConfigVersion;
            }

            Storage storage = Storage.Instance;
            ArenaStateData arenaState = storage.ArenaState;
            arenaState.ActiveArenaRun = ActiveArenaRun;
            arenaState.NumberOfArenaRunsStarted = NumberOfArenaRuns;
            arenaState.RemainingFreeRunsThisCycle = NumberOfRemainingFreeArenaRunsThisCycle;

            storage.ThemeState = new ThemeState(PrimaryTheme, SecondaryTheme, NextTheme, ThemeChangeTimer);

            storage.DailyChallengeState.DailyChallenges = DailyChallenges;
            // The sampling time is taken at the same moment as the countdown, so the countdown can
            // be related to when it was received.
            storage.DailyChallengeState.UnlockTimeSampledAt = DateTime.UtcNow;
            storage.DailyChallengeState.SecondsUntilNextUnlock = SecondsToNextDailyChallengeUnlock;

            PlayerAccount playerAccount = storage.PlayerAccount;
            playerAccount.Username = Username;
            playerAccount.UsernameCode = UsernameCode;
            playerAccount.SetBackEndGoogleId = GooglePlayerId != null;
            playerAccount.SetBackEndAppleId = ApplePlayerId != null;
            playerAccount.SetLevel(Level);
            playerAccount.SetExperience(Experience);
            playerAccount.SoftCurrency = SoftCurrency;
            playerAccount.HardCurrency = HardCurrency;
            playerAccount.Spins = Spins;
            playerAccount.Rating = Rating;
            playerAccount.League = CurrentLeague;
            playerAccount.Prestige = Prestige;
            playerAccount.QuickPlayGamesPlayed = gamesPlayed;

            storage.StoreState.ActiveSales = ActiveSales;

            FriendsState friendsState = storage.FriendsState;

            // Each list is rebuilt from scratch. AllFriends holds the friends first and then the
            // pending requests; for example, 3 friends and 2 requests give 5 entries, with the
            // requests at indexes 3 and 4.
            friendsState.FriendsFromAuthentication = new List<Friend>();
            friendsState.FriendsFromAuthentication.AddRange(Friends);

            friendsState.FriendRequestsFromAuthentication = new List<Friend>();
            friendsState.FriendRequestsFromAuthentication.AddRange(FriendRequests);

            friendsState.AllFriends = new List<Friend>();
            friendsState.AllFriends.AddRange(Friends);
            friendsState.AllFriends.AddRange(FriendRequests);

            playerAccount.ClanState = ClanState;
            playerAccount.KickedMessage = KickedMessage;
            playerAccount.SetClanMembers(ClanMembers);
            playerAccount.ClanInvites = ClanInvites;
            playerAccount.ClanRank = ClanRank;
            playerAccount.UnreadClanChatMessagesFromAuth = this.UnreadClanChatMessages;

            // A cached clan chat backlog is discarded only when the server reports unread
            // messages; with zero unread messages it is kept.
            if(playerAccount.ClanMessageBacklog != null
                && this.UnreadClanChatMessages > 0)
            {
                playerAccount.ClanMessageBacklog = null;
                playerAccount.ClanMessageUnreadBacklog = null;
            }

            playerAccount.UnreadNewsItems = this.UnreadNewsItems;
            storage.Settings.HideNewsFeed = this.HideNewsFeed;
            WebView.URL = this.NewsFeedUrl;

            // This step sits after the friend lists are rebuilt, so the list rebuilds above cannot
            // overwrite anything it changes.
            if (friendsState.FriendStateChanges != null)
            {
                //We got friend state changed before we got authentication.
                friendsState.ApplyFriendStateChanges();
            }

            playerAccount.ItemsOwned = ItemsOwned;
            playerAccount.Outfits = Outfits;
            playerAccount.SelectedOutfitIndex = SelectedOutfitIndex;
            playerAccount.RandomOutfit = UsingRandomOutfit;
            playerAccount.RemainingDailyRewards = RemainingDailyRewards;

            playerAccount.BonusXpTimeLeft = XpBonusTimeRemaining;

            playerAccount.Icon = ActiveIcon;
            playerAccount.IconsManuallyAdded = IconsManuallyUnlocked;
            playerAccount.HaveFreeNameChange = FreeNameChange;

            playerAccount.HaveMadeIAP = MadeIAP;
            // Only a true flag calls into AdInterface; a false flag makes no call.
            if(MadeIAP)
            {
                AdInterface.Instance.HaveDoneIAP();
            }

            playerAccount.ClanSelfXpBoostTimeLeft = XpClanSelfBonusTimeRemaining;
            playerAccount.ClanOtherXpBoostTimeLeft = XpClanOtherBonusTimeRemaining;

			// Set only in the branch that clears onboarding and read only at the very end, so the
			// scene reload comes after all state is written and the follow-up requests are sent.
			bool shouldReloadCurrentScene = false;
            if (XpPotionBonusTimeRemaining.HasValue)
            {
                playerAccount.XpPotionBoostTimeLeft = (int)XpPotionBonusTimeRemaining.Value;
            }
            else
            {
                playerAccount.XpPotionBoostTimeLeft = 0;
            }
				
			
			if (OnboardingState != null)
			{
				// At Completed or later, no local onboarding is built; the state is queued back to
				// the server with the second argument true.
				if (OnboardingState >= model.OnboardingState.Completed)
				{
					SocialServer.Instance.QueueRequest(new NewOnboardingStateRequest(OnboardingState.Value, true));
				}
				else
				{
					// Below Completed, local onboarding is rebuilt from the server state and the
					// list of claimed challenge ids.
					storage.CreateOnboardingState(OnboardingState.Value, OnboardingChallengesClaimed);
					if (OnboardingState.Value == model.OnboardingState.ShowStore)
					{
						MainMenu.InstantLoadShop = true;
					}
					var globals = GameObject.Find("Globals");
					// The Unity object truth test skips a missing Globals object. The component
					// check stops a second OnboardingSceneModifier from being added on a repeat
					// login.
					if (globals && globals.GetComponent<OnboardingSceneModifier>() == null)
					{
						globals.AddComponent<OnboardingSceneModifier>();
					}
				}
			}
			else if (storage.OnboardingState != null)
			{
				// The server sent no onboarding state while the client still has one. The local
				// state is finished and dropped, and the main menu is reloaded at the end if an
				// OnboardingController is live in the scene.
				storage.OnboardingState.OnboardingCompleted();
				storage.OnboardingState = null;
				OnboardingController controller = GameObject.FindObjectOfType<OnboardingController>();
				if (controller != null)
				{
					shouldReloadCurrentScene = true;
				}
			}

            if(this.PromptRateApp.HasValue && this.PromptRateApp.Value == true)
            {
                playerAccount.PromptRateApp = this.PromptRateApp.Value;
            }

            playerAccount.SetConsecutiveLoginState(ActiveConsecutiveLogin, ConsecutiveLoginCount, MinutesBeforeNewConsecutiveLogin, TopConsecutiveLoginCount);

            playerAccount.SetGifts(RemainingAccessoryGiftsToSend, AccessoryGiftsReceived,
                    RemainingAvatarGiftsToSend, AvatarGiftsReceived, cratesReceived);

            playerAccount.Country = Country;

            FriendsState.RecalculateFriendNotifications();

			// Authenticated is set before the analytics calls and follow-up requests below.
			SocialServer.Instance.Authenticated = true;
            FraAnalytics.SetUserId();
            FraAnalytics.LogPlayerStats();
            AdInterface.Instance.LogGames();

            // Best level times are requested only while this PlayerPrefs key is absent; this
            // method never sets the key.
            if(!PlayerPrefs.HasKey("LevelBestTimeRequested"))
            {

                SocialServer.Instance.SendRequest(new com.syvefen.core.network.json.Request(FraRequestTypes.Normal.GetBestLevelTimes));
            }

            // Clan details are fetched only when the player is in a clan and no details are cached
            // yet.
            if(Storage.Instance.PlayerAccount.IsInClan() && Storage.Instance.PlayerAccount.ClanDetails == null)
            {
                scenes.Clan.RequestClanDetails();
            }
				
			if (shouldReloadCurrentScene)
			{
				ChangeScene.LoadMainMenu();
			}
        }

        public override void ExecuteFailed()
        {
            // The PlayerPrefs flag makes the logout dialog appear once. The first InvalidAuthToken
            // sets it to 1, and later failures with the flag at 1 do nothing.
            if(this.ErrorCode == ErrorCodes.InvalidAuthToken && PlayerPrefs.GetInt("MarkPlayerPrefsForDeletion") != 1)
            {
                PlayerPrefs.SetInt("MarkPlayerPrefsForDeletion", 1);
                // The dialog's only action quits the application.
                ModalDialogue.CreateForceYes("Logged Out", "Your account was logged in somewhere else. Restart Fun Run Arena to reactivate this device.", () =>
                {
                    Application.Quit();
                });
            }
        }

    }

    /// <summary>
    /// Static helpers that set, clear or test one bit of an int, addressed by zero-based index.
    /// Each returns the new value; the compound assignment only changes the parameter copy, so the
    /// caller's variable stays the same unless the caller stores the result.
    /// </summary>
    internal class AuthenticationBitFlag
    {

        public const int IsArenaOpen = 1;
        public const int HasFreeRunThisCycle = 2;

        public static int SetBitFlagTrue(int currentValue, int bitIndex)
        {
            // Example: SetBitFlagTrue(1, 2) gives 1 | 4 = 5.
            return currentValue |= (1 << (bitIndex));
        }

        public static int SetBitFlagFalse(int currentValue, int bitIndex)
        {
            // Example: SetBitFlagFalse(7, 1) gives 7 & ~2 = 5.
            return currentValue &= ~(1 << (bitIndex));
        }

        public static bool IsBitFlagTrue(int currentValue, int bitIndex)
        {
            // Example: IsBitFlagTrue(5, 2) shifts 5 right to 1 and masks it to 1, so the result is
            // true; IsBitFlagTrue(5, 1) gives 2 & 1 = 0, so the result is false.
            return ((currentValue >> bitIndex) & 1) == 1;
        }


    }

    public class BanResponse : com.syvefen.core.network.json.Response
    {
        [JsonProperty("a")]
        public long secondsRemaining;

        public override void Execute()
        {
            // The remaining ban seconds are narrowed to int for the banned scene before that scene
            // is loaded.
            BannedScene.BannedTimeLeft = (int)secondsRemaining;
            ChangeScene.LoadScene(ChangeScene.LoadableScene.banned);
        }
    }
}
