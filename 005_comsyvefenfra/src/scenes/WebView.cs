/*
 * In-app web page scene. Awake sets up the native web view with a JavaScript message handler plus
 * load and error callbacks, loads the static URL, scales fixed margins to the screen width, and
 * clears the unread-news count and its notification. The page is made visible on its first load,
 * the back button follows whether the view can go back, and YouTube links are opened outside the
 * app.
 */
using com.syvefen.core.log;
using com.syvefen.fra.ads;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.message;
using com.syvefen.fra.utils;
using UnityEngine;
using Response = com.syvefen.core.network.json.Response;
using NotificationManager = com.syvefen.fra.utils.NotificationManager;

namespace com.syvefen.fra.scenes
{
    public class WebView : BaseScene
    {
        public WebViewObject WebViewObject;
        public GameObject BackButton;
        private bool _initialLoadComplete;
        private bool _autoBackedAwayFromYouTube = false;
        /// <summary>
        /// Must be set before the scene loads, since Awake reads it; only spaces are
        /// percent-encoded.
        /// </summary>
        public static string URL;

        protected override void Awake () {
            base.Awake();
            WebViewObject.Init(
                                cb: (msg) => {
                                    Debug.Log(string.Format("CallFromJS[{0}]", msg));
                                    if (msg != null) {
                                        // A message starting with share: passes the text after the
                                        // prefix to ShareSocialMedia, and any other message
                                        // containing youtube is opened as a URL outside the app.
                                        if (msg.StartsWith("share:")) {
                                            var text = msg.Substring("share:".Length);
                                            ShareSocialMedia.ShareText(null, null, text);
                                        } else if (msg.Contains("youtube")) {
                                            Application.OpenURL(msg);
                                        }
                                    }
                                },
                                err: WVErrorCallback,
                                ld: WVLoadedCallback,
                                useMetal: true,
                                userAgent: "Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53"
            );

            WebViewObject.LoadURL(URL.Replace(" ", "%20"));


            // Margins are given for a 1334-pixel-wide layout and scaled by the real screen width.
            // On a 667-pixel-wide screen the factor is 0.5, giving 113, 56, 113 and 18.
            int[] marginPixelsUnscaled = {226, 112, 226, 36};

            int unscaledHorizontalRes = 1334;

            float conversion = (float)Screen.width / (float)unscaledHorizontalRes;
            Loggers.Player.Info("Height: {0}, Width: {1}, Scale: {2}", Screen.height, Screen.width, conversion);
            for (int i = 0; i < marginPixelsUnscaled.Length; i++) marginPixelsUnscaled[i] = (int)(marginPixelsUnscaled[i] * conversion);

            WebViewObject.SetMargins(
                                    marginPixelsUnscaled[0], 
                                    marginPixelsUnscaled[1], 
                                    marginPixelsUnscaled[2],
                                    marginPixelsUnscaled[3]);
            
            Storage.Instance.PlayerAccount.UnreadNewsItems = 0;
            NotificationManager.DestroyNotification("News");
        }


        protected override void Start()
        {
            base.Start();
            FraAnalytics.HaveLookedAtNews();
        }

        void Update()
        {
            // Checked every frame because navigation inside the page can change whether going back
            // is possible.
            BackButton.SetActive(WebViewObject.CanGoBack());
        }

        public void GoBack()
        {
            if (WebViewObject.CanGoBack())
            {
                WebViewObject.GoBack();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            WebViewObject.SetVisibility(false);
        }

        private void WVErrorCallback (string msg) {
            Debug.Log(string.Format("CallOnError[{0}]", msg));
        }

        private void WVLoadedCallback (string msg) {
            Debug.Log(string.Format("CallOnLoaded[{0}]", msg));

            // Visibility is turned on by the first load only, and later loads leave it as it is.
            if (!_initialLoadComplete) {
                _initialLoadComplete = true;
                WebViewObject.SetVisibility(true);
            }

            // A YouTube page loaded inside the view makes the view step back once and opens that
            // URL outside the app. The flag stops this from repeating until a non-YouTube page
            // loads and resets it.
            if (msg != null && msg.Contains("youtube")) {
                if (!_autoBackedAwayFromYouTube) {
                    _autoBackedAwayFromYouTube = true;
                    // only want to auto-back away once.
                    if (WebViewObject.CanGoBack()) {
                        WebViewObject.GoBack();
                    }
                    Application.OpenURL(msg);
                }
            } else {
                _autoBackedAwayFromYouTube = false;
            }
        }
    }
}
