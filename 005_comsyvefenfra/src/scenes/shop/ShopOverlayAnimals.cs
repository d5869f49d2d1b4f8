/*
 * Fills the shop's animal overlay with a product for each avatar id in the store config that the
 * shop can resolve, using the "Categories" object as the item container. Start flags a refresh
 * with resort, so the first Refresh rebuilds the items and sorts them horizontally. Later
 * refreshes without a resort only update the state of the existing items. A tab click scrolls the
 * list to the top and flags a plain refresh.
 */
using com.syvefen.fra.config;
using com.syvefen.fra.ui;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
	public class ShopOverlayAnimals : ShopOverlay
	{
		#region Public

		public ShopOverlayAnimals()
		{
		}

		#endregion

		#region Protected

		protected override void Awake()
		{
			_items = GameObject.Find("Categories");
			if (!_items)
			{
			    Debug.LogError("ShopClothing::_itemList missing!");
			}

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
		/// returns the animal items found in the shop
		/// </summary>
		/// <returns>Animal items in config order</returns>
		private ShopProduct[] GetAnimals()
		{
			// The array is sized to the config count as an upper bound, and ids the shop cannot
			// resolve leave trailing nulls that the copy below trims; with 5 avatars and 4
			// resolved, the result has 4 entries.
			ShopProduct[] products = new ShopProduct[Config.Instance.StoreConfig.avatars.Count];
			int count = 0;
			foreach (int id in Config.Instance.StoreConfig.avatars.Keys)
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
			ShopProduct[] animals = GetAnimals();
		    if (needResort)
		    {
	            // _items is passed by ref, so this call can replace the container that the child
	            // lookup on the next line reads.
	            Shop.RefreshItemsWithProducts(animals, ref _items, itemId);
                ShopItem[] itemArray = _items.GetComponentsInChildren<ShopItem>(true);
                OverlayHorizontalLayoutSort(itemArray);
            }
            else
            {
                Shop.RefreshItemState(animals, ref _items);
            }

            base.Refresh(itemId, needResort);
		}


	    public override void OnClick(Tabs tab)
		{
			ScrollRect scr = _items.GetComponent<ScrollRect>();
			if (scr)
			{
				// A normalized vertical position of 1.0 is the top of a ScrollRect.
				scr.verticalNormalizedPosition = 1.0f;
			}

            Shop.Instance.FlagRefresh();
			base.OnClick( tab );
		}
		#endregion
	}
}
