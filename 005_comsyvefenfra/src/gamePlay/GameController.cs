using com.syvefen.core.log;
using com.syvefen.fra.analytics;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.map;
using com.syvefen.fra.model;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.network.partyserver;
using MessageType = com.syvefen.fra.network.gameserver.MessageType;
using com.syvefen.fra.powerups;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.gamePlay {

	public class GameController : GameNetworkListener
	{
		/// <summary>
		/// True if the game is happening over the internet, valid when the game started.
		/// </summary>
		public static bool IsNetworkGame = false;

		/// <summary>
		/// The total number of players in this game (before they actually joined), 
		/// you can't trust the Players list to tell you this (because local test games have 1 player not 4)
		/// </summary>
		public int NumPlayers = 1;

		/// <summary>
		/// List of the players currently playing in this game.
		/// </summary>
		public static List<Player> Players = new List<Player>();

		/// <summary>
		/// The number of players that have finished the game, assume that these players are 1st ,2nd, .. to how many players finished
		/// </summary>
		public int PlayersFinished { get; private set; }

		/// <summary>
		/// The number of players that were disconnected last game
		/// </summary>
		public int PlayersDisconnected { get; private set; }

		/// <summary>
		/// We created the main player so its a property
		/// </summary>
		public static Player MainPlayer { get; private set; }

		/// <summary>
		/// A cache of all the powerups, may be a hack
		/// </summary>
		private static readonly Dictionary<int, Sprite> PowerupIcons = new Dictionary<int, Sprite>();

		//Buttons
		public GameObject PowerupButton, JumpButton,SlideButton,SpectateButton, ArenaEliminationUI, ExitGameOverlay,ExitButton;
		public Text SpectatingText, Clan2v2WinnerText;
		public ClanEmblem[] ClanEmblems;
		public GameObject SkipOnboardingButton;

		/// <summary>
		/// prefab to insatantiate for players
		/// </summary>
		public GameObject PlayerPrefab;
		private GameObject _playersParentGameObject;
		private GameStateData _gameStateData;

		private PlayerAccount _playerAccount;

		private float _timeAfterStart;

		/// <summary>
		/// 123 thing
		/// </summary>
		public InGameCountdown InGameCountdown;

		public GameObject KillTextPrefab;
		public Transform KillTextTransform;
		public int KillTextToInstantiate;
		private List<KillTextContainer> _killTextPooled = new List<KillTextContainer>();

		public Sprite GoalIcon,ArenaKillIcon,LevelDeathIcon;

		public static GameMode GameMode = GameMode.QuickPlay;
		private GameObject _arenaEliminationEffect;
		private GameObject _arenaEliminationText;

		private int _cameraLookingAt;
		private float _spectateTimer;
		private float _spectateNewPlayerTimer;
		private bool _isSpectating;
		private bool _isSpectatingStarted;
		public static bool LocalRaceFinished = false;

		/// <summary>
		/// text element where local position is displayed
		/// </summary>
		public Text PositionText;
		private int _localPlayerPosition;
		public Text MapNameText;

		/// <summary>
		/// For multi-lobby purposes, the last map on the list played by quickplay.
		/// </summary>
		public static int LastQuickplayMap = -1;
		public static long RandomSeed = -1;

		private bool _updatedArenaStats;
		private GameMode _gameMode;
		public static GameController Instance;
		
		public bool IsSpectating{ get{ return _isSpectating; } }
		public bool IsSpectatingStarted { get { return _isSpectatingStarted; } }
		public int CameraLookingAt { get { return _cameraLookingAt; } }
		public float EliminationAnimationTime = 6;
		private float _checkPositionTimer;
		private float _postGameWaitTimer;
		
		private bool _playingArenaEliminationEffect;
		private int _lastPositionUpdated = -1;


		public bool IsLocalTestGame { get; set; }

		/// <summary>
		/// the server says everyone has finished OR everyone has registered an elimination
		/// switch to true at the end of a race and the post game screen shows up
		/// </summary>
		public static bool ServerRaceFinished
		{
			get 
			{
				if (Players.Count == 0) 
				{
					return false;
				}
				for (int i = 0; i < Players.Count; i++) 
				{
					if (Players [i].ServerFinishTime == 0)
					{
						return false;
					}
				}
				return true;
			}
		}
		public static GameResultMessage GameResultMessage { get; set; }

        /// <summary>
        /// Check if we have seed to generate level
        /// </summary>
        /// <returns></returns>
        public bool IsRandomSeedAvailable()
        {
            if (Players.Count > 0)
            {
                if (IsNetworkGame && RandomSeed == -1)
                {
                    // Waiting for server message...
                    Debug.LogWarning("RandomSeed not ready.");
                    return false;
                }
                else if (!IsNetworkGame && RandomSeed == -1)
                {
                    RandomSeed = Random.Range(0,100);
                    Debug.LogWarning("RandomSeed set by default : find a better , cleaner place for this : " + RandomSeed);
                }
            }
            return true;
        }

        protected override void Awake()
		{
			base.Awake();

			_arenaEliminationEffect = ArenaEliminationUI.transform.Find("ArenaEliminationEffect").gameObject;
			_arenaEliminationText = ArenaEliminationUI.transform.Find("ArenaEliminationText").gameObject;
#if !UNITY_WEBGL
			GameServerModule.NetworkWarningGameObject = GameObject.Find("Canvas/Anchor/ConnectionWarning");
#endif
            GameServerModule.OnDisconnectedFromServer = DisconnectOnNoMessages;

			Players.Clear();
			PowerupIcons.Clear();

            Powerup.NEXT_IDENTIFIER = 0;
			LocalRaceFinished = false;
            GameResultMessage = null;

			_gameStateData = Storage.Instance.GameStateData;
			_playerAccount = Storage.Instance.PlayerAccount;
            
			Instance = this;

			for (int i = 0; i < ClanEmblems.Length; i++)
			{
				ClanEmblems[i].gameObject.SetActive(false);
			}

			if(_gameStateData != null && _gameStateData.GameServerTarget != null){
				_gameMode = _gameStateData.GameServerTarget.GameMode;
				GameMode = _gameMode;
			}

			//init kill text pool
			for (int i = 0 ; i < KillTextToInstantiate; i++)
			{
				_killTextPooled.Add(CreateNewKillText());
			}
		}

		public static Vector3 GetStartLocation()
		{
			return StartLocation.Instance.transform.position;
		}

		public static Player GetPlayerAtPosition(int racePosition)
		{
			for(int i = 0; i < Players.Count; i++)
			{
				var p = Players[i];
				if(p.LocalRacePosition == racePosition)
				{
					return p;
				}
			}
			// Null player - Player[0] is the first player
			return Players[0];
		}
        
		private void LoadTheme()
		{
			MapTheme m = FindObjectOfType<MapTheme>();
			if(m)
			{
				Camera.main.backgroundColor = MapTheme.ClearColor[m.theme];
			}
		}

		protected override void Start()
		{
			LoadTheme();
			_playersParentGameObject = GameObject.Find("Players");

			SpectateButton.SetActive(false);
			GamePlayCamera.IsInGame(true);
				
			IsLocalTestGame = false;
			InitGame();

			CheckIfAnyoneDisconnectedBeforeNow();
			MapNameText.gameObject.SetActive(true);

			// Leave game if bot
			if (ApplicationConfig.Instance.Bot)
				Invoke("OnPressedLeaveGameButton", 90);
			
			if(Storage.Instance.OnboardingState != null)
			{
				int onboardingState = Storage.Instance.OnboardingState.GetCurrentOnboardingState();
				if(ExitButton && onboardingState < OnboardingState.PowerupStep)
				{
					ExitButton.SetActive(false);
				}
			}
			
			base.Start();
		}

		protected override void OnDestroy()
		{
			if (EffectModule.AnimationPoolManager)
			{
				Destroy(EffectModule.AnimationPoolManager.gameObject);
			}
			Instance = null;
			RandomSeed = -1;
			base.OnDestroy();
		}

		private void InitGame()
		{
			List<LobbyState.PlayerLobbyState> players = null;
			List<LobbyState.PlayerLobbyState> bots = null;
			if (_gameStateData.LobbyState != null)
			{
				players = _gameStateData.LobbyState.players;
				bots = _gameStateData.LobbyState.bots;
				NumPlayers = players.Count + bots.Count;

				// Add players and bot list to sceneObjects for game start - NO SORTING
				AddPlayersToList(players, false);
				AddPlayersToList(bots, true);

				// SORT players from server for identity positions - should not sort clones
				Players.Sort(delegate (Player p1, Player p2) {
					return p1.PlayerIdentity.CompareTo(p2.PlayerIdentity);
				});
			}
			else
			{
				//SCENE IS OPENED AS TEST SCENE
				//create 4 players for testing outside of lobby environment
				//set the main player appropriately
				IsLocalTestGame = true;

				//NumPlayers determined by number set in editor
				for (int i = 0; i < NumPlayers; i++)
				{
					int icon = Random.Range(1, 5);
					int level = Random.Range(1, 15);
					int league = Random.Range(0, 5);
					int prestige = 0;
					List<int> powerups = new List<int>();

					if (i == 0 && FindObjectOfType<Player>() != null)
					{
						// We already have a player just set the player data
						Player aPlayer = FindObjectOfType<Player>();
						string clanName = _playerAccount.IsInClan() ? _playerAccount.ClanState.Name : string.Empty;
						string clanId = _playerAccount.IsInClan() ? _playerAccount.ClanState.Id : string.Empty;
						var clanEmblem = _playerAccount.IsInClan() ? _playerAccount.ClanState.Emblem.ToList() : null;

						icon = _playerAccount.Icon;
						level = _playerAccount.GetLevel();
						league = _playerAccount.League;
						prestige = _playerAccount.Prestige;

						aPlayer.SetPlayerData(_playerAccount.PlayerId, _playerAccount.Username, 0,
							clanName, clanId, clanEmblem, icon, level, league, prestige, powerups);

                        Players.Add (aPlayer);
						aPlayer.transform.parent = _playersParentGameObject.transform;
					}
					else
					{
						var p = Instantiate (PlayerPrefab, StartLocation.Instance.GetStartLocation(-1), Quaternion.identity) as GameObject;
						Player aPlayer = p.GetComponent<Player>();
						Players.Add (aPlayer);
						p.transform.parent = _playersParentGameObject.transform;
					}
					Players[i].StartGame();
					Players [i].SetPlayerData ("id" + Random.Range (0, 1000), "Guest" + Random.Range (0, 1000), i, string.Empty, string.Empty, null, icon, level, league, prestige, powerups);

					if (i > 0)
					{
						Players [i].IsBot = true;
						Players [i].SetPlayerOutfit (Outfit.GetBotOutfit ());
					}

					// Set outfit from storage
					if (_playerAccount.Outfits != null)
					{
						Players[i].SetPlayerOutfit(_playerAccount.GetActiveOutfit());
					}
					else
					{
						Players[i].SetPlayerOutfit(Outfit.GetBotOutfit());
					}
				}

				MainPlayer = Players[0];
				MainPlayer.MainPlayer = true;
			}

			DeathAnimationController.Instance.Init(Players, GameMode == GameMode.Arena);
			
			if (GameMode != GameMode.Arena)
			{
				ArenaEliminationUI.SetActive(false);
			}
			else
			{
				_arenaEliminationText.SetActive(false);
			}

			// Create player and enemy for race
			SetMainPlayerBindings();

			// Set order
			for (int i = Players.Count - 1; i >= 0; i--)
			{
				Players[i].Spine.SetOrderInSortingLayer((i + 1) * 100);
			}
		}

		private void AddPlayersToList(List<LobbyState.PlayerLobbyState> playerList, bool checkForBot)
		{
			for (int i = 0; i < playerList.Count; i++)
			{
				var pi = playerList[i];
				var p = Instantiate(PlayerPrefab, StartLocation.Instance.GetStartLocation(-1), Quaternion.identity) as GameObject;
				p.transform.parent = _playersParentGameObject.transform;
				var player = p.GetComponent<Player>();

				int icon = pi.icon;
				int level = pi.level;
				int league = pi.league;
				int prestige = pi.prestige;
				var powerups = pi.powerups;

                // We don't know which player that is the bot, initalize and set as bot later
				player.SetPlayerData(pi.playerId,
					pi.username, pi.identity, pi.clanName, pi.clanId, pi.clanBadge, icon, level, league, prestige, powerups);


				Outfit o = new Outfit();
				o.SetAvatarComponents(pi.outfit);
				player.SetPlayerOutfit(o);

				if (pi.playerId == Storage.Instance.PlayerAccount.PlayerId)
				{
					MainPlayer = player;
					MainPlayer.MainPlayer = true;

                    // Tag as bot so player does not send network updates
                    if (ApplicationConfig.Instance.Bot)
                    {
                        MainPlayer.IsBot = true;
                    }
				}

				if (checkForBot)
				{
					// if my play is controlling this, mark as bot and remove netwrok
					if (pi.managingPlayerIdentity == MainPlayer.PlayerIdentity)
						player.IsBot = true;
				}

				if (!player.IsBot && !player.MainPlayer)
				{
					p.layer = LayerMask.NameToLayer("RemotePlayer");
					player.CreateGhost(_playersParentGameObject.transform);
				}

				// sceneObjects add into game at the bottom, so we can sort during awake
				Players.Add(player);
			}
		}

		private void CheckIfAnyoneDisconnectedBeforeNow()
		{
			List<DisconnectionMessage> disconnected=  Storage.Instance.GameStateData.AccumulatedDisconnectionMessages;
			
			if (disconnected != null && disconnected.Count > 0)
			{
				//sort locally so we get the message array wholla set
				for (int i = 0; i < disconnected.Count; i++)
				{
					OnReceivePlayerDisconnectMessage(disconnected[i]);
				}
				disconnected.Clear();
			}
		}

		private void SetUpArenaSpectate()
		{
			_isSpectatingStarted = true;
			PowerupButton.SetActive(false);
			JumpButton.SetActive(false);
			SlideButton.SetActive(false);
		}

		private void ActiveArenaSpectateButton()
		{
			_isSpectating = true;
			GamePlayCamera.RequestCameraUpdate();

			if(ExitButton)
			{
				ExitButton.SetActive(false);
			}

			SpecateArenaButtonPressed();
			if(SpectateButton)
			{
				SpectateButton.SetActive(true);
			}

			if(_arenaEliminationText)
			{
				_arenaEliminationText.SetActive(false);
			}

			if(KillTextTransform)
			{
				var rect = KillTextTransform.GetComponent<RectTransform>();
				if (rect != null)
				{
					var t = rect.anchoredPosition;
					t.x = -26;
					t.y = -24;
					rect.anchoredPosition = t;
				}
			}
		}

		public void GoToPostLobbyArena()
		{
			MainPlayer.DisconnectPlayer();

			// disconnect ALL players to not send messages, but let them finish their current race animation
			for (int i = 0; i < Players.Count; i++) 
			{
				if (Players [i].FinishState != FinishState.Disconnected && Players [i].FinishState != FinishState.Eliminated)
				{
					Players[i].FinishGame(FinishState.Finished);
				}
			}
			if (Storage.Instance.ArenaState.ActiveArenaRun == null)
			{
				Debug.LogError("GoToPostLobbyArena - ActiveArenaRun is null");
			}
			else if(!_updatedArenaStats)
			{
				Storage.Instance.ArenaState.ActiveArenaRun.IncrementLosses ();
				_updatedArenaStats = true;
			}
			
			PartyModule partyModule = PartyModule.Instance;
			
			if (partyModule.InParty())
			{
				partyModule.CompletedArena();
			}

			ShowPostGame();
		}
		
		public void SpecateArenaButtonPressed()
		{
			int currentLookingAt = _cameraLookingAt;
			
			// by default swith every 2 seconds
			_spectateNewPlayerTimer = 0;
			
			for (int i = 0; i < Players.Count; i++)
			{
				currentLookingAt++;
					
				if (currentLookingAt >= Players.Count)
				{
					currentLookingAt = 0;
				}
		
				if (!Players[currentLookingAt].IsFinished)
				{
					GamePlayCamera.Target = Players[currentLookingAt].transform;
					_cameraLookingAt = currentLookingAt;
					UpdateSpectateText();
					break;
				}
			}
		}
		
		private void UpdateSpectateText()
		{
			// hide spectating position when local race is over
			if (SpectatingText != null)
			{
				Player sp = Players[_cameraLookingAt];
				int pos = sp.LocalRacePosition;
				if (sp.IsFinished)
					pos = sp.FinishingPosition;

				SpectatingText.text = "Spectating " + Players[_cameraLookingAt].PlayerName + " (" +ApplyPositionText(pos) +")";
			}
		}
		
		private void SetMainPlayerBindings()
		{
			GamePlayCamera.Target = MainPlayer.transform;
			_cameraLookingAt = MainPlayer.PlayerIdentity;
			SpectatingText.text = "Spectating yourself";

			//main player is started and should handle our controls accordingly for powerup and jump button below
			GameObject.Find("Canvas/Anchor/PowerUpButtonArea").GetComponent<GameButton>().PressedAction += MainPlayer.UsePowerup;
			GameObject.Find("Canvas/Anchor/UpButtonArea").GetComponent<GameButton>().PressedAction += MainPlayer.Up;
			GameObject.Find("Canvas/Anchor/DownButtonArea").GetComponent<GameButton>().PressedAction += MainPlayer.Down;
		}
		
		private void UpdateRaceBarText()
		{
			if (PositionText != null)
			{
				// Always show local position as player can spectate when local race finished.
				if (!_isSpectatingStarted && !_isSpectating)
				{
					PositionText.text = ApplyPositionText(_localPlayerPosition);
				}
				
				// hide spectating position when local race is over
				if (!_isSpectating && _isSpectatingStarted)
				{
					PositionText.text = string.Empty;
				}
				else
				{
					Player sp = Players[_cameraLookingAt];
					int pos = sp.LocalRacePosition;
					if (sp.IsFinished)
						pos = sp.FinishingPosition;

					PositionText.text = ApplyPositionText(pos);
				}
			}
		}

		protected void Update()
		{
			_timeAfterStart += Time.deltaTime;
			UpdateRacePosition();
			UpdateCheckFinish();
			UpdateRaceBarText();

			if (_gameMode == GameMode.Arena)
			{
				CheckArena();
				
				if(_spectateTimer > 0)
				{
					_spectateTimer -= Time.deltaTime;
					if(_spectateTimer <= 0)
					{
						_spectateTimer = 0;
						ActiveArenaSpectateButton();
					}
				}
				
				if(_spectateNewPlayerTimer > 0)
				{
					_spectateNewPlayerTimer -= Time.deltaTime;
					if(_spectateNewPlayerTimer <= 0)
					{
						_spectateNewPlayerTimer = 0;
						SpecateArenaButtonPressed();
					}
				}
				
				if(_cameraLookingAt != MainPlayer.PlayerIdentity 
				   && _lastPositionUpdated != Players[_cameraLookingAt].LocalRacePosition)
				{
					UpdateSpectateText();
				}
			}
		}
		
		private void CheckArena()
		{
			Player lastPlayer = null;
			
			// update my arena checkpoint position
			for (int i = Players.Count - 1; i >= 0; i--)
			{
				var p = Players[i];
				if (p.IsLocalPlayer)
				{
					int newCkeckpoint = GetArenaSection(p.transform.position.x);
					if(newCkeckpoint > p.ArenaCheckpointPassed)
					{
						p.ArenaCheckpointPassed = newCkeckpoint;
						p.SendArenaCheckpointPassed();
					}
				}
				
				if (lastPlayer == null)
				{
					lastPlayer = p;
				}
				else if(lastPlayer.transform.position.x > p.transform.position.x)
				{
					lastPlayer = p;
				}
			}
			
			int stillInGameCount = 0;
			for (int i = 0; i < Players.Count; i++)
			{
				if (!Players[i].IsFinished)
				{
					stillInGameCount++;
				}
			}
			
			if (((MainPlayer.LocalRacePosition == stillInGameCount && _timeAfterStart > 5) 
			    || (_isSpectating && Players[_cameraLookingAt].LocalRacePosition == stillInGameCount))
			    && stillInGameCount > 3)
			{
				if(!_playingArenaEliminationEffect)
				{
					//this effect and the audio of it still take a lot of processing power
					//on "Tab" and android devices it increases from 10-13 ms to 19-35 ms
					_arenaEliminationEffect.GetComponent<Animator>().Play("ArenaEliminationEffect");
					MainPlayer.Spine.PlayArenaDangerActive();
					_playingArenaEliminationEffect = true;
				}
			}
			else
			{
				if(_playingArenaEliminationEffect)
				{
					_arenaEliminationEffect.GetComponent<Animator>().Play("ArenaEliminationEffectOff");
					MainPlayer.Spine.PlayArenaDangerDeactive();
					_playingArenaEliminationEffect = false;
				}
			}
		}
		
		private int GetArenaSection(float xPos)
		{
			// No arena checkpoints pased until game has started
			if (!MainPlayer.GameStarted)
			{
				return 0;
			}
			
			if (_gameMode != GameMode.Arena)
			{
				return 0;
			}
			
			for (int i = 0; i < Checkpoint.Checkpoints.Count; i++)
			{
				Checkpoint cp = Checkpoint.Checkpoints[i];
				if (cp.transform.position.x > xPos)
				{
					return i;
				}
			}
			
			return Checkpoint.Checkpoints.Count;
		}
		
		private void UpdateRacePosition()
		{
			// very similar to arca
			if (MainPlayer.IsFinished)
			{
                for (int i = 0; i < Players.Count; i++)
				{
					Players[i].CalculateFinishingPosition();
				}

				_localPlayerPosition = MainPlayer.FinishingPosition;
			}

			//used to break out of the O(n^2) time loop for this public property
			//it was taking a while when 15-20 players were in the arena game
			//as of now this loop was being done 60 times a second, needed to scale back to like 5
			_checkPositionTimer -= Time.deltaTime;

			if (_checkPositionTimer > 0)
			{
				return;
			}

			_checkPositionTimer = 0.25f;

			//dont update position once the server has ALL positions
			if (!ServerRaceFinished)
			{
				int l = Players.Count;
				int[] positions = new int[l];
				for (int i = 0; i < l; i++)
				{
					//initialize each players position to 1
					//we do not need object.RacePosition to reach max cap unless they are TIED for the lead
					positions[i] = 1;
				}
				for (int i = 0; i < l ; i++)
				{
					for (int j = 0; j < l; j++)
					{
						if (Players [i] == Players [j])
						{
							continue;
						}
						if (Players [i].transform.position.x < Players [j].transform.position.x)
						{
							positions [i]++;
						}
					}
					Players [i].LocalRacePosition = positions[i];

					//only care about the main players that are not in a finished state
					if (Players [i].MainPlayer && !Players[i].FinishRequested)
					{
						_localPlayerPosition = positions [i];
					}
				}
			}

			for (int i = 0; i < Players.Count; i++)
			{
				for (int j = 0; j < Players.Count ; j++)
				{
					if (i == j)
					{
						continue;
					}
					int positionBeforePlayer = Players [i].LocalRacePosition - 1;
					int positionAfterPlayer = Players [i].LocalRacePosition + 1;
					if (positionBeforePlayer == 0 && positionAfterPlayer == Players [j].LocalRacePosition) 
					{
						Players [i].NextPositionDistance = Players [j].transform.position.x - Players [i].transform.position.x;
						break;
					} 
					else if (positionBeforePlayer == Players [j].LocalRacePosition) 
					{
						Players [i].NextPositionDistance = Players [j].transform.position.x - Players [i].transform.position.x;
						break;
					}
				}
			}
		}

		public string ApplyPositionText(int place)
		{
			string position = place + StringUtils.GetNumberSuffix(place);
			return position;
		}
		
		private void UpdateCheckFinish()
		{
			for (int i = 0; i < Players.Count; i++)
			{
				Player player = Players [i];

				if (player.IsLocalPlayer && !player.FinishRequested)
				{
					if (IsInGoal(player))
					{
						player.SendInGoalMessage();
						player.FinishRequested = true;

						if (MainPlayer.FinishRequested)
						{
							ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.CONTROLS, -9999);
						}
						
						if (!IsNetworkGame)
						{
							PlayersFinished++;
							player.FinishingPosition = PlayersFinished;
							player.FinishGame(FinishState.Finished);
							CreateGoalText(player.PlayerIdentity);
						}
					}
				}
			}
			
			if (!LocalRaceFinished)
			{
				// Local finish trigger
				if (PlayersFinished == NumPlayers)
				{
					LocalRaceFinished = true;
					_postGameWaitTimer = 2;
				}
			}
			if (LocalRaceFinished)
			{
                if (_postGameWaitTimer > 0 && _spectateTimer <= 0)
                {
                    _postGameWaitTimer -= Time.deltaTime;

                    if (_postGameWaitTimer <= 0)
                    {
                        if (!IsNetworkGame || GameResultMessage != null)
                        {
                            ShowPostGame();
                        }
                        else
                        {
                            _postGameWaitTimer = Time.deltaTime;
                        }
                    }
                }
			}
		}

		public void OnEnterGoalButtonPress()
		{
			
		}

		public void OnSkipOnboardingButtonPress()
		{
			
		}

		/// <summary>
		/// if local game is ongoing when this happens, it means the server is unresponsive, thus have them make their own local result w/e the server says the result is
		/// </summary>
		private void DisconnectOnNoMessages()
		{
			if (LocalRaceFinished)
			{
				return;
			}
			OnDisconnected();
		}

		private void UpdateStatsWithNotNormalEnding()
		{
			if (_gameMode == GameMode.Arena)
			{
				// Trying to prevent update of player stats twice for arena.
				if(_updatedArenaStats)
				{
				}
				else if(MainPlayer.IsFinished)
				{
					// If we are position 4th or above we count as loss if we leave arena early.
					// If we are in beginning we count as loss since we havent won.
					if(MainPlayer.FinishingPosition > 3)
					{
						Loggers.Player.Debug("Left arena game, increment losses");
						Storage.Instance.ArenaState.ActiveArenaRun.IncrementLosses();
					}
					else
					{
						Loggers.Player.Debug("Left arena game, increment wins since we have won before game is over");	
						Storage.Instance.ArenaState.ActiveArenaRun.IncrementWins();
					}
				}
				else
				{
					Loggers.Player.Debug("Left arena game, increment losses");	
					Storage.Instance.ArenaState.ActiveArenaRun.IncrementLosses();
				}
				
				_updatedArenaStats = true;
			}
			else if (!MainPlayer.IsFinished && GameMode != GameMode.Custom)
			{
				Storage.Instance.PlayerAccount.Rating -= 15;
			}

            PartyModule partyModule = PartyModule.Instance;
			
			if (partyModule.InParty())
			{
				partyModule.CompletedArena();
			}
			
			FraAnalytics.PlayedGameType (_gameMode, false);
		}
		
		public override void OnDisconnected()
		{
			UpdateStatsWithNotNormalEnding();

			if (!ModalDialogue.DialogueExists())
			{
				ModalDialogue.CreateForceYes("DISCONNECTED", "You lost connection to the Server", delegate {
					ChangeScene.LoadMainMenu();
				});
			}
		}
		
		public void ShowExitGamePopup()
		{
			var disclaimerText = ExitGameOverlay.transform.FindChild("Background/InfoText").GetComponent<Text>();

			if (MainPlayer.IsFinished || (GameMode == GameMode.Custom))
			{
				disclaimerText.text = "THE GAME IS SAFE TO LEAVE.";
			}
			else if (_gameMode == GameMode.Arena)
			{
				disclaimerText.text = "YOU WILL GET 1 LOSS IF YOU LEAVE THIS GAME NOW!";
			}
			else
			{
				disclaimerText.text = "YOU WILL LOSE 15 RATING IF YOU LEAVE THE GAME BEFORE YOU FINISH!";
			}

			ExitGameOverlay.SetActive(true);
		}
		
		public void OnPressedNoExit()
		{
			ExitGameOverlay.SetActive(false);
		}
		
		public void OnPressedLeaveGameButton()
		{
			UpdateStatsWithNotNormalEnding();
			ChangeScene.LoadMainMenu();
		}

		public static bool IsInGoal(Player p)
		{
			if (GameMode == GameMode.Onboarding)
			{
				return p.FinishRequested;
			}

			return p.transform.position.x > GoalLocation.Position.x;
		}

		private void ShowPostGame()
		{
			LocalRaceFinished = true;

			ChangeScene.LoadableScene toLoad = ChangeScene.LoadableScene.postGame;

			if (_gameMode == GameMode.Arena)
			{
				toLoad = ChangeScene.LoadableScene.postGameArena;
			}

			ChangeScene.LoadScene(toLoad, true);
			ChangeScene.UnloadScene(ChangeScene.LoadableScene.inGame);
		}

		public static Sprite GetPowerupIcon(int itemId)
		{
			if (PowerupIcons.ContainsKey (itemId))
			{
				return PowerupIcons [itemId];
			}

			PowerupIcons [itemId] = Resources.Load<Sprite> ("Images/ui/store/icons/" + itemId);

			return PowerupIcons [itemId];
		}

		private string GetPlayerName (int playerIdentity)
		{
			return Players[playerIdentity].PlayerName;
		}

		private void CreateKillTextObject(string killer, string killed, Sprite image)
		{
			GetPooledKillText().Activate(killer, killed, image);
		}

		private KillTextContainer GetPooledKillText()
		{
			if (_killTextPooled.Count > 0)
			{
				var ktc = _killTextPooled[_killTextPooled.Count - 1];
				_killTextPooled.RemoveAt(_killTextPooled.Count - 1);
				return ktc;
			}

			return CreateNewKillText();
		}

		private KillTextContainer CreateNewKillText()
		{
			var ktc = GameObject.Instantiate(KillTextPrefab).GetComponent<KillTextContainer>();
			ktc.ToAttachTo = KillTextTransform;
			ktc.DeactivateList = _killTextPooled;

			return ktc;
		}

		public void CreateHitManyText(int killerIdentity, int powerupType)
		{
			CreateKillTextObject(GetPlayerName(killerIdentity), string.Empty, GetPowerupIcon(powerupType));
		}

		public void CreateKillText(Player sender, int killerIdentity, int powerupType)
		{
			CreateKillTextObject(GetPlayerName(killerIdentity), GetPlayerName(sender.PlayerIdentity), GetPowerupIcon(powerupType));
		}

		public void CreateGoalText(int playerIdentity)
		{
			CreateKillTextObject(GetPlayerName(playerIdentity), string.Empty, GoalIcon);
		}

		public void CreateDisconnectedText(int playerIdentity)
		{
			CreateKillTextObject(GetPlayerName(playerIdentity), "disconnected", ArenaKillIcon);
		}

		public void CreateEliminationText(int playerIdentity)
		{
			CreateKillTextObject(GetPlayerName(playerIdentity), "eliminated", ArenaKillIcon);
		}

		public void CreateKilledByLevelText(Player player, KillingObjectType objectType)
		{
			CreateKillTextObject(objectType.ToString(), GetPlayerName(player.PlayerIdentity), LevelDeathIcon);
		}
		
		private void Show2V2FinishOverlay(Player p)
		{
			Clan2v2WinnerText.text = string.Format("<size=10>CLAN WINNER</size>\n{0}", p.ClanName);
			Clan2v2WinnerText.gameObject.SetActive(true);
			for (int i = 0; i < ClanEmblems.Length; i++){
				if(p.ClanEmblem != null) ClanEmblems[i].SetEmblem(p.ClanEmblem);
				ClanEmblems[i].gameObject.SetActive(p.ClanEmblem != null);
			}

			if (p == MainPlayer || p.ClanId == MainPlayer.ClanId)
			{
				CoolMoments.Get().AddNextFrame(CoolMoments.Awesome(), MomentType.Clan);
			}
		}

		public override void GameServerCallback(GameServerMessage message)
		{
			try
			{
				if (message.type == MessageType.GAME_STATE_CHANGE)
				{
					if (message.gameStateUpdate.state == GameStateUpdate.GameState.START)
					{
						this.GameServerCallback_Start();
					}
				}
				//this call back runs all the time, start it only when the game is in gamePhase.Game
				else if (message.type == MessageType.UPDATE_POSITION)
				{
					SimpleUpdate simpleUpdate = message.simpleUpdate;
					Position position = simpleUpdate.pos;
					Player otherPlayer = Players [simpleUpdate.senderIdentity];
					otherPlayer.UpdateGhostPosition (position.x, position.y, position.vx, position.vy, 0, Player.EGhostMessageType.UPDATE_POSITION);
				}
				else if (message.type == MessageType.JUMP)
				{
					SimpleUpdate simpleUpdate = message.simpleUpdate;
					Position position = simpleUpdate.pos;
					Player otherPlayer = Players [simpleUpdate.senderIdentity];
					otherPlayer.UpdateGhostPosition (position.x, position.y, position.vx, position.vy, 0, Player.EGhostMessageType.ACTION);
					otherPlayer.JumpRemote ();
				}
				else if (message.type == MessageType.SLAM)
				{
					SimpleUpdate simpleUpdate = message.simpleUpdate;
					Position position = simpleUpdate.pos;
					Player otherPlayer = Players [simpleUpdate.senderIdentity];
					otherPlayer.UpdateGhostPosition (position.x, position.y, position.vx, position.vy, 0, Player.EGhostMessageType.ACTION);
					otherPlayer.SlamRemote ();
				}
				else if (message.type == MessageType.ROLL)
				{
					SimpleUpdate simpleUpdate = message.simpleUpdate;
					Position position = simpleUpdate.pos;
					Player otherPlayer = Players [simpleUpdate.senderIdentity];
					otherPlayer.UpdateGhostPosition (position.x, position.y, position.vx, position.vy, 0, Player.EGhostMessageType.ACTION);
					otherPlayer.RollRemote ();
				}

				else if (message.type == MessageType.PLAYER_FINISH)
				{
					this.GameServerCallback_PlayerFinish(message);
				}
				else if (message.type == MessageType.PICKUP_POWERUP)
				{
					Players [message.pickupPowerupMessage.senderIdentity].OnRemotePickupPowerupMessage (message.pickupPowerupMessage);
				}
				else if (message.type == MessageType.CREATE_POWERUP)
				{
					PowerupMessage powerupMessage = message.powerupMessage;
					List<int> targetIdentities = null;
					if (powerupMessage.target != null)
					{
						targetIdentities = powerupMessage.target.targetIdentities;
					}
					Players [powerupMessage.senderIdentity].UsePowerupRemote (powerupMessage.powerupType, powerupMessage.powerupIdentity, targetIdentities);
				}
				else if (message.type == MessageType.DEPLOY_POWERUP)
				{
					PowerupMessage powerupMessage = message.powerupMessage;
					Position position = powerupMessage.pos;
					Player other = Players [powerupMessage.senderIdentity];
					other.UpdateGhostPosition (position.x, position.y, position.vx, position.vy, 0, Player.EGhostMessageType.ACTION);
					other.OnDeployRemote (powerupMessage.powerupType, powerupMessage.powerupIdentity, powerupMessage.pos);
				}
				else if (message.type == MessageType.PLAYER_HIT)
				{
					PlayerHitMessage hitMessage = message.playerHitMessage;
					Position position = hitMessage.pos;
					Player other = Players [hitMessage.senderIdentity];
					other.UpdateGhostPosition (position.x, position.y, position.vx, position.vy, 0, Player.EGhostMessageType.NORMAL);
					other.OnHitRemote (hitMessage.powerupType, hitMessage.powerupIdentity, hitMessage.powerupOwnerIdentity, hitMessage.hitType);
				}
				else if (message.type == MessageType.GAME_RESULT)
				{
					this.GameServerCallback_GameResult(message);
				}
				else if (message.type == MessageType.PLAYER_ELIMINATION)
				{
					this.GameServerCallback_PlayerElimination(message);
				}
				else if (message.type == MessageType.SERVER_CLOSES_CONNECTION)
				{
					var errorCode = 0;

					if(message.errorMessage != null)
					{
						errorCode = message.errorMessage.errorCode;
					}

					var title = "DISCONNECTED";
					var description = "You were disconnected by the Server, please try again";

					if(errorCode == 1)	//INACTIVE
					{
						title = "INACTIVE";
						description = "You didn't move for 15 seconds.";
					}

					ModalDialogue.CreateForceYes(title, description, ChangeScene.LoadMainMenu);
				}
				else if (message.type == MessageType.DISCONNECTED)
				{
					this.OnReceivePlayerDisconnectMessage (message.disconnectedMessage);
				}
			}
			catch (System.Exception e)
			{
				//network layer still seems to be funky, but it ends the game for everyone now
				Debug.LogError ("GameServerCallback crash. message type: " + message.type + " players in game " + Players.Count + " game started " + MainPlayer.GameStarted);
				throw e;
			}
		}
		
		private void GameServerCallback_Start()
		{
			InGameCountdown.SetGo();
			MapNameText.gameObject.SetActive(false);
			_timeAfterStart = 0f;

			for (int i = 0; i < Players.Count; i++)
			{
				Players[i].StartGame();
			}
		}

		private void GameServerCallback_PlayerFinish(GameServerMessage message)
		{
			FinishMessage finishMessage = message.finishMessage;

			Player otherPlayer = Players[finishMessage.senderIdentity];
			otherPlayer.ServerFinishTime = finishMessage.timestamp;
			otherPlayer.UpdateGhostPosition(finishMessage.pos.x, finishMessage.pos.y, finishMessage.pos.vx, finishMessage.pos.vy, 0,
				Player.EGhostMessageType.PLAYER_FINISH);
			++this.PlayersFinished;
			otherPlayer.FinishingPosition = finishMessage.placement + 1;
			otherPlayer.FinishGame(FinishState.Finished);

			if (GameMode == GameMode.TwoVersusTwo)
			{
				var numPlayers = 1 + PlayersDisconnected;
				if(PlayersFinished == numPlayers)
				{
					Show2V2FinishOverlay(otherPlayer);
				}
			}
			else
			{
				CreateGoalText(finishMessage.senderIdentity);

				if (finishMessage.senderIdentity == MainPlayer.PlayerIdentity && PlayersFinished == 1)
				{
					// Woo we won!!
					var bestMargin = float.MinValue;
					bool otherPlayerInFront = false;
		
					for (int i = 0; i < Players.Count; i++)
					{
						var margin = MainPlayer.transform.position.x - Players[i].transform.position.x;

						// Player less than 0 means player has beaten us
						if(margin < 0)
						{
							otherPlayerInFront = true;
							break;
						}
						else if(margin > bestMargin)
						{
							bestMargin = margin;
						}
					}

					if (!otherPlayerInFront && bestMargin > 0)
					{
						if (bestMargin <= 2f)
						{
							CoolMoments.Get().AddNextFrame(CoolMoments.Awesome(), MomentType.Finish);
						}
						else if (bestMargin <= 4f)
						{
							CoolMoments.Get().AddNextFrame(CoolMoments.PrettyCool(), MomentType.Finish);
						}
						else
						{
							CoolMoments.Get().AddNextFrame(CoolMoments.NotVeryCool(), MomentType.Finish);
						}
					}
				}
			}
		}

		private void GameServerCallback_GameResult(GameServerMessage message)
		{
			GameResultMessage = message.gameResultMessage;

			if ((GameResultMessage.dailyChallengeIds != null) && (GameResultMessage.dailyChallengeProgressions != null))
			{
				List<int> dailyChallengeIds = GameResultMessage.dailyChallengeIds;
				List<int> dailyChallengeProgressions = GameResultMessage.dailyChallengeProgressions;
				Storage.Instance.DailyChallengeState.UpdateWithGameServerValues(dailyChallengeIds, dailyChallengeProgressions);
			}

			// Arena wins and losses currently counted with game result.
			if(_gameMode == GameMode.Arena)
			{
				if(Storage.Instance.ArenaState.ActiveArenaRun != null)
				{
					Storage.Instance.ArenaState.ActiveArenaRun.SetWinsAndLosses(GameResultMessage.arenaWins, GameResultMessage.arenaLosses);
					_updatedArenaStats = true;
				}
				else
				{
					Debug.LogError("ActiveArenaRun is null");
				}
				
				PartyModule partyModule = PartyModule.Instance;
				
				if (partyModule.InParty())
				{
					partyModule.CompletedArena();
				}
			}
		}

		private void GameServerCallback_PlayerElimination(GameServerMessage message)
		{
			Player p = Players [message.eliminationMessage.identity];
			if (!p.IsFinished)
			{
				PlayersFinished++;
				//should be no race here:
				//(ignore that elimination messages can in theory be deployed out of order, they will be processed based by order of arrival , and in arena ordering 
				//may matter slightly)
				p.ServerFinishTime = 9223372036854775807 - (Players.Count - message.eliminationMessage.placement);
				//push this down 1 since eliminated players lose a position
				p.FinishingPosition = message.eliminationMessage.placement + 1;
				p.ArenaKill();
				CreateEliminationText (message.eliminationMessage.identity);
				p.FinishGame(FinishState.Eliminated);
				if (message.eliminationMessage.identity == MainPlayer.PlayerIdentity)
				{
					// We are eliminated, start spectate timer
					GamePlayCamera.RequestCameraUpdate();
					_arenaEliminationText.SetActive(true);
					// Animation death spiral + delay
					_spectateTimer = EliminationAnimationTime;
					SetUpArenaSpectate();
				}
				else 
				{
					// We were spectating this player
					if(message.eliminationMessage.identity == _cameraLookingAt)
					{
						_spectateNewPlayerTimer = 5;
					}
				}
			}
		}

		private void OnReceivePlayerDisconnectMessage (DisconnectionMessage message)
		{
			Player p = Players [message.identity];
			if (!p.IsFinished)
			{
				PlayersFinished++;
				PlayersDisconnected++;
				p.ServerFinishTime = 9223372036854775807;
				p.FinishGame(FinishState.Disconnected);
				
				CreateDisconnectedText (message.identity);
			}
		}
	}
}
