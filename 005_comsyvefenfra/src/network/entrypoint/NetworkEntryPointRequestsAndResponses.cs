/*
 * Pairs request codes from two channels with the Response subclass used for their replies, and
 * declares those codes as two enums. FraRequestMaps builds two static RequestMapping tables once,
 * in its static constructor: Secure is keyed by FraRequestTypes.Secure members and Normal by
 * FraRequestTypes.Normal members. A raw message string is turned into a Response by a mapping's
 * Parse; SocialServer uses Normal for messages read from its socket and Secure for replies to its
 * HTTP POSTs. Both enums start at 1, so a code has meaning only together with the mapping it is
 * looked up in.
 */
using System.Collections.Generic;
using System;
using com.syvefen.core.network.json;
using com.syvefen.core.network.socket;
using com.syvefen.fra.network.message;

namespace com.syvefen.fra.network.entrypoint
{
    /// <summary>
    /// Holds the two code-to-response-type tables as static properties, so every caller shares the
    /// same pair of RequestMapping instances.
    /// </summary>
    public class FraRequestMaps
    {
        /// <summary>
        /// Table for the channel whose replies come back from HTTP POSTs; keys are
        /// FraRequestTypes.Secure members. The private setter means only the static constructor
        /// assigns it.
        /// </summary>
        public static RequestMapping Secure { get; private set; }
        /// <summary>
        /// Table for messages on the persistent socket; keys are FraRequestTypes.Normal members.
        /// Assigned once by the static constructor and never replaced afterwards.
        /// </summary>
        public static RequestMapping Normal { get; private set; }

