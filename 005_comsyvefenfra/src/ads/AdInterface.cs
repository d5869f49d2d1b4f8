/*
 * Provides one shared ad helper that forwards its calls to a handler component found on the
 * "Globals" scene object. The helper is created the first time Instance is read, so that object
 * must already exist then. ShowVideo records that an ad was requested, which blocks interstitials
 * from then on. It also tells the social server, the party module and the music handler about the
 * video. It then either queues a ready video or shows a wait screen while a video is cached.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using UnityEngine;

namespace com.syvefen.fra.ads
{
    public class AdInterface
    {
        /// <summary>
        /// Created on the first read of Instance and reused by every later call.
        /// </summary>
        private static AdInterface _instance; 

        private FyberHandler _fyberHandler;
        
        /// <summary>
        /// Only ShowVideo sets this and nothing here clears it, so once any video is requested
        /// IsInterstitialReady returns false for the rest of this instance's life.
        /// </summary>
        private bool _haveWatchedAdThisSession;

        private AdInterface()
        {
            // GameObject.Find returns null when no object has that name, so this dereference
            // throws unless "Globals" is in the scene.
            _fyberHandler = GameObject.Find("Globals").GetComponent<FyberHandler>();
        }
        
        public static AdInterface Instance
        {
            get { return _instance ?? (_instance = new AdInterface()); }
        }
        
        public bool IsVideoReady()
        {
            return _fyberHandler.IsVideoReady();
        }
        
        /// <summary>
        /// Returns true only when all three hold: the Wi-Fi-only setting is on, the device is not
        /// on a local area network, and no video is ready. If any one of them fails, the button
        /// stays.
        /// </summary>
        public bool ShouldNotShowAdButton()
        {
            if (!Storage.Instance.Settings.BonusChestOnlyWifi)
            {
                return false;
            }
            
            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                return false;
            }
            
            if (IsVideoReady())
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Maps three reward types to the video-type strings passed on to the handler. Any other
        /// reward type gives an empty string, which ShowVideo forwards unchanged.
        /// </summary>
        private string GetVideoType(RewardType rewardTypeChestToCreate)
        {
            if (rewardTypeChestToCreate == RewardType.CoinVideo)
            {
                return "CoinVideo";
            }
            
            if(rewardTypeChestToCreate == RewardType.GemVideo)
            {
                return "GemVideo";
            }

            if(rewardTypeChestToCreate == RewardType.ConsecutiveLoginVideo)
            {
                return "DailyLoginVideo";
            }

            return string.Empty;            
        }
        
        public void ShowVideo(Request request, string videoType)
        {
            // Set as soon as a video is asked for, before knowing whether one is ready.
            _haveWatchedAdThisSession = true;

            com.syvefen.fra.network.entrypoint.SocialServer.Instance.SendPlayerStateRequest(PlayerState.WatchingAd);
            
            com.syvefen.fra.network.partyserver.PartyModule.Instance.PlayerChangedBubbleState(com.syvefen.fra.network.partyserver.PlayerState.WATCHING_VIDEO);

            com.syvefen.fra.audio.MusicHandler.OnStartVideoAd();

            // On the ready path, the wait screen gets nulls and the request travels with
            // QueueVideo. On the other path, the request and type go to the wait screen while
            // CacheVideo runs.
            if(IsVideoReady())
            {
                _fyberHandler.ShowBlockingWaitScreen(null, null);
                _fyberHandler.QueueVideo(request, videoType);
            }
            else
            {
                _fyberHandler.ShowBlockingWaitScreen(request, videoType);
                _fyberHandler.CacheVideo();
            }
        }
        
        public void HaveDoneIAP()
        {
            _fyberHandler.HaveDoneIAP();
        }
        
        public void LogGames()
        {
            _fyberHandler.LogGames();
        }

        /// <summary>
        /// Convenience overload that converts the reward type with GetVideoType first.
        /// </summary>
        public void ShowVideo(Request request, RewardType rewardTypeChestToCreate)
        {
            ShowVideo(request, GetVideoType(rewardTypeChestToCreate));
        }
        
        public bool IsInterstitialReady()
        {
            if (_haveWatchedAdThisSession)
                return false;
            
            return _fyberHandler.IsInterstitialReady();
        }

        public void ShowInterstitial()
        {
            _fyberHandler.ShowInterstitial();            
        }
    }
}
