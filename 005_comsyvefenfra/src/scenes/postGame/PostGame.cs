/*
 * Shows the post-race results screen: a ranked row per player, the stored best time for a
 * QuickPlay map, the rating and experience changes from the game result message, and, in
 * QuickPlay, an optional daily reward chest. Awake takes the result message and moves two stat
 * panels off-screen. Start then fills the panels in a fixed order, because later steps read state
 * that earlier steps set. Each frame, UpdateUiElements slides the panels back in; when that
 * finishes it starts the rating and XP animations and the chest timer, and UpdateTransitions then
 * reveals the chest button. Pressing the chest sends a claim request, and SuccessCallback turns
 * the reply into an opened-chest sprite, a reward count and currency animations.
 */
using System;
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using static com.syvefen.fra.config.Product;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.challenge;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes.shop;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.ads;
using com.syvefen.fra.scenes.postGame;

namespace com.syvefen.fra.scenes.postGame
{
	public class PostGame : PostGameBase
	{
		public GameObject PositionList;
		public GameObject PositionRowPrefab;
		public GameObject RateApp;

		public Text ratingText;
		public Text experienceText;

		/// <summary>
		/// Taken from GameController in Awake; the rating and experience setup methods skip their
		/// work when it is null.
		/// </summary>
		private GameResultMessage _gameResultMessage;

		public Button RewardChestButton;
		public RectTransform RewardChestCoins;
		public Text RewardChestLabel;

		/// <summary>
		/// Stays NoReward unless SetupChest picks a chest. PressChestButton and DropChestTransition
		/// both branch on it, so NoReward means no button, no request and an immediately finished
		/// chest transition.
		/// </summary>
		private RewardType rewardTypeChestToCreate = RewardType.NoReward;

		public RectTransform Anchor;

		private bool _doneMoveInTransition;
		private PostGameTransition _mapStatsPostGameTransition;
		private PostGameTransition _gainedRatingAndXpPostGameTransition;

		/// <summary>
		/// The chest timestamp is set in UpdateUiElements only when the panel move-in completes, so
		/// the chest delay is measured from that moment rather than from scene load.
		/// </summary>
		private bool _doneChestTransition;
		private DateTime _onStartedChestTimestamp;
		public float TransitionChestTime = 0.75f;
		private PostGameTransition _chestPostGameTransition;

		/// <summary>
		/// Set by SuccessCallback after a claim reply, which starts the coin timer checked in
		/// UpdateTransitions.
		/// </summary>
		private bool _startCoinsTransition;
		private bool _doneCoinsTransition;
		public float TransitionCoinsTime = 0.75f;
		private DateTime _onStartedCoinsTimestamp;
		
		private DailyRewardChestPicker _dailyRewardChestPickerPicker = new DailyRewardChestPicker();
		/// <summary>
		/// Filled in SuccessCallback from the claimed reward and read by SetRewardBox and
		/// MoneyAnimation, so it must be set before those calls.
		/// </summary>
		private int rewardCount;

		/// <summary>
		/// True only when the account's player finished first in QuickPlay; set while
		/// SetupResultPanel builds the rows.
		/// </summary>
		private bool _canShowRateApp;

		private bool _refreshedPlayerInfoHandler;
		private DateTime _timeToRefreshPlayerInfoHandler;

		public Text XpBoostText;
		public Image RatingImage;
		public Image NumeralImage;

		public SpriteMapper SpriteMapper;
		/// <summary>
		/// Indexed by the EChestType ordinal, so the list needs one sprite per enum value, in the
		/// same order.
		/// </summary>
		public List<Sprite> Chests = new List<Sprite>();
		/// <summary>
		/// Indexed by the ERewardCurrency ordinal: COIN 0, GEM 1, XP 2.
		/// </summary>
		public List<Sprite> RewardCurrency = new List<Sprite>();

		public RectTransform AnimationOrigin;

		public RectTransform XPTransform;

		public RectTransform RatingTransform;
		public RectTransform RatingDestination;

		public Text LevelBestTimeLabel;
		public GameObject NewLevelBestTime;
		/// <summary>
		/// Holds the account player's server finish time from SetupResultPanel.
		/// UpdateLevelBestTimes may replace it with the stored best so that the label shows that
		/// value.
		/// </summary>
		private long _myFinishingTime;

		public PostGameChest RewardChestBase { get; set; }

		/// <summary>
		/// Swaps the chest's sprite for the given state and does nothing when the podium supplied
		/// no chest.
		/// </summary>
		private void SetChest(EChestType type)
		{
			if (RewardChestBase)
			{
				RewardChestBase.GetComponentInChildren<SpriteRenderer>().sprite = Chests[(int)type];
			}
		}

		/// <summary>
		/// Names ending in _O are the opened states of the same chest. The ordinal picks a sprite
		/// from Chests, so new values must be added in step with that list.
		/// </summary>
		private enum EChestType
		{
			COIN, COIN_AD, COIN_AD_O, COIN_O, GEM, GEM_AD, GEM_AD_O, GEM_O, XP, XP_O, STARTERPACK, STARTERPACK_O
		}

