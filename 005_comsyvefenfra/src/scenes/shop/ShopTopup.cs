/*
 * Shows the top-up prompt for a purchase that lacks currency, using the shortfall held in Shop's
 * static fields. If coins are missing and the player's gems cover Shop.GemsNeeded, it offers to
 * pay with gems; otherwise it reports the gem shortfall and sets _vault. ClickAgree then either
 * scrolls toward the vault or queues an arena or item purchase request, and unloads the top-up
 * scene. OnDestroy clears the shared purchase fields.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.globals;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.arena;
using com.syvefen.fra.ui;
using com.syvefen.fra.model;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
	public class ShopTopup : BaseScene
	{
		#region Public

		public Image CurrencySprite;
		public Text  Text;
		public Text  ButtonText;
		private bool _vault = false; // play button look into vault
		public System.Collections.Generic.List<Sprite> CurrencySprites = new System.Collections.Generic.List<Sprite>();

		public GameObject Yes;
		public GameObject GoToValueText;
		
		#endregion
		#region Protected

		protected override void Awake()
		{
			base.Awake();
		}
		
		protected override void Start()
		{
			base.Start();
			// With CoinsNeeded 200, GemsNeeded 10 and 25 gems, the gem offer is shown. With only 4
			// gems, the else branch lowers GemsNeeded to 6 and reports 6 missing gems.
			if (Shop.CoinsNeeded > 0 && Shop.GemsNeeded <= Storage.Instance.PlayerAccount.HardCurrency)
			{
				Text.text = "BUY THE MISSING " + Shop.CoinsNeeded + " COINS WITH YOUR GEMS?";
				ButtonText.text = ""+Mathf.Abs(Shop.GemsNeeded);
				CurrencySprite.sprite = CurrencySprites[1];
				GoToValueText.SetActive(false);
				Yes.SetActive(true);
			}
			else
			{
				if (Shop.CoinsNeeded > 0)
				{
					Shop.GemsNeeded -=  Storage.Instance.PlayerAccount.HardCurrency;
				}
				Text.text = "YOU DON'T HAVE ENOUGH COINS AND GEMS.\n YOU MISS "+Mathf.Abs(Shop.GemsNeeded)+" GEMS TO COMPLETE THIS PURCHASE.";
				GoToValueText.SetActive(true);
				Yes.SetActive(false);
				_vault = true;
			}
			
		}

		protected override void OnDestroy()
		{
			// Clearing the shared fields here means the next top-up starts from zero.
			Shop.GemsNeeded = 0;
			Shop.PurchaseItem = 0;
			Shop.ArenaPurchase = false;
			
			
		}
		private void Update()
		{
		}
		
		#endregion

		#region Public
		
		public void ClickAgree()
		{
			if (Shop.Instance)
			{
				Shop.Instance.PreviewProduct(0);
				Shop.Instance.FlagRefresh();
			}
			if (_vault)
			{
				SceneController.Instance.SetScrollRectScroll(2f, true);
				if (Shop.ArenaPurchase)
				{
					ChangeScene.UnloadScene(ChangeScene.LoadableScene.BuyArena);
				}
			}
			else
			{
				if (Shop.ArenaPurchase)
				{
					Shop.ArenaPurchase = false;
					SocialServer.Instance.QueueRequest(new PayForArenaRunRequest(Storage.Instance.PlayerAccount.SoftCurrency, Shop.GemsNeeded));
				}
				else
				{
					// Returns early without unloading if an earlier purchase is still waiting for
					// the server.
					if (BuyButton.WaitingForServerRespone())
					{
						return;
					}
					BuyButton.WaitForServerResponse(true);
					SocialServer.Instance.QueueRequest(new PurchaseItemRequest(Shop.PurchaseItem, Storage.Instance.PlayerAccount.SoftCurrency, Shop.GemsNeeded));
				}
			}
			// Runs on every path except the early return above.
			ChangeScene.UnloadScene(ChangeScene.LoadableScene.GemTopUp);
		}

		#endregion	
	}
}
