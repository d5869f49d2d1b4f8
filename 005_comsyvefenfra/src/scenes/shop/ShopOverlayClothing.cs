/*
 * Drives the clothing overlay, which shows one accessory group at a time (hats, glasses, neck,
 * chest, handheld, feet or trails), chosen by _groupIndex. Refresh reads the selected group's
 * product ids from the store config, then either rebuilds and sorts the items or only updates
 * their state. Once the scroll rect has been populated, the next Refresh centres on the auto-goto
 * item a single time. OnScrollRectPopulated maps the auto-goto product's accessory type to a tab
 * and force-clicks it, and OnClick stores the clicked tab as the group and flags a resort.
 * CheckForNotification pushes per-category counts to the main menu and icons, and Update then runs
 * a timer that resets the hats tab icon.
 */
using System.Collections.Generic;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;
using NotificationIcon = com.syvefen.fra.utils.NotificationIcon;
    
namespace com.syvefen.fra.scenes.shop
{
	public class ShopOverlayClothing : ShopOverlay
	{
		#region Public

		public ShopOverlayClothing()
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

			// Hats is the starting group until a tab click or the auto-goto lookup changes it; it
			// is set before base.Awake runs.
			_groupIndex = ui.Tabs.EOverlayTab.GROUP1;
			base.Awake();
		}

        protected override void Start()
		{
			Shop.Instance.FlagRefreshAndResort();

			base.Start();
		}

		protected override void OnScrollRectPopulated()
		{
			// The flag is raised only after the group is chosen, so the next Refresh centres on
			// AutoGoto within the right group's items.
			SetAutoGoToGroup();
			_autogotoReady = true;
		}

		public override void CheckForNotification()
		{
			// All seven calls receive this same variable by ref, so any value one call writes is
			// what the next call starts from.
			int stamp = 0;

			// clothing notifications
			MainMenu.Instance().Notification(NotificationIcon.ENotificationType.CLOTHING_HATS, CollectNotifications(NotificationIcon.ENotificationType.CLOTHING_HATS, ref stamp));
			MainMenu.Instance().Notification(NotificationIcon.ENotificationType.CLOTHING_GLASSES, CollectNotifications(NotificationIcon.ENotificationType.CLOTHING_GLASSES, ref stamp));
			MainMenu.Instance().Notification(NotificationIcon.ENotificationType.CLOTHING_NECK, CollectNotifications(NotificationIcon.ENotificationType.CLOTHING_NECK, ref stamp));
			MainMenu.Instance().Notification(NotificationIcon.ENotificationType.CLOTHING_BODY, CollectNotifications(NotificationIcon.ENotificationType.CLOTHING_BODY, ref stamp));
			MainMenu.Instance().Notification(NotificationIcon.ENotificationType.CLOTHING_HANDS, CollectNotifications(NotificationIcon.ENotificationType.CLOTHING_HANDS, ref stamp));
			MainMenu.Instance().Notification(NotificationIcon.ENotificationType.CLOTHING_FEET, CollectNotifications(NotificationIcon.ENotificationType.CLOTHING_FEET, ref stamp));
			MainMenu.Instance().Notification(NotificationIcon.ENotificationType.CLOTHING_TRAILS, CollectNotifications(NotificationIcon.ENotificationType.CLOTHING_TRAILS, ref stamp));

            // The counts are read back only after all seven categories have been stored in the
            // main menu above.
            NotificationIcon.Notify(MainMenu.Instance().GetNumNotifications(NotificationIcon.ENotificationType.CLOTHING_HATS),       NotificationIcon.ENotificationType.CLOTHING_HATS);
			NotificationIcon.Notify(MainMenu.Instance().GetNumNotifications(NotificationIcon.ENotificationType.CLOTHING_GLASSES),     NotificationIcon.ENotificationType.CLOTHING_GLASSES);
			NotificationIcon.Notify(MainMenu.Instance().GetNumNotifications(NotificationIcon.ENotificationType.CLOTHING_NECK),        NotificationIcon.ENotificationType.CLOTHING_NECK);
			NotificationIcon.Notify(MainMenu.Instance().GetNumNotifications(NotificationIcon.ENotificationType.CLOTHING_BODY),        NotificationIcon.ENotificationType.CLOTHING_BODY);
			NotificationIcon.Notify(MainMenu.Instance().GetNumNotifications(NotificationIcon.ENotificationType.CLOTHING_HANDS),       NotificationIcon.ENotificationType.CLOTHING_HANDS);
			NotificationIcon.Notify(MainMenu.Instance().GetNumNotifications(NotificationIcon.ENotificationType.CLOTHING_FEET),        NotificationIcon.ENotificationType.CLOTHING_FEET);
			NotificationIcon.Notify(MainMenu.Instance().GetNumNotifications(NotificationIcon.ENotificationType.CLOTHING_TRAILS),      NotificationIcon.ENotificationType.CLOTHING_TRAILS);
			// Arms the countdown in UpdateResetInitialGroup, which resets the hats tab icon once
			// about two seconds of frame time have passed.
			_resetInitialGroupNotificationTimer = 2.0f;
		}

	    #endregion

		#region Private
		/// <summary>
		/// The selected accessory group; GetGroupProducts handles only GROUP1 to GROUP7.
		/// </summary>
		private Tabs.EOverlayTab _groupIndex;
        private float _resetInitialGroupNotificationTimer = 0.0f;
        private bool _autogotoReady = false;

