/*
 * Shop buy button whose live instance is kept in a static field, so the static Purchasing can
 * relabel it for the selected item. OnClickBuy checks the product's preconditions and starts the
 * purchase through Shop. A static wait flag with a four-second window blocks new purchase requests
 * while a server answer is expected. WaitForServerResponse(true) stamps the time, and
 * WaitingForServerRespone reports true only inside that window.
 */
using UnityEngine;
using com.syvefen.fra.ui;
using com.syvefen.fra.config;
using System;
using com.syvefen.fra.audio;
using com.syvefen.fra.model;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.scenes.shop
{
	public class BuyButton : MonoBehaviour
	{
		//To protect the last purchase.
		static bool _waitingForServerResponse = false;
		/// <summary>
		/// The last button to run Awake wins. OnDestroy clears it so that Purchasing does nothing
		/// when no button exists.
		/// </summary>
		static BuyButton _instance = null;
		static DateTime _lastTryPurchaseTime = DateTime.MinValue;

		public UnityEngine.UI.Text ItemName = null;
		
		int _itemId = 0;

		public UnityEngine.UI.Button Button;
		public UnityEngine.UI.Text ItemInfo = null;

		/// <summary>
		/// A positive item id shifts the scroll element by a large negative offset and a
		/// non-positive id resets it to 0. ApplyName then fills or clears the texts.
		/// </summary>
		public static void Purchasing(int itemid)
		{
			if(_instance)
			{
				// Little hack to move the main button when the text is not empty
				ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.BUYBUTTON, itemid > 0 ? -999999f : 0);
				_instance.ApplyName(itemid);
			}
		}
		
		public void Awake()
		{
			_instance = this;
		}

		void OnDestroy()
		{
			_instance = null;
		}

		/// <summary>
		/// Hides the buy button for prize products and shows their prize info instead.
		/// </summary>
		void CheckForPrize(ShopProduct product)
		{
			if (Button != null)
			{
				Button.gameObject.SetActive(!product.IsPrize());

				if (ItemInfo != null)
				{
					ItemInfo.text = product.GetPrizeInfo();
				}
			}
		}

		/// <summary>
		/// An id of zero or less clears both texts. If a positive id is not found in the shop, the
		/// previous texts stay as they were.
		/// </summary>
		public void ApplyName(int item)
		{
			_itemId = item;

			// If the button is used for a product purchase.
            if (_itemId > 0)
			{
				ShopProduct product;
				if (Shop.GetProduct(_itemId, out product,false) && product != null)
				{
                    ItemName.text = product.GetName();
					CheckForPrize (product);
				}
			}
			else
			{
				ItemName.text = string.Empty;
				ItemInfo.text = string.Empty;
            }
		}

		// Use this for initialization
		public void Start ()
        {
		}
		
		// Update is called once per frame
		public void Update ()
		{
		}

		public static void WaitForServerResponse(bool shouldWait)
		{
			_waitingForServerResponse = shouldWait;
			if(shouldWait)
				_lastTryPurchaseTime = DateTime.UtcNow;
		}

		public static bool WaitingForServerRespone()
		{
			// For example, stamped at 12:00:00, a call at 12:00:03 returns true and a call at
			// 12:00:04 returns false, so a response that never comes blocks purchases for at most
			// four seconds.
			if(_waitingForServerResponse && DateTime.UtcNow < _lastTryPurchaseTime.AddSeconds(4))
				return true;
			return false;
		}

		/// <summary>
		/// The product lookup falls back to outfit slots. OTHER products must pass the gift,
		/// clan-boost and starter-pack checks, the last of which opens its popup instead of buying.
		/// A POWERUP sets the equip callback before the request is made.
		/// </summary>
		public void OnClickBuy()
		{
			if(MainMenu.ShowDisconnectAlert())
				return;

			ShopProduct product;
			if(Shop.GetProduct(_itemId, out product, false) || Shop.GetOutfitSlot(_itemId, out product))
			{
				if(product.GetProductType() == ShopProduct.EProductType.OTHER)
				{
					// Counts authentication friends plus clan members who are not friends, with a
					// null list counting as 0. A gift needs a total of at least 1.
					int friendCount = 0;
					if(Storage.Instance.FriendsState.FriendsFromAuthentication != null)
						friendCount += Storage.Instance.FriendsState.FriendsFromAuthentication.Count;
					if(Storage.Instance.PlayerAccount.GetClanMembersNotFriends() != null)
						friendCount += Storage.Instance.PlayerAccount.GetClanMembersNotFriends().Count;

					if (product.IsGift() && friendCount <= 0)
					{
                        ModalDialogue.CreateForceYes("NO FRIENDS", "YOU NEED AT LEAST 1 FRIEND TO SEND A GIFT TO.", null);
						return;
					}

					if (product.IsClanBoost() && !Storage.Instance.PlayerAccount.IsInClan())
					{
                        ModalDialogue.CreateForceYes("NO CLAN", "YOU NEED TO BE IN A CLAN TO BUY CLAN BOOST.", null);
						return;
					}

					if(product.IsStarterPack())
					{
						ChangeScene.LoadScene(ChangeScene.LoadableScene.StarterpackPopup, true);
						return;
					}

				}
				else if(product.GetProductType() == ShopProduct.EProductType.POWERUP)
				{
					ShopItem.EquippingPrimeCallback = ShopItem.EquippingPrime;
					if(Storage.Instance.OnboardingState != null)
						Storage.Instance.OnboardingState.ChangedOutfit(false, true);
				}

				// The wait check comes after the preconditions. When the request is accepted, the
				// shop is flagged for a re-sort and the preview is reset to item 0.
				if(WaitingForServerRespone()) return;
				if(Shop.Instance.PurchaseRequest(product))
				{
					Shop.Instance.FlagRefreshAndResort(-1);
					Shop.Instance.PreviewProduct(0);
				}
			}
		}
	}
}
