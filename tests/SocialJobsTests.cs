/*
 * Runs the client's friends, clan, report, leaderboard, daily challenge, login streak,
 * achievement, icon and prestige flows against an in-process server, seeding its account and clan
 * store (_store) directly under _store.Lock. Each test signs in one player through the real client
 * and drives requests through SocialServer.Instance or the screens' own handlers. It then checks
 * the results through Reply<T>, Plain and Until, on both the client's Storage and the server's
 * Account and Clan objects. Other players are made with Other and talk over RawSocial sockets
 * opened by Online, whose Next reads what is pushed to them. Several tests call Reauthenticate
 * after seeding so the client reads the new values from a fresh auth reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.challenge;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.network.message.friends;
using com.syvefen.fra.network.message.ranking;
using PartyModule = com.syvefen.fra.network.partyserver.PartyModule;
using com.syvefen.fra.scenes;
using com.syvefen.fra.scenes.clan;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using Newtonsoft.Json.Linq;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ClanPage = com.syvefen.fra.scenes.Clan;
using DailyChallenge = Servers.DailyChallenge;
using Object = UnityEngine.Object;
using Normal = com.syvefen.fra.network.entrypoint.FraRequestTypes.Normal;

namespace Tests
{
    /// <summary>
    /// The social and progress jobs: the client's own requests and replies against the entry-point stand-in. The client
    /// holds one signed-in player, so a second player is a raw socket (see RawSocial).
    /// </summary>
    public class SocialJobsTests : SocialTestBase, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this setup runs once per test, after the
        /// base constructor has created _globals.
        /// </summary>
        public SocialJobsTests()
        {
            // Cleared first so stored client data from an earlier test does not reach this test's
            // sign-in.
            Storage.ClearStorage();
            // Globals carries the party module, and the main menu the player bar, that clan and prestige replies reach.
            _globals.AddComponent<PartyModule>();
            // PlayerBar sets the static PlayerInfoHandler.Instance, which Dispose clears again.
            PlayerBar();
        }

        void IDisposable.Dispose()
        {
            // The static handler points into this test's objects, so it is cleared before the base
            // teardown; the next test's constructor then installs its own bar.
            PlayerInfoHandler.Instance = null;
            base.Dispose();
        }

        // ---- friends ----

        [Fact]
        public void FriendsComeWithTheAuthReplyAndTakeThePushedStates()
        {
            Account me = SignIn("Me");
            Account pal = Other("Pal"), old = Other("Old");
            lock (_store.Lock)
            {
                // Old's last-online time is set exactly three hours back because the text asserted
                // below is derived from that gap.
                old.LastOnline = DateTime.UtcNow.AddHours(-3);
                // Friendship is written on both accounts, since each side keeps its own Friends
                // list in the store.
                foreach (Account f in new[] { pal, old }) { me.Friends.Add(f.PlayerId); f.Friends.Add(me.PlayerId); }
            }
            FriendsState friends;
            // Pal goes online before the client reconnects, so he is already online when the auth
            // flow runs; leaving the using block closes his socket, which the final Until waits to
            // see as Offline.
            using (RawSocial palClient = Online(pal))
            {
                // The reconnect makes the client read the friends seeded into the store above.
                Reauthenticate();
                friends = Storage.Instance.FriendsState;
                // 44 follows the auth reply: Pal is online.
                Until(() => friends.GetFriendsByState(PlayerState.Online).Any(f => f.PlayerId == pal.PlayerId));
                // Three hours back from UtcNow must render as this exact text through
                // GetLastOnlineText.
                Assert.Equal("OFFLINE FOR 3 HOURS", Friends.GetLastOnlineText(friends.GetFriendForId(old.PlayerId).LastOnline));
                // 45: Pal's own state change, then his going offline.
                palClient.Send(new SetPlayerStateRequest(PlayerState.Playing));
                // Pal's own state request on his raw socket reaches the signed-in client as a
                // state change on his friend entry.
                Until(() => friends.GetFriendForId(pal.PlayerId).State == PlayerState.Playing);
            }
            Until(() => friends.GetFriendForId(pal.PlayerId).State == PlayerState.Offline);
        }

        [Fact]
        public void SearchByNameAndCodeFindsThePlayerAndTheRequestReachesHim()
        {
            Account me = SignIn("Me");
            // A first Rival with the default code 1000 shares the name, so the search has to use
            // the code to reach the second one; Single() fails if both come back.
            Other("Rival");
            Account rival = Other("Rival", 1001);
            using (RawSocial rivalClient = Online(rival))
            {
                // As the friends page splits what was typed.
                string typed = Friends.SanitizeInput(" Rival#1001 ");
                // The input carries spaces around "Rival#1001"; the search still has to find the
                // account with code 1001, which the next lines check.
                SocialServer.Instance.SendRequest(new PlayerSearchRequest(Friends.GetUsernameComponent(typed), Friends.GetUsernameCodeComponent(typed)));
                Friend found = Reply<PlayerSearchResponse>().Matches.Single();
                Assert.Equal(rival.PlayerId, found.PlayerId);

                SocialServer.Instance.SendRequest(new FriendRequest(found.PlayerId));
                // The friend request's reply is read through Plain, which matches only replies of
                // the exact Response type.
                Assert.Equal(0, Plain(Normal.FriendRequest).ErrorCode);
                // The push to the receiver carries the sender's id under "f" then "p".
                Assert.Equal(me.PlayerId, (string)rivalClient.Next(Normal.ReceiveFriendRequest)["f"]["p"]);
            }
            // Checked after the socket closes: the pending request stays on the server-side
            // account.
            Assert.Contains(me.PlayerId, rival.FriendRequests);
        }

        /// <summary>
        /// One case per refusal code, with the target chosen from the code: the client's own id for
        /// 35, Pal's id for 36, and an id with no account for 37.
        /// </summary>
        [Theory]
        [InlineData(35)] // to oneself
        [InlineData(36)] // to a friend
        [InlineData(37)] // to nobody
        public void FriendRequestIsRefused(int code)
        {
            Account me = SignIn("Me");
            Account pal = Other("Pal");
            // Both sides are made friends first so the 36 case has a friend to target.
            lock (_store.Lock) { me.Friends.Add(pal.PlayerId); pal.Friends.Add(me.PlayerId); }

            SocialServer.Instance.SendRequest(new FriendRequest(code == 35 ? me.PlayerId : code == 36 ? pal.PlayerId : "nobody"));
            Assert.Equal(code, Plain(Normal.FriendRequest).ErrorCode);
            // No case may leave a pending request on either account.
            Assert.Empty(me.FriendRequests.Concat(pal.FriendRequests));
        }

        [Fact]
        public void AcceptedRequestMakesFriendsOnBothSidesAndDeletingTellsTheOther()
        {
            Account me = SignIn("Me");
            Account pal = Other("Pal");
            using (RawSocial palClient = Online(pal))
            {
                SocialServer.Instance.SendRequest(new FriendRequest(pal.PlayerId));
                // Waiting for Pal to receive the request ensures it is pending on the server
                // before he accepts it.
                palClient.Next(Normal.ReceiveFriendRequest);
                // Pal accepts (17): push 33 adds him to my friends.
                palClient.Send(new AcceptFriendInviteRequest(me.PlayerId));
                // The accept reaches the client as a push, which adds Pal to
                // FriendsFromAuthentication.
                Until(() => FriendsState.FriendInList(Storage.Instance.FriendsState.FriendsFromAuthentication, pal.PlayerId));
                Assert.Contains(me.PlayerId, pal.Friends);

                // I delete him (18): push 34 to him.
                SocialServer.Instance.SendRequest(new RemoveFriendRequest(pal.PlayerId));
                // The removal push to Pal carries the remover's id under "p".
                Assert.Equal(me.PlayerId, (string)palClient.Next(Normal.ReceiveDeletedFriend)["p"]);
            }
            // The removal clears the friendship on both server-side accounts.
            Assert.Empty(me.Friends.Concat(pal.Friends));
        }

        [Fact]
        public void DeclinedAndClearedRequestsLeaveTheStore()
        {
            Account me = SignIn("Me");
            Account pal = Other("Pal"), bob = Other("Bob");
            // Both requests are sent from raw sockets, so the client learns of them only through
            // pushes.
            using (RawSocial palClient = Online(pal), bobClient = Online(bob))
            {
                palClient.Send(new FriendRequest(me.PlayerId));
                bobClient.Send(new FriendRequest(me.PlayerId));
                // Push 32 puts both on my request list.
                Until(() => Storage.Instance.FriendsState.FriendRequestsFromAuthentication.Count == 2);
            }
            // Declining Pal's request leaves only Bob's in the server's list.
            SocialServer.Instance.SendRequest(new RemoveFriendInviteRequest(pal.PlayerId));
            // Plain waits for the reply and takes it out of _replies; its content is not needed.
            Plain(Normal.RemoveFriendRequest);
            Assert.Equal(new[] { bob.PlayerId }, me.FriendRequests);

            // Clearing all requests needs no fields, so a bare Request with only the type is sent.
            SocialServer.Instance.SendRequest(new Request(Normal.RemoveAllFriendRequests));
            Plain(Normal.RemoveAllFriendRequests);
            Assert.Empty(me.FriendRequests);
            // Bob's request is gone after the clear, so accepting it must be refused with code 38.
            SocialServer.Instance.SendRequest(new AcceptFriendInviteRequest(bob.PlayerId));
            // The refusal is found in _replies by request type and code, and left there.
            Until(() => _replies.Any(r => r.RequestType == (int)Normal.AcceptFriendRequest && r.ErrorCode == 38));
        }

        // ---- clans ----

        [Fact]
        public void ClanScreenCreatesAClanOnlyWithANameAndItsPrice()
        {
            Account me = SignIn("Me");
            // Giving the player exactly the minimum clan level makes the screen offer joining and
            // creating a clan.
            lock (_store.Lock) me.Level = ClanPage.MinInviteClanLevel;
            // The reconnect makes the client read the new level.
            Reauthenticate();
            ClanPage screen = ClanScreen();
            Assert.True(screen.JoinClanGameObject.activeSelf);
            screen.ShowCreateClan();
            // Without the price it says so and sends nothing.
            screen.SendCreateClanMessage();
            // With no gems the screen shows the CANNOT AFFORD dialog; per the comment above,
            // nothing is sent.
            Assert.Contains(Object.FindObjectsOfType<ModalDialogue>(), d => d.headerText.text == "CANNOT AFFORD");
            // Gems are set to exactly the price so that paying leaves 0, which the final assert
            // checks on both sides.
            int price = Config.Instance.StoreConfig.CreateClan.GetPrice();
            lock (_store.Lock) me.Gems = price;
            Reauthenticate();
            // An empty name keeps the button off, and the server refuses it.
            Assert.False(screen.CreateClanButton.interactable);
            // The button is off with an empty name, yet the send is called directly so the
            // server's own refusal (86) can be checked.
            screen.SendCreateClanMessage();
            Assert.Equal(86, Reply<CreateClanResponse>().ErrorCode);

            screen.Name.text = "Racers";
            // Setting the text from code is followed by RefreshClanInputText, which is what turns
            // the button on here.
            screen.RefreshClanInputText();
            Assert.True(screen.CreateClanButton.interactable);
            screen.SendCreateClanMessage();
            // The create reply comes first, then the clan details reply, which switches the screen
            // to its clan view.
            Reply<CreateClanResponse>();
            Reply<GetClanDetailsResponse>();
            Assert.True(screen.NormalClanGameObject.activeSelf);
            Assert.Equal("Racers", screen.HeaderLabel.text);
            // The player bar built in the constructor shows the new clan name in its separate
            // ClanNameText.
            Assert.Equal("Racers", PlayerInfoHandler.Instance.ClanNameText.text);
            Assert.Equal(ClanRank.Leader, Storage.Instance.PlayerAccount.ClanRank);
            Assert.Equal(ClanRank.Leader, _store.Clans.Values.Single().Members[me.PlayerId]);
            // Both the server's gems and the client's hard currency go from the price down to 0.
            Assert.Equal((0, 0), (me.Gems, Storage.Instance.PlayerAccount.HardCurrency));
        }

        [Fact]
        public void OpenClanOnTheClanScreenIsInspectedAndJoined()
        {
            Account me = SignIn("Me");
            lock (_store.Lock) me.Level = ClanPage.MinInviteClanLevel;
            Reauthenticate();
            // The clan is seeded after the reconnect, so the client only learns of it from the
            // open clans list.
            Servers.Clan clan = ClanOf(Other("Boss"), "Racers");
            ClanPage screen = ClanScreen();
            // Entering the screen brings an open clans reply, which fills OpenClansList with one
            // row per clan.
            Reply<GetOpenClansResponse>();
            Transform row = screen.OpenClansList.GetChild(0);
            Assert.Equal("Racers", row.Find("CellClanNameText").GetComponent<Text>().text);

            // Tapping the row opens the inspect screen, built next by Screen<InspectClan>.
            row.GetComponent<Button>().onClick.Invoke();
            // A Text is added to the join button's object during setup, before the screen starts.
            var inspect = Screen<InspectClan>(s => s.JoinOpenClan.gameObject.AddComponent<Text>());
            Reply<GetClanInfoResponse>();
            Assert.True(inspect.HiddenGroup.activeSelf);
            Assert.Equal("us", inspect.LocalIcon.sprite.name);
            // Joining returns to the clan screen's normal view, and the server records the player
            // as a plain Member.
            inspect.JoinClan();
            Reply<JoinOpenClanResponse>();
            Assert.True(screen.NormalClanGameObject.activeSelf);
            Assert.Equal(ClanRank.Member, clan.Members[me.PlayerId]);
        }

        [Theory]
        [InlineData(115)] // can't afford
        [InlineData(84)]  // name taken
        [InlineData(119)] // already in a clan
        public void ClanCreationIsRefused(int code)
        {
            // Each case changes only what its code needs: money for all but 115, and membership of
            // the taken clan for 119.
            Account me = SignIn("Me");
            Servers.Clan taken = ClanOf(Other("Boss"), "Racers");
            lock (_store.Lock)
            {
                // Coins and gems are both set high so only the case without money (115) can fail
                // on price.
                if (code != 115) me.Coins = me.Gems = 100000;
                // For 119 the player joins the clan in the store only; the client is not
                // reconnected, so its ClanState stays null.
                if (code == 119) { taken.Members[me.PlayerId] = ClanRank.Member; me.ClanId = taken.Id; }
            }

            // The 115 case uses a free name ("Speed") so only the price can refuse it; the other
            // cases reuse the taken name.
            SocialServer.Instance.SendRequest(new CreateClanRequest(code == 115 ? "Speed" : "Racers", new Emblem(), true, null));
            Assert.Equal(code, Reply<CreateClanResponse>().ErrorCode);
            // A refused creation adds no clan, so the store still holds only the seeded one.
            Assert.Single(_store.Clans);
            Assert.Null(Storage.Instance.PlayerAccount.ClanState);
        }

        [Fact]
        public void InvitedPlayerAcceptsAndTheClanSeesHimJoin()
        {
            Account me = SignIn("Me");
            // The signed-in player leads the clan; the reconnect lets the client read that
            // membership.
            Servers.Clan clan = ClanOf(me, "Racers");
            Reauthenticate();
            Account pal = Other("Pal");
            using (RawSocial palClient = Online(pal))
            {
                // InviteToClan loads the claninvite scene, which the next line waits for.
                ClanScreen().InviteToClan();
                Until(() => SceneManager.GetSceneByName("claninvite").isLoaded);
                // A MobileKeyboardController is added to the globals before the invite screen
                // starts.
                _globals.AddComponent<MobileKeyboardController>();
                // The row prefab's Invite child gets an Image, and its PlusIcon child is built
                // under that same Invite object because "Invite" comes earlier in the list.
                var invite = Screen<InviteToClan>(s => s.ListElementPrefab = Prefab(new[] { typeof(FriendEntry) },
                    ("Name", typeof(Text)), ("Invite", typeof(Image)), ("Invite/PlusIcon", typeof(Image)), ("Portrait", typeof(Image))));
                // Prefab adds only one component per path, so the Invite button is added here
                // separately.
                invite.ListElementPrefab.transform.Find("Invite").gameObject.AddComponent<Button>();
                invite.TextField.text = "Pal#1000";
                invite.SearchForPlayer();
                Reply<PlayerSearchResponse>();
                // The first result row's button sends the clan invite for the player that was
                // found.
                invite.ListToAddTo.GetChild(0).GetComponentInChildren<Button>().onClick.Invoke();
                Reply<InviteToClanResponse>();
                // The push's "a" field is read as ClanInviteDetails and sent back whole in the
                // accept.
                var details = palClient.Next(Normal.GotInviteToClan)["a"].ToObject<ClanInviteDetails>();
                Assert.Equal(me.PlayerId, details.Player.PlayerId);
                palClient.Send(new AcceptClanRequest(details));
                // The accept reply carries its result code under "r", 0 meaning accepted.
                Assert.Equal(0, (int)palClient.Next(Normal.AcceptClan)["r"]);
            }
            // The join event (105) adds him to my clan.
            Until(() => Storage.Instance.PlayerAccount.GetClanFriend(pal.PlayerId) != null);
            // The server lists Pal as a plain Member.
            Assert.Equal(ClanRank.Member, clan.Members[pal.PlayerId]);
        }

        [Theory]
        [InlineData(96)] // the inviter is a plain member
        [InlineData(2)]  // the invited is below the clan level
        [InlineData(94)] // the invited is in a clan
        public void ClanInviteIsRefused(int code)
        {
            // The inviter is Boss, an Admin or (for 96) a Member of a clan led by Lead, and the
            // invited is the signed-in player.
            Account me = SignIn("Me");
            Account boss = Other("Boss");
            Servers.Clan clan = ClanOf(Other("Lead"), "Racers");
            lock (_store.Lock)
            {
                clan.Members[boss.PlayerId] = code == 96 ? ClanRank.Member : ClanRank.Admin;
                boss.ClanId = clan.Id;
                // Level 6 is given in every case except 2, where the player keeps the level from
                // sign-in.
                if (code != 2) me.Level = 6;
            }
            // For 94 the invited player leads another clan; ClanOf also sets his level to the
            // minimum clan level.
            if (code == 94) ClanOf(me, "Others");
            // The inviter is the raw player: the client answers code 2 with a dialog, whose prefab is not here.
            using (RawSocial bossClient = Online(boss))
            {
                bossClient.Send(new InviteToClanRequest(me.PlayerId));
                // Boss's reply carries the refusal code under "r".
                Assert.Equal(code, (int)bossClient.Next(Normal.InviteToClan)["r"]);
            }
            // No refused invite may be stored on the invited account.
            Assert.Empty(me.ClanInvites);
        }

        [Fact]
        public void MemberOfAnOpenClanIsPromotedThenKicked()
        {
            Account me = SignIn("Me");
            Account boss = Other("Boss");
            Servers.Clan clan = ClanOf(boss, "Racers");
            PlayerAccount player = Storage.Instance.PlayerAccount;
            using (RawSocial bossClient = Online(boss))
            {
                // The clan is open, so joining it directly needs no invite.
                SocialServer.Instance.SendRequest(new JoinOpenClanRequest(clan.Id));
                Reply<JoinOpenClanResponse>();
                Assert.Equal(clan.Id, player.ClanState.Id);
                // A member neither kicks the leader nor sets the message of the day.
                SocialServer.Instance.SendRequest(new KickPlayerFromClanRequest(boss.PlayerId));
                // A plain member kicking the leader is refused with 124.
                Assert.Equal(124, Reply<KickPlayerFromClanResponse>().ErrorCode);
                SocialServer.Instance.SendRequest(new SetClanMotdRequest("Mine"));
                // A plain member setting the message of the day is refused with 118.
                Assert.Equal(118, Reply<SetClanMotdResponse>().ErrorCode);

                // Boss's rank change reaches the client as a push, which updates the player's
                // ClanRank.
                bossClient.Send(new ChangeClanRankRequest(me.PlayerId, ClanRank.Lieutenant));
                Until(() => player.ClanRank == ClanRank.Lieutenant);
                bossClient.Send(new KickPlayerFromClanRequest(me.PlayerId));
                // Boss's kick clears the client's ClanState through a push.
                Until(() => player.ClanState == null);
            }
            // On the server the kicked account has no clan id and keeps a kicked message naming
            // the clan.
            Assert.Null(me.ClanId);
            Assert.Equal(clan.Id, me.KickedMessage.ClanState.Id);
        }

        /// <summary>
        /// Two cases: a clan that is not open, and an open clan that requires league 3.
        /// </summary>
        [Theory]
        [InlineData(false, null, 107)] // invite only
        [InlineData(true, 3, 125)]     // a league above the player's
        public void JoiningAClanIsRefused(bool open, int? league, int code)
        {
            SignIn("Me");
            Servers.Clan clan = ClanOf(Other("Boss"), "Racers", open, league);

            SocialServer.Instance.SendRequest(new JoinOpenClanRequest(clan.Id));
            Assert.Equal(code, Reply<JoinOpenClanResponse>().ErrorCode);
            // A refused join leaves the leader as the only member.
            Assert.Single(clan.Members);
        }

        [Fact]
        public void ClanHomeShowsTheClanAndItsMembersAndTheLeaderSetsMotdAndSettings()
        {
            Account me = SignIn("Me");
            Account pal = Other("Pal");
            // Pal is seeded as a plain Member of the clan the signed-in player leads.
            Servers.Clan clan = ClanOf(me, "Racers", member: pal);
            Reauthenticate();
            // The auth reply asks for the details of the player's clan.
            Reply<GetClanDetailsResponse>();
            ClanPage screen = ClanScreen();
            // The header shows the clan name and the open label reads OPEN CLAN for an open clan.
            Assert.Equal(("Racers", "OPEN CLAN"), (screen.HeaderLabel.text, screen.ClanOpenLabel.text));
            Assert.Equal("us", screen.LocalImage.sprite.name);
            // ClanNextMembersLoad is set to DateTime.MinValue before opening the members page,
            // which then sends the members request whose reply is read next.
            Storage.Instance.PlayerAccount.ClanNextMembersLoad = DateTime.MinValue;
            screen.ShowClanMembersPage();
            Reply<GetClanMembersResponse>();
            // The names are sorted before comparing because the order of the rows is not asserted.
            Assert.Equal(new[] { "Me", "Pal" }, screen.ClanMemberList.GetComponentsInChildren<ClanMemberElement>().Select(r => r.transform.Find("Text").GetComponent<Text>().text).OrderBy(n => n));
            // An expanded row shows the member's kills under KILLS.
            ClanMemberElement palRow = screen.ClanMemberList.GetComponentsInChildren<ClanMemberElement>().Single(r => r.ClanMemberData.PlayerId == pal.PlayerId);
            // Tapping Pal's row sends a leaderboard details request for him; its reply is read
            // next.
            palRow.GetComponent<Button>().onClick.Invoke();
            Reply<GetLeaderboardDetailsResponse>();
            // The stats are set directly with 7 kills so the colour-tagged KILLS text can be
            // matched.
            palRow.SetStats(new RankedPlayerDetails { Kills = 7, TwoVsTwoWins = 2 });
            Assert.Matches("KILLS:</color> <color=[^>]*>7</color>", palRow.Details.RightLabel.text);

            screen.Motd.text = "Race on";
            // OnChangedMotd sends the message typed into Motd; the client's ClanDetails and the
            // server clan both end with "Race on".
            screen.OnChangedMotd();
            Until(() => Storage.Instance.PlayerAccount.ClanDetails.Motd.Text == "Race on");
            Assert.Equal("Race on", clan.Motd);
            // The settings request closes the clan; the screen's label then switches to INVITE
            // ONLY.
            SocialServer.Instance.SendRequest(new SetClanSettingsRequest(false, null));
            Until(() => screen.ClanOpenLabel.text == "INVITE ONLY");
            Assert.False(clan.Open);
        }

        [Fact]
        public void LeaderPromotesDemotesAndKicksFromTheMemberList()
        {
            Account me = SignIn("Me");
            Account pal = Other("Pal");
            Servers.Clan clan = ClanOf(me, "Racers", member: pal);
            Reauthenticate();
            ClanPage screen = ClanScreen();
            // Row reads Pal's data from the member list on every call, so each Until sees the rank
            // after the latest push.
            ClanMember Row() => screen.ClanMemberList.GetComponentsInChildren<ClanMemberElement>().Select(r => r.ClanMemberData).Single(m => m.PlayerId == pal.PlayerId);
            Storage.Instance.PlayerAccount.ClanNextMembersLoad = DateTime.MinValue;
            screen.ShowClanMembersPage();
            Reply<GetClanMembersResponse>();

            // Promote takes Pal from Member to Lieutenant, and Demote takes him back to Member;
            // both ranks are checked on the server.
            screen.Promote(Row());
            Until(() => Row().Rank == ClanRank.Lieutenant);
            Assert.Equal(ClanRank.Lieutenant, clan.Members[pal.PlayerId]);
            screen.Demote(Row());
            Until(() => Row().Rank == ClanRank.Member);
            Assert.Equal(ClanRank.Member, clan.Members[pal.PlayerId]);
            screen.Kick(Row());
            // Kick only opens a confirm dialog headed "Kick Pal"; its yes button sends the kick.
            Object.FindObjectsOfType<ModalDialogue>().Single(d => d.headerText.text == "Kick Pal").yesButton.onClick.Invoke();
            Until(() => Storage.Instance.PlayerAccount.GetClanFriend(pal.PlayerId) == null);
            // Kicking clears Pal's clan id and leaves only the leader in the clan.
            Assert.Null(pal.ClanId);
            Assert.Single(clan.Members);
        }

        [Fact]
        public void LeaderHandsOverTheLeadAndBecomesAdmin()
        {
            Account me = SignIn("Me");
            Account pal = Other("Pal");
            Servers.Clan clan = ClanOf(me, "Racers", member: pal);
            Reauthenticate();

            // The leader cannot lower his own rank to Admin; the server answers 125.
            SocialServer.Instance.SendRequest(new ChangeClanRankRequest(me.PlayerId, ClanRank.Admin));
            Assert.Equal(125, Reply<ChangeClanRankResponse>().ErrorCode);
            // Naming Pal as Leader hands over the lead, and a push makes the former leader an
            // Admin on the client.
            SocialServer.Instance.SendRequest(new ChangeClanRankRequest(pal.PlayerId, ClanRank.Leader));
            Reply<ChangeClanRankResponse>();
            Until(() => Storage.Instance.PlayerAccount.ClanRank == ClanRank.Admin);
            Assert.Equal(ClanRank.Leader, clan.Members[pal.PlayerId]);
        }

        [Fact]
        public void ClanChatReachesTheMembersAndTheLeaderLeavesLast()
        {
            Account me = SignIn("Me");
            Account pal = Other("Pal");
            Servers.Clan clan = ClanOf(me, "Racers", member: pal);
            Reauthenticate();
            using (RawSocial palClient = Online(pal))
            {
                SocialServer.Instance.SendRequest(new SendClanChatRequest("gg"));
                // Pal's push holds the sender's id, name and text as an array under "a" then "a".
                Assert.Equal(new[] { me.PlayerId, "Me", "gg" }, palClient.Next(Normal.GotClanMessage)["a"]["a"].ToObject<string[]>());
                SocialServer.Instance.SendRequest(new Request(Normal.LeaveClan));
                // The leader may not leave while Pal is still in the clan; the server answers 90.
                Assert.Equal(90, Reply<LeaveClanResponse>().ErrorCode);
                palClient.Send(new Request(Normal.LeaveClan));
                // Pal leaves from his raw socket, and his reply is read before the socket closes.
                palClient.Next(Normal.LeaveClan);
            }
            // The leave event (105) takes him off my clan; then I may leave.
            Until(() => Storage.Instance.PlayerAccount.GetClanFriend(pal.PlayerId) == null);
            // With Pal gone the leader is the last member, so leaving works and the server deletes
            // the clan.
            SocialServer.Instance.SendRequest(new Request(Normal.LeaveClan));
            Reply<LeaveClanResponse>();
            Assert.Null(Storage.Instance.PlayerAccount.ClanState);
            Assert.Empty(_store.Clans);
        }

        // ---- reports and leaderboards ----

        [Fact]
        public void ReportsCountDownAndThenAreRefused()
        {
            SignIn("Me");
            Account rival = Other("Rival");
            SocialServer.Instance.SendRequest(new Request(Normal.GetRemainingReports));
            // The server reports how many reports remain before any have been sent.
            int left = Reply<RequestRemainingReportsResponse>().CurrentReportStatus.RemainingReports.Value;

            // The loop sends left + 1 reports: with left = 3, reports 0, 1 and 2 return 0 and the
            // fourth returns 66.
            for (int i = 0; i <= left; i++)
            {
                SocialServer.Instance.SendRequest(new ReportPlayerRequest(rival.PlayerId, 0, ReportReasons.OffensiveLanguage, GameMode.QuickPlay));
                Assert.Equal(i < left ? 0 : 66, Plain(Normal.ReportPlayer).ErrorCode);
            }
            SocialServer.Instance.SendRequest(new Request(Normal.GetRemainingReports));
            ReportStatus status = Reply<RequestRemainingReportsResponse>().CurrentReportStatus;
            Assert.Equal(0, status.RemainingReports);
            // Once none remain, the status has a positive time until the next report unlocks.
            Assert.True(status.TimeToNextUnlock > 0);
        }

        [Fact]
        public void LeaderboardsRankByRatingWithinTheirCircle()
        {
            Account me = SignIn("Me");
            Account top = Other("Top"), pal = Other("Pal");
            lock (_store.Lock)
            {
                (top.Rating, me.Rating, pal.Rating) = (900, 500, 300);
                (top.Country, me.Country, pal.Country) = (578, 752, 752);
                // Ratings are 900, 500 and 300 for Top, the player and Pal; the player and Pal
                // share one country value and Top has another.
                me.Friends.Add(pal.PlayerId);
                pal.Friends.Add(me.PlayerId);
            }
            SocialServer.Instance.SendRequest(new GetGlobalLeaderboardRequest());
            // The global board lists all three by rating, highest first.
            Assert.Equal(new[] { top.PlayerId, me.PlayerId, pal.PlayerId }, Reply<GetGlobalLeaderboardResponse>().List.Select(p => p.PlayerId));
            // After the global reply the client's league reset timer has time left.
            Assert.True(Storage.Instance.LeagueResetTimer.GetSecondsRemaining() > 0);
            SocialServer.Instance.SendRequest(new GetLocalLeaderboardRequest());
            // The local board keeps only the player's country, so Top drops out.
            Assert.Equal(new[] { me.PlayerId, pal.PlayerId }, Reply<GetLocalLeaderboardResponse>().List.Select(p => p.PlayerId));
            SocialServer.Instance.SendRequest(new GetFriendLeaderboardRequest());
            // The friends board holds the player and his one friend, Pal.
            Assert.Equal(new[] { me.PlayerId, pal.PlayerId }, Reply<GetFriendLeaderboardResponse>().List.Select(p => p.PlayerId));

            SocialServer.Instance.SendRequest(new GetLeaderboardDetailsRequest(top.PlayerId));
            // The details reply for Top carries his stored rating of 900.
            Assert.Equal(900, Reply<GetLeaderboardDetailsResponse>().Player.Rating);

            // The screen flags the player's country.
            Reauthenticate();
            // The radio button images are the first three and the first two Images found under the
            // screen.
            var board = Screen<Leaderboard>(l => (l.PlayersRadioButtonImages, l.ClansRadioButtonImages) = (l.gameObject.GetComponentsInChildren<Image>(true)[..3], l.gameObject.GetComponentsInChildren<Image>(true)[..2]));
            board.OnEnterScene();
            // The local leaderboard flag's sprite name comes from the player's country after the
            // reconnect.
            Assert.Equal("se", board.LocalLeaderboardsFlag.sprite.name);
        }

        // ---- progress ----

        [Fact]
        public void AchievedChallengeIsClaimedOnceAndATossedOneWaitsForTheNextUnlock()
        {
            Account me = SignIn("Me");
            DailyChallenge first;
            // As the game results record it.
            lock (_store.Lock) (first = me.Challenges[1]).Achieved = true;
            // The reward for the challenge in slot 1 is read from the award config by its id.
            int reward = Config.Instance.AwardConfig.GetDailyChallengeData(first.Id).rewardAmount;
            PlayerAccount player = Storage.Instance.PlayerAccount;

            SocialServer.Instance.SendRequest(new ClaimDailyChallengeRequest(1));
            Reply<ClaimDailyChallengeResponse>();
            // The sum of both currencies is checked, so the assert holds whichever of them pays
            // the reward.
            Assert.Equal(reward, player.SoftCurrency + player.HardCurrency);
            SocialServer.Instance.SendRequest(new ClaimDailyChallengeRequest(1));
            // A second claim of the same slot is refused with 45.
            Assert.Equal(45, Reply<ClaimDailyChallengeResponse>().ErrorCode);

            // Tossing slot 2 marks it claimed on the client without paying, so the currency sum is
            // unchanged.
            SocialServer.Instance.SendRequest(new TossDailyChallengeRequest(2));
            Reply<TossDailyChallengeResponse>();
            Assert.True(Storage.Instance.DailyChallengeState.DailyChallenges[2].IsClaimed());
            Assert.Equal(reward, player.SoftCurrency + player.HardCurrency);
            // When the unlock timer has run out, the cell asks again and gets new ones.
            lock (_store.Lock) me.ChallengeUnlockAt = DateTime.UtcNow;
            // With the unlock time at now, asking again brings a fresh set of challenges, none of
            // them claimed.
            SocialServer.Instance.SendRequest(new GetDailyChallengesRequest());
            Reply<GetDailyChallengesResponse>();
            Assert.DoesNotContain(Storage.Instance.DailyChallengeState.DailyChallenges.Values, c => c.IsClaimed());
        }

        [Fact]
        public void LoginStreakGrowsPastTheLastDayAndPaysOncePerDay()
        {
            Account me = SignIn("Me");
            // The streak is at day 7 and was last claimed yesterday.
            lock (_store.Lock) (me.LoginDay, me.LoginClaimedDay) = (7, DateTime.UtcNow.Date.AddDays(-1));
            // Reconnecting does not move the streak on.
            Reauthenticate();
            Reauthenticate();
            PlayerAccount player = Storage.Instance.PlayerAccount;
            // Two reconnects still leave the count at 8, one past the stored day 7.
            Assert.Equal(8, player.ConsecutiveLoginCount);

            // The reward expected at count 8 is the config entry at index DailyLogin.NumberOfDays.
            ConsecutiveChallengeConfig last = Config.Instance.AwardConfig.ConsecutiveLoginConfigs[DailyLogin.NumberOfDays];
            SocialServer.Instance.SendRequest(new ClaimConsecutiveLoginRequest(player.ConsecutiveLoginCount, false));
            Reply<ClaimConsecutiveLoginResponse>();
            // After claiming, the soft currency and spins equal that entry's rewards.
            Assert.Equal((last.SoftCurrencyReward, last.SpinReward), (player.SoftCurrency, player.Spins));
            SocialServer.Instance.SendRequest(new ClaimConsecutiveLoginRequest(player.ConsecutiveLoginCount, false));
            // A second claim on the same day is refused with 79, and the server records 8 as the
            // top streak.
            Assert.Equal(79, Reply<ClaimConsecutiveLoginResponse>().ErrorCode);
            Assert.Equal(8, me.TopLoginDay);

            // Two days later the main menu, refreshing the claimed streak, counts the missed day and unlocks the next one ahead.
            DateTime reset = DateTime.UtcNow.AddDays(-2).AddHours(-1);
            // The next unlock is set to two days and one hour ago.
            player.NextConsecutiveLoginUnlockAt = reset;
            var menuObject = new GameObject("mainMenu");
            // The object is made inactive before MainMenu is added, so Unity runs none of its
            // Awake or Start; only RefreshConsecutiveLogin runs.
            menuObject.SetActive(false);
            menuObject.AddComponent<MainMenu>().RefreshConsecutiveLogin();
            // The count drops to 0 and the next unlock moves to reset plus three days, which is
            // about 23 hours from now.
            Assert.Equal((0, reset.AddDays(3)), (player.ConsecutiveLoginCount, player.NextConsecutiveLoginUnlockAt));
        }

        [Fact]
        public void ReachedAchievementIsClaimedOnceAndItsIconComesWithTheNextAuth()
        {
            Account me = SignIn("Me");
            SocialServer.Instance.SendRequest(new GetAchievementsRequest());
            Reply<GetAchievementsResponse>();
            // Achievement 1 starts at tier 0 on the client; the store then raises it to tier 2.
            Assert.Equal(0, Storage.Instance.AchievementState.GetAchievement(1).Tier);
            lock (_store.Lock) me.Achievements[1].Tier = 2;

            SocialServer.Instance.SendRequest(new ClaimAchievementRequest(1));
            Reply<ClaimAchievementResponse>();
            // Claiming records tier 2 as claimed on the client.
            Assert.Equal(2, Storage.Instance.AchievementState.GetAchievement(1).Claimed);
            SocialServer.Instance.SendRequest(new ClaimAchievementRequest(1));
            // A second claim of the same tiers is refused with 64.
            Assert.Equal(64, Reply<ClaimAchievementResponse>().ErrorCode);

            Reauthenticate();
            // After the reconnect, the icon from achievement 1's step 1 is among the unlocked
            // icons.
            int icon = Config.Instance.AwardConfig.GetAchievement(1).GetStep(1).PlayerIcon;
            Assert.Contains(icon, Config.Instance.IconConfig.GetPlayerIconList(false, true));
        }

        [Fact]
        public void IconsUnlockByLevelPrestigeItemAndAchievementThenOneIsChosen()
        {
            Account me = SignIn("Me");
            PlayerIconConfiguration icons = Config.Instance.IconConfig;
            // Right after sign-in only icon 1 is unlocked.
            Assert.Equal(new[] { 1 }, icons.GetPlayerIconList(false, true));
            // Level 5, prestige 1 and item 1003 are given together.
            lock (_store.Lock) { (me.Level, me.Prestige) = (5, 1); me.Items.Add(1003); }
            Reauthenticate();
            // After the reconnect the unlocked icons are 1, 2, 3 and 5.
            Assert.Equal(new[] { 1, 2, 3, 5 }, icons.GetPlayerIconList(false, true));
            // Push 46: an achievement step (counted from 1) that awards an icon.
            _server.Push(me.PlayerId, new JObject { ["m"] = (int)Normal.GotAchievement, ["i"] = 1, ["t"] = 1, ["s"] = 2 });
            // The pushed achievement step unlocks one more icon, making five.
            Until(() => icons.GetPlayerIconList(false, true).Count == 5);

            // Icon 4 is chosen, and the server stores it on the account.
            SocialServer.Instance.SendRequest(new SetPlayerIconRequest(4));
            Reply<SetPlayerIconResponse>();
            Assert.Equal(4, me.Icon);
        }

        [Fact]
        public void PrestigeNeedsTheTopLevelAndStartsItOver()
        {
            Account me = SignIn("Me");
            SocialServer.Instance.SendRequest(new PrestigeUpRequest());
            // Below the top level, prestige is refused with a non-zero code.
            Assert.NotEqual(0, Reply<PrestigeUpResponse>().ErrorCode);
            // Setting MaxLevel and reconnecting makes the client see the top level.
            lock (_store.Lock) me.Level = Config.Instance.AwardConfig.MaxLevel;
            Reauthenticate();
            Assert.True(Storage.Instance.PlayerAccount.IsMaxLevel());

            SocialServer.Instance.SendRequest(new PrestigeUpRequest());
            Reply<PrestigeUpResponse>();
            // Prestige raises prestige to 1 and sets the level back to 1, on the client and on the
            // server.
            Assert.Equal((1, 1), (Storage.Instance.PlayerAccount.Prestige, Storage.Instance.PlayerAccount.GetLevel()));
            Assert.Equal((1, 1), (me.Prestige, me.Level));
        }

        // ---- helpers ----

        /// <summary>Another player in the store, with one outfit.</summary>
        Account Other(string name, int code = 1000)
        {
            // The id and token join the name and code: Other("Rival", 1001) gives "Rival1001" and
            // "token-Rival1001", at level 6.
            var a = new Account { PlayerId = name + code, AuthToken = "token-" + name + code, Username = name, UsernameCode = code, Level = 6 };
            // One empty outfit entry is added to the parts and powerups lists.
            a.OutfitParts.Add(new List<int>());
            a.OutfitPowerups.Add(new List<int>());
            // Stored by id, so a later account with the same id replaces this one.
            lock (_store.Lock) _store.Accounts[a.PlayerId] = a;
            return a;
        }

        /// <summary>
        /// Builds a clan led by leader, optionally with one plain member, and writes leader and
        /// member clan ids on their accounts in the same lock.
        /// </summary>
        Servers.Clan ClanOf(Account leader, string name, bool open = true, int? league = null, Account member = null)
        {
            // The id is "clan-" plus the name and the tag is its first three characters, so the
            // name needs at least three characters.
            var clan = new Servers.Clan { Id = "clan-" + name, Name = name, Tag = name.Substring(0, 3), Emblem = new Emblem(), Open = open, LeagueRequired = league };
            lock (_store.Lock)
            {
                clan.Members[leader.PlayerId] = ClanRank.Leader;
                (leader.ClanId, leader.Level) = (clan.Id, ClanPage.MinInviteClanLevel);
                // The optional member joins as a plain Member.
                if (member != null) (clan.Members[member.PlayerId], member.ClanId) = (ClanRank.Member, clan.Id);
                // Stored by id, so a second clan with the same name replaces the first.
                _store.Clans[clan.Id] = clan;
            }
            return clan;
        }

        /// <summary>A screen as its scene holds it (its parts filled, an avatar under Avatar), set up further as given, then started.</summary>
        T Screen<T>(Action<T> setUp = null) where T : BaseScene
        {
            // The root starts inactive so Unity does not run Awake or Start on the screen until
            // its fields and setUp are in place.
            var root = new GameObject(typeof(T).Name);
            root.SetActive(false);
            root.transform.SetParent(_globals.transform);
            T screen = Fill(root.AddComponent<T>());
            // Screens with a GameObject field named Avatar get a Spine child with a
            // SpineSetupController under it.
            if (typeof(T).GetField("Avatar")?.GetValue(screen) is GameObject avatar)
                new GameObject("Spine", typeof(SpineSetupController)).transform.SetParent(avatar.transform, false);
            setUp?.Invoke(screen);
            root.SetActive(true);
            // One frame after activation lets the screen's start-up code run before it is
            // returned.
            UnityHost.RunFrame();
            return screen;
        }

        /// <summary>The clan screen with its row prefabs and top-members panel, started and entered.</summary>
        ClanPage ClanScreen()
        {
            // The row prefabs, details prefab, top-members Content child and the Text on the
            // challenge time label are all set before the screen starts.
            ClanPage screen = Screen<ClanPage>(s =>
            {
                s.ClanMemberPrefab = Prefab(new[] { typeof(Button), typeof(ClanMemberElement) }, ("PositionText", typeof(Text)), ("Text", typeof(Text)));
                s.OpenClanPrefab = Prefab(new[] { typeof(Button) }, ("CellClanNameText", typeof(Text)), ("CellClanMemberText", typeof(Text)),
                    ("CellClanEmblem/LeagueBadge", typeof(ClanEmblem)), ("CellClanMemberIcon/Text", typeof(Text)), ("CellRatingText", typeof(Text)));
                s.DetailsPrefab = Prefab(new[] { typeof(RankedClanDetails) });
                new GameObject("Content", typeof(RectTransform)).transform.SetParent(s.TopMembersFrontPage, false);
                s.ChallengeTimeLeftLabel.gameObject.AddComponent<Text>();
            });
            // OnEnterScene runs after start, as entering the page does in the game.
            screen.OnEnterScene();
            return screen;
        }

        /// <summary>A prefab: its root's components, and at each path a child with its component, all filled.</summary>
        static GameObject Prefab(Type[] root, params (string Path, Type Part)[] children)
        {
            // Kept out of the scene, as an asset is, under an inactive holder.
            var holder = new GameObject("Prefabs");
            // The holder stays inactive, so prefabs under it never run their own behaviours.
            holder.SetActive(false);
            // Every prefab root gets a RectTransform ahead of the listed components.
            var prefab = new GameObject("Prefab", root.Prepend(typeof(RectTransform)).ToArray());
            prefab.transform.SetParent(holder.transform, false);
            foreach ((string path, Type part) in children)
            {
                Transform parent = prefab.transform;
                // A path's middle parts reuse an existing child or make a bare one, so "Invite"
                // listed before "Invite/PlusIcon" puts PlusIcon under the Invite that has the
                // Image.
                foreach (string name in path.Split('/').SkipLast(1))
                    parent = parent.Find(name) ?? Child(parent, name, typeof(RectTransform));
                Child(parent, path.Split('/').Last(), part);
            }
            // Only behaviours whose namespace starts with the game's own prefix get their fields
            // filled.
            foreach (MonoBehaviour c in prefab.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Namespace.StartsWith("com.syvefen")))
                Fill(c);
            return prefab;
        }

        /// <summary>
        /// Makes a named RectTransform child under parent and adds the given component to it.
        /// </summary>
        static Transform Child(Transform parent, string name, Type part)
        {
            var child = new GameObject(name, typeof(RectTransform)).transform;
            child.SetParent(parent, false);
            child.gameObject.AddComponent(part);
            return child;
        }

        RawSocial Online(Account account)
        {
            // Opens a raw socket that signs in as the given account, so that player shows as
            // online.
            return new RawSocial(_settings, account);
        }

        void Reauthenticate()
        {
            // Disconnect then Connect forces a new auth, and its reply is read so the new state is
            // loaded when this returns.
            SocialServer.Instance.Disconnect();
            SocialServer.Instance.Connect();
            Reply<AuthenticationResponse>();
        }

        /// <summary>A reply the client reads as the plain Response class.</summary>
        Response Plain(Normal code)
        {
            // Waits until a reply of exactly the Response type arrives for this request type, then
            // takes it out of _replies so a later call does not read it again.
            Response reply = null;
            Until(() => (reply = _replies.FirstOrDefault(r => r.GetType() == typeof(Response) && r.RequestType == (int)code)) != null);
            _replies.Remove(reply);
            return reply;
        }

        /// <summary>The main menu's player bar (no scene here): only what its Refresh draws into.</summary>
        void PlayerBar()
        {
            // The bar starts inactive so Unity does not run the handler's start-up code before its
            // fields are set.
            var bar = new GameObject("PlayerInfo");
            bar.SetActive(false);
            bar.transform.SetParent(_globals.transform);
            var info = bar.AddComponent<PlayerInfoHandler>();
            info.SpriteMapper = ScriptableObject.CreateInstance<SpriteMapper>();
            // The icon lists each hold one null sprite, and prestige text colours hold one white,
            // as the lists the bar's Refresh draws from.
            info.SpriteMapper.PlayerIcons = info.SpriteMapper.PrestigeIcons = info.SpriteMapper.LeagueIcons = new List<Sprite> { null };
            info.SpriteMapper.PrestigeTextColors = new List<Color> { Color.white };
            // Name, rating and level share one Text, while ClanNameText gets its own object so the
            // clan name can be checked on its own.
            info.NameText = info.RatingText = info.LevelText = bar.AddComponent<Text>();
            info.ClanNameText = new GameObject("ClanName").AddComponent<Text>();
            info.ClanNameText.transform.SetParent(bar.transform);
            // All of the bar's images share one Image component on the bar.
            info.PlayerIcon = info.Prestige = info.RatingBar = info.XpBar = info.LeagueIcon = info.LeagueNumeralIcon = bar.AddComponent<Image>();
            info.MaxLevelFlashPrestige = bar;
            // Installing it as the static Instance lets clan and prestige replies update this bar;
            // Dispose sets it back to null.
            PlayerInfoHandler.Instance = info;
        }
    }
}
