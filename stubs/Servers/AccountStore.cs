// Stand-in servers: the in-memory account store that the entry-point, game and party stand-ins share.
using System;
using System.Collections.Generic;
using com.syvefen.fra.model;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class Account
    {
        public string PlayerId;
        public string AuthToken;
        public string DeviceId;
        public string Username;
        public int UsernameCode;
        public int Coins;
        public int Gems;
        public int Spins;
        public int Level = 1;
        /// <summary>Experience within the current level; TotalXp counts every point ever earned.</summary>
        public int Xp;
        public int TotalXp;
        public int Prestige;
        public int Rating;
        public int League;
        public int Icon;
        public HashSet<int> Items = new HashSet<int>();
        public List<List<int>> OutfitParts = new List<List<int>>();
        public List<List<int>> OutfitPowerups = new List<List<int>>();
        public int SelectedOutfit;
        public HashSet<string> Friends = new HashSet<string>();
        /// <summary>Ids of players who asked this player to be friends.</summary>
        public HashSet<string> FriendRequests = new HashSet<string>();
        public string ClanId;
        public bool HasArenaRun;
        public int ArenaWins;
        public int ArenaLosses;
        public int GamesPlayed;
        public int Wins;
        public Dictionary<int, long> BestTimes = new Dictionary<int, long>();
        /// <summary>Daily challenges by slot (1..3, the pool of the slot).</summary>
        public SortedDictionary<int, DailyChallenge> Challenges = new SortedDictionary<int, DailyChallenge>();

        // Entry-point state: presence, links, counters and timers.
        public PlayerState State = PlayerState.Offline;
        public DateTime LastOnline = DateTime.UtcNow;
        public string GoogleId;
        public string AppleId;
        /// <summary>ISO 3166-1 numeric code; 0 when unknown.</summary>
        public int Country;
        public int ArenaRunsStarted;
        public int FreeArenaRuns = 1;
        public DateTime ChallengeUnlockAt;
        public DailyRewards DailyRewards;
        public DateTime DailyRewardsDay;
        public int LoginDay;
        public int TopLoginDay;
        public DateTime LoginClaimedDay;
        public int AccessoryGiftsToSend;
        public int AvatarGiftsToSend;
        /// <summary>Gifts and crates received and not yet opened.</summary>
        public List<GiftModel> Gifts = new List<GiftModel>();
        public AchievementMap Achievements = new AchievementMap();
        /// <summary>Null once onboarding is finished.</summary>
        public int? OnboardingState = 0;
        public List<int> OnboardingClaimed = new List<int>();
        public DateTime XpBonusEnd, ClanBoostEnd, PotionEnd;
        public bool FreeNameChange = true;
        public List<int> EarnClaimed = new List<int>();
        public List<int> IconsUnlocked = new List<int>();
        public bool RandomOutfit;
        public int ReportsLeft;
        public DateTime ReportsRefillAt;
        public int ClanSpins;
        /// <summary>The clan challenge tier the clan spins were last given for.</summary>
        public int ClanTier;
        public HashSet<string> ClanInvites = new HashSet<string>();
        public ClanInviteDetails KickedMessage;
        public JObject PushSettings;
        public int RatedApp;
        public DateTime NewsSeen;
    }

    public class DailyChallenge
    {
        public int Id;
        public int Progress;
        public bool Achieved;
        public bool Claimed;
        public DateTime CompletedAt;
    }

    public class Clan
    {
        public string Id;
        public string Tag;
        public string Name;
        public Emblem Emblem;
        public bool Open;
        public int? LeagueRequired;
        public string Motd = "";
        public string CreatorName;
        public DateTime Created = DateTime.UtcNow;
        /// <summary>Member ids in joining order, with their rank.</summary>
        public Dictionary<string, ClanRank> Members = new Dictionary<string, ClanRank>();
        public List<ClanMessage> Messages = new List<ClanMessage>();
        /// <summary>Races won by members: the progress of the clan challenge.</summary>
        public int ChallengeProgress;
    }

    /// <summary>Accounts by player id and clans by id; every access goes through Lock.</summary>
    public class AccountStore
    {
        public readonly object Lock = new object();
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public readonly Dictionary<string, Clan> Clans = new Dictionary<string, Clan>();

        public Account Find(string playerId)
        {
            lock (Lock)
            {
                Account a;
                return playerId != null && Accounts.TryGetValue(playerId, out a) ? a : null;
            }
        }

        /// <summary>The account whose id and token match, or null.</summary>
        public Account Authenticate(string playerId, string authToken)
        {
            var a = Find(playerId);
            return a != null && a.AuthToken == authToken ? a : null;
        }

        public Clan FindClan(string clanId)
        {
            lock (Lock)
            {
                Clan c;
                return clanId != null && Clans.TryGetValue(clanId, out c) ? c : null;
            }
        }
    }
}
