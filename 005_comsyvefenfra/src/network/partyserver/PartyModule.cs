/*
 * Keeps the client's single connection to a party server and mirrors that party's state locally.
 * CreateParty or JoinParty opens a socket whose connect event sends a CONNECT request. Update then
 * drains received protobuf messages each frame, applies each to the local Party in
 * PartyServerCallback, and forwards it to every registered PartyNetworkListener scene; when the
 * connection is lost, the disconnect callbacks run once. Local actions such as game mode, outfit,
 * arena readiness and chat are sent to the server, and several are also applied locally. Invites
 * made before a party id exists wait in a backlog, and sent invites are tracked for a minute so a
 * nearly empty party is not abandoned too early.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.syvefen.fra.model;
using com.syvefen.fra.model.party;
using com.syvefen.core.log;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;
using Loggers = com.syvefen.core.log.Loggers;
using Object = UnityEngine.Object;

namespace com.syvefen.fra.network.partyserver
{
	/// <summary>
	/// Unity component used as a single instance. Its network work runs from Update, so server
	/// messages are handled on the main thread between frames.
	/// </summary>
	public class PartyModule : MonoBehaviour
	{
		/// <summary>
		/// Set by the first instance's Awake. Later instances destroy themselves and leave this
		/// unchanged.
		/// </summary>
		public static PartyModule Instance
		{
			get;
			private set;
		}

		/// <summary>
		/// Friend ids invited before the party id is known. PartyServerCallback sends them once
		/// partyState arrives and empties the list.
		/// </summary>
		private List<string>                _inviteBacklog       = new List<string>();
		/// <summary>
		/// Every chat line sent or received, system notices included, with the UTC time it was
		/// stored. LeaveParty clears it.
		/// </summary>
		private List<ChatMessageBacklog>    _chatBacklog         = new List<ChatMessageBacklog>();
		/// <summary>
		/// Member messages received while no Chat exists or it is on the clan tab. Its Count is the
		/// unread value.
		/// </summary>
		private List<ChatMessage>           _unseenChatBacklog   = new List<ChatMessage>();
		/// <summary>
		/// Recreated on every Connect. InParty also requires it to be non-null.
		/// </summary>
		private PartyServerSocket           _tcpSocket;
		/// <summary>
		/// Where the latest Connect went. A null or empty partyId means create, and its address
		/// becomes the Party's server address.
		/// </summary>
		private PartyServerTarget       	_target;
		/// <summary>
		/// Makes the disconnect callbacks run only once per connection. Connect resets it and
		/// Update sets it.
		/// </summary>
		private bool                        _disconnectCalled;
		private Party                       _party;
		/// <summary>
		/// Set for a non-leader who receives Arena mode outside the main menu, so
		/// CheckIfNeedToCatchUpArenaVote can join the vote on return.
		/// </summary>
		private bool                        _hostCalledForArenaVote;
		/// <summary>
		/// Raised when a cancel arrives while no ArenaEnter scene is found. Cleared whenever
		/// SetGameMode enters Arena.
		/// </summary>
		public  bool                        CloseArenaVote;
		/// <summary>
		/// Each entry expires one minute after it is added. While any remain, a party of one is not
		/// left automatically.
		/// </summary>
		private List<PendingInvite>         _pendingInvites = new List<PendingInvite>(); // TimedOutAt is if we should leave party
        /// <summary>
        /// Enforces one instance. A second component removes itself with Destroy(this), which
        /// removes only the component, not its GameObject.
        /// </summary>
        protected void Awake()
		{
			if (Instance)
			{
				Loggers.Party.Warn("PartyModule Already exists! Minor crisis.");
				Destroy(this);
			}
			else
			{
				Instance = this;
			}
		}

		/** Party creation and such */
		public void CreateParty(string address)
		{
			// Both guards make a second create a no-op while a party is active or a socket is
			// connecting or connected. A null party id in the target makes SendConnectionMessage
			// ask for a new party.
			if (InParty())
			{
				Loggers.Party.Debug("Trying to create party while in a party.");
				return; // Ignore.
			}

			if (_tcpSocket != null && _tcpSocket.GetState() != SocketState.Disconnected)
			{
				Loggers.Party.Debug("Trying to create party while not disconnected to other party");
				return;
			}

			// Connect to server. And wait.
			Connect(new PartyServerTarget(address, 6788, null));
		}

		/// <summary>
		/// Same guards as CreateParty, but the given party id makes the connect request a JOIN.
		/// Nothing changes locally until the server answers with partyState or an error.
		/// </summary>
		public void JoinParty(string address, string partyId)
		{
			if (InParty())
			{
				Loggers.Party.Warn("Trying to join party while in a party.");
				return; // Ignore.
			}

			if (_tcpSocket != null && _tcpSocket.GetState() != SocketState.Disconnected)
			{
				Loggers.Party.Debug("Trying to join party while not disconnected to other party");
				return;
			}

			// Connect to server. And wait.
			Connect(new PartyServerTarget(address, 6788, partyId));
		}

		/// <summary>
		/// The social server needs the party's server address and id to route an invite, so without
		/// a party the friend waits in _inviteBacklog. Either way the invite is tracked as pending.
		/// </summary>
		public void InviteFriendToParty(string friendId)
		{
			if (InParty())
			{
				SocialServer.Instance.SendRequest(new InviteFriendToPartyRequest(friendId, _party.partyServerAddress, _party.partyId));
				Loggers.Party.Debug("Sending party invite to {0}", friendId);
			}
			else // Wait for the party to be formed so we know the ID.
			{
				_inviteBacklog.Add(friendId);
			}
			// AddPendingInvite ignores empty ids and repeats, so inviting the same friend twice
			// keeps the first expiry.
			AddPendingInvite(friendId);
		}
		/// <summary>
		/// Drops the local party and every backlog, then sets the player back to Online. It is
		/// reached directly and from disconnect, kick and error handling. The InParty check makes
		/// later calls return at once; for example, when the socket closed here later triggers
		/// OnDisconnected, _party is already null.
		/// </summary>
		public void LeaveParty()
		{
			if (!InParty())
			{
				Loggers.Party.Debug("Trying to leave party while not in a party.");
				return; // Ignore.
			}

			Loggers.Party.Debug("Leaving party.");
			if (_tcpSocket.IsConnected())
			{
				_tcpSocket.Disconnect();
			}

			// If the party was on TwoVersusTwo, the saved mode falls back to QuickPlay. Other
			// modes are kept.
			if (_party.GameMode == GameMode.TwoVersusTwo)
			{
				Storage.Instance.GameStateData.Settings.CurrentGameMode = GameMode.QuickPlay;
			}

			// Clearing _party is what makes InParty false, while _tcpSocket stays assigned.
			_party = null;

			_inviteBacklog.Clear();
			_chatBacklog.Clear();
			_unseenChatBacklog.Clear();
			_pendingInvites.Clear();
			
			// Asks the main menu, if loaded, to recreate its chat notification now that the chat
			// lists are empty.
			var mainMenu = com.syvefen.fra.scenes.MainMenu.Instance();
			if (mainMenu)
			{
				mainMenu.CreateChatNotification();
			}
			
			SocialServer.Instance.SendPlayerStateRequest(com.syvefen.fra.model.PlayerState.Online);
			RefreshPlayButtons();
		}
		
		/// <summary>
		/// True only after a partyState with a non-empty id has been applied. A connected socket
		/// alone is not enough, so the time between Connect and the first partyState counts as not
		/// in a party.
		/// </summary>
		public bool InParty()
		{
			return _tcpSocket != null && _party != null && !string.IsNullOrEmpty(_party.partyId);
		}

		public bool IsPartyLeader()
		{
			// Leader means the local account id equals the id of the player GetPlayer(0) returns.
			// The leave handler compares this before and after a removal to detect a change of
			// leader.
			return InParty() && Storage.Instance.PlayerAccount.PlayerId.Equals(_party.GetPlayer(0).playerId);
		}

		/**
         * Callbacks for when we have received a packet.
         */
		private void PartyServerCallback(PartyServerMessage message)
		{
			if (message.connectionRequest != null)
			{
				ConnectionRequest connectionRequest = message.connectionRequest;
				Loggers.Party.Warn("Received connectionRequest error code: {0}", connectionRequest.errorCode);
			    // Only PARTY_FULL and PARTY_NOT_FOUND are acted on; other codes are only logged.
			    // If no partyState was applied yet, LeaveParty returns at its InParty check, so
			    // only the socket close and the dialog take effect.
			    if (connectionRequest.errorCode == ConnectionRequest.ConnectionErrorCode.PARTY_FULL)
			    {
			        _tcpSocket.Disconnect();
			        LeaveParty();
                    ModalDialogue.CreateForceYes("Party Full", "The party you tried to join is full");
			    }
			    else if (connectionRequest.errorCode == ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND)
			    {
                    _tcpSocket.Disconnect();
                    LeaveParty();
                    ModalDialogue.CreateForceYes("Party Disbanded", "The party you tried to join has been disbanded");
			    }
			}
			else if (message.partyState != null)
			{
				// Replaces the whole local Party, keyed to the address used to connect. With a
				// non-empty id, this is where InParty first becomes true.
				_party = new Party(_target.address, message.partyState.partyId, message.partyState.players);
				for(int i = 0; i < message.partyState.players.Count; i++){
					Debug.Log("Icon " + message.partyState.players[i].icon);
				}
				Loggers.Party.Debug("Received initial party sync.");

				// Fire off all queued invites
				Loggers.Party.Debug("Sending out {0} queued invites.", _inviteBacklog.Count);
				// Runs from the end so RemoveAt does not shift entries still to be sent. Invites
				// therefore go out newest first, and the list ends empty.
				for (int i = _inviteBacklog.Count - 1; i >= 0; i--)
				{
					string friendId = _inviteBacklog[i];
                    SocialServer.Instance.SendRequest(new InviteFriendToPartyRequest(friendId, _party.partyServerAddress, _party.partyId));
					_inviteBacklog.RemoveAt(i);
				}

				SocialServer.Instance.SendPlayerStateRequest(com.syvefen.fra.model.PlayerState.InFriendParty);

				// The leader pushes its locally chosen mode when it differs from what the server
				// reported. For Custom it first copies map, bots and power-ups from saved settings
				// so the broadcast carries them.
				if (IsPartyLeader())
				{
					GameSettings gameSettings = Storage.Instance.GameStateData.Settings;
					if (gameSettings.CurrentGameMode != _party.GameMode)
					{
						_party.GameMode = gameSettings.CurrentGameMode;
						if (_party.GameMode == GameMode.Custom)
						{
							_party.CustomGameSettings.CustomMapId = gameSettings.CurrentLevel;
							_party.CustomGameSettings.BotsEnabled = gameSettings.UseBots;
							_party.CustomGameSettings.AllowPowerUps = gameSettings.UsePowerUps;
						}

						// An arena party is announced as Arena whatever its stored base mode is.
						GameMode mode = _party.InArena ? GameMode.Arena : _party.GameMode;
						MulticastNewGameModeState(mode, GetCustomGameMap(), IsBotsEnabled(), IsPowerUpsEnabled());
					}
				}

				RefreshPlayButtons();
			}
			else if (message.playerJoinedMessage != null)
			{
				// Every join is added and announced in chat. Only joins of other players get the
				// drop-down.
				_party.AddPlayer(message.playerJoinedMessage.state);
				Loggers.Party.Debug("Player joined: {0}", message.playerJoinedMessage.state.username);
				OnReceiveChatMessage(CreateSystemMessage($"Player {message.playerJoinedMessage.state.username} joined the group"));
				// The leader re-sends any mode other than QuickPlay, so the party, newcomer
				// included, receives the current settings.
				if (IsPartyLeader())
				{
					GameMode mode = _party.InArena ? GameMode.Arena : _party.GameMode;
					if (mode != GameMode.QuickPlay)
					{
						MulticastNewGameModeState(mode, GetCustomGameMap(), IsBotsEnabled(), IsPowerUpsEnabled());
					}
				}
				// A join settles the matching pending invite, so it no longer keeps a lone party
				// open.
				RemovePendingInvite(message.playerJoinedMessage.state.playerId);
				if (message.playerJoinedMessage.state.playerId != Storage.Instance.PlayerAccount.PlayerId)
				{
					NotificationDropdown.CreatePlayerJoinPartyDropdown(message.playerJoinedMessage.state.username);
				}
			}
			else if (message.playerLeftMessage != null)
			{
				// Leadership is read before the removal so a change can be detected after it. The
				// leaving player's entry is fetched first because its username is needed after
				// RemovePlayer.
				bool wasLeader = IsPartyLeader();
				PlayerLobbyState playerLobbyState = _party.GetPlayer(message.playerLeftMessage.playerId);
				_party.RemovePlayer(message.playerLeftMessage.playerId);
				if (message.playerLeftMessage.playerId.Equals(Storage.Instance.PlayerAccount.PlayerId)) // We have been removed!
				{
					ModalDialogue.CreateForceYes("Kicked", "You were kicked by the party leader :(");
					Loggers.Party.Debug("We were kicked.");
					LeaveParty();
				}
				else
				{
					RefreshPlayButtons();
					if (playerLobbyState != null)
					{
						OnReceiveChatMessage(CreateSystemMessage($"Player {playerLobbyState.username} left the group"));
						NotificationDropdown.CreatePlayerLeftPartyDropdown(playerLobbyState.username);
					}

					if (!wasLeader && IsPartyLeader())
					{
						OnReceiveChatMessage(CreateSystemMessage("You are now the group Administrator"));
					}
				}

				// Auto-leave for a non-leader left with one member or fewer and no pending
				// invites. The null check covers the kicked path, where LeaveParty already ran.
				// Example: in a party of two, the leader leaves, this player becomes leader but
				// wasLeader is false, count is 1, and with no invites it leaves; a player who was
				// already leader stays.
				if (!wasLeader && _party != null && GetParty().Count() <= 1 && _pendingInvites.Count <= 0)
				{
					LeaveParty();
				}
			}
			else if (message.outfitUpdate != null)
			{
				OutfitUpdate outfitUpdate = message.outfitUpdate;
				Loggers.Party.Debug("Player {0} updates outfit:", outfitUpdate.playerId);
				// Applied only to the local copy; nothing is sent back.
				_party.SetOutfitData(outfitUpdate.playerId, outfitUpdate.outfit, outfitUpdate.powerups, outfitUpdate.icon);
			}
			else if (message.setGameType != null)
			{
				// Settings are stored before SetGameMode so that, if this client is leader, the
				// rebroadcast inside it carries the new values.
				_party.CustomGameSettings.CustomMapId = message.setGameType.customMap;
				_party.CustomGameSettings.BotsEnabled = message.setGameType.useBots;
				_party.CustomGameSettings.AllowPowerUps = message.setGameType.allowPowerUps;

				SetGameMode((GameMode) message.setGameType.gameType);
			}
			else if (message.setArenaLobbyState != null)
			{
				// Marks the sender ready and lets StartArenaIfEveryoneIsReady decide. Only the
				// leader goes on to start the search.
				if (message.setArenaLobbyState.arenaLobbyState == SetArenaLobbyState.ArenaLobbyState.PLAYER_READY)
				{
					PlayerLobbyState player = _party.GetPlayer(message.setArenaLobbyState.playerId);
					player.arenaReadyToPlay = true;
					StartArenaIfEveryoneIsReady();
				}
				else if (message.setArenaLobbyState.arenaLobbyState == SetArenaLobbyState.ArenaLobbyState.PLAYER_CANCELLED)
				{
					// A cancel from any member resets the whole arena lobby locally and leaves
					// arena mode.
					_party.ResetArenaLobby();
					_party.InArena = false;
					_hostCalledForArenaVote = false;
					var arenaEnter = GameObject.FindObjectOfType<com.syvefen.fra.scenes.arena.ArenaEnter>();
					if (!arenaEnter)
					{
						Debug.Log("Couldn't find scene to close, received messages same frame?");
						CloseArenaVote = true;
					}
				}
			}
			else if (message.setPregameStateMessage != null)
			{
				// The leader sends FIND_GAME when it starts the arena search, and here it clears
				// the other members' ready votes. Other pregame states are ignored.
				if (message.setPregameStateMessage.pregameState == SetPregameStateMessage.PregameState.FIND_GAME)
				{
					_party.ResetArenaLobby();
					_hostCalledForArenaVote = false;
				}
			}
			else if (message.setPlayerLobbyState != null)
			{
				// RefreshPlayerLobbyState ignores players not found in the party.
				SetPlayerLobbyState setPlayerLobbyState = message.setPlayerLobbyState;
				string playerId = setPlayerLobbyState.playerId;
				PlayerLobbyState newState = setPlayerLobbyState.lobbyState;
				RefreshPlayerLobbyState(playerId, newState);
			}
			else if (message.playerStateUpdate != null)
			{
				PlayerStateUpdate playerStateUpdate = message.playerStateUpdate;
				string playerId = playerStateUpdate.playerId;
				PlayerState newState = playerStateUpdate.playerState;
			    // An update for a player not in the party is logged but otherwise dropped.
			    PlayerLobbyState player = _party.GetPlayer(playerId);
			    if (player != null)
			    {
			        player.state = newState;
			    }
                Loggers.NetworkParty.Info("Got new party status for {0} newstate {1}", playerId, newState);
			}
			else if (message.chatMessage != null)
			{
				OnReceiveChatMessage(message.chatMessage);
			}
		}

		/// <summary>
		/// Losing the connection is treated as leaving the party.
		/// </summary>
		private void OnDisconnected()
		{
			LeaveParty();
		}

		/**
         * Network.
         */
		private void Connect(PartyServerTarget target)
		{
			// Reset so that losing this new connection triggers the disconnect callbacks again.
			_disconnectCalled 	= false;
			_target        		= target;
			_tcpSocket     		= new PartyServerSocket(target.address, 6788);
			_tcpSocket.SetShouldSendKeepAlivePing(true);
			_tcpSocket.OnConnected += SendConnectionMessage;
			_tcpSocket.Connect();
		}

		/// <summary>
		/// PartyServerCallback handles the reply, either as partyState or as a connectionRequest
		/// carrying an error code.
		/// </summary>
		private void SendConnectionMessage()
		{
			PartyServerMessage outgoingMessage = new PartyServerMessage();
			outgoingMessage.type = MessageType.CONNECT;

			ConnectionRequest request = new ConnectionRequest();
			if (string.IsNullOrEmpty(_target.partyId))
			{
				request.requestType = ConnectionRequest.PartyRequestType.CREATE;
			}
			else
			{
				request.requestType = ConnectionRequest.PartyRequestType.JOIN;
				request.partyId = _target.partyId;
			}

			request.playerId = Storage.Instance.PlayerAccount.PlayerId;
			outgoingMessage.connectionRequest = request;
			Send(outgoingMessage);
		}

		/// <summary>
		/// Writes a 4-byte big-endian length before the protobuf body, so the receiver can split
		/// the TCP stream into whole messages.
		/// </summary>
		public void Send(PartyServerMessage message)
		{
			Loggers.NetworkParty.TraceJson("W: {0}", message);
			// Send message to server
			MemoryStream stream = new MemoryStream();
			PartySerializer.Instance.SerializeWithLengthPrefix(stream, message, typeof(PartyServerMessage), PrefixStyle.Fixed32BigEndian, 0);
			_tcpSocket.SendData(stream.ToArray());
		}

		/// <summary>
		/// Each frame while connected, it dispatches queued messages, sends a heartbeat when the
		/// socket asks for one, and expires invites. After a disconnect, queued messages are still
		/// dispatched before the disconnect callbacks, so handlers see the last messages before
		/// teardown.
		/// </summary>
		protected void Update()
		{
			if (_tcpSocket != null)
			{
				if (_tcpSocket.IsConnected())
				{
					FlushIncomingMessageQueue();

					if (_tcpSocket.ShouldSendKeepAlivePing()) // Ping server to make sure we are still alive
					{
						Loggers.NetworkParty.Debug("Sending keep alive ping");
						PartyServerMessage outgoingMessage = new PartyServerMessage();
						outgoingMessage.type = MessageType.HEARTBEAT;
						_tcpSocket.SendData(outgoingMessage);
					}
					
					RemovePendingInvitesTimedOut();
				}
				else if (_tcpSocket.IsDisconnected() && !_disconnectCalled)
				{
					FlushIncomingMessageQueue();
					_disconnectCalled = true;
					Loggers.NetworkParty.Debug("Calling disconnect callbacks.");
					CallDisconnectCallbacks();
				}
			}
		}

		/// <summary>
		/// Null entries are skipped, and each array is parsed without a length prefix. Each message
		/// is fully handled, by this module and then by the listeners, before the next is taken, so
		/// later messages see the state earlier ones left.
		/// </summary>
		private void FlushIncomingMessageQueue()
		{
			while (_tcpSocket.HasMessageInQueue())
			{
				Loggers.NetworkParty.Trace("Socket has message in queue");
				byte[] messageAsByteArray = _tcpSocket.RemoveNextMessageInQueue();
				if (messageAsByteArray != null)
				{
					MemoryStream stream = new MemoryStream(messageAsByteArray);
					PartyServerMessage message = (PartyServerMessage) PartySerializer.Instance.Deserialize(stream, null, typeof(PartyServerMessage));
					Loggers.NetworkParty.TraceJson("R: {0}", message);

					CallNetworkCallbacks(message);
				}
			}
		}

		/// <summary>
		/// This module updates its own state first, so listener scenes that read GetParty() already
		/// see the change.
		/// </summary>
		private void CallNetworkCallbacks(PartyServerMessage message)
		{
			PartyServerCallback(message);

			for (int i = 0; i < PartyNetworkListener.Scenes.Count; i++)
			{
				PartyNetworkListener scene = PartyNetworkListener.Scenes[i];
				scene.PartyServerCallback(message);
			}
		}

		/// <summary>
		/// Local teardown runs first, so when a party was active, _party is already null by the
		/// time listeners are told.
		/// </summary>
		private void CallDisconnectCallbacks()
		{
			OnDisconnected();

			for (int i = 0; i < PartyNetworkListener.Scenes.Count; i++)
			{
				PartyNetworkListener scene = PartyNetworkListener.Scenes[i];
				scene.OnDisconnected();
			}
		}

		protected void OnDestroy()
		{
			if (_tcpSocket != null)
			{
				_tcpSocket.Disconnect();
			}
		}

		protected void OnApplicationQuit()
		{
			if (_tcpSocket != null)
			{
				_tcpSocket.Disconnect();
			}

			Loggers.NetworkParty.Debug("Shutting down application, disconnect");
		}

		/**
         * Helper stuffs
         */
		public Party GetParty()
		{
			return _party;
		}

		/// <summary>
		/// Outside a party the mode is QuickPlay. An arena party reports Arena, which overrides the
		/// stored base mode.
		/// </summary>
		public GameMode GetGameMode()
		{
			if (_party == null)
			{
				return GameMode.QuickPlay;
			}

			if (_party.InArena)
			{
				return GameMode.Arena;
			}

			return _party.GameMode;
		}

		/// <summary>
		/// Broadcasts the active outfit, power-ups and icon, writes the same data into the local
		/// entry directly, then refreshes the player area if one is loaded.
		/// </summary>
		public void PlayerChangedOutfit()
		{
			if (InParty())
			{
				Loggers.Party.Debug("Own outfit changed. Notifying party members.");
				Outfit activeOutfit = Storage.Instance.PlayerAccount.GetActiveOutfit();
				PartyServerMessage message = new PartyServerMessage();
				message.type = MessageType.UPDATE_OUTFIT;
				OutfitUpdate outfitUpdate = new OutfitUpdate();
				outfitUpdate.playerId = Storage.Instance.PlayerAccount.PlayerId;
				outfitUpdate.outfit.AddRange(activeOutfit.AvatarComponentList);
				outfitUpdate.powerups.AddRange(activeOutfit.PowerUpsList);
				outfitUpdate.icon = Storage.Instance.PlayerAccount.Icon;
				message.outfitUpdate = outfitUpdate;
				Send(message);
				_party.SetOutfitData(Storage.Instance.PlayerAccount.PlayerId, activeOutfit.AvatarComponentList, activeOutfit.PowerUpsList, outfitUpdate.icon);

				MainMenuPlayerAreaHandler characterSelector = Object.FindObjectOfType<MainMenuPlayerAreaHandler>();
				if (characterSelector != null)
				{
					characterSelector.UpdatePlayers();
				}
			}
		}

		/// <summary>
		/// Only sends the new state; the local party entry is not updated here.
		/// </summary>
		public void PlayerChangedBubbleState(PlayerState newState)
		{
			if (InParty())
			{
				PartyServerMessage message = new PartyServerMessage
				{
					type = MessageType.UPDATE_STATE,
					playerStateUpdate = new PlayerStateUpdate
					{
						playerId = Storage.Instance.PlayerAccount.PlayerId,
						playerState = newState
					}
				};

				Send(message);
			}
		}

		/// <summary>
		/// Used both for local choices and for server SET_GAME_TYPE messages. Arena is kept as a
		/// flag on top of the base mode. Example: with base Custom, setting Arena gives InArena
		/// true while GameMode stays Custom, and GetGameMode reports Arena.
		/// </summary>
		public void SetGameMode(GameMode mode)
		{

			if (InParty())
			{
				Loggers.Party.Debug("Party Set game mode " + mode );
				var lastGameMode = _party.InArena ? GameMode.Arena : _party.GameMode;
				if (mode != GameMode.Arena)
				{
					_party.GameMode = mode;
				}

				_party.InArena = mode == GameMode.Arena;
				// Every call, even with an unchanged mode, clears the ready votes.
				_party.ResetArenaLobby();
				// The chat notice appears only on a real change, compared with the Arena flag
				// taken into account.
				if (mode != lastGameMode)
				{
					OnReceiveChatMessage(CreateSystemMessage($"New Game Mode {mode}"));
				}
				if (_party.InArena)
				{
					CloseArenaVote = false;
				}

				// The leader echoes the mode to the party, and other members react to it. Below
				// the arena level, a member cancels for whatever mode arrives and returns before
				// the play buttons refresh. In the main menu, Arena opens the lobby; elsewhere the
				// vote is remembered.
				if (IsPartyLeader())
				{
					MulticastNewGameModeState(mode, GetCustomGameMap(), IsBotsEnabled(), IsPowerUpsEnabled());
				}
				else
				{
					if (!Storage.Instance.PlayerAccount.IsLevelOrAboveCheckPrestige(ArenaButtonHandler.MIN_ARENA_ACCESS_LVL))
					{
						// This is for people joining the party before reaching prestige 4.
						// Don't give anyone a free queue slot :)
						CancelArena();
						return;
					}
					else if (SceneIsLoaded.MainMenu())
					{
						if (mode == GameMode.Arena)
						{
							JoinArena();
						}
					}
					else if (mode == GameMode.Arena)
					{
						_hostCalledForArenaVote = true;
					}
					else
					{
						_hostCalledForArenaVote = false;
					}
				}

				RefreshPlayButtons();
			}
		}

		/// <summary>
		/// Any member toggles locally, but only the leader broadcasts. The broadcast uses the base
		/// mode, without the Arena override.
		/// </summary>
		public void ToggleBotsEnabled()
		{
			if (InParty())
			{
				_party.ToggleBotsEnabled();

				if (IsPartyLeader())
				{
					MulticastNewGameModeState(_party.GameMode, GetCustomGameMap(), IsBotsEnabled(), IsPowerUpsEnabled());
				}
			}
		}

		/// <summary>
		/// Same pattern as the bots toggle: local change for anyone, broadcast by the leader.
		/// </summary>
		public void SetCustomGameMap(int mapId)
		{
			if (InParty())
			{
				_party.SetCustomGameMap(mapId);

				if (IsPartyLeader())
				{
					MulticastNewGameModeState(_party.GameMode, GetCustomGameMap(), IsBotsEnabled(), IsPowerUpsEnabled());
				}
			}
		}

		/// <summary>
		/// Outside a party the map id defaults to 1.
		/// </summary>
		public int GetCustomGameMap()
		{
			if (InParty())
			{
				return _party.CustomGameSettings.CustomMapId;
			}

			return 1;
		}

		public bool IsBotsEnabled()
		{
			if (InParty())
			{
				return _party.CustomGameSettings.BotsEnabled;
			}

			return false;
		}

		/// <summary>
		/// Unlike the bots toggle, only the leader changes the value. The result is true in every
		/// case.
		/// </summary>
		public bool TogglePowerUpsEnabled()
		{
			if (IsPartyLeader())
			{
				_party.CustomGameSettings.AllowPowerUps = !_party.CustomGameSettings.AllowPowerUps;
				MulticastNewGameModeState(_party.GameMode, GetCustomGameMap(), IsBotsEnabled(), IsPowerUpsEnabled());
			}

			return true;
		}

		/// <summary>
		/// Outside a party, power-ups default to enabled, while bots default to disabled.
		/// </summary>
		public bool IsPowerUpsEnabled()
		{
			if (InParty())
			{
				return _party.CustomGameSettings.AllowPowerUps;
			}

			return true;
		}

		/// <summary>
		/// GameMode is cast straight to the protocol's GameType, so the numeric values of the two
		/// enums must match.
		/// </summary>
		private void MulticastNewGameModeState(GameMode mode, int level, bool useBots, bool usePowerups)
		{
			PartyServerMessage outgoingMessage = new PartyServerMessage();
			outgoingMessage.type = MessageType.SET_GAME_TYPE;
			SetGameType setGameType = new SetGameType();
			setGameType.gameType = (SetGameType.GameType) mode;
			setGameType.customMap = level;
			setGameType.useBots = useBots;
			setGameType.allowPowerUps = usePowerups;
			outgoingMessage.setGameType = setGameType;
			Send(outgoingMessage);
		}

		/// <summary>
		/// Requires a party, because GetParty() returns null otherwise. An empty player list counts
		/// as everyone ready.
		/// </summary>
		public bool IsEveryoneReadyToStartArena()
		{
			List<PlayerLobbyState> players = GetParty().Players();
			for (int i = 0; i < players.Count; i++)
			{
				PlayerLobbyState player = players[i];
				if (!player.arenaReadyToPlay)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Reached on every ready vote, local or remote, and only the leader acts. It broadcasts
		/// Arena, clears the votes, swaps ArenaEnter for the finding screen, sends FIND_GAME and
		/// requests a server sized by the party's member count. InArena is cleared last, so later
		/// mode reads fall back to the base mode.
		/// </summary>
		private void StartArenaIfEveryoneIsReady()
		{
			if (!IsEveryoneReadyToStartArena())
			{
				return;
			}

			if (IsPartyLeader())
			{
				MulticastNewGameModeState(GameMode.Arena, GetCustomGameMap(), IsBotsEnabled(), IsPowerUpsEnabled());
				ResetArenaReadyToPlayVotes();
				ChangeScene.UnloadScene(ChangeScene.LoadableScene.ArenaEnter);
				
				GetGameServerRequest request = new GetGameServerRequest(GameMode.Arena);

				PartyServerMessage outgoingMessage = new PartyServerMessage();
				outgoingMessage.type = MessageType.SET_PREGAME_STATE;
				outgoingMessage.setPregameStateMessage = new SetPregameStateMessage();
				outgoingMessage.setPregameStateMessage.pregameState = SetPregameStateMessage.PregameState.FIND_GAME;
				Send(outgoingMessage);

				request.PartyMembers = GetParty().Count();
				SocialServer.Instance.SendRequest(request);
                
				ChangeScene.LoadScene(ChangeScene.LoadableScene.findingArena, true);
				
				_party.InArena = false;
			}
		}

		private void RefreshPlayButtons()
		{
			MainMenu mainMenu = Object.FindObjectOfType<MainMenu>();
			if (mainMenu)
			{
				mainMenu.UpdateBothPlayButtons();
			}
		}

		/// <summary>
		/// Sets Arena locally, and broadcasts it when this client is leader, before opening the
		/// arena lobby.
		/// </summary>
		public void InitiateArena()
		{
			SetGameMode(GameMode.Arena);
			ChangeScene.LoadScene(ChangeScene.LoadableScene.ArenaEnter, true, true);
		}

		/// <summary>
		/// Leaves arena mode locally, clears every member's vote and tells the party. Does nothing
		/// outside a party.
		/// </summary>
		public void CancelArena()
		{
			if (!InParty())
			{
				return;
			}
			_hostCalledForArenaVote = false;
			_party.InArena = false;
			PlayerLobbyState player = _party.GetPlayer(Storage.Instance.PlayerAccount.PlayerId);
			if (player != null)
			{
				player.arenaReadyToPlay = false;
			}
			ResetArenaReadyToPlayVotes();
			SendArenaLobbyState(SetArenaLobbyState.ArenaLobbyState.PLAYER_CANCELLED);
		}

		/// <summary>
		/// SendArenaLobbyState does nothing outside a party, but the scene unloads and the
		/// ArenaEnter load still happen.
		/// </summary>
		public void JoinArena()
		{
			SendArenaLobbyState(SetArenaLobbyState.ArenaLobbyState.PLAYER_IN_LOBBY);

			ChangeScene.UnloadScene(ChangeScene.LoadableScene.Friends);
			ChangeScene.UnloadScene(ChangeScene.LoadableScene.ArenaEnter);
			ChangeScene.UnloadScene(ChangeScene.LoadableScene.settings);
			ChangeScene.UnloadScene(ChangeScene.LoadableScene.SpinningWheel);
			ChangeScene.UnloadScene(ChangeScene.LoadableScene.SpinningWheelClan);
			ChangeScene.LoadScene(ChangeScene.LoadableScene.ArenaEnter, true, true);
		}

		/// <summary>
		/// Sets the local vote at once instead of waiting for the server, then checks whether this
		/// vote completes the set. Requires a party.
		/// </summary>
		public void ReadyArena()
		{
			SendArenaLobbyState(SetArenaLobbyState.ArenaLobbyState.PLAYER_READY);
			GetParty().GetPlayer(Storage.Instance.PlayerAccount.PlayerId).arenaReadyToPlay = true;
			StartArenaIfEveryoneIsReady();
		}

		/// <summary>
		/// Builds the local player's arena and clan summary, sends it, then applies an equivalent
		/// state locally. Here activeArena comes from HasActiveArenaRun even when ActiveArenaRun is
		/// null, whereas RefreshLocalPlayer leaves it false in that case.
		/// </summary>
		public void NewPlayerLobbyState()
		{
			if (!InParty())
			{
				return;
			}

			string playerId = Storage.Instance.PlayerAccount.PlayerId;
			ArenaStateData state = Storage.Instance.ArenaState;
			int arenaWins = 0;
			int arenaLosses = 0;
			if (state.ActiveArenaRun != null)
			{
				arenaWins = state.ActiveArenaRun.GetWins();
				arenaLosses = state.ActiveArenaRun.GetLosses();
			}

			// Without a clan, the literal name "No Clan" and an empty badge are sent. Because the
			// name is never null, receivers always overwrite their clan fields.
			string clanName = "No Clan";
			List<int> clanEmblem = new List<int>();
			if (Storage.Instance.PlayerAccount.IsInClan() == true)
			{
				clanName = Storage.Instance.PlayerAccount.ClanState.Name;
				clanEmblem.AddRange(Storage.Instance.PlayerAccount.ClanState.Emblem.ToList());
			}

			PartyServerMessage outgoingMessage = new PartyServerMessage
			{
				type = MessageType.SET_PLAYER_LOBBY_STATE,
				setPlayerLobbyState = new SetPlayerLobbyState
				{
					playerId = playerId,
					lobbyState = new PlayerLobbyState
					{
						activeArena = state.HasActiveArenaRun(),
						arenaWins = arenaWins,
						arenaLosses = arenaLosses,
						arenaReadyToPlay = false,
						clanName = clanName
					}
				}
			};

			outgoingMessage.setPlayerLobbyState.lobbyState.level = Storage.Instance.PlayerAccount.GetLevel();
			outgoingMessage.setPlayerLobbyState.lobbyState.league = Storage.Instance.PlayerAccount.League;
			outgoingMessage.setPlayerLobbyState.lobbyState.icon = Storage.Instance.PlayerAccount.Icon;
			outgoingMessage.setPlayerLobbyState.lobbyState.clanBadge.Clear();
			outgoingMessage.setPlayerLobbyState.lobbyState.clanBadge.AddRange(clanEmblem);

			Send(outgoingMessage);
			RefreshLocalPlayer();
		}

		/// <summary>
		/// Writes the lobby summary into the local party entry without sending anything, and resets
		/// arenaReadyToPlay to false. It has no InParty check, so it needs an existing party.
		/// </summary>
		public void RefreshLocalPlayer()
		{
			string playerId = Storage.Instance.PlayerAccount.PlayerId;
			ArenaStateData state = Storage.Instance.ArenaState;
			int arenaWins = 0;
			int arenaLosses = 0;
			bool hasActiveArena = false;
			if (state.ActiveArenaRun != null)
			{
				arenaWins = state.ActiveArenaRun.GetWins();
				arenaLosses = state.ActiveArenaRun.GetLosses();
				hasActiveArena = state.HasActiveArenaRun();
			}

			string clanName = "No Clan";
			List<int> clanEmblem = new List<int>();
			if (Storage.Instance.PlayerAccount.IsInClan() == true)
			{
				clanName = Storage.Instance.PlayerAccount.ClanState.Name;
				clanEmblem.AddRange(Storage.Instance.PlayerAccount.ClanState.Emblem.ToList());
			}

			PlayerLobbyState newState = new PlayerLobbyState
			{
				activeArena = hasActiveArena,
				arenaWins = arenaWins,
				arenaLosses = arenaLosses,
				arenaReadyToPlay = false,
				clanName = clanName
			};

			newState.level = Storage.Instance.PlayerAccount.GetLevel();
			newState.league = Storage.Instance.PlayerAccount.League;
			newState.icon = Storage.Instance.PlayerAccount.Icon;
			newState.clanBadge.Clear();
			newState.clanBadge.AddRange(clanEmblem);

			RefreshPlayerLobbyState(playerId, newState);
		}

		/// <summary>
		/// Overwrites the arena and profile fields of an existing entry, including
		/// arenaReadyToPlay. Clan fields change only when the incoming name is non-null, so a null
		/// name keeps the old clan and badge.
		/// </summary>
		private void RefreshPlayerLobbyState(string playerId, PlayerLobbyState newState)
		{
			PlayerLobbyState state = GetParty().GetPlayer(playerId);
			if (state != null && newState != null)
			{
				state.activeArena = newState.activeArena;
				state.arenaWins = newState.arenaWins;
				state.arenaLosses = newState.arenaLosses;
				state.arenaReadyToPlay = newState.arenaReadyToPlay;
				state.level = newState.level;
				state.league = newState.league;
				state.icon = newState.icon;
				if (newState.clanName != null)
				{
					state.clanName = newState.clanName;
					state.clanBadge.Clear();
					state.clanBadge.AddRange(newState.clanBadge);
				}

				Loggers.NetworkParty.Debug("Got new player lobby state " + playerId);
			}
		}

		/// <summary>
		/// Re-sends the lobby summary so members see updated win and loss counts.
		/// </summary>
		public void CompletedArena()
		{
			NewPlayerLobbyState();
		}

		/// <summary>
		/// After a match, a member catches up on an arena vote missed while away. A party with one
		/// member and no pending invites is then left, and this check does not exempt the leader.
		/// </summary>
		public void OnReturnToMainMenuWithParty()
		{
			if (InParty())
			{
				RefreshPlayButtons();
				if (!IsPartyLeader())
				{
					CheckIfNeedToCatchUpArenaVote();
				}
				
				if (GetParty().Count() <= 1 && _pendingInvites.Count <= 0)
				{
					LeaveParty();
				}
			}
		}

		/// <summary>
		/// Uses the remembered vote flag once, then joins the arena lobby.
		/// </summary>
		private void CheckIfNeedToCatchUpArenaVote()
		{
			if (_hostCalledForArenaVote)
			{
				_hostCalledForArenaVote = false;
				JoinArena();
			}
		}

		/// <summary>
		/// Clears local copies only; nothing is sent.
		/// </summary>
		public void ResetArenaReadyToPlayVotes()
		{
			if (!InParty())
			{
				return;
			}

			List<PlayerLobbyState> players = GetParty().Players();
			for (int i = players.Count - 1; i >= 0; i--)
			{
				players[i].arenaReadyToPlay = false;
			}
		}

		/// <summary>
		/// Skipped without notice outside a party.
		/// </summary>
		public void SendArenaLobbyState(SetArenaLobbyState.ArenaLobbyState newState)
		{
			if (InParty())
			{
				Loggers.Party.Debug("Sending arena lobby state " + newState);
				PartyServerMessage outgoingMessage = new PartyServerMessage();
                outgoingMessage.type = MessageType.SET_ARENA_LOBBY_STATE;
				SetArenaLobbyState setArenaLobbyState = new SetArenaLobbyState();
				setArenaLobbyState.arenaLobbyState = newState;
				setArenaLobbyState.playerId = Storage.Instance.PlayerAccount.PlayerId;
				outgoingMessage.setArenaLobbyState = setArenaLobbyState;
				Send(outgoingMessage);
			}
		}

		/// <summary>
		/// The sent line is recorded locally when it is sent and is never counted as unread.
		/// </summary>
		public void SendChatMessage(string text)
		{
			if (InParty())
			{
				Loggers.Party.Debug("Sending chat msg " + text);
				PartyServerMessage outgoingMessage = new PartyServerMessage
				{
					type = MessageType.CHAT,
					chatMessage = new ChatMessage
					{
						playerId = Storage.Instance.PlayerAccount.PlayerId,
						messageText = text
					}
				};

				Send(outgoingMessage);

				_chatBacklog.Add(new ChatMessageBacklog
				{
					Message = outgoingMessage.chatMessage,
					Timestamp = DateTime.UtcNow
				});
			}
		}

		public int GetUnreadChatMessagesCount()
		{
			return _unseenChatBacklog.Count;
		}

		public void ClearUnreadChatMessages()
		{
			_unseenChatBacklog.Clear();
		}

		/// <summary>
		/// Returns the live list, not a copy, which LeaveParty clears in place.
		/// </summary>
		public List<ChatMessageBacklog> GetChatMessages()
		{
			return _chatBacklog;
		}

		private void OnReceiveChatMessage(ChatMessage message)
		{
			// System notices use the "SYSTEM" player id. They are never counted as unread and are
			// drawn as system cells, members' lines as chat cells, when chat is open on the party tab.
			bool isSystem = message.playerId != null && message.playerId.Equals("SYSTEM");

			_chatBacklog.Add(new ChatMessageBacklog
			{
				Message = message,
				Timestamp = DateTime.UtcNow
			});

			Chat chat = Object.FindObjectOfType<Chat>();
			// Any tab other than Clan is treated here as showing party chat.
			if (chat == null || chat.GetActiveTab() == ChatTab.Clan)
			{
				if (!isSystem)
				{
					_unseenChatBacklog.Add(message);
				}

				var mainMenu = com.syvefen.fra.scenes.MainMenu.Instance();
				if (mainMenu)
				{
					mainMenu.CreateChatNotification();
				}
			}
			else if (isSystem)
			{
				chat.CreatePartySystemCell(message.messageText);
			}
			else
			{
				chat.CreatePartyChatCell(message, DateTime.UtcNow);
			}
		}

		private ChatMessage CreateSystemMessage(string message)
		{
			return new ChatMessage
			{
				playerId = "SYSTEM",
				messageText = message
			};
		}

		/// <summary>
		/// Each invite expires one minute after it is first added, and a repeated invite keeps its
		/// original expiry.
		/// </summary>
		private void AddPendingInvite(string friendId)
		{
			if (string.IsNullOrEmpty(friendId))
			{
				return;
			}

			for (int i = _pendingInvites.Count - 1; i >= 0; i--)
			{
				if (_pendingInvites[i].SentToPlayerId.Equals(friendId))
				{
					return; // We don't want to add the same invite twice since it will reset the timer
				}
			}

			_pendingInvites.Add(new PendingInvite
			{
				SentToPlayerId = friendId,
				TimedOutAt = DateTime.UtcNow.AddMinutes(1)
			});
		}

		/// <summary>
		/// Removes every entry for the id and ignores unknown ids.
		/// </summary>
		private void RemovePendingInvite(string friendId)
		{
			for (int i = _pendingInvites.Count - 1; i >= 0; i--)
			{
				if (_pendingInvites[i].SentToPlayerId.Equals(friendId))
				{
					_pendingInvites.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Runs each connected frame, and returns early when nothing is pending so the clock is not
		/// read. Dropping expired entries does not by itself leave the party; that is checked on
		/// the next player leave or return to the menu.
		/// </summary>
		private void RemovePendingInvitesTimedOut()
		{
			if (_pendingInvites.Count <= 0)
			{
				return;
			}

			DateTime now = DateTime.UtcNow;
			for (int i = _pendingInvites.Count - 1; i >= 0; i--)
			{
				if (now > _pendingInvites[i].TimedOutAt)
				{
					_pendingInvites.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Includes entries past their expiry until the next connected Update removes them.
		/// </summary>
		public int GetNumberOfPendingInvites()
		{
			return _pendingInvites.Count;
		}
	}
}
