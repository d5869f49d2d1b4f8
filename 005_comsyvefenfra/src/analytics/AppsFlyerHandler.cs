using UnityEngine;

namespace com.syvefen.fra.analytics {
    public class AppsFlyerHandler : MonoBehaviour {
        bool tokenSent;

        // Use this for initialization
        void Start() {
            // Registers the attribution keys on startup; FyberHandler sends its ad-watched events
            // through this.
            AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID("YOUR_APP_ID");
            AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");
        }

        // Update is called once per frame
        void Update() {

        }
    }
}