        /// <summary>
        /// Runs once, before Secure or Normal is first read. SocialServer's parse delegates read
        /// both properties when its instance is built, so building the singleton is enough to fill
        /// the tables.
        /// </summary>
        static FraRequestMaps()
        {
            // A collection initializer on Dictionary calls Add for each pair, so a key listed
            // twice throws. Here that throw would happen inside the static constructor and leave
            // the type unusable, so every new entry needs a key not yet present.
            Secure = new RequestMapping(new Dictionary<object, Type>() {
                {FraRequestTypes.Secure.Register, typeof(RegisterResponse)},
                {FraRequestTypes.Secure.BuyGemsIos, typeof(message.iap.BuyGemsIosResponse)},
                {FraRequestTypes.Secure.BuyGemsAndroid, typeof(message.iap.BuyGemsAndroidResponse)},
                {FraRequestTypes.Secure.LoginGameCenter, typeof(LoginWithGameCenterResponse)},
                {FraRequestTypes.Secure.LoginGooglePlayGames, typeof(LoginWithGoogleGamesResponse)},
                {FraRequestTypes.Secure.RegisterGameServices, typeof(RegisterGameServiceResponse)},
                {FraRequestTypes.Secure.RemoveGameCenter, typeof(RemoveGameCenterResponse)},
                {FraRequestTypes.Secure.RemovePlayServices, typeof(RemovePlayServicesResponse)},
                {FraRequestTypes.Secure.IapItemAndroid, typeof(message.iap.BuyItemIapResponse)},
                {FraRequestTypes.Secure.IapItemIos, typeof(message.iap.BuyItemIapResponse)},
                {FraRequestTypes.Secure.StartDeviceLink, typeof(message.secure.StartLinkDeviceResponse)},
                {FraRequestTypes.Secure.CompleteDeviceLink, typeof(message.secure.CompleteLinkDeviceResponse)},
                {FraRequestTypes.Secure.RegisterGameServicesResponse, typeof(RegisterGameServiceResponse)},
                {FraRequestTypes.Secure.SkipOnboarding, typeof(message.dev.SkipOnboardingResponse)},
            });

            // Keys are typed object, so each enum member is boxed. Boxed enums compare equal only
            // with the same enum type and value, so a plain int 1 is a different key from
            // Normal.Autentication.
            Normal = new RequestMapping(new Dictionary<object, Type>() {
                {FraRequestTypes.Normal.Autentication, typeof(AuthenticationResponse)},
                {FraRequestTypes.Normal.RequestGame, typeof(GetGameServerResponse)},
                {FraRequestTypes.Normal.RequestDailyChallenges, typeof(message.challenge.GetDailyChallengesResponse)},
                {FraRequestTypes.Normal.ClaimDailyChallenge, typeof(message.challenge.ClaimDailyChallengeResponse)},
                {FraRequestTypes.Normal.Heartbeat, typeof(HeartbeatResponse)},
                {FraRequestTypes.Normal.ClaimArenaRun, typeof(ClaimArenaRunResponse)},
                {FraRequestTypes.Normal.PurchaseItem, typeof(PurchaseItemResponse)},
                {FraRequestTypes.Normal.GetGlobalLeaderboard, typeof(message.ranking.GetGlobalLeaderboardResponse)},
                {FraRequestTypes.Normal.GetLocalLeaderboard, typeof(message.ranking.GetLocalLeaderboardResponse)},
                {FraRequestTypes.Normal.GetFriendLeaderboard, typeof(message.ranking.GetFriendLeaderboardResponse)},
                {FraRequestTypes.Normal.GetLeaderboardDetails, typeof(message.ranking.GetLeaderboardDetailsResponse)},
                {FraRequestTypes.Normal.CreateOutfit, typeof(CreateOutfitResponse)},
                {FraRequestTypes.Normal.ChooseOutfit, typeof(ChooseOutfitResponse)},
                {FraRequestTypes.Normal.ChangeOutfit, typeof(ChangeOutfitResponse)},
                {FraRequestTypes.Normal.ClaimDailyReward, typeof(message.challenge.ClaimDailyRewardResponse)},
                {FraRequestTypes.Normal.PrestigeUp, typeof(PrestigeUpResponse)},
                {FraRequestTypes.Normal.NewOnboardingState, typeof(NewOnboardingStateResponse)},
                {FraRequestTypes.Normal.ClaimOnboardingChallenge, typeof(message.challenge.ClaimOnboardingChallengeResponse)},
                {FraRequestTypes.Normal.PlayerSearch, typeof(message.friends.PlayerSearchResponse)},
                {FraRequestTypes.Normal.FriendRequest, typeof(Response)},
                {FraRequestTypes.Normal.RemoveFriend, typeof(Response)},
                {FraRequestTypes.Normal.AcceptFriendRequest, typeof(message.friends.AcceptFriendResponse)},
                {FraRequestTypes.Normal.GetOnlineFriends, typeof(message.friends.GetOnlineFriendsResponse)},
                {FraRequestTypes.Normal.SetPlayerState, typeof(message.friends.SetPlayerStateResponse)},
                {FraRequestTypes.Normal.ReceiveFriendRequest, typeof(message.friends.GotFriendRequestResponse)},
                {FraRequestTypes.Normal.ReceiveDeletedFriend, typeof(message.friends.GotFriendDeletedResponse)},
                {FraRequestTypes.Normal.ReceiveAcceptedFriend, typeof(message.friends.GotFriendAcceptedResponse)},
                {FraRequestTypes.Normal.RemoveFriendRequest, typeof(Response)},
                {FraRequestTypes.Normal.ClaimXpBonusVideo, typeof(ClaimXpBonusVideoResponse)},
                {FraRequestTypes.Normal.ChangeUsername, typeof(ChangeUsernameResponse)}, 
                {FraRequestTypes.Normal.RequestPartyServer, typeof(GetPartyServerResponse)},
                {FraRequestTypes.Normal.InviteFriendToParty, typeof(Response)},
                {FraRequestTypes.Normal.ReceivePartyInvite, typeof(ReceivePartyInviteResponse)},
                {FraRequestTypes.Normal.ToggleRandomOutfit, typeof(Response)},
                {FraRequestTypes.Normal.PayForArenaRun, typeof(message.arena.PayForArenaRunResponse)},
                {FraRequestTypes.Normal.PurchaseClanXpBoost, typeof(PurchaseClanXpBoostResponse)},
                {FraRequestTypes.Normal.ClaimConsecutiveLogin, typeof(message.challenge.ClaimConsecutiveLoginResponse)},
                {FraRequestTypes.Normal.TossDailyChallenge, typeof(message.challenge.TossDailyChallengeResponse)},
                {FraRequestTypes.Normal.ClaimGift, typeof(ClaimGiftResponse)},
                {FraRequestTypes.Normal.SendGift, typeof(SendGiftResponse)},
                {FraRequestTypes.Normal.PurchaseGift, typeof(PurchaseGiftResponse)},
                {FraRequestTypes.Normal.YouGotAGift, typeof(YouGotGiftResponse)},
                {FraRequestTypes.Normal.UseSpin, typeof(UseSpinResponse)},
                {FraRequestTypes.Normal.CreateClan, typeof(message.clan.CreateClanResponse)},  //98
                {FraRequestTypes.Normal.LeaveClan, typeof(message.clan.LeaveClanResponse)},
                {FraRequestTypes.Normal.GotClanMessage, typeof(message.clan.ClanMessageResponse)},
                {FraRequestTypes.Normal.AcceptClan, typeof(message.clan.AcceptClanResponse)},
                {FraRequestTypes.Normal.GetClanMessageBacklog, typeof(message.clan.GetChatBacklogResponse)},
                {FraRequestTypes.Normal.GetClanMembers, typeof(message.clan.GetClanMembersResponse)},
                {FraRequestTypes.Normal.GetClanDetails, typeof(message.clan.GetClanDetailsResponse)},
                {FraRequestTypes.Normal.GetOpenClans, typeof(message.clan.GetOpenClansResponse)},
                {FraRequestTypes.Normal.JoinOpenClan, typeof(message.clan.JoinOpenClanResponse)},
                {FraRequestTypes.Normal.InviteToClan, typeof(message.clan.InviteToClanResponse)},
                {FraRequestTypes.Normal.KickPlayerFromClan, typeof(message.clan.KickPlayerFromClanResponse)},
                {FraRequestTypes.Normal.ChangeClanRank, typeof(message.clan.ChangeClanRankResponse)},
                {FraRequestTypes.Normal.SetClanMotd, typeof(message.clan.SetClanMotdResponse)},
                {FraRequestTypes.Normal.GetClanLeaderboardDetails, typeof(message.clan.GetClanLeaderboardDetailsResponse)},
                {FraRequestTypes.Normal.GetClanInfo, typeof(message.clan.GetClanInfoResponse)},
                {FraRequestTypes.Normal.GetGlobalClanLeaderboard, typeof(message.clan.GetClanGlobalLeaderboardsResponse)},
                {FraRequestTypes.Normal.GetLocalClanLeaderboard, typeof(message.clan.GetClanLocalLeaderboardsResponse)},
                {FraRequestTypes.Normal.SetPlayerIcon, typeof(SetPlayerIconResponse)}, 
                {FraRequestTypes.Normal.RemoveClanInvite, typeof(message.clan.RemoveClanInviteResponse)}, 
                {FraRequestTypes.Normal.SmackTalk, typeof(SmackTalkResponse)},
                {FraRequestTypes.Normal.UseClanSpin, typeof(UseClanSpinResponse)},
                {FraRequestTypes.Normal.GotInviteToClan, typeof(message.clan.GotInviteToClanResponse)},
                {FraRequestTypes.Normal.UpdatePushSettings, typeof(Response)},
                {FraRequestTypes.Normal.PurchasePotionXpBoost, typeof(PurchasePotionXpBoostResponse)},
                {FraRequestTypes.Normal.RemoveAllFriendRequests, typeof(Response)},
                {FraRequestTypes.Normal.RemoveAllClanInvites, typeof(Response)},
                {FraRequestTypes.Normal.Banned, typeof(BanResponse)},
                {FraRequestTypes.Normal.GetBestLevelTimes, typeof(GetLevelBestTimesResponse) },
                {FraRequestTypes.Normal.RequestAchievements, typeof(message.challenge.GetAchievementsResponse)},
                {FraRequestTypes.Normal.ClaimAchievements, typeof(message.challenge.ClaimAchievementResponse)},
                {FraRequestTypes.Normal.GotAchievement, typeof(message.challenge.GotAchievementCompletedResponse)},
                {FraRequestTypes.Normal.SendClanChat, typeof(Response)},
                {FraRequestTypes.Normal.Maintenance, typeof(MaintenanceResponse)},
                {FraRequestTypes.Normal.SetClanSettings, typeof(Response)},
                {FraRequestTypes.Normal.GetRemainingReports, typeof(RequestRemainingReportsResponse)},
                {FraRequestTypes.Normal.ReportPlayer, typeof(Response)},
                {FraRequestTypes.Normal.GetEarnCoinsStatus, typeof(GetEarnCurrencyStatusResponse)},
                {FraRequestTypes.Normal.PurchaseCrate, typeof(PurchaseCrateResponse)},
                {FraRequestTypes.Normal.ClaimCrate, typeof(ClaimCrateResponse)},
                {FraRequestTypes.Normal.GetCrateStatus, typeof(GetCrateStatusResponse)},
                {FraRequestTypes.Normal.ClaimEarnCoins, typeof(ClaimEarnCurrencyResponse)},
                {FraRequestTypes.Normal.SetNewsTimestamp, typeof(Response)},
            });
        }
    }

