/*
 * Named integer codes grouped by operation: in-app purchases, account changes, login, items,
 * creatures, friends, challenges, zones, egg hunts, leagues and clans. The values are compile-time
 * constants, so other assemblies copy them in at build time and must be rebuilt if a value here
 * changes. The values are not in declaration order. Each group sits under its operation's name
 * prefix, and a group can hold values far apart. For example, the ClanCreate entries use 84 to 88,
 * then 115 and 119. The highest value declared is 125.
 */
namespace com.syvefen.core.network.entrypoint
{
    /// <summary>
    /// This class holds only constants. Code compares an incoming integer against these names
    /// rather than against literal numbers.
    /// </summary>
    public class SocialServerErrorCodes
    {
        /// <summary>
        /// The lowest value is 1. Nothing here is declared as zero.
        /// </summary>
        public const int InvalidMessage = 1;
        public const int RegisterInvalidCreature = 2;
        /// <summary>
        /// Each store has its own prefixed set. Android uses 3 to 6 and iOS 7 to 9. Amazon follows
        /// below with 66 to 68.
        /// </summary>
        public const int IapAndroidAuth = 3;
        public const int IapAndroidSignature = 4;
        public const int IapAndroidInvalidProduct = 5;
        public const int IapAndroidInvalidOrder = 6;
        public const int IapIosAuth = 7;
        public const int IapIosInvalidReceipt = 8;
        public const int IapIosInvalidProduct = 9;
        public const int IapAmazonAuth = 66;
        public const int IapAmazonInvalidReceipt = 67;
        public const int IapAmazonInvalidProduct = 68;
        /// <summary>
        /// Account-change codes for email, password and username. ChangeUsernameBanned is 70, set
        /// apart from the 14 to 16 run beside it.
        /// </summary>
        public const int ChangeEmailAuth = 10;
        public const int ChangeEmailDuplicate = 11;
        public const int ChangePasswordAuth = 12;
        public const int ChangePasswordWeak = 13;
        public const int ChangeUsernameAuth = 14;
        public const int ChangeUsernameChangeToCurrent = 15;
        public const int ChangeUsernameInsufficientCurrency = 16;
        public const int ChangeUsernameBanned = 70;
        /// <summary>
        /// Login codes and Facebook registration codes, 17 to 23 in order.
        /// </summary>
        public const int LoginCredentialsAuth = 17;
        public const int LoginFacebookNoPlayer = 18;
        public const int LoginFacebookInvalidFacebookData = 19;
        public const int RegisterFacebookAuth = 20;
        public const int RegisterFacebookPlayerHasLink = 21;
        public const int RegisterFacebookDuplicate = 22;
        public const int RegisterFacebookInvalidFacebookData = 23;
        /// <summary>
        /// Purchase codes split currency into hard (24) and soft (61). PurchaseItemNotUnlocked is
        /// 73.
        /// </summary>
        public const int PurchaseItemInsufficientHardCurrency = 24;
        public const int PurchaseItemInsufficientSoftCurrency = 61;
        public const int PurchaseItemAlreadyOwned = 25;
        public const int PurchaseItemNotUnlocked = 73;
        /// <summary>
        /// Creature and consumable codes. UseConsumableInvalidSuperEvolve is 65, outside the 26 to
        /// 30 run around it.
        /// </summary>
        public const int SetActiveCreatureNoSuchCreature = 26;
        public const int UpdateCreatureNoSuchCreature = 27;
        public const int UpdateCreatureInvalidInput = 28;
        public const int UseConsumableNotOwned = 29;
        public const int UseConsumableNoSuchCreature = 30;
        public const int UseConsumableInvalidSuperEvolve = 65;
        /// <summary>
        /// Pau is the name prefix used for this group, kept as it stands. Hard and soft currency
        /// again get separate values, 31 and 62.
        /// </summary>
        public const int PauConsumableInsufficientHardCurrency = 31;
        public const int PauConsumableInsufficientSoftCurrency = 62;
        public const int PauConsumableInsufficientSlots = 32;
        public const int UseEggNotOwned = 33;
        public const int UseEggInsufficientSlots = 34;
        /// <summary>
        /// Friend codes run from 35 to 42. The two "too many" cases are 69 and 71.
        /// </summary>
        public const int FriendRequestSelf = 35;
        public const int FriendRequestAlreadyFriends = 36;
        public const int FriendRequestNoSuchPlayer = 37;
        public const int FriendRequestTooManyRequests = 69;
        public const int FriendRequestTooManyFriends = 71;
        public const int AcceptFriendRequestNoSuchRequest = 38;
        public const int AcceptFriendRequestAlreadyFriends = 39;
        public const int AddFacebookFriendNoSuchPlayer = 40;
        public const int AddFacebookFriendAlreadyFriends = 41;
        public const int AddFacebookFriendSelf = 42;
        /// <summary>
        /// The banned case for authenticate is 72, apart from 43.
        /// </summary>
        public const int AuthenticateInvalidAuth = 43;
        public const int AuthenticateBanned = 72;
        public const int ClaimAchievementNotCompleted = 44;
        public const int ClaimAchievementAlreadyClaimed = 64;
        public const int ClaimDailyChallengeNotCompleted = 45;
        public const int DeleteCreatureNoSuchCreature = 46;
        public const int DeleteCreatureNotEnoughCreatures = 47;
        /// <summary>
        /// NotImplemented is a single general code, 48, that belongs to no operation group.
        /// </summary>
        public const int NotImplemented = 48;
        public const int RenameCreatureInvalidCreature = 49;
        /// <summary>
        /// Request codes for bosses, games, challenges, zones and egg hunts, mostly 50 to 63. The
        /// soft-currency egg hunt case is 63, between the hard-currency 59 and no-server 60
        /// entries.
        /// </summary>
        public const int RequestBossInsufficientProgression = 50;
        public const int RequestCustomGameNoServer = 51;
        public const int RequestDailyChallengesNoChallenges = 52;
        public const int RequestGameNoServer = 53;
        public const int JoinCustomListAlreadyInList = 54;
        public const int UnlockZoneReachedFinalZone = 55;
        public const int UnlockZoneNotCurrentZone = 56;
        public const int UnlockZoneInsufficientProgression = 57;
        public const int RequestEggHuntInsufficientProgression = 58;
        public const int RequestEggHuntInsufficientHardCurrency = 59;
        public const int RequestEggHuntInsufficientSoftCurrency = 63;
        public const int RequestEggHuntNoServer = 60;
        public const int VideoAdDailyLimitReached = 66;
        /// <summary>
        /// Miscellaneous single codes run in order from 74 to 83, one per operation.
        /// </summary>
        public const int UseSpinNoSpins = 74;
        public const int EarnCoinsAlreadyClaimed = 75;
        public const int ForgotPasswordEmailNotFound = 76;
        public const int ClaimGiftNoItemAvailable = 77;
        public const int EmailDomainDisabled = 78;
        public const int CannotClaimConsecutiveLogin = 79;
        public const int ConvertInsufficientCurrency = 80;
        public const int GetMyLeagueNeverPlaced = 81;
        public const int GetMyLeagueNotPlacedThisWeek = 82;
        public const int EmailAddressBounced = 83;
        /// <summary>
        /// Clan codes run from 84 to 125. Each clan operation has its own name prefix and its own
        /// "not in clan" or "no permission" entry, so the same condition gets a different value per
        /// operation. For example, ClanChatNotInClan is 100 and ClanGetMembersNotInClan is 116.
        /// </summary>
        public const int ClanCreateUniqueName = 84;
        public const int ClanCreateUniqueTag = 85;
        public const int ClanCreateOther = 86;
        public const int ClanCreateFoulName = 87;
        public const int ClanCreateFoulTag = 88;
        public const int ClanCreateInsufficientCurrency = 115;
        public const int ClanCreateAlreadyInClan = 119;
        public const int ClanLeaveNoClan = 89;
        public const int ClanLeaveLeader = 90;
        public const int ClanInviteSelf = 91;
        public const int ClanInviteNoSuchPlayer = 92;
        public const int ClanInviteClanFull = 93;
        public const int ClanInviteClanAlreadyInClan = 94;
        public const int ClanInviteNotInClan = 95;
        public const int ClanInviteNoPermission = 96;
        public const int ClanAcceptInviteNoInvite = 97;
        public const int ClanAcceptInviteClanFull = 98;
        public const int ClanAcceptInviteAlreadyInClan = 99;
        public const int ClanChatNotInClan = 100;
        public const int ClanDetailsNotInClan = 101;
        public const int ClanMessageLogNotInClan = 102;
        public const int ClanChangeTypeNotInClan = 103;
        public const int ClanChangeTypeNoPermission = 104;
        public const int ClanJoinOpenNoClan = 105;
        public const int ClanJoinOpenFull = 106;
        public const int ClanJoinOpenNotOpen = 107;
        public const int ClanJoinOpenAlreadyInClan = 108;
        /// <summary>
        /// ClanChangeRankSelf is 125, the highest value declared, and sits apart from 109 to 112 in
        /// the same group.
        /// </summary>
        public const int ClanChangeRankNoClan = 109;
        public const int ClanChangeRankNoPermission = 110;
        public const int ClanChangeRankNoSuchPlayer = 111;
        public const int ClanChangeRankNoChange = 112;
        public const int ClanChangeRankSelf = 125;
        public const int ClanLeagueDetailsNoClan = 113;
        public const int ClanHallOfFameDetailsNoClan = 114;
        public const int ClanGetMembersNotInClan = 116;
        public const int ClanSetMotdNoClan = 117;
        public const int ClanSetMotdNoPermission = 118;
        /// <summary>
        /// Kick codes 120 to 124 follow in declaration order.
        /// </summary>
        public const int ClanKickNoClan = 120;
        public const int ClanKickTargetNotInClan = 121;
        public const int ClanKickNoPermission = 122;
        public const int ClanKickSelf = 123;
        public const int ClanKickLeader = 124;

    }
}
