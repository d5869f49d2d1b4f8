// Stand-in for the game's social server: the replies to the client's socket requests (shop, progress,
// friends, gifts, clans, arena, leaderboards), each computed from the request, the store and the bundled config.
using System;
using System.Collections.Generic;
using System.Linq;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.arena;
using com.syvefen.fra.network.message.challenge;
using com.syvefen.fra.network.message.clan;
using com.syvefen.fra.network.message.friends;
using com.syvefen.fra.network.message.ranking;
using Newtonsoft.Json.Linq;
using Normal = com.syvefen.fra.network.entrypoint.FraRequestTypes.Normal;
using Currency = com.syvefen.fra.config.Product.ECurrency;

namespace Servers
{
    public partial class EntryPointServer
    {
        // Server rules that the bundled config leaves to the server.
        const int BoostSeconds = 3600;
        const int ClanMaxMembers = 30;
        const int ArenaXpPerWin = 25;
        static readonly int[] WheelCoins = { 50, 100, 150, 200, 300, 500 };
        static readonly int[] WheelMultipliers = { 1, 1, 2, 3 };
        static readonly int[] WheelXp = { 10, 25, 50, 100 };

        Dictionary<int, Func<Connection, JObject, object>> NormalHandlers()
        {
            var h = new Dictionary<Normal, Func<Account, JObject, object>>
            {
                { Normal.RequestGame, RequestGame },
                { Normal.PurchaseItem, PurchaseItem },
                { Normal.Heartbeat, (a, j) => new HeartbeatResponse() },
                { Normal.RequestPartyServer, (a, j) => new GetPartyServerResponse { serverAddress = _settings.Host } },
                { Normal.InviteFriendToParty, InviteToParty },
                { Normal.SmackTalk, SmackTalk },
                { Normal.UpdatePushSettings, (a, j) => { a.PushSettings = j; return new JObject(); } },
                { Normal.SetRatedAppState, (a, j) => { a.RatedApp = (int)j["a"]; return null; } },
                { Normal.SetNewsTimestamp, (a, j) => { a.NewsSeen = DateTime.UtcNow; return new JObject(); } },
                { Normal.SetPlayerState, SetPlayerState },
                // friends
                { Normal.FriendRequest, AskFriend },
                { Normal.AcceptFriendRequest, AcceptFriend },
                { Normal.RemoveFriend, RemoveFriend },
                { Normal.RemoveFriendRequest, (a, j) => { a.FriendRequests.Remove((string)j["p"]); return new JObject(); } },
                { Normal.RemoveAllFriendRequests, (a, j) => { a.FriendRequests.Clear(); return new JObject(); } },
                { Normal.PlayerSearch, PlayerSearch },
                { Normal.ReportPlayer, ReportPlayer },
                { Normal.GetRemainingReports, (a, j) => new RequestRemainingReportsResponse
                    { CurrentReportStatus = new ReportStatus { RemainingReports = a.ReportsLeft, TimeToNextUnlock = SecondsUntil(a.ReportsRefillAt) } } },
                // gifts and crates
                { Normal.PurchaseGift, PurchaseGift },
                { Normal.SendGift, SendGift },
                { Normal.ClaimGift, ClaimGift },
                { Normal.PurchaseCrate, PurchaseCrate },
                { Normal.ClaimCrate, ClaimCrate },
                { Normal.GetCrateStatus, CrateStatus },
                // outfits and looks
                { Normal.CreateOutfit, CreateOutfit },
                { Normal.ChangeOutfit, ChangeOutfit },
                { Normal.ChooseOutfit, ChooseOutfit },
                { Normal.ToggleRandomOutfit, (a, j) => { a.RandomOutfit = (bool)j["a"]; return new JObject(); } },
                { Normal.SetPlayerIcon, SetPlayerIcon },
                { Normal.ChangeUsername, ChangeUsername },
                // progress and rewards
                // Asked for again when the unlock timer runs out, which brings the new challenges.
                { Normal.RequestDailyChallenges, (a, j) => { FillChallenges(a); return new GetDailyChallengesResponse
                    { DailyChallenges = ChallengesOf(a), SecondsToNextDailyChallengeUnlock = SecondsUntil(a.ChallengeUnlockAt) }; } },
                { Normal.ClaimDailyChallenge, ClaimDailyChallenge },
                { Normal.TossDailyChallenge, TossDailyChallenge },
                { Normal.ClaimDailyReward, ClaimDailyReward },
                { Normal.ClaimConsecutiveLogin, ClaimConsecutiveLogin },
                { Normal.ClaimXpBonusVideo, ClaimXpBonusVideo },
                { Normal.UseSpin, (a, j) => Spin(a, false) },
                { Normal.UseClanSpin, (a, j) => Spin(a, true) },
                { Normal.ClaimEarnCoins, ClaimEarnCoins },
                { Normal.GetEarnCoinsStatus, (a, j) => new GetEarnCurrencyStatusResponse { CurrentlyClaimedIds = new List<int>(a.EarnClaimed) } },
                { Normal.RequestAchievements, (a, j) => new GetAchievementsResponse { Achievements = AchievementsOf(a) } },
                { Normal.ClaimAchievements, ClaimAchievement },
                { Normal.PrestigeUp, PrestigeUp },
                { Normal.NewOnboardingState, (a, j) => { a.OnboardingState = (bool)j["b"] ? (int?)null : (int)j["a"]; return new NewOnboardingStateResponse(); } },
                { Normal.ClaimOnboardingChallenge, ClaimOnboardingChallenge },
                { Normal.GetBestLevelTimes, (a, j) => new GetLevelBestTimesResponse { BestTimes = new Dictionary<int, long>(a.BestTimes) } },
                { Normal.PurchaseClanXpBoost, (a, j) => Boost(a, 11003, true) },
                { Normal.PurchasePotionXpBoost, (a, j) => Boost(a, 11004, false) },
                // arena
                { Normal.PayForArenaRun, PayForArenaRun },
                { Normal.ClaimArenaRun, ClaimArenaRun },
                // leaderboards
                { Normal.GetGlobalLeaderboard, (a, j) => new GetGlobalLeaderboardResponse
                    { List = Ranked(_store.Accounts.Values), DefaultSelection = DetailsOf(a), SecondsUntilLeagueReset = SecondsUntil(NextWeek()) } },
                { Normal.GetLocalLeaderboard, (a, j) => new GetLocalLeaderboardResponse
                    { List = Ranked(_store.Accounts.Values.Where(o => o.Country == a.Country)), DefaultSelection = DetailsOf(a), Country = a.Country.ToString() } },
                { Normal.GetFriendLeaderboard, (a, j) => new GetFriendLeaderboardResponse
                    {
                        List = Ranked(a.Friends.Select(_store.Find).Where(o => o != null).Append(a)), DefaultSelection = DetailsOf(a),
                        SecondsUntilLeagueReset = SecondsUntil(NextWeek())
                    } },
                { Normal.GetLeaderboardDetails, (a, j) => _store.Find((string)j["p"]) is Account o ? new GetLeaderboardDetailsResponse { Player = DetailsOf(o) } : (object)Error(1) },
                // clans
                { Normal.CreateClan, CreateClan },
                { Normal.LeaveClan, LeaveClan },
                { Normal.InviteToClan, InviteToClan },
                { Normal.AcceptClan, (a, j) => JoinClan(a, (string)j["a"]?["c"], true) },
                { Normal.JoinOpenClan, (a, j) => JoinClan(a, (string)j["a"], false) },
                { Normal.RemoveClanInvite, (a, j) => { a.ClanInvites.Remove((string)j["a"]?["c"]); return new RemoveClanInviteResponse(); } },
                { Normal.RemoveAllClanInvites, (a, j) => { a.ClanInvites.Clear(); return new JObject(); } },
                { Normal.SendClanChat, ClanChat },
                { Normal.GetClanDetails, (a, j) => InClan(a, 101, c => new GetClanDetailsResponse { Details = ClanDetailsOf(c, a) }) },
                { Normal.GetClanMessageBacklog, (a, j) => InClan(a, 102, c => new GetChatBacklogResponse { Backlog = new List<ClanMessage>(c.Messages) }) },
                { Normal.GetClanMembers, (a, j) => InClan(a, 116, c => new GetClanMembersResponse { ClanMembers = c.Members.Select(m => MemberOf(m.Key, m.Value)).ToList() }) },
                { Normal.GetOpenClans, (a, j) => new GetOpenClansResponse
                    { OpenClans = _store.Clans.Values.Where(c => c.Open && c.Members.Count < ClanMaxMembers).Select(OpenClanOf).ToList() } },
                { Normal.ChangeClanRank, ChangeClanRank },
                { Normal.KickPlayerFromClan, Kick },
                { Normal.SetClanMotd, (a, j) => ClanAdmin(a, c => { c.Motd = (string)j["a"] ?? ""; ClanEventTo(c, ClanEvent.Motd, c.Motd, a.Username); }, 117, 118) },
                { Normal.SetClanSettings, (a, j) => ClanAdmin(a, c =>
                    {
                        c.Open = (bool)j["a"];
                        c.LeagueRequired = (int?)j["b"];
                        ClanEventTo(c, ClanEvent.ChangeState, c.Open.ToString().ToLowerInvariant());
                    }) },
                { Normal.ClearClanKickState, (a, j) => { a.KickedMessage = null; return null; } },
                { Normal.GetClanInfo, (a, j) => _store.FindClan((string)j["a"]) is Clan c ? new GetClanInfoResponse { ClanInfo = ClanInfoOf(c) } : (object)Error(105) },
                { Normal.GetClanLeaderboardDetails, (a, j) =>
                    _store.FindClan((string)j["a"]) is Clan c ? new GetClanLeaderboardDetailsResponse { Details = ClanBoardOf(c) } : (object)Error(113) },
                { Normal.GetGlobalClanLeaderboard, (a, j) => new GetClanGlobalLeaderboardsResponse
                    { List = ClanRanking(), Default = ClanBoardOf(_store.FindClan(a.ClanId) ?? TopClan()) } },
                { Normal.GetLocalClanLeaderboard, (a, j) => new GetClanLocalLeaderboardsResponse
                    { List = ClanRanking(), Default = ClanBoardOf(_store.FindClan(a.ClanId) ?? TopClan()) } },
            };
            var table = h.ToDictionary(e => (int)e.Key, e => (Func<Connection, JObject, object>)((c, j) => e.Value(c.Account, j)));
            table[(int)Normal.Autentication] = Authenticate;
            return table;
        }

