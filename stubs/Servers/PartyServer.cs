// Stand-in for the party server: parties of friends for the client's PartyModule. 4-byte big-endian
// length-prefixed PartyServerMessages over TCP, in the 003 contracts through the project's own PartySerializer.
// Members are filled in from the shared AccountStore; what one member sends is passed on to the others.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using com.syvefen.fra.network.partyserver;

namespace Servers
{
    public class PartyServer
    {
        public int MaxPartySize = 4;

        class Member
        {
            public TcpClient Tcp;
            public Stream Stream;
            public string PartyId;
            public PlayerLobbyState State;
        }

        readonly ServerSettings _settings;
        readonly AccountStore _store;
        readonly object _lock = new object();
        // Members in join order: the first one leads.
        readonly Dictionary<string, List<Member>> _parties = new Dictionary<string, List<Member>>();
        readonly List<Member> _connected = new List<Member>();
        TcpListener _listener;

        public PartyServer(ServerSettings settings, AccountStore store)
        {
            _settings = settings;
            _store = store;
        }

        /// <summary>Listens on the settings' host and party port; a port of 0 takes a free one and writes it back.</summary>
        public void Start()
        {
            _listener = new TcpListener(IPAddress.Parse(_settings.Host), _settings.PartyPort);
            _listener.Start();
            _settings.PartyPort = ((IPEndPoint)_listener.LocalEndpoint).Port;
            GameServer.Accept(_listener, Serve);
        }

        public void Stop()
        {
            _listener?.Stop();
            lock (_lock)
            {
                foreach (Member m in _connected)
                    m.Tcp.Close();
            }
        }

        void Serve(TcpClient client)
        {
            var m = new Member { Tcp = client, Stream = client.GetStream() };
            lock (_lock) _connected.Add(m);
            GameServer.ReadFrames<PartyServerMessage>(PartySerializer.Instance, m.Stream, _lock, msg => Handle(m, msg));
            lock (_lock)
            {
                _connected.Remove(m);
                Remove(m);
            }
            client.Close();
        }

        void Handle(Member m, PartyServerMessage msg)
        {
            if (msg.type == MessageType.HEARTBEAT)
            {
                Send(m, new PartyServerMessage { type = MessageType.HEARTBEAT });
                return;
            }
            if (m.PartyId == null)
            {
                if (msg.connectionRequest != null) Connect(m, msg.connectionRequest);
                return;
            }
            if (!_parties.TryGetValue(m.PartyId, out List<Member> party)) return;
            if (msg.playerLeftMessage != null)
            {
                // A kick: only the leader may, and the target hears it too (its client then leaves).
                Member target = party.Find(x => x.State.playerId == msg.playerLeftMessage.playerId);
                if (party[0] != m || target == null || target == m || !msg.playerLeftMessage.wasKicked) return;
                foreach (Member x in party) Send(x, msg);
                party.Remove(target);
                target.PartyId = null;
            }
            else
            {
                if (msg.outfitUpdate != null)
                {
                    m.State.outfit.Clear();
                    m.State.outfit.AddRange(msg.outfitUpdate.outfit);
                    m.State.powerups.Clear();
                    m.State.powerups.AddRange(msg.outfitUpdate.powerups);
                    m.State.icon = msg.outfitUpdate.icon;
                }
                if (msg.playerStateUpdate != null) m.State.state = msg.playerStateUpdate.playerState;
                // Chat, outfit, states, game type, arena and pregame states, the game-server address: to the others only.
                foreach (Member x in party)
                    if (x != m) Send(x, msg);
            }
        }

        void Connect(Member m, ConnectionRequest req)
        {
            List<Member> party = null;
            if (req.requestType == ConnectionRequest.PartyRequestType.JOIN)
            {
                bool found = req.partyId != null && _parties.TryGetValue(req.partyId, out party);
                if (!found || party.Count >= MaxPartySize)
                {
                    var refusal = new ConnectionRequest { playerId = req.playerId, requestType = req.requestType, partyId = req.partyId };
                    refusal.errorCode = found ? ConnectionRequest.ConnectionErrorCode.PARTY_FULL : ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND;
                    Send(m, new PartyServerMessage { type = MessageType.CONNECT, connectionRequest = refusal });
                    m.Tcp.Close();
                    return;
                }
            }
            else
            {
                req.partyId = Guid.NewGuid().ToString("N");
                _parties[req.partyId] = party = new List<Member>();
            }
            m.PartyId = req.partyId;
            m.State = StateOf(req.playerId);
            m.State.leader = party.Count == 0;
            foreach (Member x in party)
                Send(x, new PartyServerMessage { type = MessageType.PLAYER_JOINED, playerJoinedMessage = new PlayerJoinedMessage { state = m.State } });
            party.Add(m);
            var state = new PartyServerMessage { type = MessageType.PARTY_STATE, partyState = new PartyState { partyId = m.PartyId } };
            state.partyState.players.AddRange(party.Select(x => x.State));
            Send(m, state);
        }

        /// <summary>A member gone: the others hear it, and the next in join order leads if the leader left.</summary>
        void Remove(Member m)
        {
            if (m.PartyId == null || !_parties.TryGetValue(m.PartyId, out List<Member> party) || !party.Remove(m)) return;
            if (party.Count == 0)
            {
                _parties.Remove(m.PartyId);
                return;
            }
            bool newLeader = !party[0].State.leader;
            party[0].State.leader = true;
            var left = new PlayerLeftMessage { playerId = m.State.playerId, newHostId = newLeader ? party[0].State.playerId : null };
            foreach (Member x in party)
                Send(x, new PartyServerMessage { type = MessageType.PLAYER_LEFT, playerLeftMessage = left });
        }

        PlayerLobbyState StateOf(string playerId)
        {
            var state = new PlayerLobbyState { playerId = playerId, state = PlayerState.ONLINE };
            Account a = _store.Find(playerId);
            if (a == null) return state;
            lock (_store.Lock)
            {
                state.username = a.Username;
                state.level = a.Level;
                state.league = a.League;
                state.icon = a.Icon;
                state.prestige = a.Prestige;
                state.activeArena = a.HasArenaRun;
                state.arenaWins = a.ArenaWins;
                state.arenaLosses = a.ArenaLosses;
                Clan clan = _store.FindClan(a.ClanId);
                state.clanName = clan?.Name;
                if (clan?.Emblem != null) state.clanBadge.AddRange(GameServer.Badge(clan.Emblem));
                if (a.SelectedOutfit < a.OutfitParts.Count) state.outfit.AddRange(a.OutfitParts[a.SelectedOutfit]);
                if (a.SelectedOutfit < a.OutfitPowerups.Count) state.powerups.AddRange(a.OutfitPowerups[a.SelectedOutfit]);
            }
            return state;
        }

        static void Send(Member m, PartyServerMessage msg)
        {
            GameServer.WriteFrame(PartySerializer.Instance, m.Stream, msg);
        }
    }
}
