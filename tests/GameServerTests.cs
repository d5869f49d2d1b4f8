using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using com.syvefen.fra.model;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.scenes;
using ProtoBuf;
using ProtoBuf.Meta;
using Servers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The client's own GameServerModule (TCP, and UDP when the stand-in can listen on 9991, the port the client
    /// always uses) against the game server stand-in. A second player can't come from the same process (the
    /// module reads the one Storage account and a static identity), so it speaks over a raw socket with the
    /// project's serializer.
    /// </summary>
    [Collection("Client")]
    public class GameServerTests : IDisposable
    {
        readonly ServerSettings _settings = new ServerSettings { GamePort = 0, GameUdpPort = ClientUdpPortIfFree() };
        readonly AccountStore _store = new AccountStore();
        readonly GameServer _server;
        readonly List<GameServerMessage> _seen = new List<GameServerMessage>();
        readonly GameObject _listener = new GameObject("listener");
        readonly GameObject _networking = new GameObject("GameServerNetworking(Clone)");
        readonly GameServerModule _module;

        class Recorder : GameNetworkListener
        {
            public List<GameServerMessage> Seen;

            public override void GameServerCallback(GameServerMessage message)
            {
                Seen.Add(message);
            }
        }

        public GameServerTests()
        {
            _server = new GameServer(_settings, _store) { LobbyWaitMs = 5000, VoteMs = 30000, CountdownMs = 100 };
            _server.Start();
            foreach (string id in new[] { "p1", "p2" })
                _store.Accounts[id] = new Account { PlayerId = id, AuthToken = "token-" + id, Username = "racer-" + id, Rating = 100 };
            Storage.Instance.PlayerAccount.PlayerId = "p1";
            Storage.Instance.PlayerAccount.AuthToken = "token-p1";
            _listener.AddComponent<Recorder>().Seen = _seen;
            _module = _networking.AddComponent<GameServerModule>();
        }

        public void Dispose()
        {
            // The server goes first: a datagram landing while the client closes its UDP socket makes the
            // client's receive callback throw on its pool thread.
            _server.Stop();
            Thread.Sleep(50);
            Object.DestroyImmediate(_networking);
            Object.DestroyImmediate(_listener);
        }

        static int ClientUdpPortIfFree()
        {
            try
            {
                using (new UdpClient(9991)) return 9991;
            }
            catch (SocketException)
            {
                return 0;
            }
        }

        internal static void Until(Func<bool> done)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                UnityHost.RunFrame();
                Thread.Sleep(10);
            }
        }

        GameServerMessage Seen(Func<GameServerMessage, bool> match)
        {
            GameServerMessage found = null;
            Until(() => (found = _seen.FirstOrDefault(match)) != null);
            return found;
        }

        RawClient<GameServerMessage> Join(string playerId)
        {
            var client = new RawClient<GameServerMessage>(GameSerializer.Instance, _settings.GamePort);
            client.Send(new GameServerMessage { type = MessageType.CONNECT, connectionRequest = new ConnectionRequest { playerId = playerId, authToken = "token-" + playerId } });
            return client;
        }

        static GameServerMessage Vote(int identity, int option)
        {
            return new GameServerMessage { type = MessageType.MAP_VOTING, mapVoteMessage = new MapVoteMessage { senderIdentity = identity, mapVote = option } };
        }

        [Fact]
        public void QuickPlayLobbyHasThePlayerAndBotsItManages()
        {
            _server.LobbyWaitMs = 200;
            _module.Connect(new GameServerTarget("127.0.0.1", _settings.GamePort, GameMode.QuickPlay));

            LobbyState lobby = Seen(m => m.type == MessageType.LOBBY_STATE).lobbyState;
            Assert.Equal("p1", lobby.players.Single().playerId);
            Assert.Equal(0, lobby.players.Single().identity);
            Assert.Equal(new[] { 1, 2, 3 }, lobby.bots.Select(b => b.identity));
            Assert.All(lobby.bots, b => Assert.Equal(0, b.managingPlayerIdentity));
            Assert.NotEqual(lobby.mapA, lobby.mapB);
        }

        [Fact]
        public void TwoPlayersVotesDecideTheMap()
        {
            _server.LobbySize = 2;
            _module.Connect(new GameServerTarget("127.0.0.1", _settings.GamePort, GameMode.QuickPlay));
            using (RawClient<GameServerMessage> other = Join("p2"))
            {
                LobbyState lobby = Seen(m => m.type == MessageType.LOBBY_STATE).lobbyState;
                Assert.Equal(2, lobby.players.Count);
                Assert.Empty(lobby.bots);
                int me = GameServerModule.Identity;

                _module.SendWithTcp(Vote(me, 2));
                Assert.Equal(me, other.Next(m => m.type == MessageType.MAP_VOTING).mapVoteMessage.senderIdentity);
                other.Send(Vote(1 - me, 2));

                // Long before the 30 s vote ends: both votes are in.
                GameStateUpdate countdown = Seen(m => m.type == MessageType.GAME_STATE_CHANGE).gameStateUpdate;
                Assert.Equal(GameStateUpdate.GameState.COUNTDOWN, countdown.state);
                Assert.Equal(lobby.mapB, countdown.mapId);
            }
        }

        [Fact]
        public void FinishesAreRankedAndResultsWrittenToTheAccount()
        {
            _server.LobbySize = 2;
            _server.VoteMs = 100;
            _module.Connect(new GameServerTarget("127.0.0.1", _settings.GamePort, GameMode.QuickPlay));
            using (RawClient<GameServerMessage> other = Join("p2"))
            {
                Seen(m => m.type == MessageType.GAME_STATE_CHANGE && m.gameStateUpdate.state == GameStateUpdate.GameState.START);
                int me = GameServerModule.Identity;
                other.Send(new GameServerMessage { type = MessageType.PLAYER_FINISH, finishMessage = new FinishMessage { senderIdentity = 1 - me, timestamp = 9000 } });
                Assert.Equal(0, other.Next(m => m.type == MessageType.PLAYER_FINISH).finishMessage.placement);

                _module.Send(new GameServerMessage { type = MessageType.PLAYER_FINISH, finishMessage = new FinishMessage { senderIdentity = me, timestamp = 9500 } });
                Assert.Equal(1, Seen(m => m.type == MessageType.PLAYER_FINISH && m.finishMessage.senderIdentity == me).finishMessage.placement);
                GameResultMessage result = Seen(m => m.type == MessageType.GAME_RESULT).gameResultMessage;
                Assert.Equal(-20, result.deltaRating);
                Assert.Equal(80, _store.Find("p1").Rating);
                Assert.Equal(120, other.Next(m => m.type == MessageType.GAME_RESULT).gameResultMessage.totalRating);
                // 120 reaches the next league's rating.
                Assert.Equal(1, _store.Find("p2").League);
            }
        }
    }

    /// <summary>A second player over a raw TCP socket, framed as the client's sockets frame.</summary>
    sealed class RawClient<T> : IDisposable where T : class
    {
        readonly TcpClient _tcp;
        readonly TypeModel _model;
        readonly BlockingCollection<T> _received = new BlockingCollection<T>();

        public RawClient(TypeModel model, int port)
        {
            _model = model;
            _tcp = new TcpClient("127.0.0.1", port);
            new Thread(Read) { IsBackground = true }.Start();
        }

        void Read()
        {
            try
            {
                T message;
                while ((message = (T)_model.DeserializeWithLengthPrefix(_tcp.GetStream(), null, typeof(T), PrefixStyle.Fixed32BigEndian, 0)) != null)
                    _received.Add(message);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        }

        public void Send(T message)
        {
            var stream = new MemoryStream();
            _model.SerializeWithLengthPrefix(stream, message, typeof(T), PrefixStyle.Fixed32BigEndian, 0);
            _tcp.GetStream().Write(stream.ToArray());
        }

        /// <summary>The next message that matches, skipping others; the client's frames keep running meanwhile.</summary>
        public T Next(Func<T, bool> match)
        {
            T found = null;
            GameServerTests.Until(() => _received.TryTake(out T m) && match(found = m));
            return found;
        }

        public void Dispose()
        {
            _tcp.Close();
        }
    }
}
