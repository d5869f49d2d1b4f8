/*
 * Manages the client's connection to one game server. Connect opens a TCP socket and a UDP socket
 * to the target address. Once TCP reports it is connected, a CONNECT request is sent, built from
 * the game mode, the party or stored settings, and the player account. Each Update drains the TCP,
 * server UDP and peer-to-peer UDP queues, deserializes each packet and hands it to every scene in
 * GameNetworkListener.Scenes. Update also sends heartbeats when the TCP socket asks for them and
 * tracks how long each socket has been silent. Outgoing messages prefer UDP and fall back to TCP,
 * and each is stamped with a game clock that starts at zero on a START state change.
 */
using System;
using System.IO;
using System.Collections.Generic;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.syvefen.core.log;
using com.syvefen.fra.network.partyserver;

namespace com.syvefen.fra.network.gameserver
{
	public class GameServerModule : MonoBehaviour
	{
		/// <summary>
		/// Seconds of silence that end the session, used both by the receive-activity check and by
		/// the pause check in GamePaused.
		/// </summary>
		public const float DisconnectForInactivityTime = 15f;

		GameServerSocket _tcpSocket;
		GameServerUdpSocket _udpSocket;
		GameServerTarget _target;
		bool _disconnectCalled = false;
		List<GameServerUdpSocket> _peer2PeerSockets;

		/// <summary>
		/// Static and shared across instances; the activity check only toggles it, and it is
		/// skipped when unset.
		/// </summary>
		public static GameObject NetworkWarningGameObject;
		/// <summary>
		/// Raised after an inactivity disconnect; Connect clears it, so handlers must be assigned
		/// after each Connect call.
		/// </summary>
		public static Action OnDisconnectedFromServer;

		/// <summary>
		/// Set from the LOBBY_STATE entry whose playerId matches the local account; it keeps its
		/// last value if no entry matches.
		/// </summary>
		public static int Identity;

		DateTime _timePaused = DateTime.UtcNow;
		/// <summary>
		/// Seconds since the last START message, advanced per frame and by short pauses; it is
		/// written into every outgoing message's timestamp.
		/// </summary>
		float _gameTime;
		bool _hasGottenStartMessage;

		public void Connect(GameServerTarget target)
		{
			// Drops any handler left from a previous connection.
			OnDisconnectedFromServer = null;

			_target = target;
			_tcpSocket = new GameServerSocket (target.address, target.port);
			// Subscribed before Connect so the handler is already in place when the asynchronous
			// connect completes.
			_tcpSocket.OnConnected += SendConnectionMessage;
			_tcpSocket.Connect ();

			// UDP uses the target's address but a fixed port rather than target.port.
			_udpSocket = new GameServerUdpSocket (target.address, 9991);
			_udpSocket.CreateReliableUdpManager ();
			_udpSocket.Connect ();

			// Created only here; StartPeer2PeerSocketIfNeeded adds to this list, so Connect must
			// run before any TCP message is processed.
			_peer2PeerSockets = new List<GameServerUdpSocket> ();
		}

		/// <summary>
		/// Runs from the TCP socket's connect callback rather than from Update. Game modes other
		/// than the four checked here leave requestType at its default.
		/// </summary>
		void SendConnectionMessage ()
		{
			GameServerMessage connectMessage = new GameServerMessage ();
			connectMessage.type = MessageType.CONNECT;

			ConnectionRequest connectionRequest = new ConnectionRequest ();

			if (_target.GameMode == GameMode.TwoVersusTwo) {
				connectionRequest.requestType = ConnectionRequest.ConnectionRequestType.TWO_VERSUS_TWO;
			} else if (_target.GameMode == GameMode.Arena) {
				connectionRequest.requestType = ConnectionRequest.ConnectionRequestType.ARENA;
			} else if (_target.GameMode == GameMode.QuickPlay) {
				connectionRequest.requestType = ConnectionRequest.ConnectionRequestType.QUICK_PLAY;
			} else if (_target.GameMode == GameMode.Custom) {
				// When in a party, the custom map, bots and power-ups come from the party;
				// otherwise they come from locally stored settings.
				PartyModule partyModule = PartyModule.Instance;

				if (partyModule.InParty ()) {
					connectionRequest.mapId = partyModule.GetCustomGameMap ();
					connectionRequest.botsEnabled = partyModule.IsBotsEnabled ();
					connectionRequest.powerUpsEnabled = partyModule.IsPowerUpsEnabled ();
					connectionRequest.requestType = ConnectionRequest.ConnectionRequestType.CUSTOM;
				} else {
					connectionRequest.mapId = Storage.Instance.GameStateData.Settings.CurrentLevel;
					connectionRequest.botsEnabled = Storage.Instance.GameStateData.Settings.UseBots;
					connectionRequest.powerUpsEnabled = Storage.Instance.GameStateData.Settings.UsePowerUps;
					connectionRequest.requestType = ConnectionRequest.ConnectionRequestType.CUSTOM;
				}
			}

			if (_target.PartyRequest != null) {
				connectionRequest.partyRequest = _target.PartyRequest;
			}

			connectionRequest.playerId = Storage.Instance.PlayerAccount.PlayerId;
			connectionRequest.authToken = Storage.Instance.PlayerAccount.AuthToken;

			connectMessage.connectionRequest = connectionRequest;
			SendWithTcp (connectMessage);
		}