    /// <summary>
    /// Groups the two code enums for the channels. Normal is used by the socket mapping and Secure
    /// by the HTTP mapping.
    /// </summary>
    public class FraRequestTypes
    {
        /// <summary>
        /// Every member has an explicit number and the sequence has gaps, for example 2 then 5 then
        /// 10. A member added without a number would take the previous member's value plus one, so
        /// new codes should carry an explicit value.
        /// </summary>
        public enum Normal
        {
            /// <summary>
            /// Shares its value 1 with Secure.Register. The two never collide because they are
            /// separate enum types placed in separate tables.
            /// </summary>
            Autentication = 1,
            RequestGame = 2,

            PurchaseItem = 5,

            /// <summary>
            /// This code, together with InviteFriend, SeenVideo, AddFacebookFriend and several
            /// others in this enum, has no entry in FraRequestMaps.Normal.
            /// </summary>
            RequestCustomGame = 10,
            InviteFriend = 11,
            SeenVideo = 12,

            AcceptFriendRequest = 17,
            RemoveFriend = 18,
            RemoveFriendRequest = 19,

            FriendRequest = 22,
            AddFacebookFriend = 24,

            PlayerSearch = 31,
            ReceiveFriendRequest = 32,
            ReceiveAcceptedFriend = 33,
            ReceiveDeletedFriend = 34,
            ReceiveGameInvite = 35,

