/*
 * Declares the data shapes exchanged for clan messages, invites, members, details and leaderboard
 * rows, mapping each field to a short JSON key with Newtonsoft. The classes hold no logic;
 * ClanInviteDetails nests the ClanState and Friend types, and ClanDetails nests ClanMotd, Outfit
 * and a RankedPlayer list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{

	public class ClanMessage
	{
		[JsonProperty("m")]
		public ClanMessageType Type;
		[JsonProperty("t")]
		public long Timestamp;
		[JsonProperty("e")]
		public ClanEvent EventType;
		[JsonProperty("a")]
		public List<string> Arguments;
	}

	/// <summary>
	/// Keys are unique only within a class: here c holds a whole ClanState, while in ClanInvite the
	/// same key holds only the clan id string.
	/// </summary>
	public class ClanInviteDetails
	{
		[JsonProperty("c")]
		public ClanState ClanState;
		[JsonProperty("p")]
		public Friend Player;
	}
	
	public class ClanInvite
	{
		[JsonProperty("c")]
		public string ClanId;
		[JsonProperty("p")]
		public string PlayerId;
	}
	
	public class ClanMember
	{
		[JsonProperty("p")]
		public string PlayerId;
		[JsonProperty("r")]
		public int Rating;
		[JsonProperty("lg")]
		public int Level;
		[JsonProperty("cr")]
		public ClanRank Rank;
		[JsonProperty("s")]
		public int Prestige;
	}
	
	public class ClanMotd
	{
		[JsonProperty("a")]
		public string Text;
	}

	public class ClanDetails
	{
		[JsonProperty("a")]
		public int Rating;
		[JsonProperty("b")]
		public bool Open;
		[JsonProperty("c")]
		public ClanMotd Motd;
		/// <summary>
		/// Nullable, so a missing or null value in the JSON stays null instead of becoming zero.
		/// </summary>
		[JsonProperty("d")]
		public int? LeagueRequired;
		[JsonProperty("e")]
		public double Experience;
		[JsonProperty("f")]
		public int Level;
		[JsonProperty("g")]
		public Dictionary<League, int> LeagueDistribution;
		[JsonProperty("h")]
		public int GlobalRanking;
		[JsonProperty("i")]
		public int LocalRanking;
		[JsonProperty("j")]
		public int Country;
		[JsonProperty("k")]
		public string CreatorName;
		[JsonProperty("l")]
		public long CreationTime;
		[JsonProperty("m")]
		public string LeaderPlayerId;
		[JsonProperty("n")]
		public Outfit LeaderOutfit;
		[JsonProperty("o")]
		public int ClanBattleGames;
		[JsonProperty("p")]
		public int ClanBattleWins;
		[JsonProperty("q")]
		public List<RankedPlayer> TopPlayers;
		[JsonProperty("r")]
		public int ClanChallengeId;
		[JsonProperty("s")]
		public int ClanChallengeProgress;
		[JsonProperty("t")]
		public int ClanChallengeTimeRemaining;
		[JsonProperty("u")]
		public int ClanChallengeTierToClaim;
	}

	public class ClanLeaderboardHeader
	{
		/// <summary>
		/// Uses the same _id key as ClanState.Id, so both read the clan identifier from the same
		/// field name.
		/// </summary>
		[JsonProperty("_id")]
		public string ClanId;
		[JsonProperty("b")]
		public string ClanName;
		[JsonProperty("r")]
		public int Rating;
		[JsonProperty("c")]
		public Emblem Emblem;
		[JsonProperty("h")]
		public int Level;
	}

}
