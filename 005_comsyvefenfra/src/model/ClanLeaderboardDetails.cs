using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    /// <summary>
    /// Clan summary shown on the clan leaderboard. The single-letter JSON names must match the
    /// server payload exactly; they are not shared with ClanInfoResponse, where the same letter
    /// often means a different field.
    /// </summary>
    public class ClanLeaderboardDetails
    {
        /// <summary>Current status of the clan.</summary>
        [JsonProperty(PropertyName = "a")]
        public ClanState State;

        /// <summary>Clan Rating.</summary>
        [JsonProperty(PropertyName = "b")]
        public int Rating;

        /// <summary>Clan Experience.</summary>
        [JsonProperty(PropertyName = "c")]
        public double Experience;

        /// <summary>Clan Level.</summary>
        [JsonProperty(PropertyName = "d")]
        public int Level;

        /// <summary>Amount of members in each league in the clan.</summary>
        [JsonProperty(PropertyName = "e")]
        public Dictionary<League, int> LeagueDistribution;

        /// <summary>Unix timestamp in milliseconds for when the clan was created.</summary>
        [JsonProperty(PropertyName = "f")]
        public long CreationTime;

        /// <summary>Player name of the creator of the clan.</summary>
        [JsonProperty(PropertyName = "g")]
        public string CreatorName;

        /// <summary>Player name of the current leader of the clan.</summary>
        [JsonProperty(PropertyName = "h")]
        public string LeaderName;

        /// <summary>Individual outfit for the current leader.</summary>
        [JsonProperty(PropertyName = "i")]
        public Outfit LeaderOutfit;

        /// <summary>2v2 Clan Games.</summary>
        [JsonProperty(PropertyName = "j")]
        public int ClanBattleGames;

        /// <summary>2v2 Clan Wins.</summary>
        [JsonProperty(PropertyName = "k")]
        public int ClanBattleWins;

        /// <summary>Clan Ranking against other clans on the game servers.</summary>
        [JsonProperty(PropertyName = "l")]
        public int GlobalRanking;

        /// <summary>Clan Ranking against other clans using the same game server as the one using this request.</summary>
        [JsonProperty(PropertyName = "m")]
        public int LocalRanking;

        /// <summary>Id of country that the clan represents.</summary>
        [JsonProperty(PropertyName = "n")]
        public int Country;

        /// <summary>Number of clan members.</summary>
        [JsonProperty(PropertyName = "o")]
        public int NumberOfMembers;

        /// <summary>Number of clan supporters.</summary>
        [JsonProperty(PropertyName = "p")]
        public long NumberOfSupporters;

        /// <summary>Clan leaderboard data of the few players in the clan with the highest rating sorted by rating.</summary>
        [JsonProperty(PropertyName = "q")]
        public List<RankedPlayer> TopPlayers;

    }
}