        // ---- money ----

        int Balance(Account a, Currency currency)
        {
            return currency == Currency.GEMS ? a.Gems : a.Coins;
        }

        void Add(Account a, Currency currency, int amount)
        {
            if (currency == Currency.GEMS) a.Gems += amount; else a.Coins += amount;
        }

        /// <summary>
        /// Takes the price from the stored balance, or the coin and gem split the client sent (every coin it
        /// has plus gems for the rest, at the store's gem ratio). Returns 0, or 61/24 for too few coins/gems.
        /// </summary>
        int Charge(Account a, int price, Currency currency, int? coins, int? gems, Dictionary<Currency, int> spent)
        {
            int c = currency == Currency.COINS ? price : 0, g = currency == Currency.GEMS ? price : 0;
            if (currency == Currency.COINS && (coins.HasValue || gems.HasValue))
            {
                c = Math.Min(coins ?? 0, price);
                g = gems ?? 0;
                if (c + g * _shop.GemRatio < price) return 61;
            }
            if (c > a.Coins) return 61;
            if (g > a.Gems) return 24;
            a.Coins -= c;
            a.Gems -= g;
            if (c > 0) spent[Currency.COINS] = c;
            if (g > 0) spent[Currency.GEMS] = g;
            return 0;
        }

        static Dictionary<Currency, int> Wallet(Account a)
        {
            return new Dictionary<Currency, int> { { Currency.COINS, a.Coins }, { Currency.GEMS, a.Gems } };
        }

        static bool Unlocked(Account a, Product p)
        {
            return a.Prestige != p.GetPrestige() ? a.Prestige > p.GetPrestige() : a.Level >= p.GetLvl();
        }

        object PurchaseItem(Account a, JObject j)
        {
            var q = Read<PurchaseItemRequest>(j);
            ShopProduct p = _shop.GetProduct(q.ItemToBuy) ?? _shop.GetOutfitSlot(q.ItemToBuy);
            if (p == null || p.IsHidden() || p.IsCrate() || _shop.boosts.ContainsKey(p.ItemId)) return Error(1);
            if (a.Items.Contains(p.ItemId)) return Error(25);
            if (!Unlocked(a, p) || (p.GetAvatarID() != 0 && !a.Items.Contains(p.GetAvatarID()))) return Error(73);
            var spent = new Dictionary<Currency, int>();
            int error = Charge(a, p.GetPrice(), p.GetCurrency(), q.coins, q.gems, spent);
            if (error != 0) return Error(error);
            a.Items.Add(p.ItemId);
            // A new outfit slot comes with an outfit: the default looks and the last outfit's power-ups.
            if (_shop.outfitSlots.ContainsKey(p.ItemId)) AddOutfit(a, null);
            return new PurchaseItemResponse { IdBought = q.ItemToBuy, ItemId = p.ItemId, CurrencySpent = spent, CurrencyNow = Wallet(a) };
        }