		/// <summary>
		/// Nothing is sent unless TCP is connected, even if UDP is up. Over UDP the message goes
		/// through the reliable manager's pending queue.
		/// </summary>
		public void Send (GameServerMessage message)
		{
			if (_tcpSocket == null || !_tcpSocket.IsConnected ()) {
				return;
			}

			message.timestamp = _gameTime;

			if (_udpSocket != null && _udpSocket.IsConnected ()) {
				_udpSocket.SendMessageAndAddToPendingQueue (message);
			} else {
				SendWithTcp (message);
			}
		}

		/// <summary>
		/// Writes a fixed 4-byte big-endian length prefix so the receiver can split the stream into
		/// messages. A serialization failure is logged with a JSON dump and then rethrown to the
		/// caller.
		/// </summary>
		public void SendWithTcp (GameServerMessage message)
		{
			if (_tcpSocket == null || !_tcpSocket.IsConnected ()) {
				return;
			}

			message.timestamp = _gameTime;
				
			Loggers.NetworkGame.TraceJson ("GS TCP W: {0}", message);

			MemoryStream stream = new MemoryStream ();

			try {
				GameSerializer.Instance.SerializeWithLengthPrefix (stream, message, typeof(GameServerMessage), ProtoBuf.PrefixStyle.Fixed32BigEndian, 0);
				_tcpSocket.SendData (stream.ToArray ());
			} catch (Exception) {
				Loggers.NetworkGame.Error ("Could not serialize message: Type:{0}, Message: {1}", message.type, Newtonsoft.Json.JsonConvert.SerializeObject (message, Newtonsoft.Json.Formatting.None, com.syvefen.core.log.Logger.Settings));
				throw;
			}
		}

		#region Monobehaviour

		public void Update ()
		{
			if (_tcpSocket != null) {
				if (_tcpSocket.IsConnected ()) {
					// TCP is drained first, so a P2P_CLIENT_INFO message creates its peer socket
					// before the peer loop below runs in the same frame.
					FlushIncomingMessageQueue ();

					if (_udpSocket != null) {
						while (_udpSocket.HasMessageInQueue ()) {
							byte[] message = _udpSocket.RemoveNextMessageInQueue ();

							if (message != null) {
								MemoryStream stream = new MemoryStream (message);
								var msg = (GameServerMessage)GameSerializer.Instance.Deserialize (stream, null, typeof(GameServerMessage));
								Loggers.NetworkGame.TraceJson ("GS_UDP R: {0}", msg);
								CallNetworkCallbacks (msg);
								// Only messages from the server UDP socket are checked for
								// P2P_CONNECTED_TO_SERVER.
								NotifyServerAboutPeer2PeerConnectionIfNeeded (msg);
							}
						}

						_udpSocket.Update ();
					}

					if (_peer2PeerSockets != null) {
						// Peer sockets are never removed here; each one is drained and then
						// updated.
						for (int i = _peer2PeerSockets.Count - 1; i >= 0; i--) {
							GameServerUdpSocket socket = _peer2PeerSockets [i];

							while (socket.HasMessageInQueue ()) {
								Loggers.NetworkGame.Trace ("Peer 2 Peer Udp Socket has message in queue");

								byte[] message = socket.RemoveNextMessageInQueue ();

								if (message != null) {
									MemoryStream stream = new MemoryStream (message);
									var msg = (GameServerMessage)GameSerializer.Instance.Deserialize (stream, null, typeof(GameServerMessage));
									Loggers.NetworkGame.Info (string.Format("GS_P2P R: {0}", msg.type));
									CallNetworkCallbacks (msg);
								}
							}

							socket.Update ();
						}
					}

					if (_tcpSocket.ShouldSendKeepAlivePing ()) {
						Loggers.NetworkGame.Debug ("Sending keep alive ping");
						GameServerMessage message = new GameServerMessage ();
						message.type = MessageType.HEARTBEAT;
						SendWithTcp (message);
					}
				} else if (_tcpSocket.IsDisconnected () && !_disconnectCalled) {
					_disconnectCalled = true;
					FlushIncomingMessageQueue ();
					CallDisconnectCallbacks ();
				}
			}

			if (_tcpSocket != null && _tcpSocket.IsConnected ()) {
				CheckNetworkActivity ();
			}

			// The clock stays frozen until a START state change arrives.
			if (_hasGottenStartMessage) {
				_gameTime += Time.deltaTime;
			}
		}

