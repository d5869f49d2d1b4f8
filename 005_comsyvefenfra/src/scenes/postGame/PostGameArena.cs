/*
 * Builds the arena post-game screen from the run's win and loss counts, taken from the game result
 * message or, when there is none, from the stored active run with the game marked as still
 * running. Awake uses these counts to pick the badge, the chest sprite and which chest controls
 * are visible. Start then fills the loss icons and win count, builds the standings list and
 * reports the game to onboarding. ClaimChest can succeed once per screen, and toggling the list
 * rebuilds its rows.
 */
using System;
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using Ferr;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.postGame
{
	public class PostGameArena : PostGameBase
	{
		public Sprite ArenaLossSprite;

		public Sprite[] ChestSprites;
		public Sprite[] ChestOpenSprites;

		Text _winText;

		public List<Image> LossIcons;
		public Transform Anchor;

		bool _canUnlockChest;
		bool _hasUnlockedChest;
		bool _expandedList;
		bool _gameNotOver;
		int _arenaWins;
		int _arenaLosses;

		public GameObject PositionRowPrefab;
		public Transform PositionList;
		public RectTransform PositionBackground;

		public GameObject ChestBase;
		public GameObject ChestAnimation;
		public GameObject RewardChestButton;
		public GameObject WinsContainer;
		public Image WinsBadge;

		public Sprite BronzeBadge;
		public Sprite SilverBadge;
		public Sprite GoldBadge;

		public Image ArenaChestSprite;
		public SetSprite ChestAnimationSwapSprite;

		public AudioSource ChestUpSound;

		public Button ChatButton;

		public SpriteMapper SpriteMapper;

		protected override void Awake()
		{
			base.Awake();

			// No result message means the match is still in progress, so later steps hide finish
			// times and disable cool moments.
			if (GameController.GameResultMessage == null)
			{
				_arenaWins = Storage.Instance.ArenaState.ActiveArenaRun.GetWins();
				_arenaLosses = Storage.Instance.ArenaState.ActiveArenaRun.GetLosses();
				_gameNotOver = true;
			}
			else
			{
				_arenaWins = GameController.GameResultMessage.arenaWins;
				_arenaLosses = GameController.GameResultMessage.arenaLosses;
			}

			// The run counts as over at 3 losses or 12 wins, e.g. 12 wins and 1 loss unlocks the
			// chest.
			_canUnlockChest = (_arenaLosses >= 3 || _arenaWins >= 12);

			int chestIndex = _arenaWins;
			int shownChestIndex = chestIndex;

			// Badge thresholds: 0 to 3 wins is bronze, 4 to 7 is silver, 8 or more is gold.
			WinsBadge.sprite = BronzeBadge;
			if (_arenaWins >= 8) WinsBadge.sprite = GoldBadge;
			else if (_arenaWins >= 4) WinsBadge.sprite = SilverBadge;

			// Top three counts as a finish. After a finished, completed game the chest starts one
			// step back and the animation callback raises it, e.g. 5 wins shows chest 4, then
			// chest 5.
			bool playerFinished = GameController.MainPlayer.FinishingPosition <= 3;
			if (!playerFinished || _gameNotOver) Destroy(ChestAnimation);
			if (playerFinished && !_gameNotOver)
			{
				shownChestIndex--;
			}

			// Clamping to 0 to 12 means ChestSprites needs at least 13 entries.
			ArenaChestSprite.sprite = ChestSprites[Mathf.Clamp(shownChestIndex, 0, 12)];

			// The callback captures chestIndex, not the decremented shownChestIndex.
			ChestAnimationSwapSprite.ActionToCall = () =>
			{
				ArenaChestSprite.sprite = ChestSprites[Mathf.Clamp(chestIndex, 0, 12)];
				ChestUpSound.Play();
			};

			// An unlockable run shows the reward button in place of the chest base.
			if (_canUnlockChest)
			{
				ChestBase.SetActive(false);
			}
			else
			{
				RewardChestButton.SetActive(false);
			}

			ChatButton.interactable = playerFinished;
		}

		protected override void Start()
		{
			base.Start();

			SetupArenaText();

			SetupResultPanel();

			OnboardingPostGame();
		}

		void OnboardingPostGame()
		{
			var state = Storage.Instance.OnboardingState;
			if (state != null)
			{
				var win = GameController.MainPlayer.FinishingPosition <= 3;
				var tutorial = false;

				state.PlayedAGame(win, tutorial, true);
				if (GameController.MainPlayer)
				{
					state.GotKills(GameController.MainPlayer.Kills);
				}
			}
		}

		/// <summary>
		/// Refuses locked or already claimed chests. The flag is set before the scene load, so a
		/// second press is ignored.
		/// </summary>
		public void ClaimChest()
		{
			if (!_canUnlockChest)
			{
				Loggers.Game.Info("Tried to unlock locked chest");
				return;
			}

			if (_hasUnlockedChest)
			{
				Loggers.Game.Info("Tried to unlock already claimed chest");
				return;
			}

			_hasUnlockedChest = true;

			CurrencyJuiceSounds.PlayYouWinSound(true);
			ChangeScene.LoadScene(ChangeScene.LoadableScene.ArenaRewards, true);

			int chestIndex = _arenaWins;

			ArenaChestSprite.sprite = ChestOpenSprites[Mathf.Clamp(chestIndex, 0, 12)];
			RewardChestButton.SetActive(false);
			WinsContainer.SetActive(false);
		}

		public void SetupArenaText()
		{
			if (LossIcons.Count > 0)
			{
				// The first _arenaLosses icons are marked, so LossIcons needs at least that many
				// entries.
				for (int i = 0; i < _arenaLosses; i++)
				{
					LossIcons[i].sprite = ArenaLossSprite;
				}
			}

			// Looked up by hierarchy path, so renaming any object on that path breaks the lookup.
			_winText = GameObject.Find("Canvas/Anchor/TotalWins/TextWinsNumber").GetComponent<Text>();
			_winText.text = string.Empty + _arenaWins;
		}

		public void ToggleExpandPlayerList()
		{
			_expandedList = !_expandedList;

			Vector2 backgroundSize = PositionBackground.sizeDelta;
			// 430 is the expanded height and 240 the collapsed one.
			backgroundSize.y = _expandedList ? 430f : 240f;
			PositionBackground.sizeDelta = backgroundSize;

			SetupResultPanel();
		}

		protected override void CoolMomentsPostGame()
		{
			if (_gameNotOver)
			{
				CoolMomentsButton.interactable = false;
				return;
			}
			base.CoolMomentsPostGame();
		}

		/// <summary>
		/// Destroys old rows, then builds up to 3 rows, or 8 when expanded, from _players in order,
		/// capped at its count. Also builds newline-joined podium strings for CoolMoments.
		/// </summary>
		void SetupResultPanel()
		{
			string playerString = string.Empty;
			string playerTimeString = string.Empty;

			if (PositionList.childCount > 0)
			{
				for (int i = PositionList.childCount - 1; i >= 0; --i)
				{
					Destroy(PositionList.GetChild(i).gameObject);
				}
			}

			int shownResults = 3;
			if (_expandedList) shownResults = 8;
			if (shownResults > _players.Count) shownResults = _players.Count;

			for (int i = 0; i < shownResults; i++)
			{
				Player target = _players[i];

				GameObject result = Instantiate(PositionRowPrefab);
				Transform resultTransform = result.transform;
				resultTransform.SetParent(PositionList);
				resultTransform.localScale = new Vector3(1f, 1f, 1f);
				resultTransform.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f, 0f);

				string addString;
				// Shows a status label for dropped players and "?" while the game runs. Otherwise
				// it shows the first row's time, or other rows' gap to the first prefixed with
				// "+".
				if (target.FinishState == FinishState.Disconnected) addString = "DISCONNECTED";
				else if (target.FinishState == FinishState.Eliminated) addString = "ELIMINATED";
				else if (_gameNotOver) addString = "?";
				else if (i == 0) addString = PostGame.GetTimeString(target.ServerFinishTime) + "s";
				else addString = "+" + PostGame.GetTimeString(target.ServerFinishTime - _players[0].ServerFinishTime) + "s";

				string playerName = target.PlayerName;
				string playerFinishTime = addString;

				// The main player's entry is coloured twice: as rich-text tags in the podium
				// strings and as the row Text colour.
				if (target.MainPlayer)
				{
					playerName = "<color=#" + ColorUtil.ToHex(SpriteMapper.PrimaryColor) + ">" + playerName +
					             "</color>";
					playerFinishTime = "<color=#" + ColorUtil.ToHex(SpriteMapper.PrimaryColor) + ">" +
					                   playerFinishTime +
					                   "</color>";
					resultTransform.FindChild("PlayerName").GetComponent<Text>().color = SpriteMapper.PrimaryColor;
					resultTransform.FindChild("PlayerTime").GetComponent<Text>().color = SpriteMapper.PrimaryColor;
				}

				string playerClanName = target.ClanName;

				if (!string.IsNullOrEmpty(playerClanName))
				{
					playerName = playerName + " <color=grey><size=32>" + playerClanName + "</size></color>";
				}

				playerString += playerName;
				playerTimeString += playerFinishTime;

				// Separators go between entries, never after the last one.
				if (i != shownResults - 1)
				{
					playerString += "\n";
					playerTimeString += "\n";
				}

				// The row shows the plain name with its rank; clan and colour tags only go into
				// the podium strings.
				resultTransform.FindChild("PlayerName").GetComponent<Text>().text = (i + 1) + ". " + target.PlayerName;
				resultTransform.FindChild("PlayerTime").GetComponent<Text>().text = playerFinishTime;
			}

			// Sets the height here too, so the first build from Start matches _expandedList.
			Vector2 bgsize = PositionBackground.sizeDelta;
			bgsize.y = _expandedList ? 430f : 240f;
			PositionBackground.sizeDelta = bgsize;

			CoolMoments.Get().PodiumString = playerString;
			CoolMoments.Get().PodiumTimeString = playerTimeString;

		}

		public override void SuccessCallback(Response response)
		{
			base.SuccessCallback(response);

			if (response is SmackTalkResponse)
			{
				SmackTalkResponse smackTalkResponse = (SmackTalkResponse) response;
				ShowSmacktalkIcon(smackTalkResponse.SenderPlayerId, smackTalkResponse.SmackTalkId);
			}
		}
	}
}
