/*
 * Drives the game client's play, party, chat, clan, arena, onboarding and post-game flows end to
 * end, against in-process game, party and social servers that share one data store. The
 * constructor starts the servers, keeps Globals alive across scene loads and hooks sceneLoaded, so
 * that OnSceneLoaded builds each scene's objects at the moment the client loads that scene;
 * Dispose undoes these steps in reverse. Tests act through the client's own entry points, such as
 * menu handlers, PartyModule and SocialServer. They then run frames with Until until stored state,
 * or a message recorded by Recorder, shows the outcome. Other players are RawClient sockets that
 * send length-prefixed protobuf frames, while a background reader fills a queue that Next drains.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using com.syvefen.fra.config;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gamePlay.abilities;
using com.syvefen.fra.globals;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.gameserver;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.network.message.challenge;
using com.syvefen.fra.scenes;
using com.syvefen.fra.spine;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.scenes.arena;
using com.syvefen.fra.scenes.postGame;
using com.syvefen.fra.scenes.preGame;
using com.syvefen.fra.ui;
using com.syvefen.fra.ui.container;
using com.syvefen.fra.utils;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using ProtoBuf.Meta;
using Servers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Normal = com.syvefen.fra.network.entrypoint.FraRequestTypes.Normal;
using DailyChallenge = com.syvefen.fra.ui.DailyChallenge;
using Object = UnityEngine.Object;
using Party = com.syvefen.fra.network.partyserver;
using RequestType = com.syvefen.fra.network.gameserver.ConnectionRequest.ConnectionRequestType;

namespace Tests
{
    /// <summary>
    /// Play and party jobs through the client's own chain, against all three stand-ins on one store: the Play button
    /// of the menu, the finding scene (created when the program loads it, as its scene file would hold it) with the
    /// game-server prefab, the PartyModule on Globals. Second players speak over raw sockets.
    /// </summary>
    public class PlayJobsTests : SocialTestBase, IDisposable
    {
        readonly GameServer _game;
        readonly PartyServer _party;
        /// <summary>
        /// The list is handed by reference to the Recorder on Globals, so it collects every
        /// game-server message the client passes to its listeners, in arrival order. Seen reads
        /// from it, and several tests scan it for the race's START state.
        /// </summary>
        readonly List<GameServerMessage> _seen = new List<GameServerMessage>();

        /// <summary>
        /// Attached to Globals, which outlives scene loads, so it keeps recording from the finding
        /// scene through to the race result.
        /// </summary>
        class Recorder : GameNetworkListener
        {
            public List<GameServerMessage> Seen;

            public override void GameServerCallback(GameServerMessage message)
            {
                Seen.Add(message);
            }
        }

        public PlayJobsTests()
        {
            // Globals lives through scene loads, as its DoNotDestroy keeps it in the game.
            Object.DontDestroyOnLoad(_globals);
            // Components the client expects to find on Globals. Because Globals now survives scene
            // loads, the party module and the recorder persist across every scene a test walks
            // through.
            _globals.AddComponent<Party.PartyModule>();
            _globals.AddComponent<MobileKeyboardController>();
            _globals.AddComponent<Recorder>().Seen = _seen;
            _globals.AddComponent<CoolMoments>();
            // The loading screen's copy of the death animations, as LoadingAssets makes it; it outlives the scene loads.
            Object.Instantiate(Start.Program.DeathAnimations());
            // The game ports are set before the game server is built from these settings. Later
            // code connects to _settings.GamePort and compares against it.
            _settings.GamePort = 0;
            _settings.GameUdpPort = 9991;
            // Lobby wait, vote and countdown of 100 ms each keep a solo race short. Tests that
            // need a second human raise LobbyWaitMs and VoteMs, and some set LobbySize, before
            // pressing Play.
            _game = new GameServer(_settings, _store) { LobbyWaitMs = 100, VoteMs = 100, CountdownMs = 100 };
            _game.Start();
            _party = new PartyServer(_settings, _store);
            _party.Start();
            // The handler is hooked before the menu loads, so every scene the client loads from
            // now on gets its objects. The handler is static and the event outlives the test,
            // which is why Dispose removes it.
            SceneManager.sceneLoaded += OnSceneLoaded;
            // Clears per-game state that an earlier test may have left in Storage: the game
            // settings, the stored lobby and the time of the last Play click.
            Storage.Instance.GameStateData.Settings = new GameSettings();
            Storage.Instance.GameStateData.LobbyState = null;
            Storage.Instance.PlayerAccount.LastStartGameClickTime = DateTime.MinValue;
            // The build's scene order, and each job starts in the main menu: scenes an earlier test left go.
            SceneManager.BuildIndexes["loadingassets"] = 0;
            SceneManager.BuildIndexes["mainmenu"] = 1;
            ChangeScene.UnloadScene(ChangeScene.LoadableScene.mainMenu);
            // The menu is unloaded and loaded again so that it is fresh, and the frame that
            // follows processes the load before the test body runs.
            ChangeScene.LoadMainMenu();
            UnityHost.RunFrame();
        }

        /// <summary>
        /// Declared with new and listed again under IDisposable, so the test framework's Dispose
        /// call reaches this method. It finishes by calling the base class's Dispose.
        /// </summary>
        public new void Dispose()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            // The game server goes first, so no datagram lands while the client closes its UDP socket.
            _game.Stop();
            _party.Stop();
            // Gives the stopped servers' threads a short pause before the client objects they
            // talked to are destroyed.
            Thread.Sleep(50);
            // Destroys every copy of the game-server prefab. Each copy carries DoNotDestroy, so no
            // scene unload removes it, and a leftover copy is what Module would find in the next
            // test.
            for (GameObject go; (go = GameObject.Find("GameServerNetworking(Clone)")) != null;) Object.DestroyImmediate(go);
            // Removes the death animations that the constructor created, so each test starts with
            // exactly one instance.
            Object.DestroyImmediate(DeathAnimationController.Instance.gameObject);
            base.Dispose();
        }

        [Fact]
        public void PlayConnectsToTheGameServerTheEntryPointNames()
        {
            Account me = SignIn("Racer");

            // Quick play with the default lobby size: the lobby holds the signed-in player plus
            // three bots, and the client connects to the address and port the entry point
            // returned.
            PressPlay(GameMode.QuickPlay);
            LobbyState lobby = Lobby();

            GameServerTarget target = Storage.Instance.GameStateData.GameServerTarget;
            Assert.Equal((_settings.Host, _settings.GamePort), (target.address, target.port));
            Assert.Equal(me.PlayerId, lobby.players.Single().playerId);
            Assert.Equal(3, lobby.bots.Count);
            // Bots race with the powerups of the player who manages them.
            Assert.All(lobby.bots, bot => Assert.Equal(me.OutfitPowerups[0], bot.powerups));
            Assert.Equal("pregame", SceneManager.GetActiveScene().name);
            // The maps voted on are in the build; the race scene that the pre-game loads with the chosen one sets up the
            // racers and starts them when the server starts the race.
            foreach (int map in new[] { lobby.mapA, lobby.mapB }) SceneManager.BuildIndexes[map.ToString()] = 100 + map;
            // Waits until the race scene's GameController has made the signed-in player its main
            // player and that player has seen the race start. The 100 ms lobby, vote and countdown
            // keep this wait short.
            Until(() => GameController.MainPlayer?.PlayerId == me.PlayerId && GameController.MainPlayer.GameStarted);
        }

        [Fact]
        public void SoloCustomGameRacesTheChosenMapWithoutBots()
        {
            SignIn("Solo");
            // A custom game set to map 3 with bots turned off. The lobby reports mapA as 0, while
            // the state change the server sends names map 3.
            Storage.Instance.GameStateData.Settings.CurrentLevel = 3;
            Storage.Instance.GameStateData.Settings.UseBots = false;

            PressPlay(GameMode.Custom);
            LobbyState lobby = Lobby();

            Assert.Empty(lobby.bots);
            Assert.Equal(0, lobby.mapA);
            Assert.Equal(3, Seen(MessageType.GAME_STATE_CHANGE).gameStateUpdate.mapId);
        }

        [Fact]
        public void RaceResultShowsInTheNextSignIn()
        {
            Account me = SignIn("Winner");
            // The rating is written under the store lock because the server threads read and write
            // the same account object.
            lock (_store.Lock) me.Rating = 100;
            GameResultMessage result = RaceABot();
            // Winning against the bot raises the rating from 100 to 120.
            Assert.Equal(120, result.totalRating);

            // Reconnecting to the social server fetches the account again, so Storage's
            // PlayerAccount shows what the game server wrote after the race.
            SignInAgain();
            PlayerAccount account = Storage.Instance.PlayerAccount;
            // 120 reaches the next league's rating.
            Assert.Equal((120, 1, 1), (account.Rating, account.League, account.QuickPlayGamesPlayed));
            Assert.Equal((result.totalExperience, result.totalLevel), (account.GetExperience(), account.GetLevel()));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WonRaceMovesTheWinChallengeOnWhichTheQuestPanelClaimsOnce(bool win)
        {
            Account me = SignIn("Quester");
            // "Win a race" in slot 1, "Win 5 races" in slot 3 and no other: a lost race meets none.
            lock (_store.Lock) { (me.Challenges[1].Id, me.Challenges[3].Id) = (2, 4); me.Challenges.Remove(2); }
            // The challenge edits reach the client only through this new sign-in. Removing slot 2
            // keeps any third challenge out of dailyChallengeIds.
            SignInAgain();
            (_game.LobbySize, _game.BotSpeed) = (2, 50f);
            // The lobby has two places, so one bot joins at speed 50. With win set, the client's
            // finish goes out right after START and comes ahead of the bot. Otherwise the test
            // first waits for the bot's PLAYER_FINISH.
            PressPlay(GameMode.QuickPlay);
            Lobby();
            Until(() => _seen.Any(m => m.gameStateUpdate?.state == GameStateUpdate.GameState.START));
            // The bot finishes by the server's timer, with the race time then.
            if (!win) Assert.InRange(Seen(MessageType.PLAYER_FINISH).finishMessage.timestamp, 1, 10000);
            Finish(GameServerModule.Identity);
            GameServerMessage result = Seen(MessageType.GAME_RESULT);
            // The race scene's controller takes the result.
            Unawoken<GameController>().GameServerCallback(result);

            DailyChallengeInfo won = Storage.Instance.DailyChallengeState.DailyChallenges[1];
            // A win moves slot 1 to progress 1 and marks it completed, and moves the server's slot
            // 3 to progress 1. A loss leaves all three at 0.
            Assert.Equal((win ? 1 : 0, win, win ? 1 : 0), (won.GetProgression(), won.IsCompleted(), me.Challenges[3].Progress));
            Assert.Equal(win ? new[] { 2, 4 } : new int[0], result.gameResultMessage.dailyChallengeIds);
            if (!win) return;
            // Back in the main menu, whose quest panel draws a cell per challenge.
            RewardPrefabs();
            OverlayPrefab();
            MainMenu menu = MenuScene();
            // The quest panel is set up while the menu is still inactive, so the next line wakes
            // the menu and the panel together, with the cell prefab already set.
            QuestPanel(menu.DailyChallengeController);
            menu.gameObject.SetActive(true);
            DailyChallengeCell cell = null;
            // Cells appear once the panel has drawn the stored challenges; slot 1 holds the
            // completed "Win a race" challenge.
            Until(() => (cell = Object.FindObjectsOfType<DailyChallengeCell>().FirstOrDefault(c => c.Slot == 1)) != null);
            // Claiming twice must still pay only once. One reply is awaited, and both client and
            // server show a single reward amount.
            cell.Button_Claim();
            cell.Button_Claim();
            Reply<ClaimDailyChallengeResponse>();
            int reward = Config.Instance.AwardConfig.GetDailyChallengeData(2).rewardAmount;
            Assert.Equal((reward, reward, true), (Storage.Instance.PlayerAccount.SoftCurrency, me.Coins, me.Challenges[1].Claimed));
            // The claim's overlay, drawn over the menu, holds it while the coins fly to the purse.
            Assert.Equal("UIOverlay", Object.FindObjectOfType<ForceClickOverlay>().transform.Find("Helper/Bubble").GetComponent<Canvas>().sortingLayerName);
            Assert.NotNull(Object.FindObjectOfType<CurrencyJuiceAnimation>());
        }

        [Fact]
        public void MembersWonRaceReachesTheClanTierWhoseSpinTheClanWheelPays()
        {
            Account me = SignIn("Clansman");
            int tier = Config.Instance.AwardConfig.ClanChallenges[0].tiers[0];
            // Clan progress starts one short of the first tier, so the single won race brings it
            // exactly to that tier.
            var clan = new Servers.Clan { Id = "owls", Name = "Owls", ChallengeProgress = tier - 1 };
            lock (_store.Lock) { clan.Members[me.PlayerId] = ClanRank.Leader; _store.Clans[clan.Id] = clan; me.ClanId = clan.Id; }
            SignInAgain();
            RaceABot();

            // What the clan home shows: the tier reached, with its claim view.
            com.syvefen.fra.scenes.Clan.RequestClanDetails();
            // The clan details request is answered asynchronously, so the test runs frames until
            // the stored details show the reached tier.
            Until(() => Storage.Instance.PlayerAccount.ClanDetails?.ClanChallengeProgress == tier);
            // Clan challenge 0 now has tier 1 waiting to be claimed.
            Assert.Equal((0, 1), (Storage.Instance.PlayerAccount.ClanDetails.ClanChallengeId, Storage.Instance.PlayerAccount.ClanDetails.ClanChallengeTierToClaim));
            // The wheel component is never awoken and only sends its spin request. The reply's
            // coin reward lands on the server account, and the spin count drops to 0.
            Unawoken<SpinningWheelClan>().SendUseSpinRequest();
            UseClanSpinResponse spin = Reply<UseClanSpinResponse>();
            Assert.Equal((spin.SpinResult.CoinReward, 0), (me.Coins, me.ClanSpins));
        }

        [Fact]
        public void TwoPlayersVotesDecideTheMap()
        {
            SignIn("Voter");
            // A second human fills the two-place lobby, so no bots join. With a 30 s vote window,
            // the map can be decided early only if both votes are in.
            Account rival = Player("rival");
            (_game.LobbySize, _game.LobbyWaitMs, _game.VoteMs) = (2, 5000, 30000);
            using (RawClient<GameServerMessage> rivalGame = RawGame())
            {
                // The rival connects before Play is pressed, so it is already in the lobby that
                // the client joins.
                rivalGame.Send(GameConnect(rival, RequestType.QUICK_PLAY));
                PressPlay(GameMode.QuickPlay);
                LobbyState lobby = Lobby();
                Assert.Empty(lobby.bots);
                int me = GameServerModule.Identity;

                // The pre-game screen's vote buttons; both ask for other maps, and the screen keeps the new lobby.
                var screen = Object.FindObjectOfType<PreGameNetworkListener>();
                // Vote 3 comes from the reroll button and vote 2 from the second-map button. In
                // each round the rival first checks that the client's vote arrived, then casts the
                // same vote itself.
                foreach (int vote in new[] { 3, 2 })
                {
                    (vote == 3 ? (Action)screen.VoteRevote : screen.VoteOption2)();
                    Assert.Equal(me, rivalGame.Next(m => m.type == MessageType.MAP_VOTING).mapVoteMessage.senderIdentity);
                    // Identities here are 0 and 1, so 1 - me is the rival's identity.
                    rivalGame.Send(new GameServerMessage { type = MessageType.MAP_VOTING, mapVoteMessage = new MapVoteMessage { senderIdentity = 1 - me, mapVote = vote } });
                    // After the reroll, the test waits for the client to store the new lobby, so
                    // the next vote is cast on the rerolled pair of maps.
                    if (vote == 3) Until(() => Storage.Instance.GameStateData.LobbyState.hasRerolled);
                }
                LobbyState rerolled = Storage.Instance.GameStateData.LobbyState;
                Assert.NotEqual((lobby.mapA, lobby.mapB), (rerolled.mapA, rerolled.mapB));

                // Long before the 30 s vote ends: both votes are in.
                Assert.Equal(rerolled.mapB, Seen(MessageType.GAME_STATE_CHANGE).gameStateUpdate.mapId);
            }
        }

        [Fact]
        public void SmackTalkReachesTheOtherRacer()
        {
            Account me = SignIn("Taunter");
            using (var rival = new RawSocial(_settings, Player("rival")))
            {
                // The rival's request reaches the client as a SmackTalkResponse that carries the
                // sender's id and phrase id 3.
                rival.Send(new SmackTalkRequest(new List<string> { me.PlayerId }, 3));
                SmackTalkResponse heard = Reply<SmackTalkResponse>();
                Assert.Equal(("rival", 3), (heard.SenderPlayerId, heard.SmackTalkId));

                SocialServer.Instance.SendRequest(new SmackTalkRequest(new List<string> { "rival" }, 5));
                // The client's request reaches the rival as JSON. There, key a holds the sender's
                // id and key b the phrase id.
                JObject pushed = rival.Next(Normal.SmackTalk);
                Assert.Equal((me.PlayerId, 5), ((string)pushed["a"], (int)pushed["b"]));
            }
        }

        [Fact]
        public void InviteCreatesThePartyThenReachesTheFriend()
        {
            Account me = SignIn("Host");
            using (var pal = new RawSocial(_settings, Player("pal", me)))
            {
                // As the Friends screen invites while not in a party yet.
                SocialServer.Instance.SendRequest(new GetPartyServerRequest());
                // The client has asked for a party server but is not in a party yet. The wait on
                // InParty shows that the invite also created the party.
                Party.PartyModule.Instance.InviteFriendToParty("pal");
                Until(() => Party.PartyModule.Instance.InParty());

                // The invite's p, a and i keys carry the inviter, the party server's host and the
                // new party's id.
                JObject invite = pal.Next(Normal.ReceivePartyInvite);
                Assert.Equal(me.PlayerId, (string)invite["p"]);
                Assert.Equal(_settings.Host, (string)invite["a"]);
                Assert.Equal(Party.PartyModule.Instance.GetParty().partyId, (string)invite["i"]);
                Assert.True(Party.PartyModule.Instance.IsPartyLeader());
            }
        }

        [Fact]
        public void AcceptedInviteJoinsTheInvitersParty()
        {
            Account me = SignIn("Guest");
            Account host = Player("host", me);
            using (var hostParty = RawParty())
            using (var hostSocial = new RawSocial(_settings, host))
            {
                // The host creates its party over the raw party socket and invites through the
                // social server, so the client receives the invite the way any player would.
                string partyId = CreateParty(hostParty, "host");
                hostSocial.Send(new InviteFriendToPartyRequest(me.PlayerId, _settings.Host, partyId));
                ReceivePartyInviteResponse invite = Reply<ReceivePartyInviteResponse>();
                // The reply object is the same instance that the friends state stored as the
                // single pending party invite.
                Assert.Same(invite, Storage.Instance.FriendsState.GetPartyInvites().Single());

                // What the invite's dropdown and the Friends list do on accept.
                Storage.Instance.FriendsState.RemoveAllGameInvitesFrom(invite.playerId);
                Party.PartyModule.Instance.LeaveParty();
                Party.PartyModule.Instance.JoinParty(invite.serverAddress, invite.partyId);

                Until(() => Party.PartyModule.Instance.InParty());
                // Players are listed in joining order, with the host first and the client second.
                // Only the host leads.
                Assert.Equal(new[] { "host", me.PlayerId }, Party.PartyModule.Instance.GetParty().Players().Select(p => p.playerId));
                Assert.False(Party.PartyModule.Instance.IsPartyLeader());
                // The host's own party socket is told about the join as well.
                Assert.Equal(me.PlayerId, hostParty.Next(m => m.playerJoinedMessage != null).playerJoinedMessage.state.playerId);
            }
        }

        [Fact]
        public void ChatScreenCarriesPartyAndClanLinesAndAWrongPartyIsNotFound()
        {
            Account me = SignIn("Chatter");
            Account palAccount = Player("pal");
            var clan = new Servers.Clan { Id = "owls", Name = "Owls" };
            lock (_store.Lock)
            {
                clan.Members[me.PlayerId] = ClanRank.Leader;
                clan.Members["pal"] = ClanRank.Member;
                // A clan line stored before sign-in, whose arguments are the sender's id, the
                // sender's name and the text. It is the one line the clan tab starts with.
                clan.Messages.Add(new ClanMessage { Type = ClanMessageType.Chat, Timestamp = 1, Arguments = new List<string> { "pal", "name-pal", "before" } });
                _store.Clans[clan.Id] = clan;
                me.ClanId = palAccount.ClanId = clan.Id;
            }
            SignInAgain();
            using (RawClient<Party.PartyServerMessage> stranger = RawParty())
            {
                // A join to a party id that does not exist is refused with PARTY_NOT_FOUND.
                stranger.Send(PartyConnect("stranger", Party.ConnectionRequest.PartyRequestType.JOIN, "no-such-party"));
                Assert.Equal(Party.ConnectionRequest.ConnectionErrorCode.PARTY_NOT_FOUND, stranger.Next(m => m.connectionRequest != null).connectionRequest.errorCode);
            }
            using (RawClient<Party.PartyServerMessage> pal = PartyWith(palAccount))
            using (var palSocial = new RawSocial(_settings, palAccount))
            {
                // The menu handler loads the chat scene, and OnSceneLoaded builds the Chat screen
                // in it.
                Unawoken<MainMenu>().ShowChatOverlay();
                Chat chat = null;
                Until(() => (chat = Object.FindObjectOfType<Chat>()) != null);
                Say(chat, "hello");
                Assert.Equal("hello", pal.Next(m => m.chatMessage != null).chatMessage.messageText);

                // The pal's own line is not sent back: the answer to its keep-alive comes first.
                pal.Send(new Party.PartyServerMessage { type = Party.MessageType.CHAT, chatMessage = new Party.ChatMessage { playerId = "pal", messageText = "hi" } });
                pal.Send(new Party.PartyServerMessage { type = Party.MessageType.HEARTBEAT });
                // The heartbeat answer arrives with no chat message in front of it, which shows
                // the pal's own line was not echoed back to the pal.
                Assert.Null(pal.Next(m => m.chatMessage != null || m.type == Party.MessageType.HEARTBEAT).chatMessage);
                // The party tab ends with the client's own line and then the pal's line.
                Until(() => Lines(chat.PartyChatContent).EndsWith("hello hi"));

                chat.ShowClanTab();
                Until(() => Lines(chat.ClanChatContent) == "before");
                Say(chat, "to the clan");
                // The pal, a clan member, receives the client's clan line through the social
                // server; the text is the third argument of the message.
                Assert.Equal("to the clan", (string)palSocial.Next(Normal.GotClanMessage)["a"]["a"][2]);
                palSocial.Send(new SendClanChatRequest("welcome"));
                Until(() => Lines(chat.ClanChatContent) == "before to the clan welcome");
                // Three lines (the stored one and the two new ones) are held both in the client's
                // backlog and in the server's clan. With the screen open, none counts as unread.
                Assert.Equal(3, Storage.Instance.PlayerAccount.ClanMessageBacklog.Count);
                Assert.Equal(3, clan.Messages.Count);
                Assert.False(Chat.UnreadMessages);
                // Destroys the chat screen so it does not linger into later tests.
                Object.DestroyImmediate(chat.gameObject);
            }
        }

        [Fact]
        public void OutfitStateAndLobbyStateReachTheOtherMember()
        {
            SignIn("Dresser");
            Party.PartyModule party = Party.PartyModule.Instance;
            using (RawClient<Party.PartyServerMessage> pal = PartyWith(Player("pal")))
            {
                // Each call pushes one message to the other member: first the active outfit's
                // component list, then the client's lobby state with its level.
                party.PlayerChangedOutfit();
                Assert.Equal(Storage.Instance.PlayerAccount.GetActiveOutfit().AvatarComponentList, pal.Next(m => m.outfitUpdate != null).outfitUpdate.outfit);
                party.NewPlayerLobbyState();
                Assert.Equal(Storage.Instance.PlayerAccount.GetLevel(), pal.Next(m => m.setPlayerLobbyState != null).setPlayerLobbyState.lobbyState.level);

                // The pal's state change and lobby state are merged into the client's copy of the
                // party. The wait is on the level 7 sent last, and then all three values are
                // checked.
                pal.Send(new Party.PartyServerMessage
                {
                    type = Party.MessageType.UPDATE_STATE, playerStateUpdate = new Party.PlayerStateUpdate { playerId = "pal", playerState = Party.PlayerState.IN_STORE }
                });
                var lobbyState = new Party.SetPlayerLobbyState { playerId = "pal", lobbyState = new Party.PlayerLobbyState { level = 7, arenaWins = 2, clanName = "Owls" } };
                pal.Send(new Party.PartyServerMessage { type = Party.MessageType.SET_PLAYER_LOBBY_STATE, setPlayerLobbyState = lobbyState });
                Until(() => party.GetParty().GetPlayer("pal").level == 7);
                Party.PlayerLobbyState seen = party.GetParty().GetPlayer("pal");
                Assert.Equal((Party.PlayerState.IN_STORE, 2, "Owls"), (seen.state, seen.arenaWins, seen.clanName));
            }
        }

        [Fact]
        public void GameModeSettingsReachTheParty()
        {
            SignIn("Organiser");
            Party.PartyModule party = Party.PartyModule.Instance;
            using (RawClient<Party.PartyServerMessage> pal = PartyWith(Player("pal")))
            {
                // What the custom game settings screen calls for the party's leader.
                party.SetGameMode(GameMode.Custom);
                party.SetCustomGameMap(2);
                party.ToggleBotsEnabled();
                party.TogglePowerUpsEnabled();

                Party.SetGameType type = null;
                // The four settings calls produce four SET_GAME_TYPE messages, and the last one
                // carries their combined result.
                for (int i = 0; i < 4; i++) type = pal.Next(m => m.setGameType != null).setGameType;
                Assert.Equal((Party.SetGameType.GameType.CUSTOM, 2, true, false), (type.gameType, type.customMap, type.useBots, type.allowPowerUps));
            }
        }

        [Fact]
        public void PartyLeaderTakesTheClanMateIntoOneClanBattle()
        {
            Account me = SignIn("Leader");
            Account pal = Player("pal");
            lock (_store.Lock)
            {
                var clan = new Servers.Clan { Id = "owls", Name = "Owls" };
                clan.Members[me.PlayerId] = ClanRank.Leader;
                clan.Members["pal"] = ClanRank.Member;
                _store.Clans[clan.Id] = clan;
                me.ClanId = pal.ClanId = clan.Id;
            }
            // The clan and its members reach the client with the next sign-in.
            SignInAgain();
            using (RawClient<Party.PartyServerMessage> palParty = PartyWith(pal))
            {
                // As party leader the client tells the pal's socket to find a game and then sends
                // it the game server's address together with a party id. The pal uses that id to
                // join the same lobby.
                PressPlay(GameMode.TwoVersusTwo);
                Assert.Equal(Party.SetPregameStateMessage.PregameState.FIND_GAME, palParty.Next(m => m.setPregameStateMessage != null).setPregameStateMessage.pregameState);
                Party.GameServerAddress address = palParty.Next(m => m.gameServerAddress != null).gameServerAddress;
                Assert.Equal((_settings.Host, _settings.GamePort), (address.address, address.port));

                var join = new ConnectionRequest.PartyRequest { partyId = address.partyId, partyRequestType = ConnectionRequest.PartyRequest.PartyRequestType.JOIN };
                using (var palGame = RawGame())
                {
                    palGame.Send(GameConnect(pal, RequestType.TWO_VERSUS_TWO, join));
                    // The lobby lists the leader and then the pal, the client moves to the 2v2
                    // pre-game, and the pal's socket sees the same two players.
                    Assert.Equal(new[] { me.PlayerId, "pal" }, Lobby().players.Select(p => p.playerId));
                    Assert.Equal("pregame2v2", SceneManager.GetActiveScene().name);
                    Assert.Equal(2, palGame.Next(m => m.lobbyState != null).lobbyState.players.Count);
                }
            }
        }

        [Fact]
        public void PartyMemberFollowsTheLeaderIntoItsGame()
        {
            Account me = SignIn("Member");
            Account boss = Player("boss");
            // The main menu's party listener.
            new GameObject("mainMenu").AddComponent<MainMenuPartyNetworking>();
            using (var bossParty = RawParty())
            using (var bossGame = RawGame())
            {
                // The boss creates the party over its raw socket, and the client joins it by
                // address and id, as an accepted invite does.
                string partyId = CreateParty(bossParty, "boss");
                Party.PartyModule.Instance.JoinParty(_settings.Host, partyId);
                Until(() => Party.PartyModule.Instance.InParty());

                var pregame = new Party.SetPregameStateMessage { pregameState = Party.SetPregameStateMessage.PregameState.FIND_GAME };
                // The boss announces the search, opens a two-place party lobby on the game server
                // and waits for its CONNECT reply, so that lobby exists before its address is sent
                // to the party.
                bossParty.Send(new Party.PartyServerMessage { type = Party.MessageType.SET_PREGAME_STATE, setPregameStateMessage = pregame });
                var create = new ConnectionRequest.PartyRequest { partyId = partyId, partyRequestType = ConnectionRequest.PartyRequest.PartyRequestType.CREATE, partySize = 2 };
                bossGame.Send(GameConnect(boss, RequestType.QUICK_PLAY, create));
                bossGame.Next(m => m.type == MessageType.CONNECT);
                var address = new Party.GameServerAddress { address = _settings.Host, port = _settings.GamePort, partyId = partyId };
                bossParty.Send(new Party.PartyServerMessage { type = Party.MessageType.GAME_SERVER_ADDRESS, gameServerAddress = address });

                Assert.Equal(new[] { "boss", me.PlayerId }, Lobby().players.Select(p => p.playerId));
                // The client reached the boss's lobby with a JOIN request built from the address,
                // rather than creating its own lobby.
                Assert.Equal(ConnectionRequest.PartyRequest.PartyRequestType.JOIN, Storage.Instance.GameStateData.GameServerTarget.PartyRequest.partyRequestType);
            }
        }

        [Fact]
        public void ArenaRaceEliminatesTheOneBehindAndCountsTheRun()
        {
            Account me = SignIn("Gladiator");
            Account rival = Player("rival");
            // Both accounts have an active arena run on the server. The stale-run test shows that
            // the server refuses an arena request without one.
            lock (_store.Lock) me.HasArenaRun = rival.HasArenaRun = true;
            (_game.LobbySize, _game.LobbyWaitMs, _game.VoteMs) = (2, 5000, 1000);
            using (var rivalGame = RawGame())
            {
                rivalGame.Send(GameConnect(rival, RequestType.ARENA));
                // The arena button's handler, on an inactive object, starts the arena search that
                // leads to the arena pre-game.
                Unawoken<ArenaButtonHandler>().OnArenaPlayButtonPressed();
                LobbyState lobby = Lobby();
                Assert.Equal("pregamearena", SceneManager.GetActiveScene().name);
                Assert.Equal(2, lobby.arenaMap.moduleIds.Count);
                Assert.NotNull(Storage.Instance.ArenaState.ActiveArenaRun);
                // The arena map and its modules are in the build; on the countdown the race scene joins the arena map.
                foreach (int map in lobby.arenaMap.moduleIds.Append(lobby.arenaMap.arenaMapId)) SceneManager.BuildIndexes[map.ToString()] = 100 + map;
                // The race scene loads once the countdown starts, and the arena map's scene is
                // loaded alongside it.
                Until(() => SceneManager.GetSceneByName("ingame").isLoaded);
                Assert.True(SceneManager.GetSceneByName(lobby.arenaMap.arenaMapId.ToString()).isLoaded);

                Until(() => _seen.Any(m => m.gameStateUpdate?.state == GameStateUpdate.GameState.START));
                int identity = GameServerModule.Identity;
                // The client passes checkpoint 1 while the rival has not, and the server answers
                // by eliminating the rival.
                Module().Send(new GameServerMessage { type = MessageType.PLAYER_PASSED_CHECKPOINT, checkpointPassedMessage = new CheckpointPassedMessage { identity = identity, checkpointPassed = 1 } });
                Assert.Equal(1 - identity, Seen(MessageType.PLAYER_ELIMINATION).eliminationMessage.identity);
                Finish(identity);

                GameResultMessage result = Seen(MessageType.GAME_RESULT).gameResultMessage;
                // The client's arena win appears in the result and on both server accounts.
                Assert.Equal((1, 0), (result.arenaWins, result.arenaLosses));
                Assert.Equal((1, 1), (me.ArenaWins, rival.ArenaLosses));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OnlyALeaderLeftAloneKeepsTheParty(bool clientLeads)
        {
            SignIn("Stayer");
            Account other = Player("other");
            Party.PartyModule party = Party.PartyModule.Instance;
            // When the client leads, it creates the party and the other player joins over the raw
            // socket. Otherwise the other player creates the party and the client joins it.
            RawClient<Party.PartyServerMessage> raw = clientLeads ? PartyWith(other) : RawParty();
            if (!clientLeads)
            {
                party.JoinParty(_settings.Host, CreateParty(raw, "other"));
                Until(() => party.InParty());
            }

            // Closing the raw socket drops the other member. The wait ends once the party has no
            // longer two members, or no longer exists.
            raw.Dispose();
            Until(() => party.GetParty()?.Count() != 2);
            // A leader left alone keeps a party of one, while a member whose leader left is no
            // longer in a party.
            Assert.Equal(clientLeads, party.InParty());
        }

        [Fact]
        public void ArenaWithAStaleRunIsRefusedAndTheRunCleared()
        {
            Account me = SignIn("Runless");
            // The client holds a run that the server account does not have, so the server refuses
            // the request with error code 1002. The client then clears its run and shows a
            // dialogue.
            Storage.Instance.ArenaState.ActiveArenaRun = new ArenaRunModel();
            Unawoken<ArenaButtonHandler>().OnArenaPlayButtonPressed();
            Assert.Equal(1002, Reply<GetGameServerResponse>().ErrorCode);
            Assert.Null(Storage.Instance.ArenaState.ActiveArenaRun);
            Assert.False(me.HasArenaRun);
            Assert.Contains(Object.FindObjectsOfType<ModalDialogue>(), d => d.bodyText.text == "Arena NoActiveRun");
        }

        [Fact]
        public void PrestigeOfferOverTheMenuResetsTheLevelAndKeepsThePlayerBar()
        {
            Account me = SignIn("Veteran");
            // Max level with 50 xp, so the sign-in that follows allows the prestige offer.
            lock (_store.Lock) (me.Level, me.Xp) = (Config.Instance.AwardConfig.MaxLevel, 50);
            SignInAgain();
            Storage.Instance.PlayerAccount.ShowPrestigeOffer = true;
            // The main menu starts over the offer.
            MainMenu menu = MenuScene();
            menu.gameObject.SetActive(true);
            Prestige offer = null;
            Until(() => (offer = Object.FindObjectOfType<Prestige>()) != null);

            // Accepting sets prestige to 1 and resets the level to 1 and xp to 0 on both client
            // and server. It also unloads the prestige scene, while the menu's player bar stays
            // the live PlayerInfoHandler.
            offer.OnPrestigeAccept();
            Reply<PrestigeUpResponse>();
            Assert.Same(menu.PlayerInfoHandler, PlayerInfoHandler.Instance);
            PlayerAccount account = Storage.Instance.PlayerAccount;
            Assert.Equal((1, 1, 0), (account.Prestige, account.GetLevel(), account.GetExperience()));
            Assert.Equal((1, 1, 0), (me.Prestige, me.Level, me.Xp));
            Assert.False(SceneManager.GetSceneByName("prestige").isLoaded);
        }

        [Fact]
        public void ChooseNameScreenOpensOverTheMenuRefusesAShortNameAndClosesOnAGoodOne()
        {
            // Clears the saved flag so the name step shows again. It is cleared once more at the
            // end, so it does not leak into other tests.
            PlayerPrefs.DeleteKey("OnboardingSatName");
            Account me = SignIn("Me");
            lock (_store.Lock) me.OnboardingState = OnboardingState.WaitingForName;
            SignInAgain();
            OverlayPrefab();
            MainMenu menu = MenuScene();
            // The play sign under the menu's anchor, whose button the last onboarding step points at.
            GameObject group = Child<RectTransform>(Child<RectTransform>(menu.Canvas.transform.Find("Anchor").gameObject, "PlayButtonSign").gameObject, "PlayButtonGroup").gameObject;
            Child<RectTransform>(group.transform.parent.parent.gameObject, "SignStick");
            Button play = Child<RectTransform>(group, "PlayButton").gameObject.AddComponent<Button>();
            Child<RectTransform>(group, "PlaySettingsButton").gameObject.AddComponent<Button>();
            menu.gameObject.SetActive(true);
            CreateUser screen = null;
            Until(() => (screen = Object.FindObjectOfType<CreateUser>()) != null);
            // The field and the error text are looked up by the full paths that CreateUserScene
            // builds.
            InputField field = GameObject.Find("Canvas/Anchor/Background/UsernameInputField").GetComponent<InputField>();
            Text error = GameObject.Find("Canvas/Anchor/Background/ErrorText").GetComponent<Text>();

            // A two-letter name is rejected with the error text shown. The five-letter-plus name
            // that follows is sent, and the reply updates both client and server.
            field.text = "Al";
            screen.SendUsernameToServer();
            Assert.Equal("Name is too short", error.text);
            field.text = "Speedster";
            screen.SendUsernameToServer();
            Reply<ChangeUsernameResponse>();
            Assert.Equal(("Speedster", "Speedster"), (Storage.Instance.PlayerAccount.Username, me.Username));
            Assert.False(SceneManager.GetSceneByName("createuser").isLoaded);
            Assert.True(menu && SceneManager.GetActiveScene().name == "mainmenu");
            // The last step's helper points at the menu's play button; its copy and the helper's bubble are drawn over the menu.
            ForceClickOverlay overlay = Object.FindObjectOfType<ForceClickOverlay>();
            // The overlay clones the menu's PlayButton, so the copy carries the "(Clone)" suffix
            // that Unity's Instantiate appends.
            Assert.Equal(play.name + "(Clone)", overlay.GetClonedButton().name);
            Assert.Equal("UIOverlay", overlay.transform.Find("Helper/Bubble").GetComponent<Canvas>().sortingLayerName);
            // Closes the overlay and clears the flag again, so the next test starts without
            // either.
            ForceClickOverlay.ForceCloseOverlay();
            PlayerPrefs.DeleteKey("OnboardingSatName");
        }

        [Fact]
        public void PostGameOffersNoChestWhenThePickerHasNone()
        {
            Account me = SignIn("Chestless");
            lock (_store.Lock) me.OnboardingState = null;
            SignInAgain();
            // A chest the race before, and this is the session's second race: the picker has none.
            (Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameChest, Storage.Instance.PlayerAccount.GamesPlayedThisSession) = (0, 1);
            int chests = Storage.Instance.PlayerAccount.RemainingDailyRewards.GetRemainingRewardsForType(RewardType.CoinChest);
            // As the race scene's end loads it; its racers (whose bodies are the race scene's) are left out.
            (GameController.GameMode, GameController.Players, GameController.GameResultMessage) = (GameMode.QuickPlay, new List<Player>(), null);
            ChangeScene.LoadScene(ChangeScene.LoadableScene.postGame, true);
            PostGame post = null;
            Until(() => (post = Object.FindObjectOfType<PostGame>()) != null);
            // Waits 1.5 s of wall-clock time, so the post-game's start-up has finished before the
            // chest's visibility is checked.
            DateTime shown = DateTime.UtcNow.AddSeconds(1.5);
            Until(() => DateTime.UtcNow > shown);

            Assert.False(post.RewardChestBase.gameObject.activeSelf || post.RewardChestButton.gameObject.activeSelf);
            // Pressing the hidden chest anyway claims nothing. The remaining coin chests stay the
            // same on client and server, and no claim reply arrives.
            post.PressChestButton();
            Assert.Equal((chests, chests), (Storage.Instance.PlayerAccount.RemainingDailyRewards.GetRemainingRewardsForType(RewardType.CoinChest), me.DailyRewards.GetRemainingRewardsForType(RewardType.CoinChest)));
            Assert.DoesNotContain(_replies, r => r is ClaimDailyRewardResponse);
            ChangeScene.UnloadScene(ChangeScene.LoadableScene.postGame);
        }

        [Fact]
        public void PostGameCoinChestShowsWhatItsClaimPaysOnce()
        {
            Account me = SignIn("Chester");
            // The day's XP boost chest spent: the picker's only chest left is the coin chest, which the day's first race gets.
            lock (_store.Lock) { me.OnboardingState = null; me.DailyRewards.RemainingDailyXpBoostChests = 0; }
            SignInAgain();
            // Coins and the configured coin-chest reward are read before the race screen runs, so
            // the assertions can check an increase of exactly one reward.
            int coins = me.Coins, reward = Config.Instance.AwardConfig.GetRewardConfigForRewardType(RewardType.CoinChest).Reward;
            // Two races without a chest before this one: the picker gives one now.
            Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameChest = 2;
            RewardPrefabs();
            // The player bar that the post-game refreshes, over which it is loaded.
            PlayerBar(Fill(Unawoken<PlayerInfoHandler>())).gameObject.SetActive(true);
            (GameController.GameMode, GameController.Players, GameController.GameResultMessage) = (GameMode.QuickPlay, new List<Player>(), new GameResultMessage());
            ChangeScene.LoadScene(ChangeScene.LoadableScene.postGame, true);
            PostGame post = null;
            // Waits for the post-game object and for its chest button to be shown, which happens
            // only after the picker has chosen the coin chest.
            Until(() => (post = Object.FindObjectOfType<PostGame>()) != null && post.RewardChestButton.gameObject.activeSelf);

            Assert.True(post.RewardChestBase.gameObject.activeSelf);
            // Two presses, one claim: a single reply arrives, the button's text shows "+" and the
            // reward, and the coins rise by one reward on both sides.
            post.PressChestButton();
            post.PressChestButton();
            Reply<ClaimDailyRewardResponse>();
            Assert.Equal("+" + reward, post.RewardChestCoins.Find("Text").GetComponent<Text>().text);
            Assert.Equal((coins + reward, coins + reward), (Storage.Instance.PlayerAccount.SoftCurrency, me.Coins));
            ChangeScene.UnloadScene(ChangeScene.LoadableScene.postGame);
        }

        /// <summary>
        /// The reward prefabs that the loading screen loads, as their files hold them (each sound its source; the coin animation
        /// on its canvas, with its coin; the popup text with its outline, on its canvas), loaded as it loads them.
        /// </summary>
        static void RewardPrefabs()
        {
            // The component check makes the set-up run once, since the loaded prefabs keep what
            // earlier calls added. Without it, components would be added twice.
            var prefab = Resources.Load<GameObject>("Prefab/ParticleEffects/CoinParticleAnimator");
            if (!prefab.GetComponent<CurrencyJuiceAnimation>())
            {
                foreach (string sound in new[] { "YouWin", "JuiceLoop", "JuiceEnd" })
                    ((GameObject)Resources.Load("Prefab/UI/MainMenu/" + sound)).AddComponent<AudioSource>();
                prefab.AddComponent<Canvas>();
                prefab.AddComponent<CurrencyJuiceAnimation>().CoinParticle = Resources.Load<CurrencyJuiceParticle>("Prefab/ParticleEffects/CoinParticle").gameObject;
                foreach (Type part in new[] { typeof(Text), typeof(BetterOutline), typeof(Canvas), typeof(PopupText) })
                    Resources.Load<GameObject>("Prefab/UI/PopupText").AddComponent(part);
            }
            // The loaders run on every call, after the prefabs are complete, so they pick up the
            // finished prefabs.
            CurrencyJuiceSounds.LoadSoundResources();
            CurrencyJuiceAnimation.LoadCoinParticleResources();
            PopupText.LoadPopupTextGameObjectResources();
        }

        /// <summary>The player bar's parts as the menu holds them: its booster icons and its coin purse, where coins fly.</summary>
        static PlayerInfoHandler PlayerBar(PlayerInfoHandler bar)
        {
            // The boosters holder gets one child per booster icon name. The coin purse is a
            // separate CoinsInfo child with a Count text.
            GameObject boosters = Child<RectTransform>(bar.gameObject, "Boosters").gameObject;
            bar.gameObject.AddComponent<RectTransform>();
            bar.gameObject.AddComponent<ScrollElement>();
            foreach (string booster in new[] { "BonusXp", "DoubleCoins", "BonusXpClanSelf", "BonusXpClanOther", "BonusXpPotion" })
                Child<RectTransform>(boosters, booster);
            var coins = new GameObject("CoinsInfo", typeof(RectTransform), typeof(ScrollElement));
            coins.transform.SetParent(bar.transform);
            Child<Text>(coins, "Count");
            return bar;
        }

        /// <summary>What the finding and pre-game scenes' files hold: the scene object with its listeners, the game-server prefab, the lobby's parts; the chat scene's below.</summary>
        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Each named scene gets its objects built here. Only findinggame and findingarena
            // reach the code below; any other scene returns early.
            if (scene.name == "chat") ChatScene();
            if (scene.name == "prestige") PrestigeScene(scene);
            if (scene.name == "postgame") PostGameScene(scene);
            if (scene.name == "createuser") CreateUserScene(scene);
            if (scene.name.StartsWith("pregame")) PreGameScreen(scene.name);
            if (scene.name == "ingame") RaceScene();
            // findinggame gets FindingGame and findingarena gets FindingArena; both share the
            // FindingBase fields set below.
            Type type = scene.name == "findinggame" ? typeof(FindingGame) : scene.name == "findingarena" ? typeof(FindingArena) : null;
            if (type == null) return;
            var go = new GameObject(scene.name);
            // The object stays inactive until every field is set, so its Awake and OnEnable see a
            // complete object. The scene builders below follow the same pattern.
            go.SetActive(false);
            var finding = (FindingBase)go.AddComponent(type);
            var prefab = Resources.Load<GameServerModule>("GameServerNetworking").gameObject;
            // It outlives the finding scene: the pre-game and race scenes find it by name.
            if (!prefab.GetComponent<DoNotDestroy>()) prefab.AddComponent<DoNotDestroy>();
            finding.NetworkingPrefab = prefab;
            finding.EstimatedTimeLabel = go.AddComponent<Text>();
            finding.ElapsedTimeLabel = go.AddComponent<Text>();
            finding.Canvas = go.AddComponent<Canvas>();
            go.AddComponent<FindingGameNetworkListener>();
            go.AddComponent<FindingGamePartyNetworkListener>();
            go.SetActive(true);
        }

        /// <summary>What the chat scene's file holds: the screen with its input field, its two contents and cell prefabs.</summary>
        static void ChatScene()
        {
            var go = new GameObject("chat");
            go.SetActive(false);
            var chat = go.AddComponent<Chat>();
            chat.Canvas = go.AddComponent<Canvas>();
            chat.MessageInput = go.AddComponent<InputField>();
            chat.PartyChatContent = Child<Transform>(go, "PartyChatContent");
            chat.ClanChatContent = Child<Transform>(go, "ClanChatContent");
            // Two cell prefabs are built the same way, one for chat lines and one for party system
            // lines. Each has Header, MessageText and Time texts, and Lines reads their
            // PrimaryText.
            foreach (string name in new[] { "ChatCell", "PartySystemCell" })
            {
                var cell = Child<ChatCellContainer>(go, name);
                (cell.HeaderText, cell.PrimaryText, cell.TimestampText) = (Child<Text>(cell.gameObject, "Header"), Child<Text>(cell.gameObject, "MessageText"), Child<Text>(cell.gameObject, "Time"));
                if (name == "ChatCell") chat.ChatCellPrefab = cell.gameObject; else chat.PartySystemCellPrefab = cell.gameObject;
            }
            go.SetActive(true);
        }

        /// <summary>What the prestige overlay's file holds: the screen with its parts, in its own scene.</summary>
        static void PrestigeScene(Scene scene)
        {
            // Makes the loaded scene active while the object is created, so the object belongs to
            // that scene and goes away when the scene unloads. The previous active scene is then
            // restored.
            Scene active = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(scene);
            var go = new GameObject("prestige");
            go.SetActive(false);
            Fill(go.AddComponent<Prestige>());
            go.SetActive(true);
            SceneManager.SetActiveScene(active);
        }

        /// <summary>What the choose-name screen's file holds: the screen with its canvas, the name field and the error text.</summary>
        static void CreateUserScene(Scene scene)
        {
            // The same active-scene swap as for the prestige scene, so the screen's canvas and
            // parts unload with the createuser scene.
            Scene active = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(scene);
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            GameObject background = Child<RectTransform>(Child<RectTransform>(canvas, "Anchor").gameObject, "Background").gameObject;
            Child<Text>(Child<InputField>(background, "UsernameInputField").gameObject, "Text");
            Child<Text>(background, "ErrorText");
            var go = new GameObject("createuser");
            go.SetActive(false);
            go.AddComponent<CreateUser>().Canvas = canvas.GetComponent<Canvas>();
            go.SetActive(true);
            SceneManager.SetActiveScene(active);
        }

        /// <summary>
        /// The forced-click overlay prefab as its file holds it (the dimmed background with the copies' container, the helper's
        /// avatar, and its bubble on a canvas of its own), and the pointing hand's.
        /// </summary>
        static void OverlayPrefab()
        {
            var prefab = Resources.Load<GameObject>("Prefab/UI/ForcePressOverlay");
            // Returns early once the prefab has been set up, because the loaded prefab keeps the
            // added parts for later tests.
            if (prefab.GetComponent<ForceClickOverlay>()) return;
            Resources.Load<GameObject>("Prefab/UI/Hand_Click").AddComponent<RectTransform>();
            Child<RectTransform>(Child<Image>(prefab, "Background").gameObject, "CopyContainer");
            GameObject helper = Child<RectTransform>(prefab, "Helper").gameObject;
            new GameObject("Avatar", typeof(SkeletonAnimation), typeof(SpineSetupController)).transform.SetParent(Child<RectTransform>(helper, "UISpineModel").transform);
            GameObject bubble = Child<RectTransform>(helper, "Bubble").gameObject;
            bubble.AddComponent<Canvas>();
            Child<Text>(Child<RectTransform>(Child<RectTransform>(bubble, "HelperBubble").gameObject, "TextExpander").gameObject, "HelperText");
            prefab.AddComponent<ForceClickOverlay>();
        }

        /// <summary>The quest panel's parts as the menu holds them: its expand button with its icon, its animator and its cell prefab (its timer on a text).</summary>
        static void QuestPanel(DailyChallenge panel)
        {
            Child<RectTransform>(Child<Button>(panel.gameObject, "ExpandButton").gameObject, "ExpandButtonIcon");
            panel.gameObject.AddComponent<Animator>();
            var cell = Resources.Load<GameObject>("Prefab/UI/DailyChallengeCell");
            // The cell prefab is set up only once, with its component and the timer's Text added.
            if (!cell.GetComponent<DailyChallengeCell>())
            {
                cell.AddComponent<RectTransform>();
                Fill(cell.AddComponent<DailyChallengeCell>()).TimerText.gameObject.AddComponent<Text>();
            }
            panel.DailyChallengeCellPrefab = cell;
            panel.gameObject.SetActive(true);
        }

        /// <summary>The main menu as its scene holds it, with its camera, its canvas' anchor and player bar; the avatars and the quest panel stay out.</summary>
        static MainMenu MenuScene()
        {
            // The menu stays inactive, so tests can add more parts before activating it.
            MainMenu menu = Fill(Unawoken<MainMenu>());
            Child<RectTransform>(menu.Canvas.gameObject, "Anchor");
            Child<Camera>(menu.gameObject, "Main Camera").gameObject.tag = "MainCamera";
            menu.ArenaButtonHandler.OpenButtonPrefab.AddComponent<Button>();
            Child<Text>(Child<RectTransform>(menu.PlayButtonHandler.PlayButtonObject, "PlayButton").gameObject, "PlayModeText");
            PlayerBar(menu.PlayerInfoHandler);
            // The player area and the quest panel start inactive, so they do not wake with the
            // menu unless a test sets them up and activates them.
            menu.PlayerAreaHandler.gameObject.SetActive(false);
            menu.DailyChallengeController.gameObject.SetActive(false);
            return menu;
        }

        /// <summary>What the post-game scene's file holds: its camera, the podium with its chest, the canvas panels and the screen.</summary>
        static void PostGameScene(Scene scene)
        {
            Scene active = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(scene);
            // The camera, the podium and the canvas are created while the post-game scene is
            // active, so they unload with it.
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            var podium = new GameObject("Podium").AddComponent<Podium>();
            Child<Transform>(podium.gameObject, "First");
            podium.Chest = Child<PostGameChest>(podium.gameObject, "Chest");
            podium.Chest.gameObject.AddComponent<SpriteRenderer>();
            podium.Chest.gameObject.SetActive(false);
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            GameObject anchor = Child<RectTransform>(canvas, "Anchor").gameObject;
            foreach (string panel in new[] { "HomeButton", "MapStatBackground", "StatGainedBackground" })
                new GameObject(panel, typeof(RectTransform), typeof(Button)).transform.SetParent(anchor.transform);
            var go = new GameObject("postgame");
            go.SetActive(false);
            PostGame post = go.AddComponent<PostGame>();
            // Near-zero transition times stop the post-game from waiting on its animations.
            post.Canvas = canvas.GetComponent<Canvas>();
            (Fill(post).TransitionInTime, post.TransitionChestTime) = (0.01f, 0);
            // Twelve chest sprites and three currency sprites, all null.
            post.Chests.AddRange(new Sprite[12]);
            post.RewardCurrency.AddRange(new Sprite[3]);
            Child<Text>(post.RewardChestCoins.gameObject, "Text");
            Child<Image>(post.RewardChestCoins.gameObject, "IconCoin");
            Child<Image>(post.PlayerInfos, "Overlay");
            go.SetActive(true);
            SceneManager.SetActiveScene(active);
        }

        /// <summary>
        /// What the race scene's file holds: the controller with its parts and prefabs (the player and its ghost with their
        /// bodies, the kill notice), the players' parent, the camera, the start line and the touch areas.
        /// </summary>
        static void RaceScene()
        {
            GameObject prefab = (GameObject)Resources.Load("Prefab/Player"), ghost = (GameObject)Resources.Load("Prefab/PlayerGhost");
            var killText = (GameObject)Resources.Load("Prefab/UI/KillText");
            // The player and ghost prefabs are set up only once. Both get physics, the Player
            // component and a Spine child; only the ghost gets interpolation, and the player's
            // ghost prefab points to it.
            if (!prefab.GetComponent<Player>())
            {
                Fill(killText.AddComponent<KillTextContainer>());
                foreach (GameObject body in new[] { ghost, prefab })
                {
                    body.AddComponent<Rigidbody2D>();
                    body.AddComponent<PolygonCollider2D>();
                    body.AddComponent<Player>();
                    Child<PlayerAbilitySpine>(body, "Spine");
                }
                ghost.AddComponent<InterpolatedPlayer>();
                prefab.GetComponent<Player>().GhostPrefab = ghost;
            }
            // Scene objects the race needs besides its controller: the players' parent, the main
            // camera, the start location and three touch areas under the canvas anchor.
            new GameObject("Players");
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("StartLocation").AddComponent<StartLocation>();
            GameObject anchor = Child<RectTransform>(new GameObject("Canvas"), "Anchor").gameObject;
            foreach (string area in new[] { "PowerUpButtonArea", "UpButtonArea", "DownButtonArea" })
                Child<GameButton>(anchor, area);
            var go = new GameObject("ingame");
            go.SetActive(false);
            GameController race = go.AddComponent<GameController>();
            (race.PlayerPrefab, race.KillTextPrefab) = (prefab, killText);
            Fill(race);
            Child<Animator>(race.ArenaEliminationUI, "ArenaEliminationEffect");
            Child<Text>(race.ArenaEliminationUI, "ArenaEliminationText");
            race.InGameCountdown.gameObject.AddComponent<Text>();
            go.SetActive(true);
        }

        /// <summary>
        /// Builds the pre-game screen named by the scene: pregamearena, pregame2v2, or any other
        /// pre-game scene name, which gets quick play. The countdown child is set up and woken
        /// before the screen itself.
        /// </summary>
        static void PreGameScreen(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var countdown = new GameObject("CountdownBackground");
            countdown.SetActive(false);
            countdown.transform.SetParent(go.transform);
            Fill(countdown.AddComponent<PreGameCountdown>());
            countdown.SetActive(true);
            PreGameBase screen = name == "pregamearena" ? go.AddComponent<PreGameArena>() : name == "pregame2v2" ? go.AddComponent<PreGame2v2>() : go.AddComponent<PreGame>();
            screen.PlayerAreas = new List<GameObject>();
            if (screen is PreGame quick) quick.ClanBanners = new ClanEmblem[0];
            // The arena listener gets no voting parts. The quick and 2v2 listeners get the texts
            // under their vote backgrounds, the first map button and the voting container, plus
            // images on both map buttons.
            if (name == "pregamearena") go.AddComponent<PreGameArenaNetworkListener>();
            else
            {
                PreGameNetworkListener listener = Fill(name == "pregame" ? go.AddComponent<PreGameNetworkListener>() : go.AddComponent<PreGame2v2NetworkListener>());
                foreach (Component part in new Component[] { listener.Map1VoteBackground, listener.Map2VoteBackground, listener.Map1Button, listener.VotingContainer.transform })
                    new GameObject(part is Button ? "VoteNumberBackground" : "Text", typeof(Text)).transform.SetParent(part.transform);
                foreach (Button map in new[] { listener.Map1Button, listener.Map2Button })
                    map.gameObject.AddComponent<Image>();
            }
            go.SetActive(true);
        }

        /// <summary>
        /// Creates a named child under the parent and returns its T. For Transform, GetComponent
        /// finds the new object's own transform; any other type is added.
        /// </summary>
        static T Child<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>Types a line into the chat screen's field and presses its send button.</summary>
        static void Say(Chat chat, string text)
        {
            chat.MessageInput.text = text;
            chat.SendChat();
        }

        /// <summary>The texts of the cells drawn in a chat content, in order.</summary>
        static string Lines(Transform content)
        {
            // Joins each child cell's primary text with single spaces, so three cells reading
            // "before", "to the clan" and "welcome" give "before to the clan welcome".
            return string.Join(" ", Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<ChatCellContainer>().PrimaryText.text));
        }

        /// <summary>
        /// The object is created inactive, so Awake, OnEnable and Start do not run. Tests call
        /// methods directly or set fields before activating it.
        /// </summary>
        static T Unawoken<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        /// <summary>The Play button of the main menu, with the mode chosen in the game settings.</summary>
        static void PressPlay(GameMode mode)
        {
            // The mode is stored before the press, because the Play handler reads it from the game
            // settings.
            Storage.Instance.GameStateData.Settings.CurrentGameMode = mode;
            Unawoken<MainMenu>().OnPlayButtonPressed();
        }

        /// <summary>Runs frames until the finding scene has stored the lobby and asked for a pre-game scene.</summary>
        static LobbyState Lobby()
        {
            // Waits for both the stored lobby and an active pre-game scene, so callers can check
            // either one straight away.
            Until(() => Storage.Instance.GameStateData.LobbyState != null && SceneManager.GetActiveScene().name.StartsWith("pregame"));
            return Storage.Instance.GameStateData.LobbyState;
        }

        GameServerMessage Seen(MessageType type)
        {
            GameServerMessage found = null;
            // Returns the first recorded message of this type, not the latest. For example, a test
            // sees the first GAME_STATE_CHANGE.
            Until(() => (found = _seen.FirstOrDefault(m => m.type == type)) != null);
            return found;
        }

        void SignInAgain()
        {
            // Disconnecting and connecting make the client sign in again. Waiting for the
            // authentication reply lets the server account's current data reach Storage.
            SocialServer.Instance.Disconnect();
            SocialServer.Instance.Connect();
            Reply<AuthenticationResponse>();
        }

        /// <summary>A quick-play race against one bot, run to its result: the player finishes first, then the bot it manages.</summary>
        GameResultMessage RaceABot()
        {
            // A two-place lobby leaves room for one bot beside the player, and Single checks that
            // there is exactly one.
            _game.LobbySize = 2;
            PressPlay(GameMode.QuickPlay);
            LobbyState lobby = Lobby();
            Until(() => _seen.Any(m => m.gameStateUpdate?.state == GameStateUpdate.GameState.START));
            // The client's finish is sent first and the bot's second, both through the client's
            // own module, so the client wins.
            foreach (int identity in new[] { GameServerModule.Identity, lobby.bots.Single().identity })
                Finish(identity);
            return Seen(MessageType.GAME_RESULT).gameResultMessage;
        }

        /// <summary>A finish sent as the client's Player sends it.</summary>
        static void Finish(int identity)
        {
            // Sends a finish with timestamp 9000 and a default position over the client's game
            // connection.
            Module().Send(new GameServerMessage { type = MessageType.PLAYER_FINISH, finishMessage = new FinishMessage { senderIdentity = identity, timestamp = 9000, pos = new Position() } });
        }

        static GameServerModule Module()
        {
            // Finds the game-server object by the name that Instantiate gives a prefab copy.
            return GameObject.Find("GameServerNetworking(Clone)").GetComponent<GameServerModule>();
        }

        Account Player(string id, params Account[] friends)
        {
            // Token and name are derived from the id, so id "pal" gets "token-pal" and "name-pal".
            // The account goes into the shared store under its lock, with each friendship added in
            // both directions.
            var a = new Account { PlayerId = id, AuthToken = "token-" + id, Username = "name-" + id };
            lock (_store.Lock)
            {
                _store.Accounts[id] = a;
                foreach (Account f in friends)
                {
                    a.Friends.Add(f.PlayerId);
                    f.Friends.Add(id);
                }
            }
            return a;
        }

        static Party.PartyServerMessage PartyConnect(string playerId, Party.ConnectionRequest.PartyRequestType type, string partyId)
        {
            var request = new Party.ConnectionRequest { playerId = playerId, requestType = type, partyId = partyId };
            return new Party.PartyServerMessage { type = Party.MessageType.CONNECT, connectionRequest = request };
        }

        static GameServerMessage GameConnect(Account a, RequestType type, ConnectionRequest.PartyRequest party = null)
        {
            var request = new ConnectionRequest { playerId = a.PlayerId, authToken = a.AuthToken, requestType = type, partyRequest = party };
            return new GameServerMessage { type = MessageType.CONNECT, connectionRequest = request };
        }

        RawClient<Party.PartyServerMessage> RawParty()
        {
            // Raw sockets reuse the client's serializer models, so their frames decode the same
            // way as the client's.
            return new RawClient<Party.PartyServerMessage>(Party.PartySerializer.Instance, _settings.Host, _settings.PartyPort);
        }

        RawClient<GameServerMessage> RawGame()
        {
            return new RawClient<GameServerMessage>(GameSerializer.Instance, _settings.Host, _settings.GamePort);
        }

        /// <summary>Another player creates a party over a raw socket: its id.</summary>
        static string CreateParty(RawClient<Party.PartyServerMessage> host, string playerId)
        {
            host.Send(PartyConnect(playerId, Party.ConnectionRequest.PartyRequestType.CREATE, null));
            // The new party's id is taken from the first reply that carries a party state.
            return host.Next(m => m.partyState != null).partyState.partyId;
        }

        /// <summary>The client creates a party, as the reply to 138 does, and the other player joins it over a raw socket.</summary>
        RawClient<Party.PartyServerMessage> PartyWith(Account other)
        {
            // Waits until the client is in its party, joins the other player to that party's id,
            // then waits for two members, so later messages reach both.
            Party.PartyModule.Instance.CreateParty(_settings.Host);
            Until(() => Party.PartyModule.Instance.InParty());
            var raw = RawParty();
            raw.Send(PartyConnect(other.PlayerId, Party.ConnectionRequest.PartyRequestType.JOIN, Party.PartyModule.Instance.GetParty().partyId));
            Until(() => Party.PartyModule.Instance.GetParty().Count() == 2);
            return raw;
        }
    }

    /// <summary>A second player over a raw TCP socket, framed as the client's sockets frame.</summary>
    sealed class RawClient<T> : IDisposable where T : class
    {
        readonly TcpClient _tcp;
        readonly TypeModel _model;
        /// <summary>
        /// Filled by the reader thread and drained by Next on the test thread.
        /// </summary>
        readonly BlockingCollection<T> _received = new BlockingCollection<T>();

        public RawClient(TypeModel model, string host, int port)
        {
            _model = model;
            _tcp = new TcpClient(host, port);
            // A background thread, so a read still blocked at the end of the run does not keep the
            // process alive.
            new Thread(Read) { IsBackground = true }.Start();
        }

        void Read()
        {
            try
            {
                T message;
                // Reads frames, each with a four-byte big-endian length prefix, until the
                // deserializer returns null at the end of the stream. A closed socket raises
                // IOException or ObjectDisposedException, which ends the thread quietly.
                while ((message = (T)_model.DeserializeWithLengthPrefix(_tcp.GetStream(), null, typeof(T), PrefixStyle.Fixed32BigEndian, 0)) != null)
                    _received.Add(message);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        }

        public void Send(T message)
        {
            var stream = new MemoryStream();
            // The message is serialized into memory first, so its prefix and body go out in a
            // single Write.
            _model.SerializeWithLengthPrefix(stream, message, typeof(T), PrefixStyle.Fixed32BigEndian, 0);
            _tcp.GetStream().Write(stream.ToArray());
        }

        /// <summary>The next message that matches, skipping others; the client's frames keep running meanwhile.</summary>
        public T Next(Func<T, bool> match)
        {
            T found = null;
            // TryTake removes each message it checks, so messages that do not match are dropped
            // for good. Because of the &&, match runs only after a successful take, and found
            // keeps the message that matched.
            SocialTestBase.Until(() => _received.TryTake(out T m) && match(found = m));
            return found;
        }

        public void Dispose()
        {
            // Closing the connection also ends the reader thread's blocked read through the
            // exceptions it catches.
            _tcp.Close();
        }
    }
}