		private void FlushIncomingMessageQueue ()
		{
			while (_tcpSocket.HasMessageInQueue ()) {
				Loggers.NetworkGame.Trace ("Socket has message in queue");
				byte[] message = _tcpSocket.RemoveNextMessageInQueue ();

				if (message != null) {
					MemoryStream stream = new MemoryStream (message);
					var msg = (GameServerMessage)GameSerializer.Instance.Deserialize (stream, null, typeof(GameServerMessage));
					Loggers.NetworkGame.TraceJson ("GS R: {0}", msg);
					CallNetworkCallbacks (msg);
					StartPeer2PeerSocketIfNeeded (msg);
				}
			}
		}

		/// <summary>
		/// Uses the shortest silence across TCP and UDP, so one live socket keeps the session up.
		/// For example, with TCP silent for 10 s and UDP for 2 s, t is 2, which is below 7.5, so
		/// the warning is hidden. Only when both sockets reach 15 s does the module disconnect,
		/// destroy itself and raise OnDisconnectedFromServer.
		/// </summary>
		void CheckNetworkActivity ()
		{
			if (_tcpSocket.GetState () != SocketState.Connected) {
				return;
			}

			// Starts at double.MaxValue so the first socket checked sets the minimum.
			double timout = double.MaxValue;

			var now = System.DateTime.UtcNow;

			if (_tcpSocket != null) {
				var t = (now - _tcpSocket.GetLastReceiveActivity ()).TotalSeconds;

				if (t < timout) {
					timout = t;
				}
			}

			if (_udpSocket != null) {
				var t = (now - _udpSocket.GetLastReceiveActivity ()).TotalSeconds;

				if (t < timout) {
					timout = t;
				}
			}

			if (DisconnectForInactivityTime <= timout) {
				Disconnect ();
				// Destroy takes effect at the end of the frame; OnDestroy then calls Disconnect
				// again, which the sockets ignore once closed.
				GameObject.Destroy (gameObject);
				if (OnDisconnectedFromServer != null) {
					OnDisconnectedFromServer ();
				}
			} else if (7.5d <= timout) {
				if (NetworkWarningGameObject) {
					NetworkWarningGameObject.SetActive (true);
				}
			}
			else if (NetworkWarningGameObject) {
				NetworkWarningGameObject.SetActive (false);
			}
		}

		/// <summary>
		/// Identity and the game clock are updated before any scene sees the message, so scene
		/// callbacks read the new values.
		/// </summary>
		void CallNetworkCallbacks (GameServerMessage message)
		{
			if (message.type == MessageType.LOBBY_STATE) {
				LobbyState lobbyState = message.lobbyState;

				if (lobbyState.players != null) {
					string myPlayerId = Storage.Instance.PlayerAccount.PlayerId;

					if (myPlayerId != null) {
						for (int i = lobbyState.players.Count - 1; i >= 0; i--) {
							if (myPlayerId.Equals (lobbyState.players [i].playerId)) {
								Identity = lobbyState.players [i].identity;
								break;
							}
						}	
					}
				}
			} else if (message.type == MessageType.GAME_STATE_CHANGE) {
				if (message.gameStateUpdate.state == GameStateUpdate.GameState.START) {
					_hasGottenStartMessage = true;
					// Each START resets the clock to zero, including repeated STARTs.
					_gameTime = 0f;
				}
			}

			for (int i = 0; i < GameNetworkListener.Scenes.Count; i++) {
				var scene = GameNetworkListener.Scenes [i];
				Loggers.NetworkGame.Trace ("Sending GS message to scene {0} {1}", scene.name, scene.GetType ());
				scene.GameServerCallback (message);
			}
		}

		/// <summary>
		/// The peer socket is built from the address and port that the server sends.
		/// </summary>
		void StartPeer2PeerSocketIfNeeded (GameServerMessage message)
		{
			if (message.type == MessageType.P2P_CLIENT_INFO) {
				P2PMessage messageToPeer = message.p2pMessage;
				Loggers.NetworkGame.Info(string.Format("Contacting peer {0}:{1}, player: {2} {3}", messageToPeer.address, messageToPeer.port, messageToPeer.identity, messageToPeer.playerId));
				GameServerUdpSocket socket = new GameServerUdpSocket (messageToPeer.address, messageToPeer.port);
				_peer2PeerSockets.Add (socket);
				socket.SetPeer2PeerSocket (messageToPeer);
				socket.CreateReliableUdpManager ();
				socket.Connect ();
			}
		}

