using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    /// <summary>
    /// Full clan details. Field order and JSON letters differ from ClanLeaderboardDetails ("a" to
    /// "r" map to other members), so the two classes cannot be deserialized into each other.
    /// </summary>
    public class ClanInfoResponse
    {
        /// <summary>Current status of the clan.</summary>
        [JsonProperty(PropertyName = "a")]
        public ClanState ClanState;

        /// <summary>Clan Rating.</summary>
        [JsonProperty(PropertyName = "b")]
        public int Rating;

        /// <summary>Whether or not the clan is open for any one to join.</summary>
        [JsonProperty(PropertyName = "c")]
        public bool Open;

        /// <summary>The minimum league required to join the clan.</summary>
        [JsonProperty(PropertyName = "d")]
        public int? LeagueRequired;

        /// <summary>Clan Experience.</summary>
        [JsonProperty(PropertyName = "e")]
        public double Experience;

        /// <summary>Clan Level.</summary>
        [JsonProperty(PropertyName = "f")]
        public int Level;

        /// <summary>Amount of members in each league in the clan.</summary>
        [JsonProperty(PropertyName = "g")]
        public Dictionary<League, int> LeagueDistribution;

        /// <summary>Clan Ranking against other clans on the game  servers.</summary>
        [JsonProperty(PropertyName = "h")]
        public int GlobalRanking;

        /// <summary>Clan Ranking against other clans using the same game server as the one using this request.</summary>
        [JsonProperty(PropertyName = "i")]
        public int LocalRanking;

        /// <summary>Id of country that the clan represents.</summary>
        [JsonProperty(PropertyName = "j")]
        public int Country;

        /// <summary>Player name of the creator of the clan.</summary>
        [JsonProperty(PropertyName = "k")]
        public string CreatorName;

        /// <summary>Unix timestamp in milliseconds for when the clan was created.</summary>
        [JsonProperty(PropertyName = "l")]
        public long CreationTime;

        /// <summary>Player name of the current leader of the clan.</summary>
        [JsonProperty(PropertyName = "m")]
        public string LeaderName;

        /// <summary>Individual outfit for the current leader.</summary>
        [JsonProperty(PropertyName = "n")]
        public Outfit LeaderOutfit;

        /// <summary>2v2 Clan Games.</summary>
        [JsonProperty(PropertyName = "o")]
        public int ClanBattleGames;

        /// <summary>2v2 Clan Wins.</summary>
        [JsonProperty(PropertyName = "p")]
        public int ClanBattleWins;

        /// <summary>Number of clan members.</summary>
        [JsonProperty(PropertyName = "q")]
        public int NumberOfMembers;

        /// <summary>Number of clan supporters.</summary>
        [JsonProperty(PropertyName = "r")]
        public long NumberOfSupporters;

    }
}