        object Boost(Account a, int productId, bool clanBoost)
        {
            ShopProduct p = _shop.GetProduct(productId);
            DateTime end = clanBoost ? a.ClanBoostEnd : a.PotionEnd;
            if (p == null || (clanBoost && a.ClanId == null)) return Error(1);
            if (end > DateTime.UtcNow) return Error(3);
            if (Charge(a, p.GetPrice(), p.GetCurrency(), null, null, new Dictionary<Currency, int>()) != 0) return Error(2);
            end = DateTime.UtcNow.AddSeconds(BoostSeconds);
            if (clanBoost) a.ClanBoostEnd = end; else a.PotionEnd = end;
            int left = (int)SecondsUntil(end);
            if (clanBoost) return new PurchaseClanXpBoostResponse { TimeRemaining = left, CurrencyType = p.GetCurrency(), RemainingCurrency = Balance(a, p.GetCurrency()) };
            return new PurchasePotionXpBoostResponse { TimeRemaining = left, CurrencyType = p.GetCurrency(), RemainingCurrency = Balance(a, p.GetCurrency()) };
        }

        // ---- rewards and experience ----

        /// <summary>Adds the reward to the account, levelling up through the award table, and describes it.</summary>
        RewardContainer Give(Account a, int coins, int gems, int spins, int xp)
        {
            a.Coins += coins;
            a.Gems += gems;
            a.Spins += spins;
            int levels = AddXp(_awards, a, xp);
            return new RewardContainer
            {
                SoftCurrencyReward = coins, HardCurrencyReward = gems, SpinReward = spins, Items = new List<int>(),
                ExperienceReward = xp, TotalExperience = a.Xp, LevelReward = levels, TotalLevel = a.Level
            };
        }

        /// <summary>Adds the experience, levelling up through the award table: the levels gained.</summary>
        internal static int AddXp(AwardConfiguration awards, Account a, int xp)
        {
            int levels = 0;
            a.Xp += xp;
            a.TotalXp += xp;
            for (int need; awards.CanLevelUp(a.Level) && a.Xp >= (need = awards.GetXpNeededToLevelUp(a.Level, a.Prestige)); levels++)
            {
                a.Xp -= need;
                a.Level++;
            }
            return levels;
        }

        RewardContainer GiveAmount(Account a, int rewardType, int amount)
        {
            return rewardType == (int)Currency.GEMS ? Give(a, 0, amount, 0, 0) : Give(a, amount, 0, 0, 0);
        }

        object ClaimDailyReward(Account a, JObject j)
        {
            var q = Read<ClaimDailyRewardRequest>(j);
            DailyRewardConfig config = _awards.GetRewardConfigForRewardType(q.Type);
            DailyRewards left = a.DailyRewards;
            if (config == null) return Error(1);
            if (left.GetRemainingRewardsForType(q.Type) <= 0) return Error(66);
            RewardContainer reward;
            int now;
            switch (q.Type)
            {
                case RewardType.CoinChest: left.RemainingDailyCoinChests--; reward = Give(a, config.Reward, 0, 0, 0); now = a.Coins; break;
                case RewardType.CoinVideo: left.RemainingDailyCoinVideos--; reward = Give(a, config.Reward, 0, 0, 0); now = a.Coins; break;
                case RewardType.GemChest: left.RemainingDailyGemChests--; reward = Give(a, 0, config.Reward, 0, 0); now = a.Gems; break;
                case RewardType.GemVideo: left.RemainingDailyGemVideos--; reward = Give(a, 0, config.Reward, 0, 0); now = a.Gems; break;
                // The boost adds its percentage of the experience the race gave.
                default: left.RemainingDailyXpBoostChests--; reward = Give(a, 0, 0, 0, q.XpToMultiply * config.Reward / 100); now = a.Xp; break;
            }
            return new ClaimDailyRewardResponse { UpdatedDailyRewardsState = left, RewardTypeClaimed = q.Type, RewardValue = reward, NewValueFromServer = now };
        }

        object ClaimXpBonusVideo(Account a, JObject j)
        {
            if (a.DailyRewards.RemainingDailyXpBonusVideos <= 0) return Error(66);
            a.DailyRewards.RemainingDailyXpBonusVideos--;
            a.XpBonusEnd = DateTime.UtcNow.AddMinutes(_awards.DailyXpBonusVideos.Reward);
            return new ClaimXpBonusVideoResponse { XpBonusTimeRemaining = (int)SecondsUntil(a.XpBonusEnd) };
        }

        object ClaimConsecutiveLogin(Account a, JObject j)
        {
            var q = Read<ClaimConsecutiveLoginRequest>(j);
            DateTime today = DateTime.UtcNow.Date;
            ConsecutiveChallengeConfig config;
            int day = StreakDay(a);
            // The server counts the streak; days past the last configured one pay as that one.
            if (a.LoginClaimedDay == today || !_awards.ConsecutiveLoginConfigs.TryGetValue(Math.Min(day, _awards.ConsecutiveLoginConfigs.Count), out config)) return Error(79);
            int factor = q.SeenAd ? 2 : 1;
            a.LoginDay = day;
            a.LoginClaimedDay = today;
            a.TopLoginDay = Math.Max(a.TopLoginDay, a.LoginDay);
            Give(a, config.SoftCurrencyReward * factor, 0, config.SpinReward * factor, 0);
            return new ClaimConsecutiveLoginResponse { Day = a.LoginDay, SoftCurrencyReward = config.SoftCurrencyReward * factor, SpinReward = config.SpinReward * factor };
        }

        object Spin(Account a, bool clan)
        {
            // The clan wheel tells "not in a clan" (1) from "nothing to claim" (2).
            if ((clan ? a.ClanSpins : a.Spins) <= 0) return Error(!clan ? 74 : a.ClanId == null ? 1 : 2);
            if (clan) a.ClanSpins--; else a.Spins--;
            var result = new SpinReward
            {
                CoinIndex = _random.Next(WheelCoins.Length), MultiplierIndex = _random.Next(WheelMultipliers.Length), XpIndex = _random.Next(WheelXp.Length)
            };
            result.Multiplier = WheelMultipliers[result.MultiplierIndex];
            result.CoinReward = WheelCoins[result.CoinIndex] * result.Multiplier;
            result.XpReward = WheelXp[result.XpIndex];
            // The clan wheel shows its xp prizes times 1.25 for each tier above the first, floored to tens.
            if (clan) result.XpReward = (int)(result.XpReward * (float)Math.Pow(1.25f, Math.Max(1, a.ClanTier) - 1) / 10) * 10;
            RewardContainer reward = Give(a, result.CoinReward, 0, 0, result.XpReward);
            if (clan) return new UseClanSpinResponse { SpinResult = result, Reward = reward };
            return new UseSpinResponse { SpinResult = result, Reward = reward, RemainingSpins = a.Spins };
        }