		/// <summary>
		/// The reply is serialized and sent directly on TCP, bypassing SendWithTcp, so no timestamp
		/// is set on it.
		/// </summary>
		void NotifyServerAboutPeer2PeerConnectionIfNeeded (GameServerMessage message)
		{
			if (message.type == MessageType.P2P_CONNECTED_TO_SERVER) {
				int connectedToIdentity = message.P2PConnectedToUdpMessage.senderIdentity;
				Loggers.NetworkGame.Info ("Connected to peer 2 peer! " + connectedToIdentity);

				GameServerMessage connectedToPeerMessage = new GameServerMessage ();
				connectedToPeerMessage.type = MessageType.P2P_CONNECTED_TO_PEER;
				connectedToPeerMessage.p2pconnectedToPeer = new P2PConnectedToPeerMessage ();
				connectedToPeerMessage.p2pconnectedToPeer.connectedToIdentity = connectedToIdentity;
				MemoryStream stream = new MemoryStream ();
				GameSerializer.Instance.SerializeWithLengthPrefix (stream, connectedToPeerMessage, typeof(GameServerMessage), ProtoBuf.PrefixStyle.Fixed32BigEndian, 0);
				_tcpSocket.SendData (stream.ToArray ());
			}
		}

		void CallDisconnectCallbacks ()
		{
			for (int i = 0; i < GameNetworkListener.Scenes.Count; i++) {
				var scene = GameNetworkListener.Scenes [i];
				scene.OnDisconnected ();
			}
		}

		void OnSceneLoaded (Scene scene, LoadSceneMode loadSceneMode)
		{
			// Per the log text, build index 1 is treated as the main menu; the handler is cleared
			// so the teardown raises no inactivity callback.
			if (scene.buildIndex == 1) {
				Loggers.NetworkGame.Debug ("GameServerModule selfdestructing upon loading main menu.");
				Disconnect ();
				OnDisconnectedFromServer = null;
				GameObject.Destroy (gameObject);
			}
		}

		void Awake ()
		{
			// Unsubscribed in OnDestroy so a destroyed module does not receive further scene
			// loads.
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		public void Disconnect ()
		{
			if (_tcpSocket != null) {
				_tcpSocket.Disconnect ();
			}

			if (_udpSocket != null) {
				_udpSocket.Disconnect ();
			}
		}

		void OnDestroy ()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
			Disconnect ();
		}

		void OnApplicationQuit ()
		{
			Disconnect ();
			Loggers.NetworkGame.Debug ("Shutting down application, disconnect");
		}

		void OnApplicationPause (bool applicationIsPaused)
		{
			GamePaused (applicationIsPaused);
		}

		/// <summary>
		/// On resume, if no video, purchase, achievements or sharing flag is set, a pause over 15 s
		/// disconnects, unloads the current pre-game or in-game scene and loads the main menu. A
		/// shorter pause is added to the clock; for example, a 6 s pause adds 6 to _gameTime. While
		/// any flag is set, nothing happens on resume.
		/// </summary>
		void GamePaused (bool applicationIsPaused)
		{
			if (applicationIsPaused) {
				_timePaused = System.DateTime.UtcNow;
				Loggers.NetworkGame.Debug ("Pausing application at " + _timePaused);
			} else {
				DateTime now = System.DateTime.UtcNow;
				var account = Storage.Instance.PlayerAccount;

				if (!account.CurrentlyWatchingVideo &&
					!account.CurrentlyDoingIAP &&
					!account.CurrentlyWatchingAchievements &&
					!account.CurrentlySharingSocialMedia) {
					if ((now - _timePaused).TotalSeconds > DisconnectForInactivityTime) {
						Disconnect ();

						if (SceneIsLoaded.InGame ()) {
							ChangeScene.UnloadScene (ChangeScene.LoadableScene.inGame);
						} else if (SceneIsLoaded.PreGame ()) {
							ChangeScene.UnloadScene (ChangeScene.LoadableScene.preGame);
						} else if (SceneIsLoaded.PreGame2v2 ()) {
							ChangeScene.UnloadScene (ChangeScene.LoadableScene.preGame2v2);
						} else if (SceneIsLoaded.PreGameArena ()) {
							ChangeScene.UnloadScene (ChangeScene.LoadableScene.preGameArena);
						}

						ChangeScene.LoadMainMenu ();
						Loggers.NetworkGame.Debug ("Paused application too long, shutting down");
					} else {
						_gameTime += (float)(now - _timePaused).TotalSeconds;
						Loggers.NetworkGame.Debug ("Paused application short enough");
					}
				}
			}
		}

		/// <summary>
		/// True only after the socket has closed and Update has handled the disconnect; it is false
		/// before Connect.
		/// </summary>
		public bool IsSocketClosed ()
		{
			if (_tcpSocket == null) {
				return false;
			}

			return _tcpSocket.IsClosed () && _disconnectCalled;
		}


		#endregion

	}
}