            Heartbeat = 37,
            RequestAchievements = 40,
            ClaimAchievements = 41,
            UpdatePushSettings = 43,
            GetOnlineFriends = 44,
            SetPlayerState = 45,
            GotAchievement = 46,

            RequestDailyChallenges = 47,
            ClaimDailyChallenge = 48,

            RequestRankingListDetails = 49,

            Challenge = 51,
            Banned = 58,
            UseSpin = 62,

            /// <summary>
            /// Appears in the Normal table as MaintenanceResponse, next to Banned (58) mapped to
            /// BanResponse.
            /// </summary>
            Maintenance = 63,

            SmackTalk = 64,
            ClaimEarnCoins = 65,
            GetEarnCoinsStatus = 66,

            ClaimGift = 70,
            SendGift = 71,
            YouGotAGift = 72,

            ClaimConsecutiveLogin = 74,

            ReportPlayer = 75,
            GetRemainingReports = 76,

            GetBestLevelTimes = 77,

            NewLeagueState = 80,

            GetLocalLeaderboard = 81,
            GetGlobalLeaderboard = 82,
            GetFriendLeaderboard = 83,

            GetLeaderboardDetails = 85,
            GetFriendLeagueDetails = 86,
            GetHallOfFameDetails = 87,

            RemoveAllFriendRequests = 88,

