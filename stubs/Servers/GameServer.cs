// Stand-in for the game server: lobbies, map vote, race relay and results for the client's GameServerModule.
// TCP frames are 4-byte big-endian length-prefixed GameServerMessages; UDP carries one bare message per datagram,
// with acks, resends and per-client sequence numbers as the client's ReliableUdpManager expects. It speaks the 001
// contracts through the project's own GameSerializer, and reads and writes accounts in the shared AccountStore.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.syvefen.fra.config;
using com.syvefen.fra.network.gameserver;
using ProtoBuf;
using ProtoBuf.Meta;
using RequestType = com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType;

namespace Servers
{
    public class GameServer
    {
        public int LobbySize = 4;        // players and bots in one race
        public int LobbyWaitMs = 3000;   // an open lobby waits this long for more players, then fills with bots
        public int PartyWaitMs = 15000;  // a party lobby waits this long for all its members
        public int VoteMs = 8000;        // lobbyTime: how long the map vote lasts
        public int RevoteMs = 5000;      // the vote after a re-roll (the client counts 5 s)
        public int CountdownMs = 3000;
        public int ResendMs = 300;
        public float BotSpeed = 8f;      // map units per second: bots finish (goal - start) / BotSpeed after the start
        public int RatingStep = 20;      // rating the winner gains and the last loses
        public int XpPerPlace = 20;      // xp for each place from the back, times the league's xp factor

        const int UdpLimit = 1024;       // the client's UDP receive buffer
        internal const int ClanChallengeId = 0;  // the awards config's clan challenge that members' won races advance ("races won")

        /// <summary>
        /// The worst place (0 = first) that advances each daily challenge of the bundled awards config, as its text says:
        /// 1 "Play 3 races" any place, 2 "Win a race" and 4 "Win 5 races" first, 3 "Finish in the top two" first or second.
        /// </summary>
        static readonly Dictionary<int, int> ChallengePlaces = new Dictionary<int, int> { { 1, int.MaxValue }, { 2, 0 }, { 3, 1 }, { 4, 0 } };

        enum Phase { Waiting, Voting, Countdown, Racing, Over }

        class Pending { public long Seq; public byte[] Bytes; public DateTime Sent; }

        class Human
        {
            public TcpClient Tcp;
            public Stream Stream;
            public Account Account;
            public Lobby Lobby;
            public int Identity;
            public bool Gone;
            public IPEndPoint Udp;
            public long NextStrict = 1, NextUpdate = 1, LastStrictIn, LastUpdateIn;
            public readonly List<Pending> Pending = new List<Pending>();
            public readonly Dictionary<long, GameServerMessage> Early = new Dictionary<long, GameServerMessage>();
        }

        class Lobby
        {
            public int GameId, Needed, CustomMap, MapId;
            public RequestType Mode;
            public string PartyId;
            public bool Bots;
            public Phase Phase;
            public DateTime Deadline, Started;
            public LobbyState State;
            public int[] Placement;
            public int Front, Back;
            public readonly List<Human> Humans = new List<Human>();
            public readonly Dictionary<int, int> Votes = new Dictionary<int, int>();
            public readonly Dictionary<int, int> Checkpoints = new Dictionary<int, int>();
            public readonly Dictionary<int, long> Times = new Dictionary<int, long>();
        }

        readonly ServerSettings _settings;
        readonly AccountStore _store;
        readonly object _lock = new object();
        readonly Random _random = new Random();
        readonly List<Lobby> _lobbies = new List<Lobby>();
        readonly Dictionary<string, IPEndPoint> _udpByPlayer = new Dictionary<string, IPEndPoint>();
        readonly MapConfiguration _maps;
        readonly AwardConfiguration _awards;
        TcpListener _listener;
        UdpClient _udp;
        volatile bool _stopped;
        int _nextGameId;

        public GameServer(ServerSettings settings, AccountStore store)
        {
            _settings = settings;
            _store = store;
            _maps = EntryPointServer.ReadConfig<MapConfiguration>(MapConfiguration.Path);
            _awards = EntryPointServer.ReadConfig<AwardConfiguration>(AwardConfiguration.Path);
            _awards.Init();
        }

