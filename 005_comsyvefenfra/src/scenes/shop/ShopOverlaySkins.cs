/*
 * Fills the skins overlay with a product for each skin id in the store config that the shop
 * resolves, using the "Categories" object as the container. Start flags a refresh with resort, so
 * the first Refresh rebuilds the items and sorts them horizontally. Later refreshes without a
 * resort only update item state, and a tab click scrolls to the top and flags a plain refresh.
 */
using com.syvefen.fra.config;
using com.syvefen.fra.ui;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
	public class ShopOverlaySkins : ShopOverlay
	{
		#region Public

		public ShopOverlaySkins()
		{
		}

		#endregion

		#region Protected

		protected override void Awake()
		{
			_items = GameObject.Find("Categories");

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
		/// returns the skin items found in the shop
		/// </summary>
		/// <returns>Skin items in config order</returns>
		private ShopProduct[] GetSkins()
		{
			// The array is sized as an upper bound; ids the shop cannot resolve leave trailing
			// nulls that are trimmed below.
			ShopProduct[] products = new ShopProduct[Config.Instance.StoreConfig.skins.Count];
			int count = 0;
			foreach (int id in Config.Instance.StoreConfig.skins.Keys)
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
			ShopProduct[] skins = GetSkins();
			if (needResort)
		    {
				// _items is passed by ref, so the container read on the next line may be a
				// replacement.
				Shop.RefreshItemsWithProducts(skins, ref _items, itemId);
                ShopItem[] itemArray = _items.GetComponentsInChildren<ShopItem>(true);
                OverlayHorizontalLayoutSort(itemArray);
            }
            else
            {
                Shop.RefreshItemState(skins, ref _items);
            }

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
