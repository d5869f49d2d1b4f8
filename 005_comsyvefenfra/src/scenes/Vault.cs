/*
 * Gem shop scene that exposes itself through a static Instance set in Awake. Choosing a tier
 * remembers the tier name and opens the purchase overlay. When the server confirms an iOS or
 * Android gem purchase, PurchaseResponse plays a gem animation toward the gems counter, notifies
 * the ad interface and analytics, and marks the account as having made a purchase. While the scene
 * is active, a timer ramps up each frame and shows a free-gems bubble once it is full.
 */
using System;
using com.syvefen.core.log;
using com.syvefen.fra.ads;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.core.network.entrypoint;
using com.syvefen.core.network.json;
using com.syvefen.fra.network.message.iap;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using NotificationManager = com.syvefen.fra.utils.NotificationManager;
using Object = UnityEngine.Object;
using Response = com.syvefen.core.network.json.Response;

namespace com.syvefen.fra.scenes
{
    public class Vault : BaseScene
    {
        public Transform Anchor;

        /// <summary>
        /// Overwritten by each Vault that wakes. PurchaseResponse reads its Anchor, so a live Vault
        /// must exist when a purchase reply arrives.
        /// </summary>
        public static Vault Instance = null;

        private Vector2 _waveOffset = Vector2.zero;

        /// <summary>
        /// Set by BuyGem and read by PurchaseResponse for the first-purchase analytics event; it
        /// stays null until a tier has been chosen.
        /// </summary>
        string tierBought;

        private float _bearTimer = 0f;
        private bool _showBear = false;

        public GameObject TheBearBehindTheVault;
        public GameObject TheBearsFreeGemsBubble;

        protected override void Awake()
        {
            Instance = this;
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }



        public override void SuccessCallback(Response response) {
            // Both platform replies are handled the same way, and any other response type is
            // ignored.
            if (response is BuyGemsIosResponse)
            {
                BuyGemsIosResponse castedResponse = (BuyGemsIosResponse)response;
                PurchaseResponse(castedResponse.GemsToAddVisually);
            }else if (response is BuyGemsAndroidResponse)
            {
                BuyGemsAndroidResponse castedResponse = (BuyGemsAndroidResponse)response;
                PurchaseResponse(castedResponse.GemsToAddVisually);
            }
        }
        
        public override void OnEnterScene()
        {
            _showBear = true;
            
            base.OnEnterScene();
            FraAnalytics.LookedAtScene("vault");
        }

        public override void OnLeaveScene()
        {
            _showBear = false;

            base.OnLeaveScene();
            // Cleared on leaving so the account isn't left flagged as being in the middle of a
            // purchase.
            Storage.Instance.PlayerAccount.CurrentlyDoingIAP = false;
        }

        private void Update () {
            UpdateTheBear();
        }

        private bool ShouldShowBear()
        {
            return _showBear;
        }

        private void UpdateTheBear()
        {
            float bearSpeed = 0.5f;
            float sign = ShouldShowBear() ? bearSpeed : -bearSpeed;
            // Ramps at 0.5 per second toward 1 while the scene is shown and toward 0 otherwise.
            // From a timer of 0 the bubble appears 2 seconds after entering, and it hides on the
            // first frame after leaving, once the timer drops below 1.
            _bearTimer = Mathf.Clamp(_bearTimer + Time.deltaTime * sign, 0f, 1f);

            if (TheBearsFreeGemsBubble)
            {
                bool show = Mathf.Approximately(_bearTimer, 1.0f);
                if (TheBearsFreeGemsBubble.activeSelf != show)
                {
                    TheBearsFreeGemsBubble.SetActive(show);
                }
            }

        }

        public void PurchaseResponse(int toAdd) {

            var currencyElement = PlayerAccount.GetCurrencyElement(Product.ECurrency.GEMS);

            var scrollElement = currencyElement.GetComponent<ScrollElement>();

            CurrencyJuiceAnimation.CreateCoinAnimation(Instance.Anchor, Vector3.zero, scrollElement.TargetPosition(), toAdd, Product.ECurrency.GEMS);
            AdInterface.Instance.HaveDoneIAP();
            FraAnalytics.LogPlayerStatOnFirstIAP(tierBought);
            Storage.Instance.PlayerAccount.HaveMadeIAP = true;

        }


        /// <summary>
        /// Records the tier for the first-purchase analytics event. Tier 3 maps to the product ID
        /// "com.syvefen.fra.t3". Nothing is shown when the disconnect alert fires.
        /// </summary>
        public void BuyGem(int tier)
        {
            if (MainMenu.ShowDisconnectAlert())
            {
                return;
            }
            tierBought = "Tier" + tier;
            var productId = "com.syvefen.fra.t" + tier;
            IapOverlay.Show(Canvas.transform, productId);
        }


        public void OnClickFreeGems()
        {
            ChangeScene.LoadScene(ChangeScene.LoadableScene.freegems, true, true);
        }
    }
}