        /// <summary>Listens on the settings' host and ports; a port of 0 takes a free one and writes it back.</summary>
        public void Start()
        {
            IPAddress host = IPAddress.Parse(_settings.Host);
            _listener = new TcpListener(host, _settings.GamePort);
            _listener.Start();
            _settings.GamePort = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _udp = new UdpClient(new IPEndPoint(host, _settings.GameUdpPort));
            _settings.GameUdpPort = ((IPEndPoint)_udp.Client.LocalEndPoint).Port;
            Accept(_listener, Serve);
            new Thread(ReceiveUdp) { IsBackground = true, Name = "game udp" }.Start();
            new Thread(Run) { IsBackground = true, Name = "game timers" }.Start();
        }

        public void Stop()
        {
            _stopped = true;
            _listener?.Stop();
            _udp?.Close();
            lock (_lock)
            {
                foreach (Lobby l in _lobbies)
                    foreach (Human h in l.Humans)
                        h.Tcp.Close();
            }
        }

        /// <summary>Takes connections until the listener stops, and serves each on a thread of its own.</summary>
        internal static void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { return; }
                    client.NoDelay = true;
                    new Thread(() => serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Hands each length-prefixed message to handle under the lock, until the client goes.</summary>
        internal static void ReadFrames<T>(TypeModel model, Stream stream, object gate, Action<T> handle) where T : class
        {
            try
            {
                T msg;
                while ((msg = (T)model.DeserializeWithLengthPrefix(stream, null, typeof(T), PrefixStyle.Fixed32BigEndian, 0)) != null)
                    lock (gate) handle(msg);
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException)) Console.Error.WriteLine(typeof(T).Name + ": " + e);
            }
        }

        internal static void WriteFrame(TypeModel model, Stream stream, object msg)
        {
            var bytes = new MemoryStream();
            model.SerializeWithLengthPrefix(bytes, msg, msg.GetType(), PrefixStyle.Fixed32BigEndian, 0);
            try { stream.Write(bytes.ToArray()); }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            var h = new Human { Tcp = client, Stream = client.GetStream() };
            ReadFrames<GameServerMessage>(GameSerializer.Instance, h.Stream, _lock, msg =>
            {
                if (msg.type == MessageType.HEARTBEAT)
                    SendTcp(h, new GameServerMessage { type = MessageType.HEARTBEAT });
                else if (msg.type == MessageType.CONNECT && h.Account == null && msg.connectionRequest != null)
                    OnConnect(h, msg.connectionRequest);
                else
                    Handle(h, msg);
            });
            lock (_lock) Leave(h);
            client.Close();
        }