		/// <summary>
		/// Runs base.Awake first so that _podium is available before the chest is taken from it.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			if (_podium)
			{
				RewardChestBase = _podium.Chest;
			}
			else
			{
				Debug.LogError("RewardChestBase not set");
			}

			_gameResultMessage = GameController.GameResultMessage;

            // Looked up by path so that a level-up can hide the button and Update can show it
            // again.
            _homeButton = Canvas.transform.Find("Anchor/HomeButton").GetComponent<Button>();

            //Placerar endpanelen utanför skärmen
            RectTransform mapStatsPosition = GameObject.Find("Canvas/Anchor/MapStatBackground").GetComponent<RectTransform>();
			// The start position is the panel's layout position shifted 375 units up. The panel is
			// then snapped there so the lerp in UpdateUiElements brings it back to where it was
			// laid out.
			_mapStatsPostGameTransition = new PostGameTransition()
			{
				ToMove = mapStatsPosition,
				StartPosition = mapStatsPosition.anchoredPosition3D + new Vector3(0, 375 , 0),
				EndPosition = mapStatsPosition.anchoredPosition3D,
			};
			mapStatsPosition.anchoredPosition3D = _mapStatsPostGameTransition.StartPosition; 

			RectTransform gainedRatingAndXpPosition = GameObject.Find("Canvas/Anchor/StatGainedBackground").GetComponent<RectTransform>();
			// Same pattern as the map stats panel, but this panel starts 420 units to the left.
			_gainedRatingAndXpPostGameTransition = new PostGameTransition()
			{
				ToMove = gainedRatingAndXpPosition,
				StartPosition = gainedRatingAndXpPosition.anchoredPosition3D + new Vector3(-420, 0, 0),
				EndPosition = gainedRatingAndXpPosition.anchoredPosition3D,
			};
			gainedRatingAndXpPosition.anchoredPosition3D = _gainedRatingAndXpPostGameTransition.StartPosition;

			// Both stay hidden until DropChestTransition reveals the button or a claim reply shows
			// the reward box.
			RewardChestButton.gameObject.SetActive(false);
			RewardChestCoins.gameObject.SetActive(false);
		}

