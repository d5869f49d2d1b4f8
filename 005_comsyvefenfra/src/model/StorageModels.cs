/*
 * Holds the local player's account state and several JSON-mapped records that come with it.
 * PlayerAccount keeps currencies, level, timed boosts, clan lists and gift counts in memory, and
 * some values are read lazily from PlayerPrefs and written back to it so they last across
 * sessions. A currency change goes through one setter that, when the matching HUD object is found
 * in the scene, plays a dropdown overlay and floating delta text before storing the new amount.
 * The clan data is kept as a full member list plus a derived list without the player and existing
 * friends, and the two must be updated together. RankedPlayer, RankedPlayerDetails,
 * RewardContainer and SaleModel bind short JSON keys to fields through Newtonsoft attributes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using com.syvefen.fra.network.message.clan;
using com.syvefen.core.log;
using com.syvefen.fra.config;
using com.syvefen.fra.gameServices;
using Newtonsoft.Json;


namespace com.syvefen.fra.model
{
    /// <summary>
    /// In-memory account state for the local player, read elsewhere through
    /// Storage.Instance.PlayerAccount; several members below reach back into that shared instance
    /// rather than this.
    /// </summary>
    public class PlayerAccount {
        private bool _dataSet = false;
        private String _playerId = null;
        private String _username = null;
        /// <summary>
        /// Zero doubles as "not yet loaded from PlayerPrefs", see UsernameCode.
        /// </summary>
        private Int32 _usernameCode = 0;
        private String _authToken = null;
        public Boolean PromptRateApp;
        public Boolean HaveFreeNameChange;
        public Boolean HaveMadeIAP;
        private Boolean _friendHelperShownThisSession;
        /// <summary>
        /// Countdown of reads of ShowPostGameStarterPack left before the starter pack may be
        /// offered again.
        /// </summary>
        private Int32 _gameDelayBeforeShowingNewStarterpack = 0;
        private Int32 _level;
        private Int32 _experience;
        public Boolean AskedForFreeGems;
        /// <summary>
        /// Each boost field holds an absolute UTC expiry, not a duration; starting at "now" means
        /// the boost is already expired.
        /// </summary>
        private DateTime _bonusXpTimeLeft = DateTime.UtcNow;
        private DateTime _xpPotionBoostTimeLeft = DateTime.UtcNow;
        private DateTime _clanSelfXpBoostTimeLeft = DateTime.UtcNow;
        private DateTime _clanOtherXpBoostTimeLeft = DateTime.UtcNow;
        /// <summary>
        /// Null until HasShownCoolMoments first reads PlayerPrefs, then cached as 0 or 1.
        /// </summary>
        private Int32? _coolMoments = null;

        public int Spins;
        /// <summary>
        /// Cached string form of the next allowed rate-app prompt time; empty means it has not been
        /// loaded yet.
        /// </summary>
        private String _nextRateTime = string.Empty;
        public bool SetBackEndGoogleId;
        public bool SetBackEndAppleId;
        public int Rating;
        public int League;
        public int Prestige;
        public int QuickPlayGamesPlayed;
        public int GamesPlayedThisSession;
        public int GamesInARowWithoutPostGameChest = 0;
        public int GamesInARowWithoutPostGameAd = 0;
        public int AdsWatchedThisSession;
        public bool CurrentlyWatchingVideo;
        public bool CurrentlyDoingIAP;
        public bool CurrentlyWatchingAchievements;
        public bool CurrentlySharingSocialMedia;
        public System.DateTime LastStartGameClickTime = System.DateTime.MinValue;
        /// <summary>
        /// Amounts indexed by (int)Product.ECurrency; only the COINS and GEMS slots are read or
        /// written in this class.
        /// </summary>
        private int[] _currency = new int[10];
        public int Icon;
        public List<int> IconsManuallyAdded;
        public int DoubleCoinTimeLeft;
        public List<int> FreeGemsComplete = new List<int>();
        public ClanState ClanState;
        public ClanInviteDetails KickedMessage;
        private List<Friend> ClanMembers;
        private List<Friend> ClanMembersNotFriends;
        public List<ClanInviteDetails> ClanInvites;
        public ClanRank ClanRank;
        public GetClanMembersResponse ClanLatestMembersUpdate;
        public ClanDetails ClanDetails;
        public List<ClanMessage> ClanMessageBacklog;
        public List<ClanMessage> ClanMessageUnreadBacklog;
        public int UnreadClanChatMessagesFromAuth;
        public int UnreadNewsItems;
        public GiftContainer AvatarGifts = new GiftContainer();
        public GiftContainer AccessoryGifts = new GiftContainer();
        public GiftContainer CratesReceived = new GiftContainer();
        public List<Outfit> Outfits;
        public int SelectedOutfitIndex;
        public bool RandomOutfit;
        public DailyRewards RemainingDailyRewards;
        public DateTime LastClanMemberUpdate = System.DateTime.MinValue;
        public DateTime ClanNextMembersLoad = System.DateTime.MinValue;
        public DateTime ClanNextDetailLoad = System.DateTime.MinValue;
        public HashSet<int> ItemsOwned = new HashSet<int>();
        private Boolean? _showPrestigeOffer = null;
        public ConsecutiveLogin CurrentConsecutiveLogin;
        public Int32 ConsecutiveLoginCount = 0;
        public DateTime NextConsecutiveLoginUnlockAt = DateTime.MaxValue;
        public long MinutesBeforeNewConsecutiveLogin;
        public int TopConsecutiveLoginCount;
        public int Country;

        /// <summary>
        /// Assigning goes through SetNewCurrency, so every change, including += in GiveReward, can
        /// trigger HUD feedback.
        /// </summary>
        public int SoftCurrency
		{
			get { return _currency[(int)Product.ECurrency.COINS]; }
			set { SetNewCurrency(Product.ECurrency.COINS, value); }
		}

		public int HardCurrency
		{
			get { return _currency[(int)Product.ECurrency.GEMS]; }
			set { SetNewCurrency(Product.ECurrency.GEMS, value); }
		}

		/// <summary>
		/// The setter takes seconds from now and stores the expiry; the getter returns whole
		/// seconds left, truncated, or 0 once passed. Example: set to 90, read 30.4 s later gives
		/// 59.
		/// </summary>
		public int BonusXpTimeLeft
		{
			get {
                if (DateTime.UtcNow > _bonusXpTimeLeft)
                    return 0;
                return (int) (_bonusXpTimeLeft - DateTime.UtcNow).TotalSeconds;
            }
			set { _bonusXpTimeLeft = DateTime.UtcNow.AddSeconds(value); }
        }

        /// <summary>
        /// The getter is false when the player is in a clan, has any friend, has fewer than 8
        /// quick-play games, or already saw the helper this session. Otherwise it is true at stage
        /// 0 with fewer than 20 games, or at stage 1 with 51 to 99 games. Example: stage 0 with 30
        /// games gives false until the player reaches 51 games and stage 1.
        /// </summary>
        public bool ShowExtraFriendInfo {
            get {
                Storage s = Storage.Instance;
                int onboardingState = PlayerPrefs.GetInt("OnboardingFriendInfo", 0);
                
                if (s.PlayerAccount.IsInClan() || s.FriendsState.AllFriends.Count > 0 || s.PlayerAccount.QuickPlayGamesPlayed < 8 || _friendHelperShownThisSession) {
                    return false;
                }

                if (onboardingState == 0 && s.PlayerAccount.QuickPlayGamesPlayed < 20) {
                    return true;
                }

                if (onboardingState == 1 && s.PlayerAccount.QuickPlayGamesPlayed > 50 && s.PlayerAccount.QuickPlayGamesPlayed < 100) {
                    return true;
                }

                return false;
            }
            // The assigned value is ignored: any set marks the helper as shown for this session
            // and moves the stored stage forward by one, so after two sets the getter can no
            // longer return true.
            set {
                int onboardingState = PlayerPrefs.GetInt("OnboardingFriendInfo", 0);

                _friendHelperShownThisSession = true;
                onboardingState += 1;

                PlayerPrefs.SetInt("OnboardingFriendInfo", onboardingState);
            }
        }

        /// <summary>
        /// Same expiry scheme as BonusXpTimeLeft, for the potion boost.
        /// </summary>
        public int XpPotionBoostTimeLeft
		{
			get {
                if (DateTime.UtcNow > _xpPotionBoostTimeLeft)
                    return 0;
                return (int) (_xpPotionBoostTimeLeft - DateTime.UtcNow).TotalSeconds;
            }
			set { _xpPotionBoostTimeLeft = DateTime.UtcNow.AddSeconds(value); }
		}

		/// <summary>
		/// Same expiry scheme as BonusXpTimeLeft, for the clan boost the player triggered.
		/// </summary>
		public int ClanSelfXpBoostTimeLeft
		{
			get {
                if (DateTime.UtcNow > _clanSelfXpBoostTimeLeft)
                    return 0;
                return (int) (_clanSelfXpBoostTimeLeft - DateTime.UtcNow).TotalSeconds;
            }
			set { _clanSelfXpBoostTimeLeft = DateTime.UtcNow.AddSeconds(value); }
		}

		/// <summary>
		/// Same expiry scheme as BonusXpTimeLeft, for the clan boost another member triggered.
		/// </summary>
		public int ClanOtherXpBoostTimeLeft
		{
			get {
                if (DateTime.UtcNow > _clanOtherXpBoostTimeLeft)
                    return 0;
                return (int) (_clanOtherXpBoostTimeLeft - DateTime.UtcNow).TotalSeconds;
            }
			set { _clanOtherXpBoostTimeLeft = DateTime.UtcNow.AddSeconds(value); }
		}

		public Boolean HavePlayerData() {
            return _dataSet;
        }

        public void SetPlayerToken(string token) {
        }

        public string GetPlayerToken() {
            return string.Empty;
        }
        

		/// <summary>
		/// Static cache of HUD objects indexed by currency, shared by all instances and filled
		/// lazily by GetCurrencyElement.
		/// </summary>
		private static GameObject[] _elements = new GameObject[10];

		/// <summary>
		/// Text colour of the floating delta shown by SetNewCurrency.
		/// </summary>
		private Color GetCurrencyColour(Product.ECurrency currency) {
			switch (currency) {
				case Product.ECurrency.COINS:
					return Color.yellow;
				case Product.ECurrency.GEMS:
					return Color.green;
				default:
					return Color.black;
			}
		}

		/// <summary>
		/// Does nothing when the amount is unchanged. If no HUD element is found, the value is
		/// stored silently. Otherwise the dropdown and the delta text are built from the old
		/// amount, so the assignment must come after them. Example: 100 to 150 shows "+50"; 150 to
		/// 120 shows "-30", because a negative delta already carries its own sign.
		/// </summary>
		private void SetNewCurrency(Product.ECurrency currency, int value) {
			if (_currency[(int) currency] != value) {
				GameObject currencyElement = PlayerAccount.GetCurrencyElement(currency);
				if (currencyElement == null) {
					_currency[(int)currency] = value;
				} else {
					// The same 5-second delay goes to the scroll trigger and to the forced display
					// update, so both happen in step.
					float delay = 5f;

					ui.CurrencyDropdownOverlay currencyDropdown = ui.DropdownOverlay.CreateDropdown(currencyElement, _currency[(int) currency], value, false);
					currencyDropdown.StartAt = DateTime.UtcNow;

					ui.ScrollElement scroller = currencyElement.GetComponent<ui.ScrollElement>();
					ui.ScrollElement.TriggerSpecial(scroller.SpecialTriggerID, delay);

					int delta = value - _currency[(int)currency];
					string sign = (delta > 0) ? "+" : string.Empty;
					ui.PopupText popupText = ui.PopupText.CreateTextPopupInScreenSpace(currencyElement.transform, currencyElement.transform.position, sign + delta.ToString(), GetCurrencyColour(currency), Color.black);
					// Moves the popup 30 units down, below the currency display.
					popupText.SetLocalDeltaPosition(new Vector3(0f, -30f, 0f), new Vector3(0f, -30f, 0f));

					_currency[(int)currency] = value;

					ui.UpdateCurrency.ForceUpdate(currency, delay);
				}
			}
		}

		/// <summary>
		/// With playerInfo set, "PlayerInfo" is searched for on every call and not cached.
		/// Otherwise COINS and GEMS lookups are cached in _elements. Unity's overloaded == treats a
		/// destroyed object as null, so after a scene change the object is found again. Any other
		/// currency logs a warning and returns a slot that nothing in this class fills, so null.
		/// </summary>
		public static GameObject GetCurrencyElement(Product.ECurrency currency, bool playerInfo = false) {
			if (playerInfo) {
				return GameObject.Find("PlayerInfo");
			} else {
				switch (currency) {
					case Product.ECurrency.COINS:
						if (_elements[(int) currency] == null) {
							_elements[(int) currency] = GameObject.Find("CoinsInfo");
						}
						break;
					case Product.ECurrency.GEMS:
						if (_elements[(int) currency] == null) {
							_elements[(int) currency] = GameObject.Find("GemsInfo");
						}
						break;
					default:
						UnityEngine.Debug.LogWarning("unhandled currency GetInfo()");
						break;
				}
				return _elements[(int) currency];
			}
		}

        /// <summary>
        /// GetString returns an empty string for a missing key, so after the first read the cache
        /// is non-null and PlayerPrefs is not asked again; the setter writes through to both.
        /// </summary>
        public String PlayerId {
            get {
                if (_playerId == null) _playerId = PlayerPrefs.GetString("playerId");
                return _playerId;
            }
            set {
                PlayerPrefs.SetString("playerId", value);
                _playerId = value;
            }
        }

        /// <summary>
        /// Same lazy load and write-through pattern as PlayerId.
        /// </summary>
        public String Username {
            get {
                if (_username == null) _username = PlayerPrefs.GetString("username");
                return _username;
            }
            set {
                PlayerPrefs.SetString("username", value);
                _username = value;
            }
        }

        /// <summary>
        /// Reading has side effects: while the countdown is above zero each read lowers it and
        /// returns false. At zero the read resets it to 3 and checks the stored flag, so at most
        /// one read in four can be true. The flag defaults to 1, so the pack is offered until it is
        /// set.
        /// </summary>
        public Boolean ShowPostGameStarterPack {
            get {
                if (_gameDelayBeforeShowingNewStarterpack > 0) {
                    _gameDelayBeforeShowingNewStarterpack--;
                    return false;
                } else {
                    _gameDelayBeforeShowingNewStarterpack = 3;
                    return PlayerPrefs.GetInt("starterpack", 1) == 1;
                }
            }
            // The assigned value is ignored; any set clears the stored flag for good.
            set {
                PlayerPrefs.SetInt("starterpack", 0);
            }
        }

        /// <summary>
        /// Stores the next allowed prompt time as a string in invariant format. The same format is
        /// used for parsing in ShowRateApp, so the two must stay matched. neverAgain stores
        /// DateTime.MaxValue, which the UtcNow comparison can never pass; otherwise the prompt
        /// returns two days later.
        /// </summary>
        public void RateAppDone(bool neverAgain) {
            if (neverAgain){
                PlayerPrefs.SetString("rateApp", DateTime.MaxValue.ToString(new System.Globalization.DateTimeFormatInfo()));
            } else {
                PlayerPrefs.SetString("rateApp", DateTime.UtcNow.AddDays(2).ToString(new System.Globalization.DateTimeFormatInfo()));
            }

            _nextRateTime = PlayerPrefs.GetString("rateApp");
        }

        /// <summary>
        /// True only when PromptRateApp is set and onboarding has reached ShowStore. If no time was
        /// ever stored it is true at once; otherwise it becomes true after the stored time passes.
        /// The stored string is loaded lazily the first time the cache is empty.
        /// </summary>
        public Boolean ShowRateApp() {
            if (PromptRateApp)
            {
                if (Storage.Instance.OnboardingState != null && Storage.Instance.OnboardingState.GetCurrentOnboardingState() < OnboardingState.ShowStore)
                {
                    return false;
                }

                if (_nextRateTime.Length == 0 && PlayerPrefs.HasKey("rateApp"))
                {
                    _nextRateTime = PlayerPrefs.GetString("rateApp");
                }

                if (_nextRateTime.Length > 0)
                {
                    if (DateTime.UtcNow > DateTime.Parse(_nextRateTime, new System.Globalization.DateTimeFormatInfo()))
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Zero marks "not loaded", so a stored code of 0 is read from PlayerPrefs again on every
        /// get, since GetInt also defaults to 0.
        /// </summary>
        public Int32 UsernameCode {
            get {
                if (_usernameCode == 0) _usernameCode = PlayerPrefs.GetInt("usernameCode");
                return _usernameCode;
            }
            set {
                PlayerPrefs.SetInt("usernameCode", value);
                _usernameCode = value;
            }
        }
    	
        /// <summary>
        /// Same lazy load and write-through pattern as PlayerId.
        /// </summary>
        public String AuthToken {
            get {
                if (_authToken == null) _authToken = PlayerPrefs.GetString("token");
                return _authToken;
            }
            set {
                PlayerPrefs.SetString("token", value);
                _authToken = value;
            }
        }

        /// <summary>
        /// Not cached: every access goes to PlayerPrefs.
        /// </summary>
        public String PushToken {
            get {
                return PlayerPrefs.GetString("pushToken");
            }
            set {
                PlayerPrefs.SetString("pushToken", value);
            }
        }
        
        /// <summary>
        /// The nullable cache has three states: null means not loaded. The first read of a missing
        /// key stores 0, so later sessions find an explicit value.
        /// </summary>
        public Boolean ShowPrestigeOffer {
            get {
                if (_showPrestigeOffer == null) {
                    if (!PlayerPrefs.HasKey("showPrestigeOffer")) {
                        PlayerPrefs.SetInt("showPrestigeOffer", 0);
                        
                        _showPrestigeOffer = false;
                    } else {
                        _showPrestigeOffer = PlayerPrefs.GetInt("showPrestigeOffer") == 1;
                    }
                }
                
                return _showPrestigeOffer.Value;
            }
            // PlayerPrefs is written only when the value changes or has not been loaded yet, so
            // repeated sets of the same value are skipped.
            set {
                if (_showPrestigeOffer == null || value != _showPrestigeOffer) {
                    _showPrestigeOffer = value;
                    
                    PlayerPrefs.SetInt("showPrestigeOffer", value ? 1 : 0);
                }
            }
        }

		public Int32 GetLevel() {
			return _level;
		}

        /// <summary>
        /// Prestige is checked first, and the level matters only when prestige equals the
        /// requirement. Example: prestige 2 against (50, 1) is true at any level; prestige 1 at
        /// level 40 against (50, 1) is false.
        /// </summary>
        public Boolean IsLevelOrAboveCheckPrestige(int lvlReq, int prestigeReq = 0) {
            if (Prestige > prestigeReq) {
                return true;
            } else if (Prestige < prestigeReq) {
                return false;
            }

            return _level >= lvlReq;
        }

        /// <summary>
        /// Only an exact match counts, so a level above the configured maximum returns false.
        /// </summary>
        public Boolean IsMaxLevel()
        {
            return _level == Config.Instance.AwardConfig.MaxLevel;
        }

        public Int32 GetExperience() {
			return _experience;
		}

		public void SetLevel(Int32 newLevel) {
			_level = newLevel;
        }

		public void SetExperience(Int32 newExperience) {
			_experience = newExperience;
        }

        /// <summary>
        /// Currency and spins are added to. Experience and level are replaced by the totals in the
        /// container, and the level is applied only when experience was also rewarded. Items go
        /// into the shared account's set, where duplicates are ignored.
        /// </summary>
        public void GiveReward(RewardContainer rewards) {
            SoftCurrency += rewards.SoftCurrencyReward;
            HardCurrency += rewards.HardCurrencyReward;
            Spins += rewards.SpinReward;
			if (rewards.ExperienceReward > 0) {
				SetExperience(rewards.TotalExperience);
				if (rewards.LevelReward > 0) {
					SetLevel(rewards.TotalLevel);
				}
			}
            if(rewards.Items != null) {
                foreach(int id in rewards.Items) {
                    Storage.Instance.PlayerAccount.ItemsOwned.Add(id);
                }
            }
        }

        /// <summary>
        /// A product missing from the store config falls back to the ownership set. Pre-owned
        /// products always count as bought. A gift item counts as bought while gifts of its kind
        /// remain to give, and otherwise ownership decides.
        /// </summary>
        public bool IsItemBought(int itemId) {
            ShopProduct product = Config.Instance.StoreConfig.GetProduct(itemId);
            if (product == null) {
                return ItemsOwned.Contains(itemId);
            }

            if (product.IsPreOwned()) {
                return true;
            }

            if (product.IsGift()) {
                if (Config.Instance.StoreConfig.IsAvatarGift(itemId) && Storage.Instance.PlayerAccount.AvatarGifts.GiftsToGive > 0) {
                    return true;
                }

                if (Config.Instance.StoreConfig.IsAccessoryGift(itemId) && Storage.Instance.PlayerAccount.AccessoryGifts.GiftsToGive > 0) {
                    return true;
                }
            }

            return ItemsOwned.Contains(itemId);
        }

        /// <summary>
        /// A null count to send resets that count to 0, but a null received list keeps the previous
        /// list unchanged.
        /// </summary>
        internal void SetGifts(int? accessoryGiftsToSend, List<GiftModel> accessoryGiftsReceived, int? avatarGiftsToSend, List<GiftModel> avatarGiftsReceived, List<GiftModel> cratesReceived) {
            if (accessoryGiftsToSend != null) {
                AccessoryGifts.GiftsToGive = accessoryGiftsToSend.Value;
            } else {
                AccessoryGifts.GiftsToGive = 0;
            }

            if (accessoryGiftsReceived != null) {
                AccessoryGifts.GiftsReceived = accessoryGiftsReceived;
            }

            if (avatarGiftsToSend != null) {
                AvatarGifts.GiftsToGive = avatarGiftsToSend.Value;
            } else {
                AvatarGifts.GiftsToGive = 0;
            }

            if (avatarGiftsReceived != null) {
                AvatarGifts.GiftsReceived = avatarGiftsReceived;
            }

            if (cratesReceived != null) {
                CratesReceived.GiftsReceived = cratesReceived;
            }

            Loggers.Player.Debug("Got Avatar Gifts state {0}", AvatarGifts);
            Loggers.Player.Debug("Got Accessory Gifts state {0}", AccessoryGifts);
        }

        /// <summary>
        /// SelectedOutfitIndex must be a valid index into Outfits, or the List indexer throws.
        /// </summary>
        public Outfit GetActiveOutfit() {
            return Outfits[SelectedOutfitIndex];
        }

        /// <summary>
        /// Only COINS and GEMS can be set, through their properties so HUD feedback fires; other
        /// types are logged and ignored.
        /// </summary>
        public void SetCurrency(Product.ECurrency type, int value) {
            switch(type) {
                case Product.ECurrency.COINS:
                    SoftCurrency = value;
                    break;
                case Product.ECurrency.GEMS:
                    HardCurrency = value;
                    break;
                default:
                    Loggers.System.Error("Tried to set invalid currency type {0} to {1}", type, value);
                    break;
            }
        }

        /// <summary>
        /// Unknown currency types are logged and treated as unaffordable.
        /// </summary>
        public bool CanBuy(Product.ECurrency type, int value) {
            switch(type) {
                case Product.ECurrency.COINS:
                    return SoftCurrency >= value;
                case Product.ECurrency.GEMS:
                    return HardCurrency >= value;
                default:
                    Loggers.System.Error("Tried to compare invalid currency type {0} to {1}", type, value);
                    return false;
            }
        }

        /// <summary>
        /// A non-null ClanState alone defines membership; GetClanFriend and
        /// CreateClanMembersNotFriendsList depend on it.
        /// </summary>
        public bool IsInClan() {
            return ClanState != null;
        }

        public bool KickedWhileOffline() {
            return KickedMessage != null;
        }

        /// <summary>
        /// Changes the rank in place on the first member with a matching id in the cached members
        /// response; nothing happens if there is no cached response or no match.
        /// </summary>
        public void SetNewClanMemberRank(string playerId, ClanRank rank) {
            if (ClanLatestMembersUpdate != null) {
                List<ClanMember> latestMembers = ClanLatestMembersUpdate.ClanMembers;
                for (int i = 0; i < latestMembers.Count; i++) {
                    ClanMember memberInList = latestMembers[i];
                    if (memberInList.PlayerId.Equals(playerId)) {
                        memberInList.Rank = rank;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan by id; returns null when not in a clan, when no member list is set, or when
        /// no member matches.
        /// </summary>
        public Friend GetClanFriend(string playerId) {
            if (!IsInClan()) {
                return null;
            }

            if (ClanMembers != null) {
                for (int i = 0; i < ClanMembers.Count; i++) {
                    if (ClanMembers[i].PlayerId == playerId) {
                        return ClanMembers[i];
                    }
                }
            }
                
            return null;
        }

        public void RemoveAllClanInvites() {
            if (ClanInvites != null) {
                ClanInvites.Clear();
            }
        }

        /// <summary>
        /// A null count is stored as 0. The unlock moment is fixed now from the given minutes.
        /// Example: 90 minutes sets it to UtcNow plus 1.5 hours.
        /// </summary>
        public void SetConsecutiveLoginState(ConsecutiveLogin activeConsecutiveLogin, Int32? consecutiveLoginCount, long minutesBeforeNewConsecutiveLogin, int topConsecutiveLoginCount) {
            if (consecutiveLoginCount != null) {
                ConsecutiveLoginCount = consecutiveLoginCount.Value;
            } else {
                ConsecutiveLoginCount = 0;
            }
            CurrentConsecutiveLogin = activeConsecutiveLogin;
            MinutesBeforeNewConsecutiveLogin = minutesBeforeNewConsecutiveLogin;
            NextConsecutiveLoginUnlockAt = DateTime.UtcNow.AddMinutes(MinutesBeforeNewConsecutiveLogin);
            TopConsecutiveLoginCount = topConsecutiveLoginCount;
        }

        /// <summary>
        /// True when the id is neither the local player's nor in the friends list.
        /// </summary>
        private bool IsNotMeOrFriend(string otherId) {
            bool isSameAsMyId = (otherId == PlayerId);
            bool isAFriend = Storage.Instance.FriendsState.GetFriendForId(otherId, false) != null;
            
            return !isSameAsMyId && !isAFriend;
        }

        /// <summary>
        /// Replacing the member list also stamps the update time and rebuilds the derived
        /// non-friend list; null clears both lists.
        /// </summary>
        public void SetClanMembers(List<Friend> newClanMembers) {
            ClanMembers = newClanMembers;
            LastClanMemberUpdate = DateTime.UtcNow;
            if (ClanMembers != null) {
                CreateClanMembersNotFriendsList();
            } else {
                ClanMembersNotFriends = null;
            }
        }

        /// <summary>
        /// Rebuilt from scratch against the friends list as it is at call time, so a change to
        /// friends needs another call to keep this list current. Does nothing unless the player is
        /// in a clan and has a member list.
        /// </summary>
        public void CreateClanMembersNotFriendsList() {
            if (!IsInClan() || ClanMembers == null) {
                return;
            }

            ClanMembersNotFriends = new List<Friend>();

            for (int i = 0; i < ClanMembers.Count; i++) {
                Friend clanFriend = ClanMembers[i];
                
                if (IsNotMeOrFriend(clanFriend.PlayerId)) {
                    ClanMembersNotFriends.Add(clanFriend);
                }
            }
        }

        /// <summary>
        /// Ignored when no member list exists. The derived list is extended only if it already
        /// exists. Duplicates are not checked.
        /// </summary>
        public void AddClanMember(Friend newClanMember) {
            if (ClanMembers != null) {
                ClanMembers.Add(newClanMember);
                if (ClanMembersNotFriends != null) {
                    if (IsNotMeOrFriend(newClanMember.PlayerId)) {
                        ClanMembersNotFriends.Add(newClanMember);
                    }
                }
            }            
        }

        /// <summary>
        /// Removes the player from both lists through the FriendsState helper and then from the
        /// cached members response. The backward loop keeps RemoveAt from skipping entries and
        /// drops every match. A null id returns before the response is scanned.
        /// </summary>
        public void RemoveClanMember(string playerIdToRemove) {
            FriendsState.RemoveFriendFromList(ClanMembers, playerIdToRemove);
            FriendsState.RemoveFriendFromList(ClanMembersNotFriends, playerIdToRemove);

            GetClanMembersResponse latestUpdate = Storage.Instance.PlayerAccount.ClanLatestMembersUpdate;
            if (latestUpdate != null) {
                var latestMembers = latestUpdate.ClanMembers;
                if (playerIdToRemove == null) {
                    return;
                }
                for (int i = latestMembers.Count - 1; i >= 0; i--) {
                    if (latestMembers[i].PlayerId.Equals(playerIdToRemove)) {
                        latestMembers.RemoveAt(i);
                    }
                }
            }
        }

        public List<Friend> GetClanMembers() {
            return ClanMembers;
        }

        public List<Friend> GetClanMembersNotFriends() {
            return ClanMembersNotFriends;
        }

        /// <summary>
        /// Before the unread backlog is loaded, the count received at authentication is used; once
        /// the backlog exists, its size is used instead.
        /// </summary>
        public int GetUnreadChatMessageCount() {
            if (ClanMessageUnreadBacklog == null) {
                return UnreadClanChatMessagesFromAuth;
            } else {
                return ClanMessageUnreadBacklog.Count;
            }
        }

        /// <summary>
        /// The step for the given layer must exist. An icon id above 0 is recorded, the list is
        /// created on first use and duplicates are allowed. The platform achievement is unlocked
        /// whenever the step exists, even when no icon was added, but only with a valid game
        /// service on iOS or Android.
        /// </summary>
        public void AddManuallyAddedIconForAchievement(int achievementId, int layerIndex) {
            // Add icon:
            AchievementConfig achievementConfig = Config.Instance.AwardConfig.GetAchievement(achievementId);
            if (achievementConfig != null && achievementConfig.GetStep(layerIndex) != null) {
                AchievementStep achievementStep = achievementConfig.GetStep(layerIndex);
                int iconId = achievementStep.PlayerIcon;
                if (iconId > 0) {
                    if (IconsManuallyAdded == null) {
                        IconsManuallyAdded = new List<int>();
                    }
                    IconsManuallyAdded.Add(iconId);
                }

                // Mark service achievement as unlocked:
                var gameService = GameServicesSingleton.Get().Service();
                if (gameService.IsValid()) {
                    if (Application.platform == RuntimePlatform.IPhonePlayer || 
                        Application.platform == RuntimePlatform.Android) {

                        gameService.UnlockAchievement(achievementStep.GetPlatformAchievementId(Application.platform));
                    }
                }
            }
        }

        public bool HasManuallyAddedIcon(int iconId) {
            if (IconsManuallyAdded == null) return false;
            
            return IconsManuallyAdded.Contains(iconId);
        }

        public bool HasCompletedAchievement(int achievementReq) {
            return false;
        }

        /// <summary>
        /// Returns 0 until SetSeenPlayerIconCount has stored a baseline; after that it is the
        /// current icon count minus the baseline, never below 0. Example: 12 icons now and 9 seen
        /// gives 3.
        /// </summary>
        public int GetUnseenPlayerIconCount() {
            if (!PlayerPrefs.HasKey("seenPlayerIconCount")) return 0;

            List<int> playerIcons = Config.Instance.IconConfig.GetPlayerIconList(true, true);
            int currentIconCount = playerIcons != null ? playerIcons.Count : 0;
            int lastSeenIconCount = PlayerPrefs.GetInt("seenPlayerIconCount");
            int unseenIconCount = currentIconCount - lastSeenIconCount;
            if (unseenIconCount < 0) {
                unseenIconCount = 0;
            }
            return unseenIconCount;
        }

        /// <summary>
        /// Stores the current icon count as the baseline for GetUnseenPlayerIconCount.
        /// </summary>
        public void SetSeenPlayerIconCount() {
            List<int> playerIcons = Config.Instance.IconConfig.GetPlayerIconList(false, true);
            int currentIconCount = playerIcons != null ? playerIcons.Count : 0;
            PlayerPrefs.SetInt("seenPlayerIconCount", currentIconCount);
        }

        /// <summary>
        /// Lazily cached from PlayerPrefs; the setter writes through and updates the cache to 1 or
        /// 0.
        /// </summary>
        public bool HasShownCoolMoments {
            get {
                if (_coolMoments == null) {
                    _coolMoments = PlayerPrefs.GetInt("OnboardingCoolMoments", 0);
                }

                return _coolMoments == 1;
            }
            set {
                PlayerPrefs.SetInt("OnboardingCoolMoments", value ? 1 : 0);
                _coolMoments = value ? 1 : 0;
            }
        }

        /// <summary>
        /// Avatar gifts are searched first, then accessory gifts; received crates are not searched.
        /// </summary>
        public GiftModel GetGiftById(string id) {
            GiftModel gift = AvatarGifts.GetGiftWithId(id);
            if (gift == null) {
                gift = AccessoryGifts.GetGiftWithId(id);
            }

            return gift;
        }
    }

    /// <summary>
    /// Ranking entry read from JSON; each field is bound to a short key by JsonProperty, so a C#
    /// field can be renamed but its key must match the serialized data.
    /// </summary>
    public class RankedPlayer {
        [JsonProperty("_id")]
        public String PlayerId;
        
        [JsonProperty("u")]
        public String Username;

        [JsonProperty("t")]
        public int UsernameCode;

        [JsonProperty("r")]
        public int Rating;

        [JsonProperty("fg")]
        public int Level;

        [JsonProperty("fs")]
        public int Prestige;

        [JsonProperty("gg")]
        public int League;

        [JsonProperty("go")]
        public string ClanName;

        [JsonProperty("x")]
        public int Icon;
    }

    /// <summary>
    /// Adds outfit and match statistics to a ranking entry, with the same key binding.
    /// </summary>
    public class RankedPlayerDetails : RankedPlayer {
        [JsonProperty("fa")]
        public Outfit ActiveOutfit;

        [JsonProperty("ae")]
        public int NumberOfGames;

        [JsonProperty("af")]
        public int Wins;

        [JsonProperty("z")]
        public int Kills;

        [JsonProperty("aa")]
        public int Deaths;

        [JsonProperty("ab")]
        public int Suicides;

        [JsonProperty("gk")]
        public int BestRating;

        [JsonProperty("gm")]
        public int LastPlacement;

        [JsonProperty("gl")]
        public int BestPlacement;

        [JsonProperty("gh")]
        public int LegendaryRating;

        [JsonProperty("gt")]
        public int TwoVsTwoWins;

        [JsonProperty("gs")]
        public int TwoVsTwoGames;
        
        /// <summary>
        /// 0 when no games are recorded, which avoids dividing by zero. Example: 30 wins out of 120
        /// games gives 0.25.
        /// </summary>
        public float WinRate {
            get {
                if (NumberOfGames <= 0) {
                    return 0f;
                }

                return (float)Wins / (float)NumberOfGames;
            }
        }

        /// <summary>
        /// Same guarded ratio for two-versus-two games only.
        /// </summary>
        public float GetTwoVsTwoWinRate() {
            if (TwoVsTwoGames <= 0) {
                return 0f;
            }

            return (float)TwoVsTwoWins / (float)TwoVsTwoGames;
        }

        public bool HasLegendaryStats() {
            return false;
        }
    }

    public class ReceiptCache
    {

    }

    /// <summary>
    /// Reward payload: the *Reward fields are gains, while TotalExperience and TotalLevel are
    /// absolute values that GiveReward assigns directly.
    /// </summary>
    public class RewardContainer {
        [JsonProperty("s")]
        public int SoftCurrencyReward;

        [JsonProperty("h")]
        public int HardCurrencyReward;

        [JsonProperty("n")]
        public int SpinReward;

        [JsonProperty("i")]
        public List<int> Items;

	    [JsonProperty("e")]
        public int ExperienceReward;

        [JsonProperty("f")]
        public int TotalExperience;

        [JsonProperty("g")]
		public int LevelReward;

        [JsonProperty("o")]
		public int TotalLevel;

        /// <summary>
        /// LevelReward is not checked, since GiveReward applies a level only alongside an
        /// experience reward; an Items list that is empty or null does not count.
        /// </summary>
        public bool ContainsReward() {
            return SoftCurrencyReward > 0 || HardCurrencyReward > 0 || SpinReward > 0 || ExperienceReward > 0 || (Items != null && Items.Count > 0);
        }
    }

    /// <summary>
    /// Sale entry bound to short JSON keys; StartTime and EndTime are kept as raw long values.
    /// </summary>
    public class SaleModel {
        [JsonProperty("_id")]
        public int SaleId;

        [JsonProperty("i")]
        public int ItemId;

        [JsonProperty("p")]
        public int SalePrice;

        [JsonProperty("g")]
        public int SaleGems;

        [JsonProperty("x")]
        public long StartTime;
        
        [JsonProperty("y")]
        public long EndTime;
    }
}