        void ReceiveUdp()
        {
            while (!_stopped)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                GameServerMessage msg;
                try
                {
                    byte[] datagram = _udp.Receive(ref from);
                    msg = (GameServerMessage)GameSerializer.Instance.Deserialize(new MemoryStream(datagram), null, typeof(GameServerMessage));
                }
                catch (ObjectDisposedException) { return; }
                catch (Exception e) when (e is SocketException || e is ProtoException || e is EndOfStreamException) { continue; }
                lock (_lock) Guarded(() => OnDatagram(msg, from));
            }
        }

        void Run()
        {
            while (!_stopped)
            {
                lock (_lock) Guarded(() => Tick(DateTime.UtcNow));
                Thread.Sleep(20);
            }
        }

        static void Guarded(Action action)
        {
            try { action(); }
            catch (Exception e) { Console.Error.WriteLine("game server: " + e); }
        }

        void OnConnect(Human h, ConnectionRequest req)
        {
            Account account = _store.Authenticate(req.playerId, req.authToken);
            // Codes as the client's PreGameBase.ShowErrorDialogue names them: 4 no arena run, 5 2v2 needs a clan, 6 restart.
            int error = account == null ? 6
                : req.requestType == RequestType.ARENA && !account.HasArenaRun ? 4
                : req.requestType == RequestType.TWO_VERSUS_TWO && string.IsNullOrEmpty(account.ClanId) ? 5 : 0;
            ConnectionRequest.PartyRequest party = req.partyRequest;
            bool joinsParty = party != null && party.partyRequestType == ConnectionRequest.PartyRequest.PartyRequestType.JOIN;
            Lobby lobby = _lobbies.Find(l => l.Phase == Phase.Waiting && (joinsParty ? l.PartyId == party.partyId
                : party == null && l.PartyId == null && l.Mode == req.requestType && l.Mode != RequestType.CUSTOM));
            if (error != 0)
            {
                SendTcp(h, new GameServerMessage { type = MessageType.SERVER_CLOSES_CONNECTION, errorMessage = new ErrorMessage { errorCode = error } });
                h.Tcp.Close();
                return;
            }
            if (joinsParty && lobby == null)
            {
                // The party's game is gone or has started: the client says someone failed to connect.
                SendTcp(h, new GameServerMessage { type = MessageType.PARTY_ASSEMBLY_STATE, partyAssemblyMessage = new PartyAssemblyMessage { state = PartyAssemblyMessage.PartyAssemblyState.TIMED_OUT } });
                return;
            }
            if (lobby == null)
            {
                bool solo = party == null && req.requestType == RequestType.CUSTOM;
                lobby = new Lobby
                {
                    GameId = ++_nextGameId, Mode = req.requestType, PartyId = party?.partyId, CustomMap = req.mapId,
                    Bots = req.requestType != RequestType.CUSTOM || req.botsEnabled,
                    Needed = party != null ? Math.Max(1, party.partySize) : solo ? 1 : LobbySize,
                    Deadline = DateTime.UtcNow.AddMilliseconds(party != null ? PartyWaitMs : LobbyWaitMs)
                };
                _lobbies.Add(lobby);
            }
            h.Account = account;
            h.Lobby = lobby;
            lobby.Humans.Add(h);
            if (_udpByPlayer.Remove(account.PlayerId, out IPEndPoint udp)) h.Udp = udp;
            Send(h, new GameServerMessage { type = MessageType.CONNECT });
        }

        void OnDatagram(GameServerMessage msg, IPEndPoint from)
        {
            IEnumerable<Human> live = _lobbies.SelectMany(l => l.Humans).Where(x => !x.Gone);
            if (msg.type == MessageType.P2P_CONNECT && msg.p2pConnectMessage != null)
            {
                // The client's contact: answered with the same type, after which it sends over UDP.
                Human owner = live.LastOrDefault(x => x.Account.PlayerId == msg.p2pConnectMessage.myPlayerId);
                if (owner != null) owner.Udp = from;
                else _udpByPlayer[msg.p2pConnectMessage.myPlayerId ?? string.Empty] = from;
                SendUdp(from, Bytes(new GameServerMessage { type = MessageType.P2P_CONNECT }));
                return;
            }
            Human h = live.LastOrDefault(x => from.Equals(x.Udp));
            if (h == null) return;
            if (msg.type == MessageType.ACK)
            {
                h.Pending.RemoveAll(p => p.Seq == msg.ackMessage?.sequenceNumberAck);
            }
            else if (msg.type == MessageType.UPDATE_POSITION)
            {
                // The update stream: the newest wins, nothing is acked.
                if (msg.sequenceNumber <= h.LastUpdateIn) return;
                h.LastUpdateIn = msg.sequenceNumber;
                Handle(h, msg);
            }
            else if (msg.sequenceNumber <= 0)
            {
                Handle(h, msg);
            }
            else
            {
                // Strictly ordered: always acked, applied in number order, duplicates dropped.
                SendUdp(from, Bytes(new GameServerMessage { type = MessageType.ACK, ackMessage = new AckMessage { sequenceNumberAck = msg.sequenceNumber } }));
                if (msg.sequenceNumber > h.LastStrictIn) h.Early[msg.sequenceNumber] = msg;
                while (h.Early.Remove(h.LastStrictIn + 1, out GameServerMessage next))
                {
                    h.LastStrictIn++;
                    Handle(h, next);
                }
            }
        }

        void Handle(Human h, GameServerMessage msg)
        {
            Lobby l = h.Lobby;
            if (l == null || h.Gone) return;
            switch (msg.type)
            {
                case MessageType.MAP_VOTING:
                    MapVoteMessage vote = msg.mapVoteMessage;
                    if (l.Phase != Phase.Voting || vote == null || vote.mapVote < 1 || vote.mapVote > 3 || !Manages(l, h, vote.senderIdentity)) return;
                    l.Votes[vote.senderIdentity] = vote.mapVote;
                    Broadcast(l, msg, h);
                    if (l.Votes.Count == l.Placement.Length) Decide(l, DateTime.UtcNow);
                    break;
                case MessageType.UPDATE_POSITION:
                case MessageType.JUMP:
                case MessageType.SLAM:
                case MessageType.ROLL:
                case MessageType.PICKUP_POWERUP:
                case MessageType.CREATE_POWERUP:
                case MessageType.DEPLOY_POWERUP:
                case MessageType.PLAYER_HIT:
                    if (l.Phase == Phase.Racing) Broadcast(l, msg, h);
                    break;
                case MessageType.PLAYER_PASSED_CHECKPOINT:
                    if (l.Phase == Phase.Racing && msg.checkpointPassedMessage != null)
                    {
                        Broadcast(l, msg, h);
                        Checkpoint(l, msg.checkpointPassedMessage);
                    }
                    break;
                case MessageType.PLAYER_FINISH:
                    if (l.Phase == Phase.Racing && msg.finishMessage != null && Manages(l, h, msg.finishMessage.senderIdentity))
                        Finish(l, msg.finishMessage.senderIdentity, msg.finishMessage);
                    break;
            }
        }

        /// <summary>A client speaks for itself and for the bots it manages.</summary>
        static bool Manages(Lobby l, Human h, int identity)
        {
            int bot = identity - l.Humans.Count;
            return identity == h.Identity || (bot >= 0 && bot < l.State.bots.Count && l.State.bots[bot].managingPlayerIdentity == h.Identity);
        }

        void Leave(Human h)
        {
            h.Gone = true;
            Lobby l = h.Lobby;
            if (l == null) return;
            if (l.Phase == Phase.Waiting) l.Humans.Remove(h);
            else if (l.Phase != Phase.Over) Out(l, h.Identity, MessageType.DISCONNECTED);
            if (l.Humans.All(x => x.Gone)) _lobbies.Remove(l);
        }

        void Tick(DateTime now)
        {
            foreach (Lobby l in _lobbies.ToArray())
            {
                if (l.Phase == Phase.Waiting && (l.Humans.Count >= l.Needed || now >= l.Deadline))
                {
                    if (l.PartyId == null || l.Humans.Count >= l.Needed) Open(l, now);
                    else
                    {
                        l.Phase = Phase.Over;
                        Broadcast(l, new GameServerMessage { type = MessageType.PARTY_ASSEMBLY_STATE, partyAssemblyMessage = new PartyAssemblyMessage { state = PartyAssemblyMessage.PartyAssemblyState.TIMED_OUT } });
                    }
                }
                else if (l.Phase == Phase.Voting && now >= l.Deadline)
                {
                    Decide(l, now);
                }
                else if (l.Phase == Phase.Countdown && now >= l.Deadline)
                {
                    MapConfiguration.MapData map = _maps.maps[l.MapId];
                    l.Phase = Phase.Racing;
                    l.Started = now;
                    l.Deadline = now.AddSeconds(Math.Abs(map.goal - map.start) / BotSpeed);
                    Broadcast(l, new GameServerMessage { type = MessageType.GAME_STATE_CHANGE, gameStateUpdate = new GameStateUpdate { state = GameStateUpdate.GameState.START } });
                }
                else if (l.Phase == Phase.Racing && now >= l.Deadline)
                {
                    // Bots nobody has reported finish when the map's time is up, with the time the race has run.
                    for (int i = l.Humans.Count; i < l.Placement.Length; i++)
                        Finish(l, i, new FinishMessage { senderIdentity = i, timestamp = (long)(now - l.Started).TotalMilliseconds });
                }
                foreach (Human h in l.Humans.Where(x => !x.Gone && x.Udp != null))
                    foreach (Pending p in h.Pending.Where(p => (now - p.Sent).TotalMilliseconds >= ResendMs))
                    {
                        p.Sent = now;
                        SendUdp(h.Udp, p.Bytes);
                    }
            }
        }

        /// <summary>The lobby is complete: identities 0..N-1 (players, then bots), maps, and the lobby state to all.</summary>
        void Open(Lobby l, DateTime now)
        {
            int humans = l.Humans.Count;
            int count = l.Bots ? Math.Max(LobbySize, humans) : humans;
            var state = new LobbyState { gameId = l.GameId, lobbyTime = VoteMs };
            for (int i = 0; i < count; i++)
            {
                Account a = l.Humans[i % humans].Account;
                var entry = new LobbyState.PlayerLobbyState { identity = i };
                lock (_store.Lock)
                {
                    entry.level = a.Level;
                    entry.league = a.League;
                    if (i < humans)
                    {
                        l.Humans[i].Identity = i;
                        entry.playerId = a.PlayerId;
                        entry.username = a.Username;
                        entry.icon = a.Icon;
                        entry.prestige = a.Prestige;
                        entry.clanId = a.ClanId;
                        Clan clan = _store.FindClan(a.ClanId);
                        entry.clanName = clan?.Name;
                        if (clan?.Emblem != null) entry.clanBadge.AddRange(Badge(clan.Emblem));
                        if (a.SelectedOutfit < a.OutfitParts.Count) entry.outfit.AddRange(a.OutfitParts[a.SelectedOutfit]);
                    }
                    else
                    {
                        entry.playerId = "bot-" + l.GameId + "-" + i;
                        entry.username = "Bot" + _random.Next(100, 1000);
                        entry.managingPlayerIdentity = i % humans;
                    }
                    // A bot races with the powerups of the player who manages it.
                    if (a.SelectedOutfit < a.OutfitPowerups.Count) entry.powerups.AddRange(a.OutfitPowerups[a.SelectedOutfit]);
                }
                (i < humans ? state.players : state.bots).Add(entry);
            }
            int[] maps = Shuffled(state);
            if (l.Mode == RequestType.ARENA)
            {
                state.arenaMap = new LobbyState.ArenaMap { arenaMapId = maps[0], arenaTheme = _maps.maps[maps[0]].theme };
                state.arenaMap.moduleIds.Add(maps[1 % maps.Length]);
                state.arenaMap.moduleIds.Add(maps[2 % maps.Length]);
            }
            else if (l.Mode != RequestType.CUSTOM)
            {
                state.mapA = maps[0];
                state.mapB = maps[1 % maps.Length];
            }
            l.State = state;
            l.Placement = Enumerable.Repeat(-1, count).ToArray();
            l.Back = count - 1;
            l.Phase = Phase.Voting;
            l.Deadline = now.AddMilliseconds(VoteMs);
            Broadcast(l, new GameServerMessage { type = MessageType.LOBBY_STATE, lobbyState = state });
        }

        /// <summary>The map ids in random order, those not on offer now first.</summary>
        int[] Shuffled(LobbyState state)
        {
            return _maps.maps.Keys.OrderBy(k => k == state.mapA || k == state.mapB).ThenBy(k => _random.Next()).ToArray();
        }

        void Decide(Lobby l, DateTime now)
        {
            LobbyState state = l.State;
            int a = l.Votes.Values.Count(v => v == 1), b = l.Votes.Values.Count(v => v == 2), reroll = l.Votes.Values.Count(v => v == 3);
            if (state.mapA > 0 && !state.hasRerolled && reroll > a + b)
            {
                int[] maps = Shuffled(state);
                state.mapA = maps[0];
                state.mapB = maps[1 % maps.Length];
                state.hasRerolled = true;
                state.lobbyTime = RevoteMs;
                l.Votes.Clear();
                l.Deadline = now.AddMilliseconds(RevoteMs);
                Broadcast(l, new GameServerMessage { type = MessageType.LOBBY_STATE, lobbyState = state });
                return;
            }
            int map = state.arenaMap != null ? state.arenaMap.arenaMapId
                : state.mapA <= 0 ? (_maps.maps.ContainsKey(l.CustomMap) ? l.CustomMap : Shuffled(state)[0])
                : a > b ? state.mapA : b > a ? state.mapB : _random.Next(2) == 0 ? state.mapA : state.mapB;
            l.MapId = map;
            l.Phase = Phase.Countdown;
            l.Deadline = now.AddMilliseconds(CountdownMs);
            Broadcast(l, new GameServerMessage
            {
                type = MessageType.GAME_STATE_CHANGE,
                gameStateUpdate = new GameStateUpdate { state = GameStateUpdate.GameState.COUNTDOWN, time = CountdownMs, mapId = map, sessionSeed = _random.Next(1, int.MaxValue) }
            });
        }

        /// <summary>Arena: when all racers but one have passed a checkpoint, the one behind is eliminated.</summary>
        void Checkpoint(Lobby l, CheckpointPassedMessage passed)
        {
            l.Checkpoints[passed.identity] = Math.Max(passed.checkpointPassed, l.Checkpoints.GetValueOrDefault(passed.identity));
            List<int> racing = Enumerable.Range(0, l.Placement.Length).Where(i => l.Placement[i] < 0).ToList();
            List<int> behind = racing.Where(i => l.Checkpoints.GetValueOrDefault(i) < passed.checkpointPassed).ToList();
            if (l.Mode == RequestType.ARENA && racing.Count > 1 && behind.Count == 1) Out(l, behind[0], MessageType.PLAYER_ELIMINATION);
        }

        /// <summary>Finishes take places from the front in arrival order, to everyone including the finisher.</summary>
        void Finish(Lobby l, int identity, FinishMessage finish)
        {
            if (l.Phase != Phase.Racing || identity < 0 || identity >= l.Placement.Length || l.Placement[identity] >= 0) return;
            finish = finish ?? new FinishMessage { senderIdentity = identity };
            finish.pos = finish.pos ?? new Position();
            finish.placement = l.Placement[identity] = l.Front++;
            l.Times[identity] = finish.timestamp;
            Broadcast(l, new GameServerMessage { type = MessageType.PLAYER_FINISH, finishMessage = finish });
            EndIfAllDone(l);
        }

        /// <summary>Eliminations and disconnections take places from the back.</summary>
        void Out(Lobby l, int identity, MessageType type)
        {
            if (l.Placement[identity] >= 0) return;
            int placement = l.Placement[identity] = l.Back--;
            var msg = new GameServerMessage { type = type };
            if (type == MessageType.DISCONNECTED) msg.disconnectedMessage = new DisconnectionMessage { identity = identity, placement = placement };
            else msg.eliminationMessage = new EliminationMessage { identity = identity, placement = placement };
            Broadcast(l, msg);
            EndIfAllDone(l);
        }

        void EndIfAllDone(Lobby l)
        {
            if (l.Phase != Phase.Racing || l.Placement.Any(p => p < 0)) return;
            l.Phase = Phase.Over;
            int count = l.Placement.Length;
            foreach (Human h in l.Humans.Where(x => !x.Gone))
            {
                int place = l.Placement[h.Identity];
                var result = new GameResultMessage();
                lock (_store.Lock)
                {
                    Account a = h.Account;
                    int rating = a.Rating;
                    float factor = _awards.GetXpBonusFactor(a.League);
                    int delta = l.Mode == RequestType.CUSTOM || count < 2 ? 0 : (int)Math.Round(RatingStep * (count - 1 - 2.0 * place) / (count - 1));
                    a.Rating = Math.Max(0, rating + delta);
                    result.deltaExperience = (int)Math.Round(XpPerPlace * (count - place) * factor);
                    result.deltaLevel = EntryPointServer.AddXp(_awards, a, result.deltaExperience);
                    int league = _awards.LeagueConfigs.Where(x => x.RatingNeeded <= a.Rating).Select(x => x.Id).DefaultIfEmpty(0).Max();
                    // A league is kept while the rating stays at or above its demotion threshold.
                    if (league >= a.League || a.Rating < _awards.GetLeagueForId(a.League).DemotionThreshold) a.League = league;
                    a.GamesPlayed++;
                    if (place == 0) a.Wins++;
                    foreach (DailyChallenge c in a.Challenges.Values.Where(c => !c.Achieved && !c.Claimed && place <= ChallengePlaces.GetValueOrDefault(c.Id, -1)))
                    {
                        c.Achieved = ++c.Progress >= _awards.GetDailyChallengeData(c.Id).goal;
                        if (c.Achieved) c.CompletedAt = DateTime.UtcNow;
                        result.dailyChallengeIds.Add(c.Id);
                        result.dailyChallengeProgressions.Add(c.Progress);
                    }
                    if (place == 0 && _store.FindClan(a.ClanId) is Clan clan) ClanWon(clan);
                    if (l.Times.TryGetValue(h.Identity, out long time) && time > 0 && (!a.BestTimes.TryGetValue(l.MapId, out long best) || time < best))
                        a.BestTimes[l.MapId] = time;
                    if (l.Mode == RequestType.ARENA && place == 0) a.ArenaWins++;
                    else if (l.Mode == RequestType.ARENA) a.ArenaLosses++;
                    result.deltaRating = a.Rating - rating;
                    result.totalRating = a.Rating;
                    result.league = a.League;
                    result.totalExperience = a.Xp;
                    result.totalLevel = a.Level;
                    result.xpModifierLeague = factor;
                    result.arenaWins = a.ArenaWins;
                    result.arenaLosses = a.ArenaLosses;
                }
                Send(h, new GameServerMessage { type = MessageType.GAME_RESULT, gameResultMessage = result });
            }
        }

        /// <summary>A member's won race moves the clan challenge on; each tier it reaches gives every member a clan spin of that tier.</summary>
        void ClanWon(Clan clan)
        {
            int tier = _awards.ClanChallenges[ClanChallengeId].tiers.IndexOf(++clan.ChallengeProgress) + 1;
            if (tier == 0) return;
            foreach (Account member in clan.Members.Keys.Select(_store.Find))
            {
                member.ClanSpins++;
                member.ClanTier = tier;
            }
        }

        /// <summary>A clan emblem as the lobby states carry it (the order of the client's Emblem.ToList).</summary>
        internal static List<int> Badge(com.syvefen.fra.model.Emblem e)
        {
            return new List<int> { e.BackgroundColor, e.BackgroundEmblemColor, e.ShapeColor, e.IconColor, e.ShapeSymbol, e.IconSymbol };
        }

        void Broadcast(Lobby l, GameServerMessage msg, Human except = null)
        {
            foreach (Human h in l.Humans)
                if (h != except) Send(h, msg);
        }

        /// <summary>Over UDP once the client made contact (numbered, and resent until acked), else over TCP.</summary>
        void Send(Human h, GameServerMessage msg)
        {
            if (h.Gone) return;
            if (h.Udp != null)
            {
                bool update = msg.type == MessageType.UPDATE_POSITION;
                msg.sequenceNumber = update ? h.NextUpdate : h.NextStrict;
                byte[] bytes = Bytes(msg);
                if (bytes.Length <= UdpLimit)
                {
                    if (update) h.NextUpdate++;
                    else h.Pending.Add(new Pending { Seq = h.NextStrict++, Bytes = bytes, Sent = DateTime.UtcNow });
                    SendUdp(h.Udp, bytes);
                    return;
                }
            }
            SendTcp(h, msg);
        }

        static void SendTcp(Human h, GameServerMessage msg)
        {
            msg.sequenceNumber = 0;
            WriteFrame(GameSerializer.Instance, h.Stream, msg);
        }

        static byte[] Bytes(GameServerMessage msg)
        {
            var stream = new MemoryStream();
            GameSerializer.Instance.Serialize(stream, msg);
            return stream.ToArray();
        }

        void SendUdp(IPEndPoint to, byte[] bytes)
        {
            try { _udp.Send(bytes, bytes.Length, to); }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
        }
    }
}
