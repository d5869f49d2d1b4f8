/*
 * Crate details screen that extends ShopInfo with gifting and buying. Awake links the shop's gift
 * overlay and fills in the sender name. Start shows the price, asks the social server for the
 * crate status and dresses the preview characters. OnClickAdd opens the overlay, which reports the
 * chosen friend back through SetGiftTo, and OnClickBuy sends the purchase. Server replies arrive
 * in SuccessCallback and ErrorCallback, and a finished purchase closes the scene from Update.
 */
using System.Collections.Generic;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using Response = com.syvefen.core.network.json.Response;

namespace com.syvefen.fra.scenes.shop
{
	public class ShopCrateInfo : ShopInfo
	{
		public int MaxItems { get; set; }

		private GiftFriendOverlay _giftOverlay;

		public Button Button;
		public Text ButtonTextSend;
		public Image Currency;
		public Text Cost;
		public Text From;

		public Text To;

		/// <summary>
		/// Null until SetGiftTo runs, after which it is sent as the recipient of the purchase.
		/// </summary>
		public string GiftToId { get; set; }

		private string _giftTo;

		public string GiftTo {
			get {
			    return _giftTo;
			}
		    set {
		        // An empty name shows SELECT and hides the send button and its text; any other
		        // value shows the name and the button.
		        _giftTo = value;
                if (string.IsNullOrEmpty(_giftTo))
                {
                    To.text = "SELECT";
                    ButtonTextSend.gameObject.SetActive(false);
                    Button.gameObject.SetActive(false);
                }
                else
                {
                    To.text = value;
                    ButtonTextSend.gameObject.SetActive(true);
                    Button.gameObject.SetActive(true);
                }
            }
		}

		private bool _close;

		public Dictionary<string, int> CrateItemsOwned;

		public List<SpineSetupController> SpineControllers = new List<SpineSetupController>();

		public void OnGiftOverlayActivate(bool newValue)
		{
			// Preview characters are hidden while the overlay is open and shown again when it
			// closes.
			ShowAvatars(!newValue);
		}

		public void ShowAvatars(bool b)
		{
			for (var i = 0; i < SpineControllers.Count; i++)
			{
				SpineControllers[i].gameObject.SetActive(b);
			}
		}

		private void EquipAvatars()
		{
			var accessories = new List<List<int>>();
			var contains = ShopInfo.Product.GetCrate();
			// MaxItems counts the crate contents, regardless of how many previews get dressed.
			MaxItems = contains.contents.Count;
			for (var i = 0; i < contains.spine.Count; i++)
			{
				// Each spine entry dresses one preview controller. Entries beyond the number of
				// controllers log a message and stop the loop, so four entries and three
				// controllers dress three.
				if (i > SpineControllers.Count - 1)
				{
					Debug.Log("EquipAvatars() number of spine setups to large for number of spine characters available");
					break;
				}
				for (var j = 0; j < contains.spine[i].Count; j++)
				{
					int itemId = contains.spine[i][j];
					ShopProduct product;
					if (Shop.GetProduct(itemId, out product, true))
					{
						SpineControllers[i].SetAccessory(product.AccessoryType, itemId, -1);
					}
				}
			}
		}

		public void SetGiftTo(string id, string name)
		{
			GiftTo = name;
			GiftToId = id;
		}

		protected override void Awake()
		{
			// Set before base.Awake so the send button starts hidden.
			GiftTo = string.Empty;
			_giftOverlay = Shop.Instance.GiftOverlay;

			From.text = Storage.Instance.PlayerAccount.Username;
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
			Cost.text = ShopInfo.Product.GetPrice().ToString();
			var request = new GetCrateStatusRequest(ShopInfo.Product.ItemId);
			SocialServer.Instance.SendRequest(request);

			EquipAvatars();
		}

		void Update()
		{
			UpdateClose();
		}

		private void UpdateClose()
		{
			if (_close)
			{
				// The scene name is parsed case-insensitively into LoadableScene, and Enum.Parse
				// throws when no member matches.
				var s = (ChangeScene.LoadableScene)System.Enum.Parse(typeof(ChangeScene.LoadableScene), gameObject.scene.name, true);
				ChangeScene.UnloadScene(s);
				_close = false;
			}
		}

		public void OnClickAdd()
		{
			_giftOverlay.ActivateOverlay(true, this, ShopInfo.Product.ItemId);
		}

		public void OnClickBuy()
		{
			// When HandleTopup returns false, the scene closes at once and nothing is sent.
			if (!Shop.Instance.HandleTopup(ShopInfo.Product))
			{
				_close = true;
				UpdateClose();
				return;
			}
			var request = new PurchaseCrateRequest(ShopInfo.Product.ItemId, GiftToId);
			SocialServer.Instance.SendRequest(request);
		}

		public override void SuccessCallback(Response response)
		{
			if (response is GetCrateStatusResponse)
			{
				// Stored before the overlay is notified; an error reply sets it to null instead.
				CrateItemsOwned = ((GetCrateStatusResponse)response).CrateItemsOwned;
				_giftOverlay.OnCrateStatus();
			}
			if (response is PurchaseCrateResponse)
			{
				// Closing is deferred to the next Update, and a failed purchase closes the same
				// way.
				_close = true;
			}
		}

		public override void ErrorCallback(Response response)
		{
			if (response is GetCrateStatusResponse)
			{
				CrateItemsOwned = null;
			}
			if (response is PurchaseCrateResponse)
			{
				_close = true;
			}
		}
	}
}