		private void UpdateResetInitialGroup()
		{
			// The timer counts down only while it is positive. For example, 2.0 with 0.5-second
			// frames reaches 0 on the fourth frame, is clamped to zero, and resets the icon
			// exactly once.
			if (_resetInitialGroupNotificationTimer > 0)
			{
				_resetInitialGroupNotificationTimer -= Time.deltaTime;
			    if (_resetInitialGroupNotificationTimer <= 0)
			    {
					_resetInitialGroupNotificationTimer = 0;
					ResetTabNotificationIcon(null, NotificationIcon.ENotificationType.CLOTHING_HATS);
			    }
			}
		}
		
		void Update()
		{
			// The scroll-rect callback runs before the timer on each frame.
			UpdateScrollRectCallback();
			UpdateResetInitialGroup();
		}
		
		private void SetAutoGoToGroup()
		{
		    // A positive AutoGoto is an item id to jump to. If the product is not found,
		    // _groupIndex keeps its current value, but that tab is still force-clicked.
		    if (ShopOverlay.AutoGoto > 0)
		    {
                ShopProduct product;
                if (Shop.GetProduct(ShopOverlay.AutoGoto, out product))
                {
                    switch (product.AccessoryType)
                    {
                        case AccessoriesIndecies.Hat:
                            _groupIndex = ui.Tabs.EOverlayTab.GROUP1;
                            break;
                        case AccessoriesIndecies.Glasses:
                            _groupIndex = ui.Tabs.EOverlayTab.GROUP2;
                            break;
                        case AccessoriesIndecies.Neck:
                            _groupIndex = ui.Tabs.EOverlayTab.GROUP3;
                            break;
                        case AccessoriesIndecies.Chest:
                            _groupIndex = ui.Tabs.EOverlayTab.GROUP4;
                            break;
                        case AccessoriesIndecies.Handheld:
                            _groupIndex = ui.Tabs.EOverlayTab.GROUP5;
                            break;
                        case AccessoriesIndecies.Feet:
                            _groupIndex = ui.Tabs.EOverlayTab.GROUP6;
                            break;
                        case AccessoriesIndecies.Trail:
                            _groupIndex = ui.Tabs.EOverlayTab.GROUP7;
                            break;
                        // Any other accessory type logs an error and leaves _groupIndex unchanged.
                        default:
                            Debug.LogError("U in the wrong overlay yo!");
                            break;
                    }
                }

                ui.Tabs.ForceClickTab(_groupIndex);
            }
		}
		
		private ShopProduct[] GetGroupProducts(Tabs.EOverlayTab group)
		{
			// Only GROUP1 to GROUP7 assign a dictionary here, so callers must pass one of those
			// groups.
			IDictionary<int, ShopProduct> groupProducts = null;
			switch (group)
			{
				case ui.Tabs.EOverlayTab.GROUP1:
					groupProducts = Config.Instance.StoreConfig.hats;
					break;
				case ui.Tabs.EOverlayTab.GROUP2:
					groupProducts = Config.Instance.StoreConfig.glasses;
					break;
				case ui.Tabs.EOverlayTab.GROUP3:
					groupProducts = Config.Instance.StoreConfig.necks;
					break;
				case ui.Tabs.EOverlayTab.GROUP4:
					groupProducts = Config.Instance.StoreConfig.chest;
					break;
				case ui.Tabs.EOverlayTab.GROUP5:
					groupProducts = Config.Instance.StoreConfig.handheld;
					break;
				case ui.Tabs.EOverlayTab.GROUP6:
					groupProducts = Config.Instance.StoreConfig.feet;
					break;
				case ui.Tabs.EOverlayTab.GROUP7:
					groupProducts = Config.Instance.StoreConfig.trails;
					break;
			}

			// The array is sized as an upper bound, and unresolved ids are trimmed by the copy
			// below, as in the other overlays.
			ShopProduct[] products = new ShopProduct[groupProducts.Count];
			int count = 0;
			foreach (int id in groupProducts.Keys)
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
			ShopProduct[] targetProducts = GetGroupProducts(_groupIndex);
			if (needResort)
		    {
				Shop.RefreshItemsWithProducts(targetProducts, ref _items, itemId);
                // This is checked after the refresh because _items is passed by ref; the return
                // skips both the sort and base.Refresh.
                if (_items == null)
				{
					return; // for some reason _items gets destroyed
				}
                ShopItem[] itemArray = _items.GetComponentsInChildren<ShopItem>(true);
                OverlayHorizontalLayoutSort(itemArray);
            }
            else
            {
                Shop.RefreshItemState(targetProducts, ref _items);
            }

			// This is one-shot: clearing both the flag and AutoGoto stops later refreshes from
			// centring again.
			if (_autogotoReady && AutoGoto > 0)
			{
				_autogotoReady = false;
				CenterOnItem(AutoGoto);
				AutoGoto = 0;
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

 			// Unity's object test treats a destroyed or null tab as false, which keeps the current
 			// group.
 			if (tab)
			{
				_groupIndex = tab.ID;
			}
			else
			{
				Debug.LogWarning("OnClick(Tabs tab) Tab not passed in");
			}
 
 			base.OnClick(tab);

			// The resort is flagged after base.OnClick so that the newly selected group's items
			// are rebuilt.
			if (Shop.Instance)
			{
				Shop.Instance.FlagRefreshAndResort();
			}
		}
		#endregion
	}
}
