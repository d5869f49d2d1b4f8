/*
 * Connects the Fyber ad SDK to game logic for rewarded videos and interstitials. Init starts the
 * SDK once, and every public method stays a no-op until it has. Cache requests are answered
 * through the FyberCallback events subscribed in OnEnable, which store ready Ad objects that
 * showing then consumes. A rewarded flow stores a success Request and a video type through
 * QueueVideo or ShowBlockingWaitScreen. Update then counts down frames and timers to show the
 * video or give up. OnAdFinished queues the request to SocialServer, clears the watching flag,
 * restores presence state and logs the view to AppsFlyer.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.audio;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes;
using FyberPlugin;
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayerState = com.syvefen.fra.model.PlayerState;
using PartyPlayerState = com.syvefen.fra.network.partyserver.PlayerState;

namespace com.syvefen.fra.ads {
    /// <summary>
    /// Handles everything needed to be done with ads, and interfaces between fyber and FRA logic
    /// </summary>
    public class FyberHandler : MonoBehaviour {
        /// <summary>
        /// The reward request. It is queued to SocialServer after a rewarded video that was not
        /// aborted, or when the cache wait ends with no video. It is cleared afterwards.
        /// </summary>
        private Request _videoSuccsessRequest;
        private string _videoType;
        /// <summary>
        /// Frame countdown set to 3 by QueueVideo. Update decrements it and calls ShowVideo on the
        /// third frame.
        /// </summary>
        private int _waitLoops = 0;
        private bool _haveStarted = false;
        /// <summary>
        /// When true, Start skips Init.
        /// </summary>
        private bool _dontStart = false;
        private Ad _rewardedVideoAd;
        private Ad _interstitialAd;
        /// <summary>
        /// Seconds until the overlay is removed automatically by CheckWaitForAdTimer.
        /// </summary>
        private float _waitForAdTimer;
        /// <summary>
        /// Seconds left to wait for a rewarded ad to arrive. While it is positive, OnAdNotAvailable
        /// and OnRequestFail leave the overlay in place.
        /// </summary>
        private float _waitForCacheAdTimer;
        private GameObject _instanceOverlay;

        private void Start() {
            if(_dontStart) {
                return;
            }
            Init();
        }

        /// <summary>
        /// Init is only called from Start, so if it returns early here the SDK stays unstarted for
        /// this component's lifetime.
        /// </summary>
        private void Init() {
            if(_haveStarted) {
                return;
            }

            string appid = "YOUR_FYBER_APP_ID";
            string apiKey = "YOUR_FYBER_SECURITY_TOKEN";

            // Returning here on carrier data leaves _haveStarted false, so every later call is
            // ignored.
            if(Storage.Instance.Settings.BonusChestOnlyWifi && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
                return;
            }

            FyberPlugin.Settings fyberSettings = Fyber.With(appid)
                .WithSecurityToken(apiKey)
                .Start();

            User.SetAppVersion(Application.version);

            // Turns off the SDK's own notifications on completion and reward.
            fyberSettings.NotifyUserOnCompletion(false);
            fyberSettings.NotifyUserOnReward(false);

            User.PutCustomValue("dev", "false");

            _haveStarted = true;
            _waitForAdTimer = 0f;
            Debug.Log("Fyber have started");
        }

        #region videoadd

        /// <summary>
        /// Gives a bool if ad can be shown
        /// </summary>
        /// <returns>Bool if ad can be shown</returns>
        public bool IsVideoReady() {
            // True only once the SDK has started and OnAdAvailable has stored a rewarded ad that
            // has not been consumed.
            if(!_haveStarted) {
                return false;
            }
            if(_rewardedVideoAd == null) {
                return false;
            }
            return true;
        }

        public void HaveDoneIAP() {
            if(!_haveStarted) {
                return;
            }
            User.PutCustomValue("doneIAP", "true");
        }

        public void LogGames() {
            if(!_haveStarted) {
                return;
            }
            User.PutCustomValue("gamesPlayed", "" + Storage.Instance.PlayerAccount.QuickPlayGamesPlayed);
        }

        /// <summary>
        /// Queues a video that fyber will show as soon as loaded
        /// </summary>
        /// <param name="request">The request to run when the video has been watched</param>
        /// <param name="videoType"></param>
        public void QueueVideo(Request request, string videoType) {
            // Without a cached ad the request is dropped rather than kept.
            if(!_haveStarted || _rewardedVideoAd == null) {
                return;
            }
            _videoSuccsessRequest = request;
            _videoType = videoType;
            _waitLoops = 3;
        }

        /// <summary>
        /// Will show video
        /// </summary>
        public void ShowVideo() {
            if(!_haveStarted || _rewardedVideoAd == null) {
                return;
            }
            // Cleared again in OnAdFinished.
            Storage.Instance.PlayerAccount.CurrentlyWatchingVideo = true;

            FraAnalytics.WatchesVideoTypeThisSession(_videoType);
            _rewardedVideoAd.Start();
            // The ad object is single-use, so CacheVideo must run again before the next video.
            _rewardedVideoAd = null;
        }

        /// <summary>
        /// Shows loading screen during video
        /// </summary>
        /// <param name="request">The request to run if we go through with launching the video or null if it's just the blocker</param>
        /// <param name="videoType"></param>
        public void ShowBlockingWaitScreen(Request request = null, string videoType = null) {
            // With no request, the overlay is just a blocker removed after 3 seconds. With a
            // request, it waits up to 4 seconds for a cached ad, and CheckWaitForCacheNewAdTimer
            // or GotCachedVideo decide what happens.
            if(request == null) {
                _waitForAdTimer = 3f;
            } else {
                _waitForCacheAdTimer = 4f;
                _videoSuccsessRequest = request;
                _videoType = videoType;
            }

            // The overlay is instantiated at most once and drawn on the UIOverlay sorting layer.
            if(!_instanceOverlay) {
                _instanceOverlay =
                    Instantiate(Resources.Load<GameObject>("Prefab/UI/AdOverlay"));

                Canvas canvas = _instanceOverlay.GetComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingLayerName = "UIOverlay";
            }
        }

        private void CheckWaitForAdTimer() {
            if(_waitForAdTimer > 0f) {
                _waitForAdTimer -= Time.deltaTime;
                if(_waitForAdTimer <= 0f) {
                    RemoveOverlay();
                }
            }
        }

        /// <summary>
        /// Called from OnAdAvailable. It only acts while a cache wait has more than 0.1 seconds
        /// left. For example, an ad arriving 1.5 seconds into a 4-second wait leaves 2.5 seconds,
        /// so the video is shown and the overlay gets the 3-second timer.
        /// </summary>
        private void GotCachedVideo() {
            if(_waitForCacheAdTimer > 0.1f) {
                _waitForCacheAdTimer = 0f;
                _waitForAdTimer = 3f;
                ShowVideo();
            }
        }

        private void CheckWaitForCacheNewAdTimer() {
            if(_waitForCacheAdTimer > 0f) {
                _waitForCacheAdTimer -= Time.deltaTime;
                if(_waitForCacheAdTimer <= 0f) {
                    // When the wait runs out without a video, the overlay is removed, presence is
                    // restored and the stored request is still queued.
                    if(IsVideoReady()) {
                        _waitForAdTimer = 3f;
                        ShowVideo();
                    } else {
                        RemoveOverlay();
                        SendPlayerStates();
                        if(_videoSuccsessRequest != null) {
                            SocialServer.Instance.QueueRequest(_videoSuccsessRequest);
                            _videoSuccsessRequest = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Zeroing both timers cancels any pending wait, so no later timeout fires.
        /// </summary>
        private void RemoveOverlay() {
            _waitForAdTimer = 0f;
            _waitForCacheAdTimer = 0f;
            if(_instanceOverlay != null) {
                Destroy(_instanceOverlay);
                _instanceOverlay = null;
            }
        }
        #endregion

        #region rewarded video
        /// <summary>
        /// Caches the next rewarded Video ad
        /// </summary>
        public void CacheVideo() {
            if(!_haveStarted) {
                return;
            }
            // The result arrives through the AdAvailable, AdNotAvailable or RequestFail callbacks.
            RewardedVideoRequester.Create().Request();
        }
        #endregion

        #region Interstitial ad
        /// <summary>
        /// Returns wether or not the next interstitial ad is ready
        /// </summary>
        /// <returns></returns>
        public bool IsInterstitialReady() {
            if(!_haveStarted) {
                return false;
            }
            // Starts caching when nothing is stored, so a later call may return true.
            if(_interstitialAd == null) {
                CacheInterstitial();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows interstitial
        /// </summary>
        public void ShowInterstitial() {
            if(!_haveStarted) {
                return;
            }
            if(_interstitialAd != null) {
                Storage.Instance.PlayerAccount.CurrentlyWatchingVideo = true;
                _interstitialAd.Start();
                _interstitialAd = null;
            }
        }

        /// <summary>
        /// Caches next interstitial
        /// </summary>
        public void CacheInterstitial() {
            if(!_haveStarted) {
                return;
            }
            InterstitialRequester.Create()
                .Request();
        }
        #endregion

        #region Fyber callbacks

        /// <summary>
        /// The frame countdown runs before both timers on each frame.
        /// </summary>
        void Update() {
            if(_waitLoops > 0) {
                _waitLoops--;
                if(_waitLoops == 0) {
                    ShowVideo();
                }
            }
            CheckWaitForAdTimer();
            CheckWaitForCacheNewAdTimer();
        }

        private void OnApplicationPause(bool isPaused) {
        }

        /// <summary>
        /// Subscriptions mirror OnDisable, so callbacks are only received while the component is
        /// enabled.
        /// </summary>
        void OnEnable() {
            FyberCallback.NativeError += OnNativeExceptionReceivedFromSDK;
            FyberCallback.AdAvailable += OnAdAvailable;
            FyberCallback.AdNotAvailable += OnAdNotAvailable;
            FyberCallback.RequestFail += OnRequestFail;
            FyberCallback.AdStarted += OnAdStarted;
            FyberCallback.AdFinished += OnAdFinished;
        }

        void OnDisable() {
            FyberCallback.NativeError -= OnNativeExceptionReceivedFromSDK;
            FyberCallback.AdAvailable -= OnAdAvailable;
            FyberCallback.AdNotAvailable -= OnAdNotAvailable;
            FyberCallback.RequestFail -= OnRequestFail;
            FyberCallback.AdStarted -= OnAdStarted;
            FyberCallback.AdFinished -= OnAdFinished;
        }

        public void OnNativeExceptionReceivedFromSDK(string message) {
        }

        /// <summary>
        /// Clears the stored ad of that format so a started ad is never reused.
        /// </summary>
        private void OnAdStarted(Ad ad) {
            switch(ad.AdFormat) {
                case AdFormat.REWARDED_VIDEO:
                    _rewardedVideoAd = null;
                    break;
                case AdFormat.INTERSTITIAL:
                    _interstitialAd = null;
                    break;
            }
        }

        /// <summary>
        /// Presence comes from party membership and whether a MainMenu exists in the scene. In the
        /// menu a party member is InFriendParty and anyone else is Online. Outside the menu every
        /// player is Playing, and the bubble is set to ONLINE or IN_GAME to match.
        /// </summary>
        private void SendPlayerStates() {
            MainMenu menu = FindObjectOfType<MainMenu>();
            bool inMainMenu = menu != null;

            if(PartyModule.Instance.InParty()) {
                if(inMainMenu) {
                    SocialServer.Instance.SendPlayerStateRequest(PlayerState.InFriendParty);
                } else {
                    SocialServer.Instance.SendPlayerStateRequest(PlayerState.Playing);
                }
            } else {
                if(inMainMenu) {
                    SocialServer.Instance.SendPlayerStateRequest(PlayerState.Online);
                } else {
                    SocialServer.Instance.SendPlayerStateRequest(PlayerState.Playing);
                }
            }

            if(inMainMenu) {
                PartyModule.Instance.PlayerChangedBubbleState(PartyPlayerState.ONLINE);
            } else {
                PartyModule.Instance.PlayerChangedBubbleState(PartyPlayerState.IN_GAME);
            }
        }

        private void OnAdFinished(AdResult result) {
            // The overlay is removed for every format before the format-specific handling.
            RemoveOverlay();

            switch(result.AdFormat) {
                case AdFormat.INTERSTITIAL:
                    Storage.Instance.PlayerAccount.CurrentlyWatchingVideo = false;
                    LogAdSeenToAppsFlyer(false);
                    break;

                case AdFormat.REWARDED_VIDEO:
                    FraAnalytics.WatchedVideoAds();
                    SendPlayerStates();
                    // it's the rewarded video ad
                    if(result.Message == "CLOSE_FINISHED") {
                        // video was completed
                        // here is where one would give the incentive to the user
                        if(_videoSuccsessRequest != null) {
                            SocialServer.Instance.QueueRequest(_videoSuccsessRequest);
                        }
                    } else if(result.Message == "CLOSE_ABORTED") {
                        // video was not completed
                    } else {
                        // we don't know what happened with the video
                        if(_videoSuccsessRequest != null) {
                            // Any message other than the two known ones still queues the request.
                            // Only CLOSE_ABORTED withholds it.
                            SocialServer.Instance.QueueRequest(_videoSuccsessRequest);
                        }
                    }

                    // Cleared for every outcome so a later video cannot reuse an old request.
                    _videoSuccsessRequest = null;

                    // Stored as whole seconds from ConvertToTimestamp.
                    User.PutCustomValue("lastVideoTime", "" + ConvertToTimestamp(DateTime.Now));

                    Debug.Log("rewarded video closed with result: " + result.Status + "and message: " + result.Message);

                    Storage.Instance.PlayerAccount.CurrentlyWatchingVideo = false;
                    MusicHandler.OnFinishedVideoAd();
                    LogAdSeenToAppsFlyer(true);
                    break;
            }
        }

        /// <summary>
        /// Placement is only sent for videos, using the _videoType stored by the last QueueVideo or
        /// ShowBlockingWaitScreen.
        /// </summary>
        private void LogAdSeenToAppsFlyer(bool video) {
            Dictionary<string, string> logRichEventData = new Dictionary<string, string>();
            if(video) {
                logRichEventData.Add("af_placement", _videoType);
                logRichEventData.Add("af_video", "true");
                AppsFlyer.trackRichEvent("af_ad_watched", logRichEventData);
            } else {
                logRichEventData.Add("af_video", "false");
                AppsFlyer.trackRichEvent("af_ad_watched", logRichEventData);
            }
        }

        private int ConvertToTimestamp(DateTime value) {
            // The epoch is converted to local time before subtracting, and the int cast truncates
            // fractions: 90.7 seconds becomes 90.
            TimeSpan span = (value - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime());
            return (int)span.TotalSeconds;
        }

        /// <summary>
        /// A rewarded ad may also trigger a video that is waiting through GotCachedVideo.
        /// </summary>
        private void OnAdAvailable(Ad ad) {
            switch(ad.AdFormat) {
                case AdFormat.REWARDED_VIDEO:
                    _rewardedVideoAd = ad;
                    GotCachedVideo();
                    break;
                case AdFormat.INTERSTITIAL:
                    _interstitialAd = ad;
                    break;
            }
        }

        private void OnAdNotAvailable(AdFormat adFormat) {
            // During a cache wait the overlay is kept, so CheckWaitForCacheNewAdTimer decides the
            // outcome when the timer runs out.
            if(_waitForCacheAdTimer <= 0f) {
                RemoveOverlay();
            }
            switch(adFormat) {
                case AdFormat.REWARDED_VIDEO:
                    _rewardedVideoAd = null;
                    break;
                case AdFormat.INTERSTITIAL:
                    _interstitialAd = null;
                    break;
            }
        }

        private void OnRequestFail(RequestError error) {
            Debug.Log("OnRequestError: " + error.Description);
            // As in OnAdNotAvailable, the overlay survives a failure while a cache wait is
            // running.
            if(_waitForCacheAdTimer <= 0f) {
                RemoveOverlay();
            }
        }

        #endregion
    }
}