        object ClaimEarnCoins(Account a, JObject j)
        {
            int id = (int)j["a"];
            FreeGemsConfig config;
            if (!_awards.FreeGems.TryGetValue(id, out config)) return Error(1);
            if (a.EarnClaimed.Contains(id)) return Error(75);
            a.EarnClaimed.Add(id);
            return new ClaimEarnCurrencyResponse { EarnCurrencyId = id, RewardContainer = GiveAmount(a, config.Currency, config.Reward) };
        }

        AchievementMap AchievementsOf(Account a)
        {
            foreach (int id in _awards.Achievements.Keys)
                if (!a.Achievements.ContainsKey(id)) a.Achievements[id] = new AchievementData();
            return a.Achievements;
        }

        /// <summary>A reached tier can be claimed once; its step may award an icon.</summary>
        object ClaimAchievement(Account a, JObject j)
        {
            int id = (int)j["a"];
            AchievementData data;
            AchievementConfig config = _awards.GetAchievement(id);
            if (config == null || !AchievementsOf(a).TryGetValue(id, out data) || data.Tier <= 0) return Error(44);
            if (data.Claimed >= data.Tier) return Error(64);
            data.Claimed = data.Tier;
            int icon = config.Steps[Math.Min(data.Tier, config.Steps.Length) - 1].PlayerIcon;
            if (icon > 0 && !a.IconsUnlocked.Contains(icon)) a.IconsUnlocked.Add(icon);
            return new ClaimAchievementResponse { AchievementId = id, NewAchievementStatus = data };
        }

        object PrestigeUp(Account a, JObject j)
        {
            if (_awards.CanLevelUp(a.Level)) return Error(1);
            a.Prestige++;
            a.Level = 1;
            a.Xp = 0;
            return new PrestigeUpResponse { NewPrestige = a.Prestige, NewLevel = a.Level, NewExperience = a.Xp };
        }

        object ClaimOnboardingChallenge(Account a, JObject j)
        {
            int id = (int)j["a"];
            DailyChallengeData data;
            if (!_awards.OnboardingChallenges.TryGetValue(id, out data) || a.OnboardingClaimed.Contains(id)) return Error(45);
            a.OnboardingClaimed.Add(id);
            return new ClaimOnboardingChallengeResponse { ChallengeId = id, Rewards = GiveAmount(a, data.rewardType, data.rewardAmount) };
        }

        // ---- daily challenges: slot n holds a challenge of pool n ----

        void FillChallenges(Account a)
        {
            if (a.ChallengeUnlockAt > DateTime.UtcNow) return;
            for (int slot = 1; slot <= 3; slot++)
            {
                DailyChallenge current;
                if (!a.Challenges.TryGetValue(slot, out current) || current.Claimed) NewChallenge(a, slot);
            }
            a.ChallengeUnlockAt = DateTime.UtcNow.Date.AddDays(1);
        }

        void NewChallenge(Account a, int slot)
        {
            // Only the other slots' challenges are kept out: a pool of one gives its challenge again.
            var used = new HashSet<int>(a.Challenges.Where(c => c.Key != slot).Select(c => c.Value.Id));
            var pool = _awards.dailyChallenges.challenges.Values.Where(d => d.pool == slot && !d.hidden && !used.Contains(d.id)).ToList();
            if (pool.Count > 0) a.Challenges[slot] = new DailyChallenge { Id = pool[_random.Next(pool.Count)].id };
        }

        static DailyChallenges ChallengesOf(Account a)
        {
            var map = new DailyChallenges();
            foreach (var e in a.Challenges)
                map[e.Key] = new JObject
                {
                    ["i"] = e.Value.Id, ["t"] = e.Value.Achieved ? Unix(e.Value.CompletedAt) : 0, ["p"] = e.Value.Progress,
                    ["a"] = e.Value.Achieved ? 1 : 0, ["c"] = e.Value.Claimed ? 1 : 0
                }.ToObject<DailyChallengeInfo>();
            return map;
        }

        object ClaimDailyChallenge(Account a, JObject j)
        {
            int slot = (int)j["s"];
            DailyChallenge challenge;
            if (!a.Challenges.TryGetValue(slot, out challenge) || !challenge.Achieved || challenge.Claimed) return Error(45);
            DailyChallengeData data = _awards.GetDailyChallengeData(challenge.Id);
            challenge.Claimed = true;
            RewardContainer reward = GiveAmount(a, data.rewardType, data.rewardAmount);
            return new ClaimDailyChallengeResponse
            {
                SlotClaimed = slot, DailyChallenges = ChallengesOf(a), SecondsToNextDailyChallengeUnlock = SecondsUntil(a.ChallengeUnlockAt), Rewards = reward
            };
        }

        object TossDailyChallenge(Account a, JObject j)
        {
            int slot = (int)j["s"];
            DailyChallenge challenge;
            if (!a.Challenges.TryGetValue(slot, out challenge) || challenge.Claimed) return Error(52);
            // A tossed challenge pays nothing and its slot waits for the next unlock, as the client tells the player.
            challenge.Claimed = true;
            return new TossDailyChallengeResponse { SlotClaimed = slot, DailyChallenges = ChallengesOf(a), SecondsToNextDailyChallengeUnlock = SecondsUntil(a.ChallengeUnlockAt) };
        }

        // ---- outfits, icon, name ----

        void AddOutfit(Account a, OutfitStruct looks)
        {
            var parts = looks?.AvatarComponentList != null ? new List<int>(looks.AvatarComponentList) : new List<int>(a.OutfitParts[0].Select((id, i) => i == 0 ? id : 0));
            a.OutfitParts.Add(parts);
            a.OutfitPowerups.Add(new List<int>(looks?.PowerUpsList ?? a.OutfitPowerups[a.OutfitPowerups.Count - 1]));
        }

        int OutfitSlotsOwned(Account a)
        {
            return _shop.outfitSlots.Keys.Count(a.Items.Contains);
        }

        bool OwnsAll(Account a, OutfitStruct looks)
        {
            return looks?.AvatarComponentList != null && looks.PowerUpsList != null &&
                looks.AvatarComponentList.Concat(looks.PowerUpsList).All(id => id == 0 || a.Items.Contains(id));
        }

        object CreateOutfit(Account a, JObject j)
        {
            var looks = Read<CreateOutfitRequest>(j).OptionalOutfitToCreate;
            if (a.OutfitParts.Count >= OutfitSlotsOwned(a) || (looks != null && !OwnsAll(a, looks))) return Error(73);
            AddOutfit(a, looks);
            return new CreateOutfitResponse { NewOutfitCreated = OutfitOf(a, a.OutfitParts.Count - 1) };
        }

