/*
 * Describes one league as read from JSON (id, name, rating needed, demotion threshold, XP
 * multiplier) and provides static helpers over the League enum. A private switch groups numbered
 * league divisions into broad categories. That grouping is used twice: to fold a per-league player
 * count into a per-category count, and to build a display name from the category plus a Roman
 * numeral taken from the enum name's digit suffix. None of the helpers reads or writes the
 * instance fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    public class LeagueModel
    {
        [JsonProperty("id")]
        public int Id;
        [JsonProperty("name")]
        public string Name;
        [JsonProperty("ratingNeeded")]
        public int RatingNeeded;
        [JsonProperty("demotionThreshold")]
        public int DemotionThreshold;
        [JsonProperty("xpMultiplier")]
        public float XpMultiplier;

        // Facade to cover leagues with multiple divisions (e.g. Bronze, Bronze 2, etc.)
        // This is useful for computing certain statistics without being excessively
        // verbose about the league distribution (e.g. leagues are *not fractal*, so
        // this needs to be hardcoded somehow)
        private static LeagueCategory GetLeagueCategory(League league)
        {
            switch (league)
            {
                case League.Wood:
                    return LeagueCategory.Wood;
                case League.Bronze:
                case League.Bronze2:
                    return LeagueCategory.Bronze;
                case League.Silver:
                case League.Silver2:
                case League.Silver3:
                case League.Silver4:
                    return LeagueCategory.Silver;
                case League.Gold:
                case League.Gold2:
                case League.Gold3:
                case League.Gold4:
                case League.Gold5:
                    return LeagueCategory.Gold;
                case League.Diamond:
                case League.Diamond2:
                case League.Diamond3:
                case League.Diamond4:
                case League.Diamond5:
                    return LeagueCategory.Diamond;
                // Every League value not listed above falls into Elite, so a newly added enum
                // member lands here unless it gets its own case.
                default:
                    return LeagueCategory.Elite;
            }
        }

        /// <summary>
        /// Sums the counts of all divisions that share a category, e.g. {Bronze: 10, Bronze2: 5,
        /// Wood: 3} gives {Bronze: 15, Wood: 3}; an empty input gives an empty dictionary.
        /// </summary>
        public static Dictionary<LeagueCategory, int> GetLeagueCategoryDistribution(Dictionary<League, int> leagueDistribution)
        {
            var categoryDistribution = new Dictionary<LeagueCategory, int>();
            foreach (var leaguePair in leagueDistribution)
            {
                var category = GetLeagueCategory(leaguePair.Key);
                // The first division seen for a category creates its entry, and later divisions
                // add to it.
                if (categoryDistribution.ContainsKey(category))
                {
                    categoryDistribution[category] += leaguePair.Value;
                }
                else
                {
                    categoryDistribution[category] = leaguePair.Value;
                }
            }

            return categoryDistribution;
        }

        // Dynamically resolve league names, handling future league splits in a scalable way
        public static string GetLeagueName(League league)
        {
            // Relies on the enum name starting with its category name followed by an optional
            // digit suffix, e.g. Silver3 gives category "Silver" and suffix "3".
            var fullName = league.ToString();
            var category = GetLeagueCategory(league).ToString();
            // For a base league such as Bronze the suffix is empty; a suffix that is not digits
            // would make int.Parse throw.
            var numeral = fullName.Substring(category.Length);

            // Silver3 becomes "Silver III" and Bronze stays "Bronze"; a suffix outside 1–5 gets an
            // empty numeral, which leaves a trailing space after the category.
            return string.IsNullOrEmpty(numeral) ? category : string.Format("{0} {1}", category, GetRomanNumeral(int.Parse(numeral)));
        }

        /// <summary>
        /// Maps only 1 through 5; every other number, including 0 and negatives, returns an empty
        /// string.
        /// </summary>
        private static string GetRomanNumeral(int number)
        {
            // Only character-implemented numerals for now
            switch (number)
            {
                case 1:
                    return "I";
                case 2:
                    return "II";
                case 3:
                    return "III";
                case 4:
                    return "IV";
                case 5:
                    return "V";
                default:
                    return string.Empty;
            }
        }
    }
}
