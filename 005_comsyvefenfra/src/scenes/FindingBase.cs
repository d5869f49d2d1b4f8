/*
 * Runs the wait screen between asking for a match and the pregame scene: it takes a game-server
 * address from a response, connects to that server and loads the pregame scene once a lobby state
 * arrives. Responses and network messages move _currentState forward through SetState, which also
 * restarts the timeout clock that Update checks every frame. If no state change comes within
 * _maxWaitTime seconds, or the game-server socket closes, the player is sent back to the main menu
 * with a dialogue. In a party, the leader has the members start searching and later passes them
 * the server address, and the members then connect with a JOIN request. Scene loads go through
 * StartCountdown, which Update completes on a later frame.
 */
using System;
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.fra.model;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes.preGame;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using LoadableScene = com.syvefen.fra.utils.ChangeScene.LoadableScene;
using ConnectionRequest = com.syvefen.fra.network.gameserver.ConnectionRequest;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
	public abstract class FindingBase : BaseScene
	{
		public enum FindingGameState
		{
			WaitingForServerAddress,
			ConnectingToGameServer,
			WaitingForPartyMembers,
			WaitingForLobbyState,
		}

		protected FindingGameState _currentState;
		/// <summary>
		/// Start of the timeout window. SetState, FIND_SERVER notices and address handling move it
		/// to now. ErrorCallback sets it to DateTime.MaxValue, which makes the elapsed time
		/// negative, so Update never times out.
		/// </summary>
		protected DateTime _lastStateUpdate;
		/// <summary>
		/// Seconds allowed in one state. It is raised to 20 once the mode is known to be
		/// two-versus-two, and nothing in this class lowers it again.
		/// </summary>
		protected float _maxWaitTime = 12.0f;
		protected GameServerModule _gameServerModule;
		protected LoadableScene _loadableScene;
		/// <summary>
		/// Counts down to a scene load. It is only positive between StartCountdown and the frame
		/// that requests the load.
		/// </summary>
		private float _timer;
		private DateTime _timeStarted;
		/// <summary>
		/// Error code from the last SERVER_CLOSES_CONNECTION message that carried one. It stays 0
		/// if none arrived, and Update shows it when the socket closes.
		/// </summary>
		private int _errorCode;

		public GameObject NetworkingPrefab;
		public Text EstimatedTimeLabel;
		public Text ElapsedTimeLabel;

		/// <summary>
		/// Scene to load once the lobby state arrives; each subclass chooses it.
		/// </summary>
		public abstract LoadableScene GetPregameScene();

		protected override void Awake()
		{
			base.Awake();
			// Setting the state here starts the timeout clock as soon as the scene wakes.
			SetState(FindingGameState.WaitingForServerAddress);
			EstimatedTimeLabel.text = string.Empty;
			ElapsedTimeLabel.text = string.Format("ELAPSED TIME {0} SEC", 0);
			_timeStarted = DateTime.UtcNow;
		}

		protected override void Start()
		{
			base.Start();
			MobileKeyboardController.Instance().Clear();
				
			// A party address that reached the main menu before this scene existed is replayed
			// through the normal party handler. It is then cleared so that it is used only once.
			if (PartyModule.Instance.InParty() && MainMenuPartyNetworking.PrematureGameServerAddress != null)
			{
				HandlePartyServerMessage(MainMenuPartyNetworking.PrematureGameServerAddress);
				MainMenuPartyNetworking.PrematureGameServerAddress = null;
			}
		}

		protected void SetState(FindingGameState newState)
		{
			_currentState = newState;
			_lastStateUpdate = DateTime.UtcNow;
			Loggers.Scene.Debug("Finding game state: {0}", _currentState);
		}

		public virtual void Update()
		{
			UpdateCountdown();
			SetElapsedTime();

			// With the default limit of 12, a state set 12.5 s ago times out. After ErrorCallback
			// the difference is negative, so this check stays false.
			var timeOut = (DateTime.UtcNow - _lastStateUpdate).TotalSeconds > _maxWaitTime;
			var socketIsClosed = _gameServerModule != null && _gameServerModule.IsSocketClosed();
			if (timeOut || socketIsClosed)
			{
				Loggers.Scene.Debug("Finding game timed out. State: {0}", _currentState);
				GotoMainMenu();
				// Update keeps running each frame until the scene changes, so this check stops a
				// new dialogue from being stacked every frame. A timeout shows the generic
				// message, and a closed socket shows the last server error code.
				if (!ModalDialogue.DialogueExists())
				{
					if (timeOut)
					{
						ModalDialogue.CreateForceYes("Timeout", "Could not find a game to join");
					}
					else
					{
						PreGameBase.ShowErrorDialogue(_errorCode);
					}
				}
			}
		}

		private void UpdateCountdown()
		{
			// Counting only happens while a countdown is pending. Once _timer is at or below zero
			// the branch is skipped, so the load is requested once.
			if (_loadableScene != LoadableScene.NONE && _timer > 0)
			{
				_timer -= Time.deltaTime;
				if (_timer <= 0)
				{
					CountdownDone();
				}
			}
		}

		private void SetElapsedTime()
		{
			// Whole seconds since Awake, truncated, so 7.9 s shows as 7.
			ElapsedTimeLabel.text = string.Format("ELAPSED TIME {0} SEC", (int)(DateTime.UtcNow - _timeStarted).TotalSeconds);
		}

		private void CountdownDone()
		{
			ChangeScene.LoadScene(_loadableScene);
		}

		protected void StartCountdown(LoadableScene scene)
		{
			_loadableScene = scene;
			_timer = 0.01f; // get out of update loop when goint to new scene.
		}

		protected void GotoMainMenu()
		{
			// Leaving depends on a PanUpButtonHandler being in the scene; without one this call
			// does nothing.
			PanUpButtonHandler panUpButtonHandler = FindObjectOfType<PanUpButtonHandler>();
			if (panUpButtonHandler)
			{
				panUpButtonHandler.GoBack();
				return;
			}
		}

		public override void SuccessCallback(com.syvefen.core.network.json.Response response)
		{
			if (response is GetGameServerResponse)
			{
				// Only the first address is used. A response that arrives after connecting has
				// started is logged and ignored.
				if (_currentState == FindingGameState.WaitingForServerAddress)
				{
					GetGameServerResponse gameServer = (GetGameServerResponse)response;
					// The target goes into shared storage because ConnectToGameServer and the
					// CONNECT handler read it from there.
					Storage.Instance.GameStateData.GameServerTarget = new GameServerTarget(gameServer.Address, gameServer.Port, gameServer.GameMode);
					if (gameServer.GameMode == GameMode.TwoVersusTwo)
					{
						_maxWaitTime = 20.0f;
					}
					// Only a party leader with other members reaches this: members get FIND_SERVER,
					// which restarts their timeout, and the connect request carries the party size
					// for the server to wait on.
					if (PartyModule.Instance.InParty() && PartyModule.Instance.GetParty().Count() > 1)
					{
						PartyServerMessage partyServerMessage = new PartyServerMessage();
						partyServerMessage.type = com.syvefen.fra.network.partyserver.MessageType.SET_PREGAME_STATE;
						partyServerMessage.setPregameStateMessage = new SetPregameStateMessage();
						partyServerMessage.setPregameStateMessage.pregameState = SetPregameStateMessage.PregameState.FIND_SERVER;
						PartyModule.Instance.Send(partyServerMessage);

						// This request is attached to the stored target so that Connect sends it.
						// The CONNECT handler later recognises the leader by its CREATE type.
						ConnectionRequest.PartyRequest partyRequest = new ConnectionRequest.PartyRequest();
						partyRequest.partyId = PartyModule.Instance.GetParty().partyId;
						partyRequest.partyRequestType = ConnectionRequest.PartyRequest.PartyRequestType.CREATE;
						partyRequest.partySize = PartyModule.Instance.GetParty().Count();

						Storage.Instance.GameStateData.GameServerTarget.PartyRequest = partyRequest;
					}
					ConnectToGameServer();
				}
				else
				{
					Loggers.NetworkSocial.Warn("Received GetGameServerResponse at unexpected time. State " + _currentState);
				}
			}
		}

		protected void ConnectToGameServer()
		{
			// The state is set first so the timeout window covers the connection attempt. Each
			// call instantiates a new networking object, and Update polls the latest one for a
			// closed socket.
			SetState(FindingGameState.ConnectingToGameServer);
			_gameServerModule = GameObject.Instantiate(NetworkingPrefab).GetComponent<GameServerModule>();
			_gameServerModule.Connect(Storage.Instance.GameStateData.GameServerTarget);
		}

		public override void ErrorCallback(com.syvefen.core.network.json.Response response)
		{
			// Only responses whose RequestType is 2 are handled; all others are ignored.
			if (response.RequestType == 2)
			{
				// The error is shown and the timeout is switched off, so Update adds no timeout
				// dialogue before the player is sent back.
				DisplayErrorMessage(response.ErrorCode);
				_lastStateUpdate = DateTime.MaxValue; // to not wait.
				GotoMainMenu();
			}
		}

		public virtual void HandleGameServerMessage(GameServerMessage message)
		{
			if (message.type == com.syvefen.fra.network.gameserver.MessageType.CONNECT)
			{
				GameServerTarget gameServerTarget = Storage.Instance.GameStateData.GameServerTarget;
				// CREATE marks this client as the one that asked for the game; it must pass the
				// address on to the party before the lobby state arrives.
				if (gameServerTarget.PartyRequest != null && gameServerTarget.PartyRequest.partyRequestType == ConnectionRequest.PartyRequest.PartyRequestType.CREATE)
				{
					// The leader waits here; the LOBBY_STATE branch below moves the scene on.
					SetState(FindingGameState.WaitingForPartyMembers);
					// tell all in party that game has been found and we are filling. wait for lobby state before change scene
					PartyServerMessage partyServerMessage = new PartyServerMessage();
					partyServerMessage.type = com.syvefen.fra.network.partyserver.MessageType.GAME_SERVER_ADDRESS;
					partyServerMessage.gameServerAddress = new GameServerAddress();
					partyServerMessage.gameServerAddress.address = gameServerTarget.address;
					partyServerMessage.gameServerAddress.port = gameServerTarget.port;
					partyServerMessage.gameServerAddress.partyId = gameServerTarget.PartyRequest.partyId;
					PartyModule.Instance.Send(partyServerMessage);
					_lastStateUpdate = DateTime.UtcNow;
				}
				else
				{
					// Without a CREATE request, as in a solo search, the client only waits for the
					// lobby state.
					SetState(FindingGameState.WaitingForLobbyState);
				}
			}
			else if (message.type == com.syvefen.fra.network.gameserver.MessageType.LOBBY_STATE)
			{
				if (message.lobbyState != null)
				{
					// The lobby data is stored for the pregame scene. The disconnection list
					// starts empty here, so DISCONNECTED messages after this point are collected
					// for that scene.
					Storage.Instance.GameStateData.LobbyState = message.lobbyState;
					Storage.Instance.GameStateData.LobbyStateReceived = DateTime.UtcNow;
					Storage.Instance.GameStateData.AccumulatedDisconnectionMessages = new List<DisconnectionMessage>();
					StartCountdown(GetPregameScene());
				}
			}
			else if (message.type == com.syvefen.fra.network.gameserver.MessageType.CLAN_TWO_VS_TO_STATS)
			{
				Loggers.NetworkGame.Info("GOT CLAN 2v2 STATS FINDING BASE");

				// Kept in a static on PreGame2v2 so that the pregame scene can still read it after
				// the scene change.
				PreGame2v2.LatestTwoVsTwoState = message.clanTwoVsTwoState;
			}
                        else if (message.type == com.syvefen.fra.network.gameserver.MessageType.PARTY_ASSEMBLY_STATE && message.partyAssemblyMessage.state == PartyAssemblyMessage.PartyAssemblyState.TIMED_OUT)
                        {
                            GotoMainMenu();
                            ModalDialogue.CreateForceYes("Timeout", "Someone in the party failed to connect. Try again!");
                        }
			else if (message.type == com.syvefen.fra.network.gameserver.MessageType.DISCONNECTED)
			{
				// later this is handled in pregame or finding screen, reset on pregame or close on finding screen cancel. 
				Storage.Instance.GameStateData.AccumulatedDisconnectionMessages.Add(message.disconnectedMessage);
			}
			else if (message.type == com.syvefen.fra.network.gameserver.MessageType.SERVER_CLOSES_CONNECTION && message.errorMessage != null)
			{
				// Remembered for Update, which shows it if the socket then closes.
				_errorCode = message.errorMessage.errorCode;
			}
		}

		public virtual void HandlePartyServerMessage(PartyServerMessage message)
		{
			if (message.type == com.syvefen.fra.network.partyserver.MessageType.SET_PREGAME_STATE)
			{
				// A leader's FIND_SERVER notice restarts the member's timeout without changing
				// state.
				if (message.setPregameStateMessage.pregameState == SetPregameStateMessage.PregameState.FIND_SERVER)
				{
					_lastStateUpdate = DateTime.UtcNow;
				}
				else if (message.setPregameStateMessage.pregameState == SetPregameStateMessage.PregameState.CANCEL)
				{
					// A CANCEL from the party sends this client back to the main menu.
					GotoMainMenu();
					ModalDialogue.CreateForceYes("Cancel", "Someone in the party cancelled.");
				}
			}
			else if (message.type == com.syvefen.fra.network.partyserver.MessageType.GAME_SERVER_ADDRESS)
			{
				// The game mode is read from the party module; only the address and port are taken
				// from the message.
				GameMode gameMode = PartyModule.Instance.GetGameMode();
				// The main menu's listener kept a copy too; used here, so a later search does not replay it.
				MainMenuPartyNetworking.PrematureGameServerAddress = null;

				ConnectionRequest.PartyRequest partyRequest = new ConnectionRequest.PartyRequest();
				partyRequest.partyId = PartyModule.Instance.GetParty().partyId;
				// JOIN joins the party the leader asked for, so HandleGameServerMessage sends
				// members straight to WaitingForLobbyState.
				partyRequest.partyRequestType = ConnectionRequest.PartyRequest.PartyRequestType.JOIN;

				Storage.Instance.GameStateData.GameServerTarget = new GameServerTarget(message.gameServerAddress.address, message.gameServerAddress.port, gameMode, partyRequest);
				ConnectToGameServer();
				if (gameMode == GameMode.TwoVersusTwo)
				{
					_maxWaitTime = 20.0f;
				}
				else if (gameMode == GameMode.Arena)
				{
					// These were used when finding game between arena players, now basic once again
					PartyModule.Instance.ResetArenaReadyToPlayVotes();
					PartyModule.Instance.GetParty().InArena = false;
				}
				_lastStateUpdate = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Subclasses override this to show the error; the base version shows nothing.
		/// </summary>
		protected virtual void DisplayErrorMessage(int errorCode)
		{
                }
	}
}
