/*
 * Lets the player pay for an arena run, either with in-game currency or by watching a video, from
 * a scene loaded on top of the menu. Start decides whether the video option is offered and reads
 * the arena run product from the store config. BuyArena sends players who cannot afford the run to
 * the gem top-up scene; otherwise it queues a pay request and shows a spinning sawblade. The
 * server answer arrives in SuccessCallback or ErrorCallback, and Update closes the scene with a
 * timeout message if no answer clears _startedBuy within eight seconds. _startedBuy also blocks
 * Close, so every closing path clears it first.
 */
using System;
using com.syvefen.core.network.json;
using com.syvefen.fra.ads;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.globals;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.arena;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;


namespace com.syvefen.fra.scenes.arena
{
    public class BuyArenaScene : BaseScene
    {
        //------------------------------------------------------------------------------
        #region Inspector fields
        public GameObject BuyButton, ExitButton, PayButton, PayVideoButton;
        public Image SawbladeImage;
        public Text HeaderText;
        public Text OrText;
        public Text PriceText;
        #endregion



        //------------------------------------------------------------------------------
        #region Private fields
        private bool _startedBuy;
        /// <summary>
        /// Deadline for the pending purchase. MaxValue means no deadline, so the comparison in
        /// Update stays false until BuyArena sets a real time.
        /// </summary>
        private DateTime _toAutoClose = DateTime.MaxValue;
        /// <summary>
        /// Set in Start and reused by BuyArena and SuccessCallback for the affordability check and
        /// the purchase log, so both rely on Start having run.
        /// </summary>
        private Product   product;
        #endregion



        //------------------------------------------------------------------------------
        #region extended BaseScene
        protected override void Awake()
        {
            base.Awake();
        }

        public void Close()
        { 
            // While a purchase is pending the scene stays open to receive the response, so callers
            // that close after a result clear _startedBuy first.
            if (_startedBuy) return;
            // The enum value is parsed from the Unity scene name, ignoring case; Enum.Parse throws
            // if no LoadableScene member matches.
            var scene  = (ChangeScene.LoadableScene)Enum.Parse(typeof(ChangeScene.LoadableScene), gameObject.scene.name, true);
            ChangeScene.UnloadScene(scene);
        }

        protected override void Start()
        {
            base.Start();
            var freeRunsLeft = Storage.Instance.ArenaState.RemainingFreeRunsThisCycle;
            // With no free runs left or the ad button suppressed, the video option is hidden and
            // the pay button is moved to x = 0 at the buy button's height, with z left at 0.
            if (freeRunsLeft <= 0 || AdInterface.Instance.ShouldNotShowAdButton())
            {
                PayButton.GetComponent<RectTransform>().localPosition = new Vector3(0.0f, BuyButton.GetComponent<RectTransform>().localPosition.y);
                PayVideoButton.SetActive(false);
            }

            product = Config.Instance.StoreConfig.ArenaRun;
            PriceText.text = "" + product.GetPrice();

            ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.COINS, 999999);
        }

        internal void Update()
        {
            if (_startedBuy)
            {
                // Eight seconds have passed since BuyArena with no response, so the flag is
                // cleared to let Close run.
                if (DateTime.UtcNow > _toAutoClose)
                {
                    _startedBuy = false;
                    Close();
                    ModalDialogue.CreateForceYes("Timeout", "Could not complete the purchase, please try again");
                }
                else
                {
                    // Rotation is scaled by frame time, so the spin speed does not depend on frame
                    // rate.
                    SawbladeImage.transform.Rotate(VectorUtils.SawbladeLoadingIconRotateDir * Time.deltaTime * -125);
                }
            }
        }
        #endregion



        //------------------------------------------------------------------------------
        #region Public API
        public static bool OpenArenaGemTopOf(Product product)
        {
            // Returns true only when the player cannot afford the product and has been sent to gem
            // top-up, which tells BuyArena to stop. Example: with 300 soft currency, a price of
            // 500 and a gem ratio of 30, the deficit is -200, GemsNeeded = ceil(200 / 30) = 7 and
            // CoinsNeeded = 200.
            if (!Storage.Instance.PlayerAccount.CanBuy(product.GetCurrency(), product.GetPrice()))
            {
                var deficitCoins = Storage.Instance.PlayerAccount.SoftCurrency - product.GetPrice();
                Shop.GemsNeeded = Mathf.CeilToInt(Mathf.Abs(deficitCoins) / (float)Config.Instance.StoreConfig.GemRatio);
                Shop.CoinsNeeded = product.GetPrice() - Storage.Instance.PlayerAccount.SoftCurrency;
                Shop.Currency = product.GetCurrency();
                Shop.ArenaPurchase = true;
                ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.GEMS, 999999);
                ChangeScene.LoadScene(ChangeScene.LoadableScene.GemTopUp, true);
                return true;
            }
            return false;
        }

        public void BuyArena()
        {
            if (MainMenu.ShowDisconnectAlert()) return;
            if (OpenArenaGemTopOf(product)) return;

            // The timeout starts before the request is queued, and exit and buy are hidden so the
            // player cannot close the scene or buy twice while waiting.
            _toAutoClose = DateTime.UtcNow.AddSeconds(8);
            _startedBuy = true;
            ExitButton.SetActive(false);
            BuyButton.SetActive(false);
            SawbladeImage.gameObject.SetActive(true);
            OrText.gameObject.SetActive(false);
            HeaderText.text = string.Empty;
            SocialServer.Instance.QueueRequest(new PayForArenaRunRequest());
        }

        public void WatchVideoForArena()
        {
            if (MainMenu.ShowDisconnectAlert()) return;
            // The request is handed to the ad interface with the "ArenaVideo" tag instead of being
            // sent from here.
            var request = new PayForArenaRunRequest(true);
            AdInterface.Instance.ShowVideo(request, "ArenaVideo");
        }

        public void GoToVault()
        {
            SceneController.Instance.ScrollToScene(ChangeScene.LoadableScene.vault);
            Close();
        }

        public override void SuccessCallback(Response response)
        {
            // Other responses routed to this scene are ignored.
            if (response is PayForArenaRunResponse)
            {
                FraAnalytics.ArenaRunPurchased();

                FraAnalytics.LogPurchase("ArenaRun", 0, product.GetPrice(), product.GetCurrency(), false);
                var mainMenu = FindObjectOfType<MainMenu>();
                if (mainMenu)
                {
                    mainMenu.UpdateBothPlayButtons();
                }

                // Cleared before Close, which would otherwise return early; the arena game request
                // and the finding scene follow the unload.
                _startedBuy = false;
                Close();
                SocialServer.Instance.SendRequest(GetGameServerRequest.RequestArenaGame());
                ChangeScene.LoadScene(ChangeScene.LoadableScene.findingArena);
            }
        }

        public override void ErrorCallback(Response response)
        {
            base.ErrorCallback(response);
            if (response is PayForArenaRunResponse)
            {
                // Same order as the success path: clear the flag so Close runs, then show the
                // error dialog.
                _startedBuy = false;
                Close();
                ModalDialogue.CreateForceYes("Error", "Could not complete the purchase, please try again");
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Resets both special triggers so the values set in Start or OpenArenaGemTopOf do not
            // outlive this scene.
            ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.COINS, 0);
            ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.GEMS, 0);
        }

        #endregion
    }
}
