/*
 * Tests the game and party serializers by writing and reading messages with the same 4-byte
 * big-endian length prefix, and checks the bytes against a runtime model built from the same
 * contract types. Write and Read are the only paths to the wire, and every test goes through them.
 * AssertRoundTrip compares messages by their JSON text, so no value equality is needed on the
 * message classes. The theories also pin down how each serializer handles unknown enum values,
 * members left at their default, and unknown fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ProtoBuf;
using ProtoBuf.Meta;
using Xunit;
using G = com.syvefen.fra.network.gameserver;
using P = com.syvefen.fra.network.partyserver;

namespace Tests
{
    /// <summary>
    /// The precompiled game (002) and party (004) serializers, used as the client's sockets use them, checked
    /// against protobuf-net's own runtime model of the contracts (001, 003).
    /// </summary>
    public class SerializerTests
    {
        /// <summary>
        /// Created with Create rather than taken from the default model, so its metadata comes only
        /// from reflecting the contract attributes when a type is first used.
        /// </summary>
        static readonly RuntimeTypeModel Runtime = RuntimeTypeModel.Create();
        static TypeModel Game => G.GameSerializer.Instance;
        static TypeModel Party => P.PartySerializer.Instance;

        static byte[] Write(TypeModel model, object message)
        {
            var stream = new MemoryStream();
            // Uses message.GetType() rather than a static type, so messages passed as object still
            // serialize by their concrete contract. With Fixed32BigEndian the prefix is four bytes
            // and the field number 0 plays no part.
            model.SerializeWithLengthPrefix(stream, message, message.GetType(), PrefixStyle.Fixed32BigEndian, 0);
            return stream.ToArray();
        }

        /// <summary>
        /// Passing null as the value makes the model create a fresh instance of T to fill.
        /// </summary>
        static T Read<T>(TypeModel model, byte[] bytes) =>
            (T)model.DeserializeWithLengthPrefix(new MemoryStream(bytes), null, typeof(T), PrefixStyle.Fixed32BigEndian, 0);

        /// <summary>
        /// Only the last prefix byte holds the length, so this matches Write's prefix for bodies up
        /// to 255 bytes. A 2-byte body, for example, gives 0,0,0,2 followed by those two bytes.
        /// </summary>
        static byte[] Frame(params byte[] body) => new byte[] { 0, 0, 0, (byte)body.Length }.Concat(body).ToArray();

        /// <summary>
        /// Checks that the serializer reads back its own bytes, and that the runtime model reads
        /// the same bytes to the same value, with both compared through JSON text.
        /// </summary>
        static void AssertRoundTrip<T>(TypeModel model, T message)
        {
            byte[] bytes = Write(model, message);
            // The expected JSON comes from the original object, so a member dropped or changed on
            // either read shows up as a text mismatch.
            string expected = JsonSerializer.Serialize(message);
            Assert.Equal(expected, JsonSerializer.Serialize(Read<T>(model, bytes)));
            Assert.Equal(expected, JsonSerializer.Serialize(Read<T>(Runtime, bytes)));
        }

        /// <summary>
        /// Builds a fully populated lobby player, so every scalar, string and repeated member is on
        /// the wire. The caller chooses the identity so that entries in one lobby differ.
        /// </summary>
        static G.LobbyState.PlayerLobbyState Racer(int identity, string name)
        {
            var p = new G.LobbyState.PlayerLobbyState { identity = identity, playerId = "id" + identity, username = name, level = 12, league = 3, clanName = "Clan", icon = 4, prestige = 1, isClanSupporter = true, clanId = "c1" };
            // Mixes a small value, one above 127 and a negative value in one repeated field.
            p.outfit.AddRange(new[] { 5, 300, -1 });
            p.powerups.AddRange(new[] { 2, 7 });
            p.clanBadge.AddRange(new[] { 1, 2, 3 });
            return p;
        }

        [Fact]
        public void GameMessagesRoundTrip()
        {
            // lobbyTime is larger than the int range, which checks that the 64-bit member survives
            // intact.
            var lobby = new G.LobbyState { gameId = 77, mapA = 3, mapB = 9, hasRerolled = true, lobbyTime = 1234567890123L, arenaMap = new G.LobbyState.ArenaMap { arenaMapId = 2, arenaTheme = 1 } };
            lobby.arenaMap.moduleIds.AddRange(new[] { 4, 8 });
            lobby.players.Add(Racer(1, "Ann"));
            lobby.players.Add(Racer(2, "Bo"));
            // The bot goes into a separate list from the two players, so both repeated lists are
            // checked independently.
            lobby.bots.Add(Racer(3, "Bot"));
            AssertRoundTrip(Game, new G.GameServerMessage { type = G.MessageType.LOBBY_STATE, sequenceNumber = 5, timestamp = 1.5f, lobbyState = lobby });
            AssertRoundTrip(Game, new G.GameServerMessage { type = G.MessageType.MAP_VOTING, mapVoteMessage = new G.MapVoteMessage { senderIdentity = 2, mapVote = 9 } });
            // The same position object is reused in two messages. Each message serializes its own
            // copy of it.
            var pos = new G.Position { x = 10.25f, y = -3f, vx = 0.5f, vy = 7f };
            AssertRoundTrip(Game, new G.GameServerMessage { type = G.MessageType.UPDATE_POSITION, timestamp = 12.75f, simpleUpdate = new G.SimpleUpdate { senderIdentity = 1, timestamp = 99L, pos = pos } });
            AssertRoundTrip(Game, new G.GameServerMessage { type = G.MessageType.PLAYER_HIT, playerHitMessage = new G.PlayerHitMessage { senderIdentity = 2, timestamp = 100L, pos = pos, powerupType = 4, powerupIdentity = 17, powerupOwnerIdentity = 1, hitType = G.PlayerHitMessage.HitType.BLOCK, blockedByPowerUpType = 6 } });
            var result = new G.GameResultMessage { deltaExperience = 40, totalExperience = 1040, deltaRating = -12, totalRating = 988, deltaSoftCurrency = 25, totalSoftCurrency = 525, deltaLevel = 1, totalLevel = 13, league = 3, xpModifierLeague = 1.5f, xpModifierPotionSelf = 2f };
            result.deltaItems.AddRange(new[] { 101, 102 });
            result.dailyChallengeIds.Add(7);
            result.dailyChallengeProgressions.Add(3);
            // The result message sets its float modifiers and three repeated lists alongside the
            // signed deltas, including a negative rating change.
            AssertRoundTrip(Game, new G.GameServerMessage { type = G.MessageType.GAME_RESULT, sequenceNumber = 300, gameResultMessage = result });
        }

        [Fact]
        public void PartyMessagesRoundTrip()
        {
            var state = new P.PartyState { partyId = "party-1" };
            // Two players, exactly one of them leader, so the boolean is written once as true and
            // once left at its default.
            foreach (var (id, leader) in new[] { ("p1", true), ("p2", false) })
            {
                var p = new P.PlayerLobbyState { playerId = id, username = "N" + id, level = 9, league = 2, clanName = "Clan", leader = leader, state = P.PlayerState.IN_STORE, activeArena = true, arenaWins = 4, arenaLosses = 1, icon = 3, prestige = 2 };
                p.outfit.AddRange(new[] { 1, 2, 400 });
                p.powerups.Add(5);
                p.clanBadge.AddRange(new[] { 6, 7 });
                state.players.Add(p);
            }
            AssertRoundTrip(Party, new P.PartyServerMessage { type = P.MessageType.PARTY_STATE, partyState = state });
            // The chat text includes non-ASCII characters, so the UTF-8 string encoding is
            // checked.
            AssertRoundTrip(Party, new P.PartyServerMessage { type = P.MessageType.CHAT, chatMessage = new P.ChatMessage { playerId = "p2", messageText = "gg, één more?" } });
            AssertRoundTrip(Party, new P.PartyServerMessage { type = P.MessageType.SET_PREGAME_STATE, setPregameStateMessage = new P.SetPregameStateMessage { pregameState = P.SetPregameStateMessage.PregameState.CANCEL } });
        }

        /// <summary>A wire value that no enum member has makes the reader throw (envelope type and a nested enum).</summary>
        [Theory]
        [InlineData(false, new byte[] { 0x08, 27 })]
        [InlineData(false, new byte[] { 0x08, 13, 0x52, 2, 0x38, 5 })]
        [InlineData(true, new byte[] { 0x08, 14 })]
        [InlineData(true, new byte[] { 0x08, 6, 0x32, 2, 0x10, 7 })]
        public void UnknownEnumValueThrows(bool party, byte[] body)
        {
            // The flag picks both the model and the envelope type. Either one must throw
            // ProtoException rather than return a message holding the unknown value.
            if (party)
                Assert.Throws<ProtoException>(() => Read<P.PartyServerMessage>(Party, Frame(body)));
            else
                Assert.Throws<ProtoException>(() => Read<G.GameServerMessage>(Game, Frame(body)));
        }

        /// <summary>
        /// Each row sets only one enum member. Because DefaultMemberIsNotWritten expects an empty
        /// body, each value named here must be its member's default.
        /// </summary>
        public static IEnumerable<object[]> DefaultMessages => new[]
        {
            new object[] { false, new G.PlayerHitMessage { hitType = G.PlayerHitMessage.HitType.LETHAL } },
            new object[] { false, new G.GameStateUpdate { state = G.GameStateUpdate.GameState.COUNTDOWN } },
            new object[] { false, new G.PartyAssemblyMessage { state = G.PartyAssemblyMessage.PartyAssemblyState.COMPLETED } },
            new object[] { true, new P.PlayerStateUpdate { playerState = P.PlayerState.ONLINE } },
            new object[] { true, new P.SetArenaLobbyState { arenaLobbyState = P.SetArenaLobbyState.ArenaLobbyState.WAITING_FOR_PLAYER } },
            new object[] { true, new P.SetGameType { gameType = P.SetGameType.GameType.QUICK_PLAY } },
            new object[] { true, new P.SetPregameStateMessage { pregameState = P.SetPregameStateMessage.PregameState.FIND_SERVER } },
        };

        /// <summary>A member equal to its default is not written: only the zero length prefix goes out, as from the runtime model.</summary>
        [Theory]
        [MemberData(nameof(DefaultMessages))]
        public void DefaultMemberIsNotWritten(bool party, object message)
        {
            // Four zero bytes are just the prefix for a zero-length body.
            Assert.Equal(new byte[4], Write(party ? Party : Game, message));
            Assert.Equal(new byte[4], Write(Runtime, message));
        }

        /// <summary>Unknown fields (99, here top level and inside a payload) survive a read and a write.</summary>
        [Theory]
        [InlineData(false, new byte[] { 0x08, 3, 0x22, 3, 0x98, 0x06, 7, 0x98, 0x06, 7 })]
        [InlineData(true, new byte[] { 0x08, 3, 0x1A, 3, 0x98, 0x06, 7, 0x98, 0x06, 7 })]
        public void UnknownFieldsSurvive(bool party, byte[] body)
        {
            object message = party ? Read<P.PartyServerMessage>(Party, Frame(body)) : Read<G.GameServerMessage>(Game, Frame(body));
            // Byte equality with the input frame means the unknown fields are written back
            // unchanged and in their original place. Only the game and party serializers are held
            // to this.
            Assert.Equal(Frame(body), Write(party ? Party : Game, message));
        }
    }
}