        object ChangeOutfit(Account a, JObject j)
        {
            var q = Read<ChangeOutfitRequest>(j);
            if (q.IndexToChange < 0 || q.IndexToChange >= a.OutfitParts.Count || !OwnsAll(a, q.OutfitToSet)) return Error(73);
            a.OutfitParts[q.IndexToChange] = new List<int>(q.OutfitToSet.AvatarComponentList);
            a.OutfitPowerups[q.IndexToChange] = new List<int>(q.OutfitToSet.PowerUpsList);
            return new ChangeOutfitResponse { IndexChanged = q.IndexToChange, NewOutfit = OutfitOf(a, q.IndexToChange) };
        }

        object ChooseOutfit(Account a, JObject j)
        {
            int index = (int)j["i"];
            if (index < 0 || index >= a.OutfitParts.Count) return Error(73);
            a.SelectedOutfit = index;
            return new ChooseOutfitResponse { IndexChoosed = index };
        }

        object SetPlayerIcon(Account a, JObject j)
        {
            a.Icon = (int)j["a"];
            return new SetPlayerIconResponse();
        }

        object ChangeUsername(Account a, JObject j)
        {
            string name = ((string)j["a"])?.Trim();
            if (string.IsNullOrEmpty(name)) return Error(14);
            if (name == a.Username) return Error(15);
            // Only the one free change exists: no price for another is configured.
            if (!a.FreeNameChange) return Error(16);
            a.FreeNameChange = false;
            a.UsernameCode = NextFreeCode(name, a);
            a.Username = name;
            return new ChangeUsernameResponse { Username = a.Username, UsernameCode = a.UsernameCode };
        }

        // ---- gifts and crates ----

        object PurchaseGift(Account a, JObject j)
        {
            int giftId = (int)j["i"];
            ShopProduct p = _shop.GetProduct(giftId);
            if (p == null || !_shop.IsGift(giftId)) return Error(1);
            int error = Charge(a, p.GetPrice(), p.GetCurrency(), null, null, new Dictionary<Currency, int>());
            if (error != 0) return Error(error);
            int left = _shop.IsAvatarGift(giftId) ? ++a.AvatarGiftsToSend : ++a.AccessoryGiftsToSend;
            return new PurchaseGiftResponse { GiftId = giftId, GiftsToGive = left, CurrencyUsed = p.GetCurrency(), CurrencyLeft = Balance(a, p.GetCurrency()) };
        }

        object SendGift(Account a, JObject j)
        {
            var q = Read<SendGiftRequest>(j);
            Account friend = a.Friends.Contains(q.FriendId) ? _store.Find(q.FriendId) : null;
            if (friend == null || !_shop.IsGift(q.GiftType)) return Error(1);
            if ((_shop.IsAvatarGift(q.GiftType) ? a.AvatarGiftsToSend : a.AccessoryGiftsToSend) <= 0) return Error(77);
            if (_shop.IsAvatarGift(q.GiftType)) a.AvatarGiftsToSend--; else a.AccessoryGiftsToSend--;
            Deliver(a, friend, q.GiftType);
            return new SendGiftResponse { GiftType = q.GiftType };
        }

        /// <summary>Puts a gift or crate into the receiver's list, and tells them if they are connected.</summary>
        GiftModel Deliver(Account from, Account to, int giftId)
        {
            var gift = new GiftModel { Id = NewId(), GiftId = giftId, FriendId = from.PlayerId, FriendUsername = from.Username };
            to.Gifts.Add(gift);
            if (to != from) Push(to.PlayerId, new YouGotGiftResponse { RequestType = (int)Normal.YouGotAGift, PlayerId = from.PlayerId, Gift = gift, Username = from.Username });
            return gift;
        }

        object ClaimGift(Account a, JObject j)
        {
            var q = Read<ClaimGiftRequest>(j);
            GiftModel gift = a.Gifts.FirstOrDefault(g => g.Id == q.GiftId && _shop.IsGift(g.GiftId));
            if (gift == null) return Error(77);
            var accessories = new[] { _shop.hats, _shop.glasses, _shop.necks, _shop.trails, _shop.feet, _shop.chest, _shop.handheld };
            var choices = (_shop.IsAvatarGift(gift.GiftId) ? _shop.avatars.Values : accessories.SelectMany(d => d.Values))
                .Where(p => !p.IsHidden() && !a.Items.Contains(p.ItemId)).ToList();
            if (choices.Count == 0) return Error(77);
            int item = choices[_random.Next(choices.Count)].ItemId;
            a.Items.Add(item);
            a.Gifts.Remove(gift);
            return new ClaimGiftResponse { ItemId = item, GiftId = gift.Id };
        }

        object PurchaseCrate(Account a, JObject j)
        {
            var q = Read<PurchaseCrateRequest>(j);
            ShopProduct p = _shop.crates.TryGetValue(q.CrateType, out p) ? p : null;
            Account to = string.IsNullOrEmpty(q.TargetPlayer) || q.TargetPlayer == a.PlayerId ? a : a.Friends.Contains(q.TargetPlayer) ? _store.Find(q.TargetPlayer) : null;
            if (p == null || to == null) return Error(1);
            int error = Charge(a, p.GetPrice(), p.GetCurrency(), null, null, new Dictionary<Currency, int>());
            if (error != 0) return Error(error);
            GiftModel gift = Deliver(a, to, p.ItemId);
            return new PurchaseCrateResponse
            {
                CrateType = p.ItemId, CurrencyUsed = p.GetCurrency(), CurrencyRemaining = Balance(a, p.GetCurrency()), CrateIfSentToSelf = to == a ? gift : null
            };
        }

        /// <summary>An item of the crate the player lacks; with none left, the crate's gem price comes back.</summary>
        object ClaimCrate(Account a, JObject j)
        {
            string id = (string)j["a"];
            GiftModel crate = a.Gifts.FirstOrDefault(g => g.Id == id && _shop.crates.ContainsKey(g.GiftId));
            if (crate == null) return Error(77);
            ShopProduct p = _shop.crates[crate.GiftId];
            var missing = p.GetCrate().contents.Where(i => !a.Items.Contains(i)).ToList();
            a.Gifts.Remove(crate);
            if (missing.Count == 0)
            {
                int refund = p.GetCurrency() == Currency.GEMS ? p.GetPrice() : (p.GetPrice() + _shop.GemRatio - 1) / _shop.GemRatio;
                a.Gems += refund;
                return new ClaimCrateResponse { CrateId = id, GemsRefunded = refund };
            }
            int item = missing[_random.Next(missing.Count)];
            a.Items.Add(item);
            return new ClaimCrateResponse { RewardItemId = item, CrateId = id };
        }

