/*
 * Shows powerups for one or more groups at once in PowerupList, driven by tabs and equip buttons.
 * _groupIndex holds the groups whose products Refresh concatenates. A tab click replaces it with
 * the tab's ID, and an equip-button click replaces it with each of the button's groups shifted by
 * one. Start picks the equip button for the auto-goto product's slot, clicks it and refreshes.
 * After the scroll rect is populated, the view scrolls to that powerup once, AutoGoto is cleared,
 * and OnDestroy resets the static equipping state.
 */
using System.Collections.Generic;
using com.syvefen.fra.config;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
    public class ShopOverlayPowerups : ShopOverlay
    {
        public GameObject PowerupList;
        public ScrollRect  PowerupScrollRect;

        private List<Tabs.EOverlayTab> _groupIndex = new List<Tabs.EOverlayTab>();

        protected override void OnDestroy()
        {
            ShopItem.Equipping = -1; //Reset this in case we exit this scene while equipping
            base.OnDestroy();
        }

        protected override void LoadData()
        {
            base.LoadData();
        }

        protected override void SaveData()
        {
            base.SaveData();
        }

		protected override void Awake()
        {
			// GROUP0 is the starting group until the OnClick in Start replaces it.
			_groupIndex.Add(ui.Tabs.EOverlayTab.GROUP0);
			base.Awake();
		}

		private EquipButton GetEquipButton(int index)
		{
			// Returns the first live button with a matching list index, or null when there is
			// none.
			foreach (EquipButton btn in EquipButton.EquipButtons)
			{
				if (btn && btn.PowerupListIndex == index)
				{
					return btn;
				}
			}
			return null;
		}

		private int GetCorrectTabToOpen()
		{
			// Maps the product slot to a button index: 0→0, 1→2, 2→3, 3→5, 4→6, 5→7. Any other
			// slot, or no auto-goto powerup, gives 0.
			int index = 0;
			ShopProduct product;
			if(ShopOverlay.AutoGoto > 0 && Shop.GetProduct(ShopOverlay.AutoGoto, out product) && product != null && product.GetProductType() == ShopProduct.EProductType.POWERUP)
			{
				int productSlot = product.GetSlot();
				if (productSlot == 0)
				{
					index = 0;
				}
				else if (productSlot == 1)
				{
					index = 2;
				}
				else if (productSlot == 2)
				{
					index = 3;
				}
				else if (productSlot == 3)
				{
					index = 5;
				}
				else if (productSlot == 4)
				{
					index = 6;
				}
				else if (productSlot == 5)
				{
					index = 7;
				}
			}

			return index;
		}

        protected override void Start()
		{
			int powerupIndexToOpen = GetCorrectTabToOpen();
			EquipButton btn = GetEquipButton(powerupIndexToOpen);
            ShopItem.EquippingPrime = powerupIndexToOpen;
            OnClick(btn);

			Refresh(-1, false);

			base.Start();
		}

		public override void Refresh(int itemId = -1, bool needResort = false)
		{
			List<ShopProduct> powerups = new List<ShopProduct>();
			for (int i = 0; i < _groupIndex.Count; i++)
			{
				// Products are concatenated in the order the groups were added.
				powerups.AddRange(Shop.GetPowerups(_groupIndex[i]));
			}
			Shop.RefreshItemsWithProducts(powerups.ToArray(), ref PowerupList, itemId);

			foreach (EquipButton button in EquipButton.EquipButtons)
			{
				button.SetActive();
			}

			base.Refresh(itemId, needResort);
		}

		public override void OnClick(Tabs tab)
		{
			ScrollRect scr = PowerupList.GetComponent<ScrollRect>();
			if (scr)
			{
				scr.verticalNormalizedPosition = 1.0f;
			}
			_groupIndex.Clear();

			_groupIndex.Add(tab.ID);

			ShopItem.Equipping = 0;
			Shop.Instance.FlagRefreshAndResort();
			base.OnClick( tab );

		}

		public override void OnClick(EquipButton equipButton)
		{
			ScrollRect scr = PowerupList.GetComponent<ScrollRect>();
			if (scr)
			{
				scr.verticalNormalizedPosition = 1.0f;
			}
			_groupIndex.Clear();
			for (int i = 0; i < equipButton.Groups.Count; i++) 
			{
				// Each button group value g becomes the enum value g + 1, so group 0 gives enum
				// value 1.
				_groupIndex.Add(((Tabs.EOverlayTab)(equipButton.Groups[i] + 1)));
			}

			Shop.Instance.FlagRefresh();
			
			base.OnClick( equipButton );
		}

		public void ScrollViewToPowerup(int itemId)
		{
			RectTransform viewRT = PowerupScrollRect.GetComponent<RectTransform>();
			ShopItem[] views = PowerupScrollRect.GetComponentsInChildren<ShopItem>();
			GridLayoutGroup grid = PowerupScrollRect.GetComponentInChildren<GridLayoutGroup>();
			// This is integer division: a 600-wide viewport with 200-wide items gives 3 items per
			// row.
			int gridsPerRow = (int)viewRT.rect.width / (int)views[0].GetComponent<RectTransform>().rect.width;
			float gridHeight = views[0].GetComponent<RectTransform>().rect.height + grid.spacing.y;
			float totalGridHeight = grid.GetComponent<RectTransform>().rect.height;
			float rowNum = 0;

			//get row
			for (int i = 0; i < views.Length; i++)
			{
				if (views[i].Product.ItemId == itemId)
				{
					// Item index 7 with 3 per row is row 2, and with gridHeight 220 that gives
					// rowNum 440; with a total grid height of 1100, the position is 1 − 440/880 =
					// 0.5. If the item is not found, rowNum stays 0 and the view stays at the top.
					int row = i / gridsPerRow;
					rowNum = row * gridHeight;
					break;
				}
			}

			PowerupScrollRect.verticalNormalizedPosition = 1.0f - rowNum / (totalGridHeight - gridHeight);
		}

		protected override void OnScrollRectPopulated()
		{
			if (ShopOverlay.AutoGoto > 0)
			{
				ScrollViewToPowerup (ShopOverlay.AutoGoto);
			}
			// AutoGoto is cleared whether or not a scroll happened.
			ShopOverlay.AutoGoto = 0; // but only attempt once (for now)
		}
    }
}
