/*
 * Holds award and progression settings deserialised from JSON by Newtonsoft: daily and onboarding
 * challenges, experience tables, leagues, reward chests, clan challenges, achievements and
 * free-gem offers. Init builds an Id lookup over the leagues, and IsValid rejects data without
 * daily challenges or experience values. The query methods map ids, levels and league numbers onto
 * these tables, with fallbacks for values outside them. GenerateDailyChallengesForPowerUps extends
 * the daily challenge pool with entries derived from power-up data.
 */
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.fra.model;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.config
{
    public class AwardConfiguration : ConfigFile
    {
        /// <summary>
        /// This field and version have no JsonProperty attribute, so they bind by their own names.
        /// </summary>
        public DailyChallengeDataBase dailyChallenges;
        [JsonProperty("onboardingChallenges")] public Dictionary<int, DailyChallengeData> OnboardingChallenges;

        public int version;

        [JsonProperty("maxLevel")] public int MaxLevel;

        /// <summary>
        /// Rows are indexed by prestige and columns by level; each cell is the experience needed to
        /// leave that level.
        /// </summary>
        [JsonProperty("xpValues")] public int[][] XpValues;

        [JsonProperty("prestigeFactor")] public float PrestigeFactor;

        [JsonProperty("consecutiveLogins")] public ConsecutiveChallengeMap ConsecutiveLoginConfigs;

        [JsonProperty("dailyCoinChests")] public DailyRewardConfig DailyCoinChests;

        [JsonProperty("dailyGemChests")] public DailyRewardConfig DailyGemChests;

        [JsonProperty("dailyXpBoostChests")] public DailyRewardConfig DailyXpBoostChests;

        [JsonProperty("dailyXpBonusVideos")] public DailyRewardConfig DailyXpBonusVideos;

        [JsonProperty("dailyCoinVideos")] public DailyRewardConfig DailyCoinVideos;

        [JsonProperty("dailyGemVideos")] public DailyRewardConfig DailyGemVideos;

        [JsonProperty("leagues")] public List<LeagueModel> LeagueConfigs;

        [JsonProperty("clanChallenges")] public Dictionary<int, ClanChallengeConstant> ClanChallenges;

        [JsonProperty("clanChallengeXpRewards")]
        public List<int> ClanChallengeXpRewards;

        [JsonProperty("achievements")] public Dictionary<int, AchievementConfig> Achievements;

        /// <summary>
        /// League lookup by Id, built in Init; the by-Id queries need Init to have run.
        /// </summary>
        private Dictionary<int, LeagueModel> _leagueIdMap;

        [JsonProperty("freeGems")] public Dictionary<int, FreeGemsConfig> FreeGems;

        public static string Path = "awards";

        public override bool IsValid()
        {
            // Only these two tables are checked, so the other tables may still be absent after a
            // successful check.
            if (dailyChallenges == null || XpValues == null)
            {
                return false;
            }

            return base.IsValid();
        }

        public override void Init()
        {
            base.Init();

            _leagueIdMap = new Dictionary<int, LeagueModel>();
            // A missing leagues list leaves the map empty. Dictionary.Add throws on a repeated Id,
            // so league Ids must be unique.
            for (int i = 0; LeagueConfigs != null && i < LeagueConfigs.Count; i++)
            {
                _leagueIdMap.Add(LeagueConfigs[i].Id, LeagueConfigs[i]);
            }
        }

        /// <summary>
        /// Ids 1001 to 1999 are looked up only in the onboarding table, whose indexer throws for an
        /// unknown id. Every other id comes from the daily pool or yields null. Generated power-up
        /// challenges use ids from 2000 up, so they resolve through the pool.
        /// </summary>
        public DailyChallengeData GetDailyChallengeData(int i)
        {
            //	treat ids aboe 1000 as special non pool challenges
            if (i > 1000 && i < 2000)
            {
                return OnboardingChallenges[i];
            }

            if (dailyChallenges.challenges.ContainsKey(i))
            {
                return dailyChallenges.challenges[i];
            }

            return null;
        }

        public bool CanLevelUp(int level)
        {
            return level < MaxLevel;
        }

        public int GetXpNeededToLevelUp(int level, int prestige)
        {
            // At MaxLevel or above the cost is int.MaxValue, so no experience total can reach a
            // next level.
            if (!CanLevelUp(level))
            {
                Loggers.Config.Debug("Can't level up {0} vs {1}", level, MaxLevel);
                return int.MaxValue;
            }

            int[] xps;
            // A prestige beyond the table reuses the last row. For example, with three rows,
            // prestige 5 reads XpValues[2], and the level then picks the column.
            if (prestige < XpValues.Length)
            {
                xps = XpValues[prestige];
            }
            else
            {
                xps = XpValues[XpValues.Length - 1];
            }

            return xps[level];
        }

        /// <summary>
        /// Treats the league id as a list position, clamped to the first and last entries; for
        /// example, with four leagues, id -1 reads entry 0 and id 9 reads entry 3. Unlike
        /// GetLeagueForId, it does not use the Id map.
        /// </summary>
        public float GetXpBonusFactor(int leagueId)
        {
            if (leagueId < 0)
            {
                return LeagueConfigs[0].XpMultiplier;
            }

            return leagueId >= LeagueConfigs.Count
                ? LeagueConfigs[LeagueConfigs.Count - 1].XpMultiplier
                : LeagueConfigs[leagueId].XpMultiplier;
        }

        /// <summary>
        /// Negative ids count as 0, and unknown ids fall back to the league whose Id is 0; the
        /// indexer throws if the map has no such league.
        /// </summary>
        public LeagueModel GetLeagueForId(int leagueId)
        {
            if (leagueId < 0)
            {
                leagueId = 0;
            }

            if (!_leagueIdMap.ContainsKey(leagueId)) return _leagueIdMap[0];

            return _leagueIdMap[leagueId];
        }


        public DailyRewardConfig GetRewardConfigForRewardType(RewardType type)
        {
            if (type == RewardType.CoinChest) return DailyCoinChests;
            if (type == RewardType.GemChest) return DailyGemChests;
            if (type == RewardType.XpBoostChest) return DailyXpBoostChests;
            if (type == RewardType.CoinVideo) return DailyCoinVideos;
            if (type == RewardType.GemVideo) return DailyGemVideos;
            // Any other reward type gets null.
            return null;
        }

        public bool HasNextLeague()
        {
            return true;
        }

        /// <summary>
        /// Rating threshold of a league, or 0 when its Id is unknown. The next-league variant
        /// queries Id league + 1, so the top league reports 0 for its successor.
        /// </summary>
        public float GetRatingForLeague(int league)
        {
            if (_leagueIdMap.ContainsKey(league)) return _leagueIdMap[league].RatingNeeded;
            return 0;
        }

        public float GetRatingForNextLeague(int league)
        {
            if (_leagueIdMap.ContainsKey(league + 1)) return _leagueIdMap[league + 1].RatingNeeded;
            return 0;
        }


        public void GenerateDailyChallengesForPowerUps(Dictionary<int, PowerupsData> powerups)
        {
            // For each power-up, every entry in generateDailyChallenges selects a generator, and
            // one power-up may list several kinds. Null, empty or unknown names are logged and
            // skipped.
            foreach (int k in powerups.Keys)
            {
                PowerupsData entry = powerups[k];
                string[] toGenerate = entry.generateDailyChallenges;
                if (toGenerate != null)
                {
                    for (int i = 0; i < toGenerate.Length; i++)
                    {
                        string enumString = toGenerate[i];
                        if (string.IsNullOrEmpty(enumString))
                        {
                            Loggers.Config.Error("Invalid/unhandled toGenerate enum {0}", enumString);
                        }
                        else if (enumString.Equals("KILL"))
                        {
                            GenerateKillDailyChallenge(k, entry);
                        }
                        else if (enumString.Equals("DOUBLE_KILL"))
                        {
                            GenerateDoubleKillDailyChallenge(k, entry);
                        }
                        else if (enumString.Equals("ABSORB"))
                        {
                            GenerateAbsorbDailyChallenge(k, entry);
                        }
                        else if (enumString.Equals("NON_LETHAL"))
                        {
                            GenerateNonLethalDailyChallenge(k, entry);
                        }
                        else
                        {
                            Loggers.Config.Error("Invalid/unhandled toGenerate enum {0}", enumString);
                        }
                    }
                }
            }
        }

        public AchievementConfig GetAchievement(int key)
        {
            if (Achievements == null || !Achievements.ContainsKey(key))
            {
                return null; //	returning null typically means "do not send an achievement at all..."
            }

            return Achievements[key];
        }

        private void GenerateKillDailyChallenge(int powerUpId, PowerupsData entry)
        {
            Dictionary<int, DailyChallengeData> challenges = dailyChallenges.challenges;
            if (challenges == null)
            {
                Loggers.Config.Error("Null daily challenge map");
                return;
            }

            // The power-up id's offset from 10000 is added to a base for each challenge kind: kill
            // 2000 and 3000, double kill 4000, absorb 5000, non-lethal 6000 and 7000. For example,
            // power-up 10003 with KILL gets 2003 (pool 2, goal 5) and 3003 (pool 3, goal 10).
            int powerUpIdSpecific = powerUpId - 10000;

            int powerUpIdToCreate = 2000 + powerUpIdSpecific;
            int goal1 = 5;
            DailyChallengeData pool2Daily =
                DailyChallengeData.CreatePool2FakeDaily(powerUpIdToCreate, entry.title + " master",
                    "Get " + goal1 + " kills", goal1);
            // Dictionary.Add throws if the id already exists, so generating the same kind twice
            // for one power-up against the same map fails.
            challenges.Add(powerUpIdToCreate, pool2Daily);

            powerUpIdToCreate = 3000 + powerUpIdSpecific;
            int goal2 = 10;
            DailyChallengeData pool3Daily =
                DailyChallengeData.CreatePool3FakeDaily(powerUpIdToCreate, entry.title + " master",
                    "Get " + goal2 + " kills", goal2);
            challenges.Add(powerUpIdToCreate, pool3Daily);
        }

        private void GenerateDoubleKillDailyChallenge(int powerUpId, PowerupsData entry)
        {
            Dictionary<int, DailyChallengeData> challenges = dailyChallenges.challenges;
            if (challenges == null)
            {
                Loggers.Config.Error("Null daily challenge map");
                return;
            }

            int powerUpIdSpecific = powerUpId - 10000;

            int powerUpIdToCreate = 4000 + powerUpIdSpecific;
            int goal1 = 1;
            DailyChallengeData pool2Daily =
                DailyChallengeData.CreatePool2FakeDaily(powerUpIdToCreate, entry.title + " master",
                    "Get " + goal1 + " double kill", goal1);
            challenges.Add(powerUpIdToCreate, pool2Daily);
        }

        private void GenerateAbsorbDailyChallenge(int powerUpId, PowerupsData entry)
        {
            Dictionary<int, DailyChallengeData> challenges = dailyChallenges.challenges;
            if (challenges == null)
            {
                Loggers.Config.Error("Null daily challenge map");
                return;
            }

            int powerUpIdSpecific = powerUpId - 10000;

            int powerUpIdToCreate = 5000 + powerUpIdSpecific;
            int goal1 = 10;
            DailyChallengeData pool2Daily =
                DailyChallengeData.CreatePool2FakeDaily(powerUpIdToCreate, entry.title + " master",
                    "Absorb " + goal1 + " hits", goal1);
            challenges.Add(powerUpIdToCreate, pool2Daily);
        }

        private void GenerateNonLethalDailyChallenge(int powerUpId, PowerupsData entry)
        {
            Dictionary<int, DailyChallengeData> challenges = dailyChallenges.challenges;
            if (challenges == null)
            {
                Loggers.Config.Error("Null daily challenge map");
                return;
            }

            int powerUpIdSpecific = powerUpId - 10000;

            int powerUpIdToCreate = 6000 + powerUpIdSpecific;
            int goal1 = 5;
            DailyChallengeData pool2Daily =
                DailyChallengeData.CreatePool2FakeDaily(powerUpIdToCreate, entry.title + " master",
                    "Get " + goal1 + " hits", goal1);
            challenges.Add(powerUpIdToCreate, pool2Daily);

            powerUpIdToCreate = 7000 + powerUpIdSpecific;
            int goal2 = 10;
            DailyChallengeData pool3Daily =
                DailyChallengeData.CreatePool3FakeDaily(powerUpIdToCreate, entry.title + " master",
                    "Get " + goal2 + " hits", goal2);
            challenges.Add(powerUpIdToCreate, pool3Daily);
        }

        /// <summary>
        /// Value type of the clanChallenges table; it has no JsonProperty attributes, so it binds
        /// by field names.
        /// </summary>
        public class ClanChallengeConstant
        {
            public int minBuild;
            public string postfixText;
            public List<int> tiers;
        }
    }
}