        object CrateStatus(Account a, JObject j)
        {
            int type = (int)j["a"];
            ShopProduct p;
            if (!_shop.crates.TryGetValue(type, out p)) return Error(1);
            var owned = a.Friends.Select(_store.Find).Where(o => o != null).Append(a)
                .ToDictionary(o => o.PlayerId, o => p.GetCrate().contents.Count(o.Items.Contains));
            return new GetCrateStatusResponse { CrateType = type, CrateItemsOwned = owned };
        }

        // ---- game, party, presence ----

        object RequestGame(Account a, JObject j)
        {
            var q = Read<GetGameServerRequest>(j);
            if (q.GameMode == GameMode.Arena && !a.HasArenaRun) return Error(1002);
            return new GetGameServerResponse
            {
                Address = _settings.Host, Port = _settings.GamePort, GameMode = q.GameMode, PartyMembers = q.PartyMembers,
                ActiveArenaRun = q.GameMode == GameMode.Arena ? RunOf(a) : null
            };
        }

        object InviteToParty(Account a, JObject j)
        {
            var q = Read<InviteFriendToPartyRequest>(j);
            if (!a.Friends.Contains(q.friendId)) return Error(1);
            Push(q.friendId, new ReceivePartyInviteResponse
            {
                RequestType = (int)Normal.ReceivePartyInvite, playerId = a.PlayerId, inviterUsername = a.Username, serverAddress = q.partyServerAddress, partyId = q.partyId
            });
            return new JObject();
        }

        object SmackTalk(Account a, JObject j)
        {
            var q = Read<SmackTalkRequest>(j);
            foreach (string id in (q.ToSendTo ?? new List<string>()).Where(id => id != a.PlayerId))
                Push(id, new SmackTalkResponse { RequestType = (int)Normal.SmackTalk, SenderPlayerId = a.PlayerId, SmackTalkId = q.SmackTalkId });
            // No reply: the sender shows its own bubble as it sends, and the post-game scenes show one for every 64 they get.
            return null;
        }

        object SetPlayerState(Account a, JObject j)
        {
            a.State = (PlayerState)(int)j["s"];
            TellFriends(a);
            return new JObject();
        }

        object ReportPlayer(Account a, JObject j)
        {
            if (_store.Find((string)j["t"]) == null) return Error(1);
            if (a.ReportsLeft <= 0) return Error(66);
            a.ReportsLeft--;
            return new JObject();
        }

        // ---- arena ----

        object PayForArenaRun(Account a, JObject j)
        {
            var q = Read<PayForArenaRunRequest>(j);
            if (a.HasArenaRun) return Error(1004);
            var reply = new PayForArenaRunResponse();
            if (q.video == true || (!q.coins.HasValue && !q.gems.HasValue && (a.FreeArenaRuns > 0 || a.ArenaRunsStarted == 0)))
            {
                // The very first run is free and leaves the cycle's free runs, as the client counts them.
                if (a.ArenaRunsStarted > 0 && a.FreeArenaRuns <= 0) return Error(1003);
                if (a.ArenaRunsStarted > 0) a.FreeArenaRuns--;
            }
            else
            {
                reply.CurrencySpent = new Dictionary<Currency, int>();
                if (Charge(a, _shop.ArenaRun.GetPrice(), _shop.ArenaRun.GetCurrency(), q.coins, q.gems, reply.CurrencySpent) != 0) return Error(1001);
                reply.CurrencyNow = Wallet(a);
            }
            a.HasArenaRun = true;
            a.ArenaWins = a.ArenaLosses = 0;
            a.ArenaRunsStarted++;
            return reply;
        }

        /// <summary>A finished run pays a gem and some experience per win.</summary>
        object ClaimArenaRun(Account a, JObject j)
        {
            ArenaRunModel run = RunOf(a);
            if (run == null) return Error(1002);
            if (run.HasRemainingRaces()) return Error(1005);
            a.HasArenaRun = false;
            return new ClaimArenaRunResponse { Rewards = Give(a, 0, run.GetWins(), 0, run.GetWins() * ArenaXpPerWin) };
        }

        // ---- friends ----

        object AskFriend(Account a, JObject j)
        {
            Account other = _store.Find((string)j["p"]);
            if (other == null) return Error(37);
            if (other == a) return Error(35);
            if (a.Friends.Contains(other.PlayerId)) return Error(36);
            if (a.FriendRequests.Contains(other.PlayerId)) return AcceptFriend(a, new JObject { ["p"] = other.PlayerId });
            if (other.FriendRequests.Add(a.PlayerId))
                Push(other.PlayerId, new JObject { ["m"] = (int)Normal.ReceiveFriendRequest, ["f"] = ToJson(FriendOf(a.PlayerId)) });
            return new JObject();
        }

        object AcceptFriend(Account a, JObject j)
        {
            Account other = _store.Find((string)j["p"]);
            if (other == null || !a.FriendRequests.Remove(other.PlayerId)) return Error(38);
            a.Friends.Add(other.PlayerId);
            other.Friends.Add(a.PlayerId);
            other.FriendRequests.Remove(a.PlayerId);
            Push(other.PlayerId, new JObject { ["m"] = (int)Normal.ReceiveAcceptedFriend, ["f"] = ToJson(FriendOf(a.PlayerId)) });
            return new JObject { ["m"] = (int)Normal.AcceptFriendRequest, ["p"] = other.PlayerId };
        }

        object RemoveFriend(Account a, JObject j)
        {
            string id = (string)j["p"];
            Account other = _store.Find(id);
            if (!a.Friends.Remove(id)) return Error(1);
            other?.Friends.Remove(a.PlayerId);
            Push(id, new JObject { ["m"] = (int)Normal.ReceiveDeletedFriend, ["p"] = a.PlayerId });
            return new JObject();
        }

        object PlayerSearch(Account a, JObject j)
        {
            var q = Read<PlayerSearchRequest>(j);
            string name = q.Username ?? "";
            var matches = _store.Accounts.Values.Where(o => o != a && o.Username.StartsWith(name, StringComparison.OrdinalIgnoreCase) &&
                (q.UsernameCode == null || o.UsernameCode == q.UsernameCode)).Take(50);
            return new PlayerSearchResponse { Matches = matches.Select(o => FriendOf(o.PlayerId)).ToList() };
        }

        // ---- leaderboards ----

        List<RankedPlayer> Ranked(IEnumerable<Account> accounts)
        {
            return accounts.OrderByDescending(o => o.Rating).ThenByDescending(o => o.TotalXp).Take(100).Select(o => Rank(new RankedPlayer(), o)).ToList();
        }

