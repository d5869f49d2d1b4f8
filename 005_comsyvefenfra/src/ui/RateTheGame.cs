/*
 * Handles the three buttons of a rate-the-app popup. Each one logs the choice to FraAnalytics,
 * records it on the player account and destroys the popup; Now and Never also send a request to
 * the social server, and Now opens the app stores. RateAppDone gets true for Now and Never but
 * false for Later.
 */
using com.syvefen.fra.analytics;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.scenes;
using UnityEngine;

namespace com.syvefen.fra.ui
{
    public class RateTheGame : MonoBehaviour
    {
        private void RemoveSelf()
        {
            Destroy(this.gameObject);
        }

        public void RateNow()
        {
            FraAnalytics.LogRateApp(true);
            Storage.Instance.PlayerAccount.RateAppDone(true);
            SocialServer.Instance.SendRequest(new RateTheGameRequest(RateAppState.Rated));
            UpdateApp.OpenAppStores();
            RemoveSelf();
        }

        public void RateLater()
        {
            FraAnalytics.LogRateApp(false);
            Storage.Instance.PlayerAccount.RateAppDone(false);
            RemoveSelf();
        }

        public void RateNever()
        {
            FraAnalytics.LogRateApp(false);
            Storage.Instance.PlayerAccount.RateAppDone(true);
            SocialServer.Instance.SendRequest(new RateTheGameRequest(RateAppState.Never));
            RemoveSelf();
        }
    }
}
