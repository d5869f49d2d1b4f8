/*
 * Presents the starter pack offer for product 11006, filling the gem, coin and local price text
 * from the store config and the in-app purchase service. It passes values 3, 4 and 5 to the
 * analytics call when the offer is shown, when buy is pressed and when the purchase succeeds.
 * Buying is refused while disconnected or when the account already owns the item; otherwise an IAP
 * overlay opens and the buy button is hidden. A successful BuyItemIapResponse shows the first
 * reward item, flags a shop resort if the shop is loaded, records the purchase and unloads the
 * popup.
 */
using System;
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.iap;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message.iap;
using com.syvefen.fra.scenes.arena;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
	public class Starterpack : BaseScene
	{
		public Text  PriceText;
		public Text  CoinText;
		public Text  GemText;
		public Text  GiftText;
		public GameObject BuyButton;

		private string _bundleId;

		protected override void Start()
		{
			base.Start();
			SetCostInfo();

			FraAnalytics.GotStarterpackOffer(3);
		}

		private void Update()
		{

		}

		private void SetCostInfo()
		{
			int starterPackId = 11006;
			// The bundle id is the IAP base path plus the product id; BuyButtonPress checks
			// ownership against the same id.
			_bundleId = InAppPurchase.BaseProductPath + starterPackId;

			StarterPackContents contents = Config.Instance.StoreConfig.GetProduct(starterPackId).GetStarterPackContents();
			// When the contents are null, the price shows "Error" and the gem and coin texts are
			// left as they were.
			if (contents == null)
			{
				PriceText.text = "Error";
				return;
			}

			GemText.text = "" +contents.Gems;
			CoinText.text = "" +contents.Coins;

			PriceText.text               = InAppPurchase.GetInstance().GetLocalPrice(_bundleId);
		}

		#region Public

		public void BuyButtonPress()
		{
			if (MainMenu.ShowDisconnectAlert())
			{
				return;
			}

			// check to make sure we don't have it already before we continue
			if (Storage.Instance.PlayerAccount.ItemsOwned.Contains(11006))
			{
				ModalDialogue.CreateForceYes("FAILED", "You already own this item.");
				return;
			}

			FraAnalytics.GotStarterpackOffer (4);
			IapOverlay.Show(Canvas.transform, _bundleId);
			// Hiding the button stops the overlay from being opened again while a purchase is in
			// progress.
			this.BuyButton.SetActive(false);
		}
		public override void SuccessCallback(Response response)
		{
			base.SuccessCallback(response);
			if(response is BuyItemIapResponse)
			{
				FraAnalytics.GotStarterpackOffer (5);

				BuyItemIapResponse buyItemIapResponse = (BuyItemIapResponse)response;
				// Only the first reward item is shown, and only when the reward list exists and is
				// non-empty.
				if (buyItemIapResponse.Rewards != null && buyItemIapResponse.Rewards.Items != null && buyItemIapResponse.Rewards.Items.Count > 0)
				{
					ItemRewards.ShowItemReward(buyItemIapResponse.Rewards.Items[0]);
				}
				
				// A resort is flagged only when both the shop scene and its instance exist.
				if (SceneIsLoaded.Shop() && Shop.Instance)
				{
					Shop.Instance.FlagRefreshAndResort();
				}

				ads.AdInterface.Instance.HaveDoneIAP();
				FraAnalytics.LogPlayerStatOnFirstIAP("starterPack");
				Storage.Instance.PlayerAccount.HaveMadeIAP = true;
				ChangeScene.UnloadScene(ChangeScene.LoadableScene.StarterpackPopup);
			}
		}
		#endregion
	}
}