        T Rank<T>(T r, Account o) where T : RankedPlayer
        {
            r.PlayerId = o.PlayerId;
            r.Username = o.Username;
            r.UsernameCode = o.UsernameCode;
            r.Rating = o.Rating;
            r.Level = o.Level;
            r.Prestige = o.Prestige;
            r.League = o.League;
            r.ClanName = _store.FindClan(o.ClanId)?.Name;
            r.Icon = o.Icon;
            return r;
        }

        RankedPlayerDetails DetailsOf(Account o)
        {
            RankedPlayerDetails d = Rank(new RankedPlayerDetails(), o);
            d.ActiveOutfit = OutfitOf(o, o.SelectedOutfit);
            d.NumberOfGames = o.GamesPlayed;
            d.Wins = o.Wins;
            return d;
        }

        // ---- clans ----

        static ClanState ClanStateOf(Clan c)
        {
            return new ClanState { Id = c.Id, Tag = c.Tag, Name = c.Name, Emblem = c.Emblem };
        }

        ClanInviteDetails InviteOf(Clan c, Account invited)
        {
            string leader = c.Members.FirstOrDefault(m => m.Value == ClanRank.Leader).Key;
            return new ClanInviteDetails { ClanState = ClanStateOf(c), Player = FriendOf(leader ?? invited.PlayerId) };
        }

        JoinClanSync SyncOf(Clan c, Account a)
        {
            return new JoinClanSync { ClanState = ClanStateOf(c), ClanMembers = c.Members.Keys.Select(FriendOf).ToList(), ClanRank = c.Members[a.PlayerId] };
        }

        ClanMember MemberOf(string id, ClanRank rank)
        {
            Account o = _store.Find(id);
            return new ClanMember { PlayerId = id, Rating = o.Rating, Level = o.Level, Rank = rank, Prestige = o.Prestige };
        }

        IEnumerable<Account> MembersOf(Clan c)
        {
            return c.Members.Keys.Select(_store.Find);
        }

        int ClanRating(Clan c)
        {
            return MembersOf(c).Sum(o => o.Rating);
        }

        Dictionary<League, int> LeaguesOf(Clan c)
        {
            return MembersOf(c).GroupBy(o => (League)o.League).ToDictionary(g => g.Key, g => g.Count());
        }

        int ClanPlace(Clan c)
        {
            return _store.Clans.Values.Count(o => ClanRating(o) > ClanRating(c)) + 1;
        }

        Account Leader(Clan c)
        {
            return _store.Find(c.Members.First(m => m.Value == ClanRank.Leader).Key);
        }

        /// <summary>The clan's details as this member sees them: a tier to claim while he has clan spins of it.</summary>
        ClanDetails ClanDetailsOf(Clan c, Account a)
        {
            Account leader = Leader(c);
            return new ClanDetails
            {
                Rating = ClanRating(c), Open = c.Open, Motd = new ClanMotd { Text = c.Motd }, LeagueRequired = c.LeagueRequired, Level = 1,
                LeagueDistribution = LeaguesOf(c), GlobalRanking = ClanPlace(c), LocalRanking = ClanPlace(c), CreatorName = c.CreatorName,
                CreationTime = Unix(c.Created), LeaderPlayerId = leader.PlayerId, LeaderOutfit = OutfitOf(leader, leader.SelectedOutfit),
                TopPlayers = Ranked(MembersOf(c)), ClanChallengeId = GameServer.ClanChallengeId, ClanChallengeProgress = c.ChallengeProgress,
                ClanChallengeTierToClaim = a.ClanSpins > 0 ? a.ClanTier : 0
            };
        }

        ClanInfoResponse ClanInfoOf(Clan c)
        {
            Account leader = Leader(c);
            return new ClanInfoResponse
            {
                ClanState = ClanStateOf(c), Rating = ClanRating(c), Open = c.Open, LeagueRequired = c.LeagueRequired, Level = 1,
                LeagueDistribution = LeaguesOf(c), GlobalRanking = ClanPlace(c), LocalRanking = ClanPlace(c), CreatorName = c.CreatorName,
                CreationTime = Unix(c.Created), LeaderName = leader.Username, LeaderOutfit = OutfitOf(leader, leader.SelectedOutfit),
                NumberOfMembers = c.Members.Count, NumberOfSupporters = MembersOf(c).Count(o => o.ClanBoostEnd > DateTime.UtcNow)
            };
        }

        ClanLeaderboardDetails ClanBoardOf(Clan c)
        {
            if (c == null) return null;
            Account leader = Leader(c);
            return new ClanLeaderboardDetails
            {
                State = ClanStateOf(c), Rating = ClanRating(c), Level = 1, LeagueDistribution = LeaguesOf(c), CreationTime = Unix(c.Created),
                CreatorName = c.CreatorName, LeaderName = leader.Username, LeaderOutfit = OutfitOf(leader, leader.SelectedOutfit),
                GlobalRanking = ClanPlace(c), LocalRanking = ClanPlace(c), NumberOfMembers = c.Members.Count,
                NumberOfSupporters = MembersOf(c).Count(o => o.ClanBoostEnd > DateTime.UtcNow), TopPlayers = Ranked(MembersOf(c))
            };
        }

        OpenClanState OpenClanOf(Clan c)
        {
            return new OpenClanState { Id = c.Id, Tag = c.Tag, Name = c.Name, Emblem = c.Emblem, Rating = ClanRating(c), Members = c.Members.Count, Level = 1 };
        }

        List<ClanLeaderboardHeader> ClanRanking()
        {
            return _store.Clans.Values.OrderByDescending(ClanRating).Take(100)
                .Select(c => new ClanLeaderboardHeader { ClanId = c.Id, ClanName = c.Name, Rating = ClanRating(c), Emblem = c.Emblem, Level = 1 }).ToList();
        }

        Clan TopClan()
        {
            return _store.Clans.Values.OrderByDescending(ClanRating).FirstOrDefault();
        }

        object InClan(Account a, int notInClan, Func<Clan, object> reply)
        {
            Clan c = _store.FindClan(a.ClanId);
            return c == null ? Error(notInClan) : reply(c);
        }

        /// <summary>Adds a message to the clan log and pushes it to every connected member.</summary>
        void ClanPost(Clan c, ClanMessage message)
        {
            c.Messages.Add(message);
            foreach (string id in c.Members.Keys)
                Push(id, new ClanMessageResponse { RequestType = (int)Normal.GotClanMessage, Message = message });
        }

        void ClanEventTo(Clan c, ClanEvent kind, params string[] arguments)
        {
            ClanPost(c, new ClanMessage { Type = ClanMessageType.Event, EventType = kind, Timestamp = Unix(DateTime.UtcNow), Arguments = arguments.ToList() });
        }