		/// <summary>
		/// Chests drop only in QuickPlay and only when the daily picker allows one. rewardCurrency
		/// defaults to COIN, so a type the switch does not match, such as NoReward, still gets a
		/// coin icon.
		/// </summary>
		private void SetupChest()
		{
			if (GameController.GameMode != GameMode.QuickPlay)
			{
				return;
			}

			if (_dailyRewardChestPickerPicker.CanDropChest())
			{
				rewardTypeChestToCreate = _dailyRewardChestPickerPicker.ChestTypeToDrop();
				ERewardCurrency rewardCurrency = ERewardCurrency.COIN;

				switch (rewardTypeChestToCreate)
				{
					case RewardType.CoinChest:
						SetChest(EChestType.COIN);
						break;
					case RewardType.CoinVideo:
						SetChest(EChestType.COIN_AD);
						break;
					case RewardType.GemChest:
						rewardCurrency = ERewardCurrency.GEM;
						SetChest(EChestType.GEM);
						break;
					case RewardType.GemVideo:
						rewardCurrency = ERewardCurrency.GEM;
						SetChest(EChestType.GEM_AD);
						break;
					case RewardType.XpBoostChest:
						rewardCurrency = ERewardCurrency.XP;
						SetChest(EChestType.XP);
						break;
					case RewardType.StarterPack:
						rewardCurrency = ERewardCurrency.XP;
						SetChest(EChestType.STARTERPACK);
                        // The same analytics call is made with 2 when the starter pack chest is
                        // pressed.
                        FraAnalytics.GotStarterpackOffer(1);
						break;
				}

				// clear is true here, so the box shows the currency icon with empty text until a
				// claim reply sets a count.
				SetRewardBox(rewardCurrency, true);

				if (rewardTypeChestToCreate != RewardType.NoReward && RewardChestBase)
				{
					RewardChestBase.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// The order matters. SetupResultPanel sets _myFinishingTime and _canShowRateApp, which
		/// UpdateLevelBestTimes and the rate-app check read. SetupChest activates the chest that
		/// OnboardingPostGame tests for.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			SetupResultPanel();
			UpdateLevelBestTimes();
			SetupExperienceChange();
			SetupRatingChange();
			SetupChest();
			OnboardingPostGame();

			// The rate-app prompt takes precedence. An interstitial is considered only from the
			// fourth game of the session (more than 3 played) and only if one is ready.
			if (_canShowRateApp && Storage.Instance.PlayerAccount.ShowRateApp())
			{
				RateApp.SetActive(true);
			}
			else if (Storage.Instance.PlayerAccount.GamesPlayedThisSession > 3)
			{
				if (AdInterface.Instance.IsInterstitialReady())
				{
					AdInterface.Instance.ShowInterstitial();
				}
			}

			//start bot timer for set time after update
			if (ApplicationConfig.Instance.Bot)
			{
				// Bot runs leave the results screen automatically after 2 seconds.
				Invoke("BotChangeScene", 2);
			}
		}

		void BotChangeScene()
		{
			ChangeScene.LoadMainMenu();
		}

		/// <summary>
		/// Treats _players[0] as the winner, the same ordering SetupResultPanel numbers as position
		/// 1, so the list must not be empty here.
		/// </summary>
		private void OnboardingPostGame()
		{
			if (Storage.Instance.OnboardingState != null)
			{
				bool foundFastestTime = _players[0].PlayerId.Equals(Storage.Instance.PlayerAccount.PlayerId);

				Storage.Instance.OnboardingState.PlayedAGame(foundFastestTime, false, false);
				
				if (GameController.MainPlayer)
				{
					Storage.Instance.OnboardingState.GotKills(GameController.MainPlayer.Kills);
					Storage.Instance.OnboardingState.GotRating();
				}

				// The forced-click overlay appears only when SetupChest has actually activated a
				// chest.
				if (RewardChestBase && Storage.Instance.OnboardingState.InForcedChestState() && RewardChestButton != null && RewardChestBase.gameObject.activeSelf)
				{
					OverlayParameters parameters =  new OverlayParameters()
					{
						HelperClickPosition = new Vector3(176, 100, 0),
						KeepAlive = true
					};
					ForceClickOverlay.CreateOverlay(parameters);
				}
			}
		}

		/// <summary>
		/// Returns early when the button is hidden, which covers both the time before
		/// DropChestTransition reveals it and any press after the first, since the button is hidden
		/// below.
		/// </summary>
		public override void PressChestButton()
		{
			if (RewardChestButton.gameObject.activeSelf == false)
			{
				return;
			}

			CurrencyJuiceSounds.PlayYouWinSound(false);

			RewardChestCoins.gameObject.SetActive(true);
			RewardChestButton.gameObject.SetActive(false);

			ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.POSTGAMEMUL);
			
			// The starter pack opens its popup scene and sends no claim request; clearing
			// ShowPostGameStarterPack is the only account change made here.
			if (rewardTypeChestToCreate == RewardType.StarterPack)
			{
				SetChest(EChestType.STARTERPACK_O);

                FraAnalytics.GotStarterpackOffer(2);
				ChangeScene.LoadScene(ChangeScene.LoadableScene.StarterpackPopup, true);
				Storage.Instance.PlayerAccount.ShowPostGameStarterPack = false;

			} else if (rewardTypeChestToCreate != RewardType.NoReward)
			{
				// Video rewards pass the request to AdInterface together with the reward type,
				// while other chests queue it on SocialServer. Either way the reply is handled by
				// SuccessCallback.
				Request request = ClaimDailyRewardRequest.CreateClaimReward(rewardTypeChestToCreate, _gameResultMessage.deltaExperience);
				
				if (rewardTypeChestToCreate == RewardType.CoinVideo || rewardTypeChestToCreate == RewardType.GemVideo)
				{
					Storage.Instance.PlayerAccount.AdsWatchedThisSession++;
					AdInterface.Instance.ShowVideo(request, rewardTypeChestToCreate);
				}
				else
				{
                    SocialServer.Instance.QueueRequest(request);
				}
			}

			// The podium opens the chest on every path past the guard, before any reply has
			// arrived.
			_podium.OpenChest();
		}

		/// <summary>
		/// Creates one row per player in list order and, in parallel, builds two newline-joined
		/// rich-text strings of names and times that are stored on CoolMoments.
		/// </summary>
		private void SetupResultPanel()
		{
			string playerNamesString = string.Empty;
			string playerTimesString = string.Empty;

			for (int i = 0; i < this._players.Count; i++)
			{
				Player player = this._players[i];

				GameObject listObject = Instantiate(PositionRowPrefab) as GameObject;
				Transform rowPosition = listObject.transform;

				rowPosition.SetParent(PositionList.transform);
				rowPosition.localScale = Vector3.one;
				// Resets the local z to 0 after parenting while keeping the x and y the row had.
				rowPosition.localPosition = new Vector3(rowPosition.localPosition.x, rowPosition.localPosition.y, 0);

				string playerTime;

				if (player.FinishState == FinishState.Disconnected)
				{
					playerTime = "DISCONNECTED";
				}
				else if (player.FinishState == FinishState.Eliminated)
				{
					playerTime = "ELIMINATED";
				}
				else
				{
					// The first row shows an absolute time and every other row shows the gap to
					// the first row. Example: a winner at 65430 ms shows "65.43s", and a player at
					// 67010 ms shows "+1.58s" (1580 ms).
					playerTime = (i == 0 ? (GetTimeString(player.ServerFinishTime) + 's') : '+' + GetTimeString(player.ServerFinishTime - this._players[0].ServerFinishTime) + 's');
				}

				Text playerName = rowPosition.FindChild("PlayerName").GetComponent<Text>();
				playerName.text = ((i + 1) + ". " + player.PlayerName);

				Text PlayerTime = rowPosition.FindChild("PlayerTime").GetComponent<Text>();
				PlayerTime.text = playerTime;

				string playerNameString = player.PlayerName;
				string playerTimeString = PlayerTime.text;

				bool isMainPlayer = false;
				// If either id is null, the row is treated as someone else's and can never enable
				// the rate-app prompt.
				if (player.PlayerId != null && Storage.Instance.PlayerAccount.PlayerId != null)
				{
					isMainPlayer = player.PlayerId.Equals(Storage.Instance.PlayerAccount.PlayerId);
					if (isMainPlayer && i == 0 && GameController.GameMode == GameMode.QuickPlay)
					{
						_canShowRateApp = true;
					}
				}
				if (isMainPlayer)
				{
					playerName.color = SpriteMapper.PrimaryColor;
					PlayerTime.color = SpriteMapper.PrimaryColor;
					_myFinishingTime = player.ServerFinishTime;

					// The rows are coloured through their Text components, while the shared
					// strings carry the same colour as inline color tags.
					playerNameString = "<color=#" + Ferr.ColorUtil.ToHex(SpriteMapper.PrimaryColor) + ">" + playerNameString + "</color>";
					playerTimeString = "<color=#" + Ferr.ColorUtil.ToHex(SpriteMapper.PrimaryColor) + ">" + playerTimeString + "</color>";
				}
				else if (GameController.GameMode == GameMode.TwoVersusTwo && player.ClanId == GameController.MainPlayer.ClanId)
				{
					playerName.color = SpriteMapper.PrimaryColor;
					PlayerTime.color = SpriteMapper.PrimaryColor;

					playerNameString = "<color=#" + Ferr.ColorUtil.ToHex(SpriteMapper.PrimaryColor) + ">" + playerNameString + "</color>";
					playerTimeString = "<color=#" + Ferr.ColorUtil.ToHex(SpriteMapper.PrimaryColor) + ">" + playerTimeString + "</color>";
				}
				else
				{
					playerName.color = SpriteMapper.SecondaryColor;
					PlayerTime.color = SpriteMapper.SecondaryColor;
				}

				// The clan tag is added only to the shared string, not to the row's own text.
				string clan = player.ClanName;
				if (!string.IsNullOrEmpty(clan))
				{
					playerNameString = playerNameString + " <color=grey><size=32>" + clan + "</size></color>";
				}

				playerNamesString += playerNameString;
				playerTimesString += playerTimeString;

				// No newline is added after the last player, so the strings have one line per
				// player with no trailing break.
				if (i != this._players.Count - 1)
				{
					playerNamesString += '\n';
					playerTimesString += '\n';
				}
			}

			CoolMoments.Get().PodiumString = playerNamesString;
			CoolMoments.Get().PodiumTimeString = playerTimesString;
		}

		/// <summary>
		/// Converts milliseconds to seconds with two truncated decimal places. Example: 5034 gives
		/// 5 seconds and 34 ms, which becomes 3 hundredths and is padded to "5.03". long.MaxValue
		/// is treated as the disconnected marker.
		/// </summary>
		public static string GetTimeString(long finishTime)
		{
			if (finishTime >= long.MaxValue)
			{
				return "DISCONNECTED";
			}

			long timesecs = finishTime / 1000L;
			long timeMS = finishTime % 1000L;
			long time = timeMS / 10L;

			string timeString = timesecs + ".";
			// Pads single-digit hundredths so that 3 is shown as "03" and not "3".
			if (time < 10)
			{
				timeString += 0;
			}
			timeString += time;

			return timeString;
		}

		/// <summary>
		/// Runs only in QuickPlay with a map index of 1 or more, and keeps one PlayerPrefs key per
		/// map index. Values are cast to int because PlayerPrefs stores ints.
		/// </summary>
		private void UpdateLevelBestTimes()
		{
			if (GameController.GameMode != GameMode.QuickPlay || GameController.LastQuickplayMap < 1)
			{
				return;
			}

			bool isnewbesttime = false;
			string levelkey = "LevelBestTimeLevel" + GameController.LastQuickplayMap;
			if (!PlayerPrefs.HasKey(levelkey))
			{
				// The first finished race on a map becomes the stored best, but it is not flagged
				// as a new best time.
				if (_myFinishingTime >= long.MaxValue)
				{
					return;
				}
				PlayerPrefs.SetInt(levelkey, (int)_myFinishingTime);
			}
			else
			{
				int PlayerPrefsTime = PlayerPrefs.GetInt(levelkey);
				// Example: a stored 70000 and a finish of 65430 flag a new best and store 65430. A
				// finish of 72000 leaves 70000 stored, and the label shows "70.00s".
				if (_myFinishingTime < PlayerPrefsTime)
				{
					isnewbesttime = true;
					PlayerPrefs.SetInt(levelkey, (int)_myFinishingTime);
				}
				else
				{
					_myFinishingTime = PlayerPrefsTime;
				}
			}

            NewLevelBestTime.SetActive(isnewbesttime);
			LevelBestTimeLabel.gameObject.SetActive(true);
			LevelBestTimeLabel.text = string.Format("BEST TIME: {0}s", GetTimeString(_myFinishingTime));
		}

		/// <summary>
		/// Shows a signed delta, with "+" also for zero (12 gives "+12", 0 gives "+0", -5 gives
		/// "-5"). It also copies the server's total rating and league into the account and updates
		/// the league shield.
		/// </summary>
		private void SetupRatingChange()
		{
			if (_gameResultMessage != null)
			{
				var deltaChange = ((_gameResultMessage.deltaRating >= 0) ? "+" : string.Empty) + _gameResultMessage.deltaRating;

				ratingText.text = deltaChange;

				Storage.Instance.PlayerAccount.Rating = _gameResultMessage.totalRating;
				Storage.Instance.PlayerAccount.League = _gameResultMessage.league;
				SpriteMapper.SetLeagueShieldAndNumeral(_gameResultMessage.league, RatingImage, NumeralImage);
			}
		}

		/// <summary>
		/// Shows the signed XP delta and stores the server's total experience. On a level-up it
		/// stores the new level and hides the home button for 1.3 seconds; Update shows the button
		/// again. Reaching the configured MaxLevel turns on the prestige offer.
		/// </summary>
		private void SetupExperienceChange()
		{
			if (_gameResultMessage != null)
			{
				var deltaChange = ((_gameResultMessage.deltaExperience >= 0) ? "+" : string.Empty) + _gameResultMessage.deltaExperience;

				experienceText.text = deltaChange;

				Storage.Instance.PlayerAccount.SetExperience(_gameResultMessage.totalExperience);

				var levelChange = _gameResultMessage.deltaLevel;
				if (levelChange > 0)
				{
					Storage.Instance.PlayerAccount.SetLevel(_gameResultMessage.totalLevel);
					if (_gameResultMessage.totalLevel >= Config.Instance.AwardConfig.MaxLevel)
					{
						Storage.Instance.PlayerAccount.ShowPrestigeOffer = true;
					}

					LockSceneLeavingButtons();
					_unlockButtonsAfterForced = DateTime.UtcNow.AddSeconds(1.3f);
				}

				float xpModifierLeague = 1;
				float xpModifierClanSelf = 1;
				float xpModifierClanOther = 1;
				float xpModifierAdBooster = 1;
				float xpModifierPermanentBooster = 1;
				float xpModifierPotionSelf = 1;

				// Each modifier counts only above 1, so a value of 1 or less contributes 1.
				// Example: league 1.5 and clan 1.2 multiply to 1.8, shown as "x1.8".
				if (_gameResultMessage.xpModifierAdBooster > 1.0f)
				{
					xpModifierAdBooster = _gameResultMessage.xpModifierAdBooster;
				}

				if (_gameResultMessage.xpModifierClanSelf > 1.0f)
				{
					xpModifierClanSelf = _gameResultMessage.xpModifierClanSelf;
				}

				if (_gameResultMessage.xpModifierClanOther > 1.0f)
				{
					xpModifierClanOther = _gameResultMessage.xpModifierClanOther;
				}

				if (_gameResultMessage.xpModifierLeague > 1)
				{
					xpModifierLeague = _gameResultMessage.xpModifierLeague;
				}

				if (_gameResultMessage.xpModifierPermanentBooster > 1.0f)
				{
					xpModifierPermanentBooster = _gameResultMessage.xpModifierPermanentBooster;
				}

				if (_gameResultMessage.xpModifierPotionSelf > 1.0f)
				{
					xpModifierPotionSelf = _gameResultMessage.xpModifierPotionSelf;
				}

				float xpBoost = (xpModifierLeague * xpModifierClanSelf * xpModifierClanOther * xpModifierAdBooster * xpModifierPermanentBooster * xpModifierPotionSelf);

				XpBoostText.text = "x" + StringUtils.FloatStringWith1Decimal(xpBoost);
			}
		}

		/// <summary>
		/// DateTime.MaxValue means no unlock is pending. Update compares against it every frame,
		/// and UnlockSceneLeavingButtons resets it so the unlock runs once.
		/// </summary>
		private DateTime _unlockButtonsAfterForced = DateTime.MaxValue;

		private Button _homeButton;

		private void LockSceneLeavingButtons()
		{
			_homeButton.gameObject.SetActive(false);
		}

		private void UnlockSceneLeavingButtons()
		{
			_unlockButtonsAfterForced = DateTime.MaxValue;
			_homeButton.gameObject.SetActive(true);
		}

		/// <summary>
		/// moveInTime is the fraction of TransitionInTime that has passed since the scene loaded.
		/// The block below runs once, on the first frame where that fraction reaches 1.
		/// </summary>
		protected override void UpdateUiElements()
		{
			base.UpdateUiElements();

			var timeSinceLoad = (DateTime.UtcNow - _onSceneLoadedTimestamp).TotalSeconds;
			float moveInTime = (float)(timeSinceLoad / TransitionInTime);

			if (_mapStatsPostGameTransition != null && _gainedRatingAndXpPostGameTransition != null)
			{
				_mapStatsPostGameTransition.Lerp(moveInTime);
				_gainedRatingAndXpPostGameTransition.Lerp(moveInTime);
			}

			if (moveInTime >= 1.0f && !_doneMoveInTransition)
			{
				_doneMoveInTransition = true;

				int deltaRating = 0;
				if (_gameResultMessage != null)
				{
					deltaRating = _gameResultMessage.deltaRating;
				}

				// The rating animation runs only for a positive delta, so losses and zero changes
				// show no fly-in.
				if (deltaRating > 0 && RatingTransform)
				{
					CurrencyJuiceAnimation.CreateRatingAnimation(Anchor, RatingTransform.position, RatingDestination.position, deltaRating);
				}

				int deltaExperience = 0;
				if (_gameResultMessage != null)
				{
					deltaExperience = _gameResultMessage.deltaExperience;
				}

				if (deltaExperience > 0)
				{
					PlayerInfoHandler playerInfo = PlayerInfoHandler.Instance;

					if (XPTransform && playerInfo)
					{
						CurrencyJuiceAnimation.CreateXpAnimation(Anchor, XPTransform.position, playerInfo.GetExperienceTargetPosition(), deltaExperience);
					}
				}

				// Starts the chest delay used by DropChestTransition and schedules the player info
				// refresh for 1.25 seconds later.
				_onStartedChestTimestamp = DateTime.UtcNow;

				_timeToRefreshPlayerInfoHandler = _onStartedChestTimestamp.AddSeconds(1.25f);
			}
		}

		public void Test()
		{
			ShopOverlay.AutoGoto = 2007;
			MainMenu.GoToShop = true;
			ChangeScene.LoadMainMenu();
		}

		/// <summary>
		/// With no chest, the transition is marked done at once. Otherwise, once
		/// TransitionChestTime has passed since the move-in, it reveals the chest button a single
		/// time.
		/// </summary>
		private void DropChestTransition()
		{
			if (rewardTypeChestToCreate == RewardType.NoReward)
			{
				_doneChestTransition = true;
				return;
			}

			var timeSincDropping = (DateTime.UtcNow - _onStartedChestTimestamp).TotalSeconds;

			if (timeSincDropping > TransitionChestTime && !_doneChestTransition)
			{
				_doneChestTransition = true;

				RewardChestButton.gameObject.SetActive(true);

				// During forced-chest onboarding, an overlay is shown that only lets the chest
				// button be pressed.
				if (Storage.Instance.OnboardingState != null && Storage.Instance.OnboardingState.InForcedChestState())
				{
					Storage.Instance.OnboardingState.HasShownForcedVideoAd = true;
					OverlayParameters parameters = new OverlayParameters()
					{
						HelperText = "Oh! A chest, let's open it!",
						ButtonToAllowPressesOn = RewardChestButton,
					};
					ForceClickOverlay.CreateOverlay(parameters);
				}
			}
		}

		/// <summary>
		/// Only marks the coin phase as finished once TransitionCoinsTime has passed since the
		/// claim reply.
		/// </summary>
		private void ChestCoinsTransition()
		{
			var timeSinceCollecting = (DateTime.UtcNow - _onStartedCoinsTimestamp).TotalSeconds;

			if (timeSinceCollecting > TransitionCoinsTime && !_doneCoinsTransition)
			{
				_doneCoinsTransition = true;
			}
		}

		/// <summary>
		/// Keeps the animation origin one world unit above the chest each frame, so reward
		/// animations start from the chest.
		/// </summary>
		private void UpdateChestSpawn()
		{
			if (RewardChestBase)
			{
				AnimationOrigin.position = RewardChestBase.transform.position + Vector3.up;
			}
		}

		/// <summary>
		/// The chest origin and the button unlock run before base.Update.
		/// </summary>
		protected override void Update()
		{
			UpdateChestSpawn();
			if (DateTime.UtcNow > _unlockButtonsAfterForced)
			{
				UnlockSceneLeavingButtons();
			}

			base.Update();
		}

		/// <summary>
		/// Each phase is gated by the previous one: the chest waits for the move-in, the coin timer
		/// waits for a claim reply, and the player info refresh runs once after its scheduled time.
		/// </summary>
		protected override void UpdateTransitions()
		{
			if (_doneMoveInTransition && !_doneChestTransition)
			{
				DropChestTransition();
			}

			if (_startCoinsTransition && !_doneCoinsTransition)
			{
				ChestCoinsTransition();
			}

			if (!_refreshedPlayerInfoHandler)
			{
				if (DateTime.UtcNow > _timeToRefreshPlayerInfoHandler)
				{
					_refreshedPlayerInfoHandler = true;
					PlayerInfoHandler.Instance.RefreshWithAnimation();
				}
			}
		}

		/// <summary>
		/// Applies the same above-1 rule as SetupExperienceChange, then lists each active modifier
		/// on its own line. Example: league 1.5 and potion 2 give "League x1.5\nPotion x2.0"
		/// (assuming one-decimal formatting). With no modifier above 1 it shows a fallback message.
		/// </summary>
		public void ShowXpBoostSources()
		{
			float xpModifierLeague = 1;
			float xpModifierClanSelf = 1;
			float xpModifierClanOther = 1;
			float xpModifierAdBooster = 1;
			float xpModifierPermanentBooster = 1;
			float xpModifierPotionSelf = 1;

			if (_gameResultMessage.xpModifierAdBooster > 1.0f)
			{
				xpModifierAdBooster = _gameResultMessage.xpModifierAdBooster;
			}

			if (_gameResultMessage.xpModifierClanSelf > 1.0f)
			{
				xpModifierClanSelf = _gameResultMessage.xpModifierClanSelf;
			}

			if (_gameResultMessage.xpModifierClanOther > 1.0f)
			{
				xpModifierClanOther = _gameResultMessage.xpModifierClanOther;
			}

			if (_gameResultMessage.xpModifierLeague > 1)
			{
				xpModifierLeague = _gameResultMessage.xpModifierLeague;
			}

			if (_gameResultMessage.xpModifierPermanentBooster > 1.0f)
			{
				xpModifierPermanentBooster = _gameResultMessage.xpModifierPermanentBooster;
			}
			
			if (_gameResultMessage.xpModifierPotionSelf > 1.0f)
			{
				xpModifierPotionSelf = _gameResultMessage.xpModifierPotionSelf;
			}

			string bubbleText = string.Empty;

			if (xpModifierLeague > 1.0f)
			{
				bubbleText = bubbleText + "League x" + StringUtils.FloatStringWith1Decimal(xpModifierLeague);
			}

			if (xpModifierClanSelf > 1.0f)
			{
				if (bubbleText.Length > 0)
				{
					bubbleText += "\n";
				}

				bubbleText = bubbleText + "Clan x" + StringUtils.FloatStringWith1Decimal(xpModifierClanSelf);
			}

			if (xpModifierClanOther > 1.0f)
			{
				if (bubbleText.Length > 0)
				{
					bubbleText += "\n";
				}

				bubbleText = bubbleText + "Clan Other x" + StringUtils.FloatStringWith1Decimal(xpModifierClanOther);
			}

			if (xpModifierAdBooster > 1.0f)
			{
				if (bubbleText.Length > 0)
				{
					bubbleText += "\n";
				}

				bubbleText = bubbleText + "Video x" + StringUtils.FloatStringWith1Decimal(xpModifierAdBooster);
			}

			if (xpModifierPermanentBooster > 1.0f)
			{
				if (bubbleText.Length > 0)
				{
					bubbleText += "\n";
				}

				bubbleText = bubbleText + "Boost x" + StringUtils.FloatStringWith1Decimal(xpModifierPermanentBooster);
			}

			if (xpModifierPotionSelf > 1.0f)
			{
				if (bubbleText.Length > 0)
				{
					bubbleText += "\n";
				}

				bubbleText = bubbleText + "Potion x" + StringUtils.FloatStringWith1Decimal(xpModifierPotionSelf);
			}

			if (bubbleText.Length > 0)
			{
				TextBubbleFactory.CreateTextBubble(XpBoostText.transform, bubbleText);
			}
			else
			{
				TextBubbleFactory.CreateTextBubble(XpBoostText.transform, "No XP boosts active!");
			}
		}

		/// <summary>
		/// In QuickPlay, the no-rating text is used only when in a party at league 17 or above.
		/// Modes other than QuickPlay and Custom show no bubble.
		/// </summary>
		public void ShowRatingDescriptionBubble(GameObject button)
		{
			if (GameController.GameMode == GameMode.QuickPlay)
			{
				if (PartyModule.Instance.InParty() && Storage.Instance.PlayerAccount.League >= 17)
				{
					TextBubbleFactory.CreateTextBubble(button.transform, "You get no rating while playing with friends, when you are in Elite League");
				}
				else
				{
					TextBubbleFactory.CreateTextBubble(button.transform, "Rating gained from this race");
				}
			}
			else if (GameController.GameMode == GameMode.Custom)
			{
				TextBubbleFactory.CreateTextBubble(button.transform, "You get no rating while playing Custom games");
			}
		}

		public void ShowXpDescriptionBubble(GameObject button)
		{
			if (GameController.GameMode == GameMode.QuickPlay)
			{
				TextBubbleFactory.CreateTextBubble(button.transform, "Experience gained from this race");
			}
			else if (GameController.GameMode == GameMode.Custom)
			{
				TextBubbleFactory.CreateTextBubble(button.transform, "You get no experience while playing Custom games");
			}
		}

		/// <summary>
		/// Starts one animation for each reward kind that is positive in the reply. All of them use
		/// rewardCount, so the amount shown follows the type chosen in SuccessCallback.
		/// </summary>
		private void MoneyAnimation(ClaimDailyRewardResponse rewardResponse)
		{
			if (rewardResponse.RewardValue.SoftCurrencyReward > 0)
			{
				GameObject element = PlayerAccount.GetCurrencyElement(ECurrency.COINS, false);
				ScrollElement scroll = element.GetComponent<ScrollElement>();
				CurrencyJuiceAnimation.CreateCoinAnimation(Anchor, AnimationOrigin.position, scroll.TargetPosition(), rewardCount, ECurrency.COINS);
			}

			if (rewardResponse.RewardValue.HardCurrencyReward > 0)
			{
				GameObject element = PlayerAccount.GetCurrencyElement(ECurrency.GEMS, false);
				ScrollElement scroll = element.GetComponent<ScrollElement>();
				CurrencyJuiceAnimation.CreateCoinAnimation(Anchor, AnimationOrigin.position, scroll.TargetPosition(), rewardCount, ECurrency.GEMS);
			}

			if (rewardResponse.RewardValue.ExperienceReward > 0)
			{
				CurrencyJuiceAnimation.CreateXpAnimation(Anchor, AnimationOrigin.position, PlayerInfoHandler.Instance.GetExperienceTargetPosition(), rewardCount, -2.5f);
			}
		}

		/// <summary>
		/// For a claim reply, picks the count and the opened sprite from the claimed type, then
		/// runs the animations, fills the reward box and starts the coin timer. The default branch
		/// covers the starter pack and any other type, using the experience reward.
		/// </summary>
		public override void SuccessCallback(Response response)
		{
			base.SuccessCallback(response);
			if (response is ClaimDailyRewardResponse)
			{
				ClaimDailyRewardResponse rewardResponse = (ClaimDailyRewardResponse)response;
				rewardCount = 0;
				ERewardCurrency rewardCurrency = ERewardCurrency.COIN;
				bool startXpSprite = false;
				switch (rewardResponse.RewardTypeClaimed)
				{
					case RewardType.CoinChest:
						rewardCount = rewardResponse.RewardValue.SoftCurrencyReward;
						SetChest(EChestType.COIN_O);
						break;
					case RewardType.CoinVideo:
						rewardCount = rewardResponse.RewardValue.SoftCurrencyReward;
						SetChest(EChestType.COIN_AD_O);
						break;
					case RewardType.GemChest:
						rewardCurrency = ERewardCurrency.GEM;
						rewardCount = rewardResponse.RewardValue.HardCurrencyReward;
						SetChest(EChestType.GEM_O);
						break;
					case RewardType.GemVideo:
						rewardCurrency = ERewardCurrency.GEM;
						rewardCount = rewardResponse.RewardValue.HardCurrencyReward;
						SetChest(EChestType.GEM_AD_O);
						break;
					case RewardType.XpBoostChest:
						rewardCurrency = ERewardCurrency.XP;
						rewardCount = rewardResponse.RewardValue.ExperienceReward;
						SetChest(EChestType.XP_O);
						startXpSprite = true;
						break;
					default:
                        // Starterpack
						rewardCount = rewardResponse.RewardValue.ExperienceReward;
						rewardCurrency = ERewardCurrency.XP;
						SetChest(EChestType.XP_O);
						startXpSprite = true;
						break;
				}

				MoneyAnimation(rewardResponse);
				if (startXpSprite)
				{
					PlayerInfoHandler.Instance.RefreshWithAnimation();
				}

				RewardChestCoins.gameObject.SetActive(true);
				RewardChestButton.gameObject.SetActive(false);
				SetRewardBox(rewardCurrency);
				_startCoinsTransition = true;
				_onStartedCoinsTimestamp = DateTime.UtcNow;
			}
			else if (response is SmackTalkResponse)
			{
				SmackTalkResponse smackTalkResponse = (SmackTalkResponse)response;
				// Smack-talk replies only show the sender's icon.
				ShowSmacktalkIcon(smackTalkResponse.SenderPlayerId, smackTalkResponse.SmackTalkId);
			}
		}

		/// <summary>
		/// Looks up the "Text" and "IconCoin" children by name and sets the icon from the
		/// RewardCurrency list. With clear the count is blank; otherwise it shows, for example,
		/// "+50" for a rewardCount of 50.
		/// </summary>
		private void SetRewardBox(ERewardCurrency iconindex, bool clear = false)
		{
			Text number = RewardChestCoins.Find("Text").GetComponent<Text>();
			Image image = RewardChestCoins.Find("IconCoin").GetComponent<Image>();
			image.sprite = RewardCurrency[(int)iconindex];
			number.text = (clear ? string.Empty : "+" + rewardCount);
		}

		public override void ErrorCallback(Response response)
		{
		}

		/// <summary>
		/// The ordinal indexes the RewardCurrency sprite list, so values and list order must match.
		/// </summary>
		private enum ERewardCurrency
		{
			COIN, GEM, XP
		}
	}
}
