/*
 * Force-update screen that records an analytics flag of false when it is shown, and true when the
 * player chooses to open the app store page.
 */
using com.syvefen.fra.analytics;
using UnityEngine;

namespace com.syvefen.fra.scenes
{
    public class UpdateApp : MonoBehaviour
    {
        // Use this for initialization
        void Start () {
            FraAnalytics.ForceUpdateBlocked(false);
        }

        public void GoToAppStore() {
            FraAnalytics.ForceUpdateBlocked(true);
            OpenAppStores();
        }

        public static void OpenAppStores()
        {
            Application.OpenURL("market://details?id=com.syvefen.fra");
        }
    }
}
