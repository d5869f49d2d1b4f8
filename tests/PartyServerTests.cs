using System.Linq;
using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using Servers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The client's PartyModule against the party server stand-in, on 6788 because the module always connects
    /// there. The module is a singleton over the one Storage account, so the second member is a raw socket.
    /// </summary>
    [Collection("Client")]
    public class PartyServerTests
    {
        static PartyServerMessage Chat(string playerId, string text)
        {
            return new PartyServerMessage { type = MessageType.CHAT, chatMessage = new ChatMessage { playerId = playerId, messageText = text } };
        }

        static PartyServerMessage Join(string playerId, string partyId)
        {
            var request = new ConnectionRequest { playerId = playerId, requestType = ConnectionRequest.PartyRequestType.JOIN, partyId = partyId };
            return new PartyServerMessage { type = MessageType.CONNECT, connectionRequest = request };
        }

        [Fact]
        public void JoinerAndCreatorShareMembersAndChat()
        {
            var settings = new ServerSettings();
            var store = new AccountStore();
            foreach (string id in new[] { "leader", "friend" })
                store.Accounts[id] = new Account { PlayerId = id, Username = "name-" + id };
            var server = new PartyServer(settings, store);
            server.Start();
            Storage.Instance.PlayerAccount.PlayerId = "leader";
            var globals = new GameObject("Globals");
            PartyModule module = globals.AddComponent<PartyModule>();
            try
            {
                module.CreateParty("127.0.0.1");
                GameServerTests.Until(() => module.InParty());
                string partyId = module.GetParty().partyId;

                using (var stranger = new RawClient<PartyServerMessage>(PartySerializer.Instance, settings.PartyPort))
                {
                    stranger.Send(Join("friend", "no-such-party"));
                    Assert.Equal(ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND, stranger.Next(m => m.connectionRequest != null).connectionRequest.errorCode);
                }
                using (var friend = new RawClient<PartyServerMessage>(PartySerializer.Instance, settings.PartyPort))
                {
                    friend.Send(Join("friend", partyId));
                    PartyState state = friend.Next(m => m.partyState != null).partyState;
                    Assert.Equal(new[] { "leader", "friend" }, state.players.Select(p => p.playerId));
                    Assert.Equal("name-friend", state.players[1].username);
                    GameServerTests.Until(() => module.GetParty().Count() == 2);

                    module.SendChatMessage("hello");
                    Assert.Equal("hello", friend.Next(m => m.chatMessage != null).chatMessage.messageText);

                    // The friend's own line is not sent back: the answer to its keep-alive comes first.
                    friend.Send(Chat("friend", "hi"));
                    friend.Send(new PartyServerMessage { type = MessageType.HEARTBEAT });
                    Assert.Null(friend.Next(m => m.chatMessage != null || m.type == MessageType.HEARTBEAT).chatMessage);
                    GameServerTests.Until(() => module.GetChatMessages().Any(c => c.Message.messageText == "hi"));
                }
            }
            finally
            {
                Object.DestroyImmediate(globals);
                server.Stop();
            }
        }
    }
}
