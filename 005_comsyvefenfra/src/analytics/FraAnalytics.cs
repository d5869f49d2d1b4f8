using System.Collections.Generic;
using UnityEngine;
using com.syvefen.fra.config;
using com.syvefen.fra.model;

namespace com.syvefen.fra.analytics {
    /// <summary>
    /// The game's analytics events. Each method reports one event with its arguments to the
    /// attribution SDK, as AppsFlyerHandler and FyberHandler do.
    /// </summary>
    public static class FraAnalytics {
        /// <summary>
        /// Map of the race being played, added to the race events (-1 for arena, 0 for onboarding).
        /// </summary>
        public static int ActiveMapID;

        /// <summary>
        /// Counts per video type since the class was loaded; nothing here resets it.
        /// </summary>
        private static readonly Dictionary<string, int> VideoTypesThisSession = new Dictionary<string, int>();

        private static void Report(string eventName, params object[] keysAndValues) {
            var values = new Dictionary<string, string>();
            // Arguments are read as key/value pairs; a trailing key without a value is dropped,
            // and a repeated key keeps its last value.
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2) {
                // Keys must be strings or the cast throws; a null value is sent as an empty
                // string.
                values[(string) keysAndValues[i]] = keysAndValues[i + 1] == null ? string.Empty : keysAndValues[i + 1].ToString();
            }
            AppsFlyer.trackRichEvent(eventName, values);
        }

        private static PlayerAccount Account() {
            return Storage.Instance.PlayerAccount;
        }

        public static void SetUserId() {
            Report("user_id", "playerId", Account().PlayerId);
        }

        public static void UseVersion() {
            Report("use_version", "version", Application.version);
        }

        public static void LogPlayerStats() {
            PlayerAccount account = Account();
            Report("player_stats", "level", account.GetLevel(), "prestige", account.Prestige, "league", account.League,
                "rating", account.Rating, "coins", account.SoftCurrency, "gems", account.HardCurrency);
        }

        public static void LogPlayerStatOnFirstIAP(string product) {
            // Nothing is reported once HaveMadeIAP is true, so a call after the flag is set for
            // this purchase reports nothing.
            if (Account().HaveMadeIAP) {
                return;
            }
            PlayerAccount account = Account();
            Report("first_iap", "product", product, "level", account.GetLevel(), "coins", account.SoftCurrency, "gems", account.HardCurrency);
        }

        public static void LogPurchase(string name, int itemId, int price, Product.ECurrency currency, bool onSale = false) {
            Report("purchase", "name", name, "itemId", itemId, "price", price, "currency", currency, "onSale", onSale);
        }

        public static void PlayedGameType(GameMode gameMode, bool finished) {
            // ActiveMapID is sent as last assigned; nothing in this class resets it between races.
            Report("played_game_type", "gameMode", gameMode, "finished", finished, "mapId", ActiveMapID);
        }

        public static void PlayedArena() {
            Report("played_arena", "mapId", ActiveMapID);
        }

        public static void LogMapVote(string votedFor, string votedNotFor, bool voted) {
            Report("map_vote", "votedFor", votedFor, "votedNotFor", votedNotFor, "voted", voted);
        }

        public static void LogEquipedPowerups() {
            // Power-ups are sent as one comma-separated string, e.g. slots holding 3 and 7 give
            // "3,7".
            Report("equipped_powerups", "powerups", string.Join(",", Account().GetActiveOutfit().PowerUpsList));
        }

        public static void OnboardingGame(int step) {
            Report("onboarding_game", "step", step);
        }

        public static void OnboardingGameDetail(int index) {
            Report("onboarding_game_detail", "index", index);
        }

        public static void SetOnboardingState(int state) {
            Report("onboarding_state", "state", state);
        }

        public static void ClaimedOnboardingChallenge() {
            Report("claimed_onboarding_challenge");
        }

        public static void ClaimedDailyChallenge() {
            Report("claimed_daily_challenge");
        }

        public static void ClosedAppWithCompletedChallenge() {
            Report("closed_app_with_completed_challenge");
        }

        public static void CreatingUsername(int step) {
            Report("creating_username", "step", step);
        }

        public static void ForceUpdateBlocked(bool blocked) {
            Report("force_update", "blocked", blocked);
        }

        public static void FriendRequestSent() {
            Report("friend_request_sent");
        }

        public static void SentGift() {
            Report("sent_gift");
        }

        public static void PartyInviteSent() {
            Report("party_invite_sent");
        }

        public static void PartyInviteReceived() {
            Report("party_invite_received");
        }

        public static void GotStarterpackOffer(int source) {
            Report("starterpack_offer", "source", source);
        }

        public static void LookedAtScene(string scene) {
            Report("looked_at_scene", "scene", scene);
        }

        public static void HaveLookedAtNews() {
            Report("looked_at_news");
        }

        public static void HavePressedShareButton() {
            Report("pressed_share");
        }

        public static void LogRateApp(bool rated) {
            Report("rate_app", "rated", rated);
        }

        public static void LogConsecutiveLoginStat(int consecutiveLogins, int topConsecutiveLogins) {
            Report("consecutive_login", "count", consecutiveLogins, "top", topConsecutiveLogins);
        }

        public static void OpenAppBcNotfication(string analyticId) {
            Report("opened_by_notification", "analyticId", analyticId);
        }

        /// <summary>
        /// Reports the video type with how many videos of that type were started this session.
        /// </summary>
        public static void WatchesVideoTypeThisSession(string videoType) {
            // A null type is counted under the empty string, since a Dictionary key cannot be
            // null.
            string key = videoType ?? string.Empty;
            int count;
            // An unseen type leaves count at 0, so its first start reports 1.
            VideoTypesThisSession.TryGetValue(key, out count);
            // The stored and reported counts are the same number, e.g. the third start of a type
            // reports 3.
            VideoTypesThisSession[key] = ++count;
            Report("video_started", "videoType", key, "thisSession", count);
        }

        public static void WatchedVideoAds() {
            Report("video_watched", "adsThisSession", Account().AdsWatchedThisSession);
        }

        public static void ArenaRunPurchased() {
            Report("arena_run_purchased");
        }

        public static void ArenaRewardClaimed(int gems, int experience, int chestIndex) {
            Report("arena_reward_claimed", "gems", gems, "experience", experience, "chest", chestIndex);
        }

        public static void ArenaItemClaimed(int itemId, int chestIndex) {
            Report("arena_item_claimed", "itemId", itemId, "chest", chestIndex);
        }
    }
}
