/*
 * Lists crates and boosts in the shop's "OtherList" object. GetOtherProducts resolves crate ids
 * first and then boost ids through the shop. Refresh always rebuilds the items from that list
 * whatever needResort is, and passes needResort on to the base. Start flags a refresh with resort,
 * and tab clicks scroll to the top and flag a plain refresh.
 */
using com.syvefen.fra.config;
using com.syvefen.fra.ui;
using UnityEngine;
using UnityEngine.UI;
using NotificationIcon = com.syvefen.fra.utils.NotificationIcon;

namespace com.syvefen.fra.scenes.shop
{
	public class ShopOverlayOther : ShopOverlay
	{
		#region Public

		public ShopOverlayOther()
		{
		}

		#endregion

        #region Protected

		protected override void Awake()
        {
	        _items = GameObject.Find("OtherList");

            base.Awake();
        }

        protected override void Start()
		{
			Shop.Instance.FlagRefreshAndResort();

			base.Start();
		}

		#endregion

		#region Private		

		/// <summary>
		/// returns the crate and boost items found in the shop
		/// </summary>
		/// <returns>Crate items followed by boost items</returns>
		private ShopProduct[] GetOtherProducts() 	// used to be other only, now boosts and crates, but naming can remain
		{
			// The array is sized as an upper bound for both lists; with 3 crates and 2 boosts, one
			// of them unresolved, 4 products are returned with the crates first.
			ShopProduct[] products = new ShopProduct[Config.Instance.StoreConfig.boosts.Count + Config.Instance.StoreConfig.crates.Count];
			int count = 0;
			foreach (int id in Config.Instance.StoreConfig.crates.Keys)
			{
				ShopProduct product;
				if (Shop.GetProduct(id, out product))
				{
					products[count++] = product;
				}
			}
			foreach (int id in Config.Instance.StoreConfig.boosts.Keys)
			{
				ShopProduct product;
				if (Shop.GetProduct(id, out product))
				{
					products[count++] = product;
				}
			}

			//remove garbage
			ShopProduct[] properProducts = new ShopProduct[count];
			for(int i = 0; i < count; ++i)
			{
				properProducts[i] = products[i];
			}
			return properProducts;
		}

		#endregion

		#region Public

		public override void Refresh(int itemId = -1, bool needResort = false)
		{
			ShopProduct[] products = GetOtherProducts();
			// Unlike the other overlays, this rebuilds on every refresh and applies no horizontal
			// sort.
			Shop.RefreshItemsWithProducts(products, ref _items, itemId);

			base.Refresh(itemId, needResort);
		}

        public override void OnClick(Tabs tab)
		{
			ScrollRect scr = _items.GetComponent<ScrollRect>();
			if (scr)
			{
				scr.verticalNormalizedPosition = 1.0f;
			}

			Shop.Instance.FlagRefresh();
			base.OnClick( tab );
		}
		#endregion
	}
}