        object ClanAdmin(Account a, Action<Clan> change, int noClan = 103, int noPermission = 104)
        {
            Clan c = _store.FindClan(a.ClanId);
            if (c == null) return Error(noClan);
            if (c.Members[a.PlayerId] < ClanRank.Admin) return Error(noPermission);
            change(c);
            return new JObject();
        }

        object CreateClan(Account a, JObject j)
        {
            var q = Read<CreateClanRequest>(j);
            string name = q.Name?.Trim();
            if (a.ClanId != null) return Error(119);
            if (string.IsNullOrEmpty(name)) return Error(86);
            if (_store.Clans.Values.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))) return Error(84);
            if (Charge(a, _shop.CreateClan.GetPrice(), _shop.CreateClan.GetCurrency(), null, null, new Dictionary<Currency, int>()) != 0) return Error(115);
            var clan = new Clan
            {
                Id = NewId(), Name = name, Tag = new string(name.Where(char.IsLetterOrDigit).Take(4).ToArray()).ToUpperInvariant(), Emblem = q.Emblem ?? new Emblem(),
                Open = q.Open, LeagueRequired = q.LeagueRequiredToJoin, CreatorName = a.Username
            };
            clan.Members[a.PlayerId] = ClanRank.Leader;
            _store.Clans[clan.Id] = clan;
            a.ClanId = clan.Id;
            ClanEventTo(clan, ClanEvent.Create, a.PlayerId, a.Username);
            return new CreateClanResponse { ClanId = clan.Id, Sync = SyncOf(clan, a) };
        }

        object JoinClan(Account a, string clanId, bool invited)
        {
            Clan c = _store.FindClan(clanId);
            if (c == null) return Error(invited ? 97 : 105);
            if (a.ClanId != null) return Error(invited ? 99 : 108);
            if (invited && !a.ClanInvites.Contains(clanId)) return Error(97);
            if (!invited && !c.Open) return Error(107);
            // The code the clan page reads as "requirements not met".
            if (!invited && (c.LeagueRequired ?? 0) > a.League) return Error(125);
            if (c.Members.Count >= ClanMaxMembers) return Error(invited ? 98 : 106);
            a.ClanInvites.Remove(clanId);
            c.Members[a.PlayerId] = ClanRank.Member;
            a.ClanId = c.Id;
            ClanEventTo(c, ClanEvent.Join, a.PlayerId, a.Username, a.UsernameCode.ToString());
            if (invited) return new AcceptClanResponse { ClanInvite = new ClanInvite { ClanId = c.Id, PlayerId = a.PlayerId }, Sync = SyncOf(c, a) };
            return new JoinOpenClanResponse { ClanId = c.Id, Sync = SyncOf(c, a) };
        }

        void RemoveMember(Clan c, Account a)
        {
            c.Members.Remove(a.PlayerId);
            a.ClanId = null;
            if (c.Members.Count == 0) _store.Clans.Remove(c.Id);
        }

        object LeaveClan(Account a, JObject j)
        {
            Clan c = _store.FindClan(a.ClanId);
            if (c == null) return Error(89);
            if (c.Members[a.PlayerId] == ClanRank.Leader && c.Members.Count > 1) return Error(90);
            ClanEventTo(c, ClanEvent.Leave, a.PlayerId, a.Username);
            RemoveMember(c, a);
            return new LeaveClanResponse();
        }

        object InviteToClan(Account a, JObject j)
        {
            Clan c = _store.FindClan(a.ClanId);
            Account other = _store.Find((string)j["p"]);
            if (c == null) return Error(95);
            if (other == a) return Error(91);
            if (other == null) return Error(92);
            if (c.Members[a.PlayerId] < ClanRank.Admin) return Error(96);
            if (other.ClanId != null) return Error(94);
            // The clan page stays locked below this level until a first prestige.
            if (other.Level < com.syvefen.fra.scenes.Clan.MinInviteClanLevel && other.Prestige == 0) return Error(2);
            if (c.Members.Count >= ClanMaxMembers) return Error(93);
            if (other.ClanInvites.Add(c.Id))
                Push(other.PlayerId, new GotInviteToClanResponse
                {
                    RequestType = (int)Normal.GotInviteToClan, InviteDetails = new ClanInviteDetails { ClanState = ClanStateOf(c), Player = FriendOf(a.PlayerId) }
                });
            return new InviteToClanResponse();
        }

        object ClanChat(Account a, JObject j)
        {
            Clan c = _store.FindClan(a.ClanId);
            if (c == null) return Error(100);
            var line = new List<string> { a.PlayerId, a.Username, (string)j["a"] ?? "" };
            ClanPost(c, new ClanMessage { Type = ClanMessageType.Chat, Timestamp = Unix(DateTime.UtcNow), Arguments = line });
            return new JObject();
        }

        object ChangeClanRank(Account a, JObject j)
        {
            Clan c = _store.FindClan(a.ClanId);
            string id = (string)j["a"];
            var rank = (ClanRank)(int)j["b"];
            ClanRank current;
            if (c == null) return Error(109);
            if (id == a.PlayerId) return Error(125);
            if (!c.Members.TryGetValue(id, out current)) return Error(111);
            if (c.Members[a.PlayerId] < ClanRank.Admin || current >= c.Members[a.PlayerId] || rank > c.Members[a.PlayerId]) return Error(110);
            if (rank == current) return Error(112);
            // Handing over the lead makes the old leader an admin.
            if (rank == ClanRank.Leader)
            {
                c.Members[a.PlayerId] = ClanRank.Admin;
                ClanEventTo(c, ClanEvent.Demote, a.PlayerId, a.Username, ((int)ClanRank.Admin).ToString());
            }
            c.Members[id] = rank;
            ClanEventTo(c, rank > current ? ClanEvent.Promote : ClanEvent.Demote, id, _store.Find(id).Username, ((int)rank).ToString());
            return new ChangeClanRankResponse();
        }

        object Kick(Account a, JObject j)
        {
            Clan c = _store.FindClan(a.ClanId);
            string id = (string)j["a"];
            ClanRank rank;
            if (c == null) return Error(120);
            if (id == a.PlayerId) return Error(123);
            if (!c.Members.TryGetValue(id, out rank)) return Error(121);
            if (rank == ClanRank.Leader) return Error(124);
            if (c.Members[a.PlayerId] < ClanRank.Lieutenant || rank >= c.Members[a.PlayerId]) return Error(122);
            ClanEventTo(c, ClanEvent.Kick, a.PlayerId, id, a.Username);
            Account kicked = _store.Find(id);
            kicked.KickedMessage = new ClanInviteDetails { ClanState = ClanStateOf(c), Player = FriendOf(a.PlayerId) };
            RemoveMember(c, kicked);
            return new KickPlayerFromClanResponse();
        }
    }
}