            GotLeaguePrizes = 90,
            SeenLeaguePrizes = 91,

            SetRatedAppState = 93,

            /// <summary>
            /// Clan codes run from here through SetClanSettings at 126. The sequence skips 114,
            /// 115, 120 to 122 and 125.
            /// </summary>
            CreateClan = 98,
            LeaveClan = 99,
            InviteToClan = 100,
            GotInviteToClan = 101,
            AcceptClan = 102,
            RemoveClanInvite = 103,
            SendClanChat = 104,
            GotClanMessage = 105,
            GetClanDetails = 106,
            GetClanMessageBacklog = 107,
            GetOpenClans = 108,
            JoinOpenClan = 109,
            ChangeClanRank = 110,
            GetGlobalClanLeaderboard = 111,
            GetClanLeaderboardDetails = 112,
            GetLocalClanLeaderboard = 113,
            GetClanMembers = 116,
            SetClanMotd = 117,
            KickPlayerFromClan = 118,
            ClearClanKickState = 119,
            GetClanInfo = 123,
            RemoveAllClanInvites = 124,
            SetClanSettings = 126,

            GetArenaState = 127,
            ClaimArenaRun = 128,

            CreateOutfit = 129,
            ChangeOutfit = 130,
            ChooseOutfit = 131,

            ClaimDailyReward = 132,

            PrestigeUp = 133,

            NewOnboardingState = 134,
            ClaimOnboardingChallenge = 135,

            ClaimXpBonusVideo = 136,
            ChangeUsername = 137,

            RequestPartyServer = 138,
            InviteFriendToParty = 139,
            ReceivePartyInvite = 140,

            ToggleRandomOutfit = 141,

            GetRegionalHallOfFame = 142,

            PayForArenaRun = 143,

            PurchaseGift = 144,

            PurchaseClanXpBoost = 145,

            TossDailyChallenge = 146,

            SetPlayerIcon = 147,
            UseClanSpin = 148,
            PurchasePotionXpBoost = 149,
            PurchaseCrate = 150,
            ClaimCrate = 151,
            GetCrateStatus = 152,
            /// <summary>
            /// The highest Normal code. A new code added after it also needs its own pair in
            /// FraRequestMaps.Normal, or it gets no response type.
            /// </summary>
            SetNewsTimestamp = 153,
        }

        /// <summary>
        /// Codes for the HTTP POST channel. Its numbers overlap Normal's, so these values are only
        /// meaningful inside the Secure table.
        /// </summary>
        public enum Secure
        {
            Register = 1,
            /// <summary>
            /// LoginCredentials and, further down, IapItemAmazon have no entry in
            /// FraRequestMaps.Secure.
            /// </summary>
            LoginCredentials = 2,

            BuyGemsIos = 18,
            BuyGemsAndroid = 19,

            /// <summary>
            /// Despite the name, this is a request code with value 24. It maps to the same response
            /// class as RegisterGameServices.
            /// </summary>
            RegisterGameServicesResponse = 24,
            LoginGameCenter = 25,
            LoginGooglePlayGames = 26,
            RegisterGameServices = 27,

            RemoveGameCenter = 28,
            RemovePlayServices = 29,

            IapItemIos = 30,
            IapItemAndroid = 31,
            IapItemAmazon = 32,

            StartDeviceLink = 33,
            CompleteDeviceLink = 34,
            /// <summary>
            /// SkipOnboarding maps to a response type in the message.dev namespace, unlike the
            /// other Secure entries.
            /// </summary>
            SkipOnboarding = 35,

        }
        
    }
}
