/*
 * Sorts the ShopItem objects under _items into three sections: up to NumFeatured featured items,
 * the items for the current outfit avatar, and the remaining available items, with hidden products
 * moved to the end. Featured picks are made in order: unowned golden items, then sale, new or
 * theme items, then at most one item per rarity level. OnCollapseToggle reruns this sort each time
 * a section is collapsed or expanded, and LoadData and SaveData keep the collapse flags in
 * PlayerPrefs per overlay type. Each overlay adds itself to Shop.Overlays in Awake and removes
 * itself in OnDestroy. Refresh starts a two-frame countdown in Update that ends by scrolling to
 * the static AutoGoto item, and static helpers count unseen shop items against totals saved in
 * PlayerPrefs.
 */
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using com.syvefen.fra.model;
using com.syvefen.fra.config;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace com.syvefen.fra.scenes.shop
{
    public class ShopOverlay : BaseScene
    {
        #region Members
        /// <summary>
        /// Item id shared by all overlays. LoadAutoPurchasing, CloseScene and OnDestroy pass it to
        /// the shop, and OnScrollRectPopulated scrolls to it when it is above zero and then sets it
        /// back to 0.
        /// </summary>
        public static int AutoGoto = 0;

        /// <summary>
        /// Highest number of random featured picks for each rarity level, enforced through
        /// _RandomFeaturedRarityCounter.
        /// </summary>
        private const int NUM_RARE_RANDOM_FEATURED = 1;

        /// <summary>
        /// Indexes into _collapsed and picks the section button in ToggleButton; OWNED has a
        /// collapse flag but no button or group here.
        /// </summary>
        private enum EToggleType
        {
            INVALID = -1,
            FEATURED,
            OWNED,
            AVATAR,
            AVAILABLE,
            NUM_TYPES
        }

        protected Shop _shop;
        /// <summary>
        /// Read-only view of _tabs, which LoadTabs fills during Awake.
        /// </summary>
        public List<Tabs> TabsList { get { return _tabs; } }

        public GameObject Tabs; // Filled
        protected List<Tabs> _tabs = new List<Tabs>();
        /// <summary>
        /// Root that OnCollapseToggle searches, inactive objects included, for every ShopItem to
        /// re-sort.
        /// </summary>
        protected GameObject _items;

        /// <summary>
        /// Scene that CloseScene unloads.
        /// </summary>
        public ChangeScene.LoadableScene OwningSceneName = ChangeScene.LoadableScene.shop;

        public GridLayoutGroup Featured; // Filled
        public Text _featuredText; // Filled
        public Button FeaturedButton; // Filled

        public GridLayoutGroup Avatars; // Filled
        public Text _avatarsText; // Filled
        public Button AvatarButton; // Filled

        public GridLayoutGroup Available; // Filled
        public Text _availableText; // Filled
        public Button AvailableButton; // Filled

        public Button OnboardingButton;

        /// <summary>
        /// Most items the featured section can hold; Awake also uses it as the Featured grid's
        /// constraint count.
        /// </summary>
        public int NumFeatured = 3;
        /// <summary>
        /// Search order for CenterOnItem (Featured, Avatars, Available), filled in LoadData from
        /// whichever groups are assigned.
        /// </summary>
        private List<GridLayoutGroup> gridLayoutGroups = new List<GridLayoutGroup>();

        protected List<ShopItem> _featured = new List<ShopItem>();
        protected List<ShopItem> _avatars = new List<ShopItem>();
        protected List<ShopItem> _available = new List<ShopItem>();

        /// <summary>
        /// Selects which store count ResetNotification records as seen when the overlay starts.
        /// </summary>
        public NotificationIcon.ENotificationType NotifcationType = NotificationIcon.ENotificationType.NONE;

        /// <summary>
        /// Anchor that AttachOverlayToShop moved into the scroll scene; it is set only if that move
        /// happened, so OnDestroy destroys only an anchor this overlay moved.
        /// </summary>
        ScrollAnchor _anchor = null;

        /// <summary>
        /// Frames left before OnScrollRectPopulated runs; 0 means no countdown is running.
        /// </summary>
        int _scrollRectReady = 0;
        #endregion

        #region UnityMethods

        protected override void Awake()
        {
            // Registration must pair with the Remove in OnDestroy, otherwise GetOnboardingButton
            // could return a button from a destroyed overlay.
            Shop.Overlays.Add(this);
            _shop = Shop.Instance;

            if (!_shop)
            {
                Debug.LogError("Shop is closed.");
            }
            // Tabs are linked to this overlay before base.Awake runs.
            LoadTabs();
            base.Awake();

            if (Featured)
            {
                Featured.constraintCount = NumFeatured;
            }
        }

        protected override void Start()
        {
            // LoadData runs first so collapse state and grid order are ready before the
            // notification, purchase and anchor steps that follow.
            LoadData();
            base.Start();
            ResetNotification();
            LoadAutoPurchasing();
            AttachOverlayToShop();
        }

        public static Button GetOnboardingButton()
        {
            // Returns the onboarding button of the first registered overlay that has one, in
            // Shop.Overlays order, or null if none does.
            for (int i = 0; i < Shop.Overlays.Count; i++)
            {
                if (Shop.Overlays[i].OnboardingButton)
                {
                    return Shop.Overlays[i].OnboardingButton;
                }
            }
            return null;
        }

        /// <summary>
        /// Count of random featured picks per rarity level; index is rarity minus one, so rarities
        /// 1 to 4 fit. FindFeaturedItems clears it before each sort.
        /// </summary>
        private int[] _RandomFeaturedRarityCounter = new int[4];

        /// <summary>
        /// looks through the list of gridLayoutGroups (featured, avatar, availble)
        /// also keeps  track of the offset for debugging
        /// returns true if the item is found, false by default
        /// </summary>
        public bool CenterToItem(GridLayoutGroup group, int itemId, ref float offset)
        {
            // Returns false when the group is not inside a ScrollRect, so CenterOnItem moves on to
            // the next group.
            ScrollRect scrollRect = group.GetComponentInParent<ScrollRect>();
            if (!scrollRect)
            {
                Debug.LogWarning("cant find scroll rect");
                return false;
            }
            var scroll_transform = scrollRect.gameObject.GetComponent<RectTransform>();
            var items = group.GetComponentsInChildren<ShopItem>();
            RectTransform trans = null;

            // Position of the match among the group's ShopItems; it decides which row the item
            // sits in.
            int index = 0;
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].Product != null &&
                    items[i].Product.ItemId == itemId)
                {
                    index = i;
                    trans = items[i].GetComponent<RectTransform>();
                    break;
                }
            }

            var csf = group.GetComponentInParent<ContentSizeFitter>();
            // item not found check to see if group is active, 
            // if active return false
            if (!trans)
            {
                // Item not in this group: add the group's height and layout spacing to offset, so
                // a later group's row offset starts below this section.
                if (csf)
                {
                    var rt = group.GetComponent<RectTransform>();
                    var vlg = group.GetComponentInParent<VerticalLayoutGroup>();
                    offset += (rt.rect.height - rt.anchoredPosition.y + vlg.spacing);
                }
                return false;
            }

            float height = 0;
            if (csf)
            {
                // Scroll range is the content height minus one item height, so the last row can
                // still reach the bottom.
                var content_rt = csf.GetComponent<RectTransform>();
                height = content_rt.rect.height;
                var rt = group.GetComponent<RectTransform>();
                height -= trans.rect.height;

                float width = content_rt.rect.width;
                float itemWidth = trans.rect.width;
                // Items per row come from the content width. Example: width 600 and item width 200
                // give 3 per row, so index 4 is in row 1 and adds one item height to offset.
                int num = Mathf.FloorToInt(width / itemWidth);
                int row_index = Mathf.FloorToInt(index / (float)num);
                offset += trans.rect.height * row_index;
            }

            // In ScrollRect, 1 is the top and 0 the bottom. Example: content 1000 and item 200
            // give height 800; an offset of 200 gives 1 - 200/800 = 0.75.
            float normalize = 1 - offset / height;
            normalize = Mathf.Clamp01(normalize);
            scrollRect.verticalNormalizedPosition = normalize;
            return true;
        }

        void LoadAutoPurchasing()
        {
            ShopProduct product;
            // Returns early only when the product exists and is already owned or equipped; in
            // every other case, including an unknown id, StartPurchasing gets AutoGoto.
            if (Shop.GetProduct(AutoGoto, out product))
            {
                if (product.GetProductState() ==
                    ShopProduct.EProductState.OWNED ||
                    product.GetProductState() ==
                    ShopProduct.EProductState.EQUIPPED)
                {
                    return;
                }
            }
            ShopItem.StartPurchasing(AutoGoto);
        }

        protected virtual void OnScrollRectPopulated()
        {
            // AutoGoto is cleared even when no item was centered, so a later Refresh does not
            // scroll to the same item again.
            if (AutoGoto > 0)
            {
                CenterOnItem(AutoGoto);
            }
            AutoGoto = 0;
        }

        public void CenterOnItem(int itemId)
        {
            bool found = false;
            float index = 0;
            // offset is shared by all groups, so each group where the item is not found adds its
            // height before the next group is searched.
            for (int i = 0; i < gridLayoutGroups.Count; i++)
            {
                if (CenterToItem(gridLayoutGroups[i], itemId, ref index))
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                Debug.LogError("CenterOnItem   item not found");
            }
        }
        public void OnValueChanged()
        {
        }

        void Update()
        {
            UpdateScrollRectCallback();
        }
        protected void UpdateScrollRectCallback()
        {
            // Counts down once per Update; the callback fires when the count goes from 1 to 0, two
            // frames after ApplyScrollRectReady, so centering reads rects the layout has had two
            // frames to place.
            if (_scrollRectReady > 0)
            {
                _scrollRectReady--;
                if (_scrollRectReady == 0)
                {
                    OnScrollRectPopulated();
                }
            }
        }

        void ApplyScrollRectReady()
        {
            _scrollRectReady = 2;
        }

        private static bool DoesItemExist(ShopItem i)
        {
            // Counts as existing only when both the ShopItem and its Product are set; the featured
            // checks rely on this before they read Product.
            if (i == null)
            {
                return false;
            }
            if (i.Product == null)
            {
                return false;
            }
            return true;
        }

        private static bool IsZoneImportant(ShopProduct p)
        {
            // Themes at or below zero never count. Any other theme matches if it equals the stored
            // primary or secondary theme.
            int theme = p.GetTheme();
            if (theme <= 0)
            {
                return false;
            }

            // current theme
            if (theme == (int)Storage.Instance.ThemeState.primaryTheme) return true;
            // if primary not set to theme zone
            if (theme == (int)Storage.Instance.ThemeState.secondaryTheme) return true;

            return false;
        }

        public static bool IsPrimeFeatured(ShopItem i, ShopProduct p = null, bool ignoreOwned = false)
        {
            ShopProduct product;
            // When the item or its product is missing, the separate product p is checked instead;
            // with neither, the result is false.
            if (!DoesItemExist(i))
            {
                if (p == null)
                {
                    return false;
                }
                product = p;
            }
            else
            {
                product = i.Product;
            }
            if (product.GetProductState() == ShopProduct.EProductState.HIDDEN)
            {
                return false;
            }
            // ignoreOwned lets callers include owned and equipped products. FindFeaturedItems uses
            // the default, so its prime picks are never owned.
            if (!ignoreOwned)
            {
                if (product.GetProductState() ==
                    ShopProduct.EProductState.OWNED ||
                    product.GetProductState() ==
                    ShopProduct.EProductState.EQUIPPED)
                {
                    return false;
                }
            }

            // Not hidden (and unowned unless ignored), plus any one of golden, on sale, new or in
            // a current theme, makes a prime pick.
            if (product.GetGolden())
            {
                return true;
            }
            if (product.OnSale())
            {
                return true;
            }
            if (product.IsNew())
            {
                return true;
            }
            if (IsZoneImportant(product))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Has a side effect: a true result uses up that rarity's slot in
        /// _RandomFeaturedRarityCounter, so repeated calls for the same rarity return false once
        /// the limit is reached.
        /// </summary>
        public bool IsRandomFeatured(ShopItem i)
        {
            if (!DoesItemExist(i))
            {
                return false;
            }

            if (i.Product.GetProductState() == ShopProduct.EProductState.HIDDEN)
            {
                return false;
            }
            if (i.Product.IsPrize())
            {
                return false;
            }
            if (i.Product.GetProductState() ==
                ShopProduct.EProductState.OWNED ||
                i.Product.GetProductState() ==
                ShopProduct.EProductState.EQUIPPED)
            {
                return false;
            }

            int rare = i.Product.GetRare();
            // Rarity 0 or less is never a random pick. With NUM_RARE_RANDOM_FEATURED at 1, at most
            // one item of each rarity level is chosen.
            if (rare > 0 && _RandomFeaturedRarityCounter[rare - 1] < NUM_RARE_RANDOM_FEATURED)
            {
                _RandomFeaturedRarityCounter[rare - 1]++;
                return true;
            }

            return false;
        }

        private bool IsGoldenFeatured(ShopItem i)
        {
            if (i == null)
            {
                return false;
            }
            return IsGoldenFeatured(i.Product);
        }

        /// <summary>
        /// Golden products count as featured only while unowned and unequipped; GoldenItemOnSale
        /// uses the same rule.
        /// </summary>
        public static bool IsGoldenFeatured(ShopProduct p)
        {
            if (p == null)
            {
                return false;
            }

            if (p.GetProductState() ==
                ShopProduct.EProductState.OWNED ||
                p.GetProductState() ==
                ShopProduct.EProductState.EQUIPPED)
            {
                return false;
            }
            return p.GetGolden();
        }

        private void FindFeaturedItems(ShopItem[] items)
        {
            // Counters are cleared on every sort, so random picks do not depend on earlier sorts.
            _featured.Clear();
            for (int i = 0; i < _RandomFeaturedRarityCounter.Length; i++)
            {
                _RandomFeaturedRarityCounter[i] = 0;
            }



            // The three passes fill the featured section in priority order and stop adding once
            // NumFeatured is reached. A picked slot is set to null in the caller's array, so
            // AddToAvatars and AddToAvailable skip it.
            for (int i = 0; i < items.Length; i++)
            {
                if (_featured.Count < NumFeatured)
                {
                    if (IsGoldenFeatured(items[i]))
                    {
                        _featured.Add(items[i]);
                        items[i] = null;
                        // Resetting i to 0 makes the loop continue from index 1 after the
                        // increment.
                        i = 0;
                    }
                }
            }
            for (int i = 0; i < items.Length; i++)
            {
                if (_featured.Count < NumFeatured)
                {
                    if (IsPrimeFeatured(items[i]))
                    {
                        _featured.Add(items[i]);
                        items[i] = null;
                        i = 0;
                    }
                }
            }
            for (int i = 0; i < items.Length; i++)
            {
                if (_featured.Count < NumFeatured)
                {
                    if (IsRandomFeatured(items[i]))
                    {
                        _featured.Add(items[i]);
                        items[i] = null;
                        i = 0;
                    }
                }
            }
            // sort feature list by price descending
            for (int i = 0; i < _featured.Count; i++)
            {
                // Swaps neighbours only when the later price is strictly higher, then restarts,
                // which gives price descending order.
                if (i > 0)
                {
                    if (_featured[i].Product.GetPrice() >
                        _featured[i - 1].Product.GetPrice())
                    {
                        var swap = _featured[i - 1];
                        _featured[i - 1] = _featured[i];
                        _featured[i] = swap;
                        i = 0;
                    }
                }
            }
            // sort feature list by rarity descending
            for (int i = 0; i < _featured.Count; i++)
            {
                if (i > 0)
                {
                    // This pass also swaps only on strictly higher rarity, so items of equal
                    // rarity keep the price order from the pass above. Example: rare 1 at 500,
                    // rare 2 at 100 and rare 1 at 300 end as rare 2 at 100, rare 1 at 500, rare 1
                    // at 300.
                    if (_featured[i].Product.GetRare() >
                        _featured[i - 1].Product.GetRare())
                    {
                        var swap = _featured[i - 1];
                        _featured[i - 1] = _featured[i];
                        _featured[i] = swap;
                        i = 0;
                    }
                }
            }
        }

        private void AddToAvatars(ref ShopItem[] items)
        {
            if (_avatars != null)
            {
                _avatars.Clear();
                // 	setup/ fill avatar group

                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i] == null)
                    {
                        continue;
                    }
                    if (items[i].Product == null)
                    {
                        continue;
                    }
                    // Items whose product belongs to the current outfit avatar go to the avatar
                    // section and are cleared from the array, so they do not appear under
                    // available.
                    if (items[i].Product.GetAvatarID() == Shop.Instance.Outfit.Avatar)
                    {
                        _avatars.Add(items[i]);
                        items[i] = null;
                    }
                }
            }
        }
        private void AddToAvailable(ref ShopItem[] items)
        {
            if (_available != null)
            {
                _available.Clear();
                // 	setup/ fill available group
                for (int i = 0; i < items.Length; i++)
                {
                    // Slots cleared by the featured and avatar passes are null and are skipped
                    // quietly; only an item with no product is logged.
                    if (items[i] == null || items[i].Product == null)
                    {
                        if (items[i] != null && items[i].Product == null)
                        {
                            Debug.LogError("Item product is null in OverlayHorizontalLayoutSort");
                        }
                        continue;
                    }
                    _available.Add(items[i]);
                }
            }
            // Hidden products move behind visible ones; the order within each kind stays the same.
            SortHidden(ref _available);
        }

        private void UpdateGameObjects()
        {
            // colapse lists and move to correct groups
            for (int i = 0; i < _featured.Count; i++)
            {
                // SetAsLastSibling after each reparent puts the children in list order, so the
                // grid shows the sorted order.
                _featured[i].gameObject.transform.SetParent(Featured.transform);
                _featured[i].gameObject.SetActive(!_collapsed[(int)EToggleType.FEATURED]);
                _featured[i].gameObject.transform.SetAsLastSibling();
            }

            for (int i = 0; i < _avatars.Count; i++)
            {
                // Without an Avatars group, avatar items are placed in the Featured grid.
                _avatars[i].gameObject.transform.SetParent((Avatars ? Avatars : Featured).transform);
                _avatars[i].gameObject.SetActive(!_collapsed[(int)EToggleType.AVATAR]);
                _avatars[i].gameObject.transform.SetAsLastSibling();
            }

            int equippedId = 0;
            for (int i = 0; i < _available.Count; i++)
            {
                _available[i].gameObject.transform.SetParent(Available.transform);
                _available[i].gameObject.SetActive(!_collapsed[(int)EToggleType.AVAILABLE]);
                _available[i].gameObject.transform.SetAsLastSibling();
                // The last equipped available item wins; 0 means none is equipped, and ItemName
                // receives that 0 too.
                equippedId = (_available[i].Product.GetProductState() ==
                    ShopProduct.EProductState.EQUIPPED) ? _available[i].Product.ItemId : equippedId;
            }
            ItemName.ShowName(equippedId);
        }

        private void SetText()
        {
            // set text
            SetNumText(Featured, _featured.Count, _featuredText);
            // SetNumText returns without change when the group or text is missing, so an overlay
            // without an avatar section is fine.
            SetNumText(Avatars, _avatars.Count, _avatarsText);
            SetAvailableOwnedText(_availableText);
        }

        private void SetActiveState()
        {
            // set parent active 
            Featured.transform.parent.gameObject.SetActive(_featured.Count > 0);
            if (Avatars != null)
            {
                Avatars.transform.parent.gameObject.SetActive(_avatars.Count > 0);
            }
            if (Available != null)
            {
                Available.transform.parent.gameObject.SetActive(_available.Count > 0);
            }
        }

        protected virtual void OverlayHorizontalLayoutSort(ShopItem[] items)
        {
            // Order matters: each step clears the slots it takes from the shared array, so an item
            // ends up in only one section.
            FindFeaturedItems(items);
            AddToAvatars(ref items);
            AddToAvailable(ref items);
            UpdateGameObjects();
            SetText();
            SetActiveState();
        }
        #endregion

        #region StaticMethods
        public static void SortHidden(ref List<ShopItem> list)
        {
            // Adjacent swap with restart that moves non-hidden items ahead of hidden ones.
            // Example: [H, A, H, B] becomes [A, H, H, B], then [A, H, B, H], then [A, B, H, H].
            // Entries with a null product are logged and never swapped at that position.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Product == null)
                {
                    Debug.LogWarning("SORT HIDDEN FAIL 1");
                }
                else if (i > 0 && list[i - 1].Product == null)
                {
                    Debug.LogWarning("SORT HIDDEN FAIL 2");
                }
                else if (i > 0 && (list[i].Product.GetProductState() != ShopProduct.EProductState.HIDDEN
                    && list[i - 1].Product.GetProductState() == ShopProduct.EProductState.HIDDEN))
                {
                    var swap = list[i - 1];
                    list[i - 1] = list[i];
                    list[i] = swap;
                    i = 0;
                }
            }
        }
        #endregion

        #region Methods
        protected virtual void LoadTabs()
        {
            if (Tabs)
            {
                // Includes inactive tabs so that every tab's click reaches this overlay.
                Tabs[] tabs = Tabs.GetComponentsInChildren<Tabs>(true);
                for (int i = 0; i < tabs.Length; i++)
                    tabs[i].ShopOverlay = this;
                _tabs.AddRange(tabs);
            }

        }

        public void SetNumText(GridLayoutGroup group, int count, Text t)
        {
            if (group == null || t == null)
            {
                return;
            }
            // Keeps the text before the first '(' and adds the new count. Example: "Featured (3)"
            // with count 5 becomes "Featured (5)", so repeated calls do not stack counts.
            string[] text = t.text.Split('(');
            t.text = text[0] + "(" + count + ")";
        }

        private void SetAvailableOwnedText(Text t)
        {
            int count = 0;
            // Only available items are counted as owned. The featured picks above are never owned
            // or equipped, so adding featured to the total does not add to the owned count.
            for (int i = 0; i < _available.Count; i++)
            {
                if (_available[i].Product.GetProductState() ==
                    ShopProduct.EProductState.OWNED ||
                    _available[i].Product.GetProductState() ==
                    ShopProduct.EProductState.EQUIPPED)
                {
                    count++;
                }
            }

            string str = string.Empty;
            str += "OWNED " + count + " / ";
            // Example: 10 available with 4 owned plus 3 featured gives "OWNED 4 / 13".
            str += string.Empty + (_available.Count + _featured.Count) + string.Empty;

            t.text = str;
        }

        private void AttachOverlayToShop()
        {
            var anchor = Canvas.GetComponentInChildren<ScrollAnchor>();

            // The anchor is moved under scroll scene 1 with zero position and unit scale; if that
            // scene is missing, the anchor stays where it is and _anchor stays null.
            ScrollScene sc = ScrollScene.GetScrollScene(1);
            if (sc)
            {
                anchor.transform.SetParent(sc.gameObject.transform);
                RectTransform rt = anchor.GetComponent<RectTransform>();
                if (rt)
                {
                    rt.anchoredPosition = new Vector2(0, 0);
                    rt.localScale = Vector3.one;
                }
                _anchor = anchor;
            }
        }

        #region shopOverlay Notifications
        /// <summary>
        /// Does nothing here; ResetNotification calls it after the main menu has updated.
        /// </summary>
        public virtual void CheckForNotification() { }

        void ResetNotification()
        {
            int total = 0;
            // Stores the current total as the seen count for this overlay's type, so
            // CollectNotifications gives 0 for it until the store total grows; the main menu badge
            // for the type is then set to 0.
            CollectNotifications(NotifcationType, ref total);
            PlayerPrefs.SetInt(NotifcationType.ToString(), total);
            MainMenu.Instance().CheckForNotification();
            CheckForNotification();
            MainMenu.Instance().Notification(NotifcationType, 0);
        }

        public static int GetAvailablePowerupsCount()
        {
            int numPowerups = 0;
            foreach (ShopProduct sp in Shop.Powerups.Values)
            {
                if (sp != null)
                {
                    // A powerup counts if it is available, equipped or owned, not level restricted
                    // and not hidden.
                    if (sp.GetProductState() == ShopProduct.EProductState.AVAILABLE ||
                        sp.GetProductState() == ShopProduct.EProductState.EQUIPPED ||
                        sp.GetProductState() == ShopProduct.EProductState.OWNED)
                    {
                        if (!Shop.PowerupIsLevelRestricted(sp) && !sp.IsHidden())
                        {
                            numPowerups++;
                        }
                    }
                }
            }
            return numPowerups;
        }

        protected void ResetTabNotificationIcon(
            Tabs tab,
            NotificationIcon.ENotificationType type = NotificationIcon.ENotificationType.NONE)
        {
            // A tab's own NotificationIcon type takes precedence; the type argument is used only
            // when no tab is given, and NONE does nothing.
            if (tab)
            {
                var ni = tab.gameObject.GetComponent<NotificationIcon>();
                if (ni)
                {
                    NotificationIcon.Notify(0, ni.NotificationType);
                    MainMenu.Instance().Notification(ni.NotificationType, 0);
                }
            }
            else if (type != NotificationIcon.ENotificationType.NONE)
            {
                NotificationIcon.Notify(0, type);
                MainMenu.Instance().Notification(type, 0);
            }
        }

        // little hacky way of doing it
        private static int GetNumGoldClothing()
        {
            // Gold item count over seven clothing slots, which the SHOP_CLOTHING total subtracts.
            return Config.Instance.StoreConfig.GetNumGold(AccessoriesIndecies.Chest) +
            Config.Instance.StoreConfig.GetNumGold(AccessoriesIndecies.Glasses) +
            Config.Instance.StoreConfig.GetNumGold(AccessoriesIndecies.Handheld) +
            Config.Instance.StoreConfig.GetNumGold(AccessoriesIndecies.Neck) +
            Config.Instance.StoreConfig.GetNumGold(AccessoriesIndecies.Trail) +
            Config.Instance.StoreConfig.GetNumGold(AccessoriesIndecies.Feet) +
            Config.Instance.StoreConfig.GetNumGold(AccessoriesIndecies.Hat);
        }

        /// <summary>
        /// Collects the notifications for a type, total is the max of that type, 
        /// returns the number that need to get seen
        /// </summary>
        /// <returns>The notifications.</returns>
        /// <param name="type">Type.</param>
        /// <param name="total">Total.</param>
        /// <param name="setAfterNotify">If set to <c>true</c> set after notify.</param>
        public static int CollectNotifications(NotificationIcon.ENotificationType type, ref int total,
            bool setAfterNotify = false)
        {
            var store = Config.Instance.StoreConfig;
            switch (type)
            {
                case NotificationIcon.ENotificationType.SHOP_ANIMALS:
                    // Each total is the item count for the category minus its gold items, except
                    // powerups and the other category, which are counted directly.
                    total = store.avatars.Count - store.GetNumGold(AccessoriesIndecies.Avatar);
                    break;
                case NotificationIcon.ENotificationType.SHOP_CLOTHING:
                    // Clothing is every store item minus avatars, boosts, skins and crates, then
                    // minus the gold clothing count.
                    total = store.All.Count - store.avatars.Count - store.boosts.Count -
                        store.skins.Count - store.crates.Count - GetNumGoldClothing();
                    break;
                case NotificationIcon.ENotificationType.SHOP_POWERUPS:
                    total = GetAvailablePowerupsCount();
                    break;
                case NotificationIcon.ENotificationType.SHOP_SKINS:
                    total = store.skins.Count - store.GetNumGold(AccessoriesIndecies.Skin);
                    break;
                case NotificationIcon.ENotificationType.SHOP_OTHER:
                    total = store.boosts.Count + store.crates.Count;
                    break;
                case NotificationIcon.ENotificationType.CLOTHING_BODY:
                    total = store.chest.Count - store.GetNumGold(AccessoriesIndecies.Chest);
                    break;
                case NotificationIcon.ENotificationType.CLOTHING_HATS:
                    total = store.hats.Count - store.GetNumGold(AccessoriesIndecies.Hat);
                    break;
                case NotificationIcon.ENotificationType.CLOTHING_FEET:
                    total = store.feet.Count - store.GetNumGold(AccessoriesIndecies.Feet);
                    break;
                case NotificationIcon.ENotificationType.CLOTHING_GLASSES:
                    total = store.glasses.Count - store.GetNumGold(AccessoriesIndecies.Glasses);
                    break;
                case NotificationIcon.ENotificationType.CLOTHING_HANDS:
                    total = store.handheld.Count - store.GetNumGold(AccessoriesIndecies.Handheld);
                    break;
                case NotificationIcon.ENotificationType.CLOTHING_NECK:
                    total = store.necks.Count - store.GetNumGold(AccessoriesIndecies.Neck);
                    break;
                case NotificationIcon.ENotificationType.CLOTHING_TRAILS:
                    total = store.trails.Count - store.GetNumGold(AccessoriesIndecies.Trail);
                    break;
            }
            // Without a saved value the default is the current total, so the first call gives 0.
            // Types not handled in the switch keep the total the caller passed in.
            int inactiveCount = PlayerPrefs.GetInt(type.ToString(), total);
            // Unseen count is the growth since the saved value. Example: saved 10 and total 13
            // give 3; a drop below the saved value gives 0.
            int num = total - inactiveCount;
            if (num < 0)
            {
                num = 0;
            }
            if (setAfterNotify)
                PlayerPrefs.SetInt(type.ToString(), total);

            return num;
        }

        /// <summary>
        /// Returns the id of a golden item that is on sale, or -1 if there is none
        /// </summary>
        public static int GoldenItemOnSale()
        {
            // Returns the first active sale, in list order, whose product is golden and neither
            // owned nor equipped.
            List<SaleModel> sales = Storage.Instance.StoreState.ActiveSales;
            for (int i = 0; i < sales.Count; i++)
            {
                ShopProduct p;
                int itemId = sales[i].ItemId;
                if (Shop.GetProduct(itemId, out p))
                {
                    if (IsGoldenFeatured(p))
                    {
                        return itemId;
                    }
                }

            }
            return -1;
        }
        #endregion
        #endregion

        #region Inherited Methods
        public void CloseScene()
        {
            // Previews the AutoGoto item before the scene is unloaded.
            Shop.Instance.PreviewProduct(ShopOverlay.AutoGoto);
            ChangeScene.UnloadScene(OwningSceneName);
        }

        protected virtual void LoadData()
        {
            Shop.Instance.LoadOutfit();

            // load is colapse toggle
            for (int i = 0; i < 4; i++)
            {
                // The key is the runtime type name plus the index, so each overlay subclass keeps
                // its own collapse flags.
                string className = GetType().ToString();
                bool toggle = (PlayerPrefs.GetInt(className + i.ToString(), 0) == 1) ? true : false;
                // Flags start false, so a saved 1 flips the flag through OnCollapseToggle, which
                // also re-sorts the items and rotates the button.
                if (toggle != _collapsed[i])
                {
                    OnCollapseToggle(i);
                }
            }
            if (Featured)
            {
                gridLayoutGroups.Add(Featured);
            }
            if (Avatars)
            {
                gridLayoutGroups.Add(Avatars);
            }
            if (Available)
            {
                gridLayoutGroups.Add(Available);
            }

        }
        protected virtual void SaveData()
        {
            Shop.Instance.SaveOutfit();

            // save is collapse toggle
            for (int i = 0; i < 4; i++)
            {
                // Same keys as LoadData, written as 1 for collapsed and 0 for expanded.
                string className = GetType().ToString();
                PlayerPrefs.SetInt(className + i.ToString(), _collapsed[i] ? 1 : 0);
            }
        }

        /// <summary>
        /// Collapse flag for each EToggleType index 0 to 3; a collapsed section's items are set
        /// inactive in UpdateGameObjects.
        /// </summary>
        bool[] _collapsed = new bool[4];

        protected override void OnDestroy()
        {
            // Clears the shown item name before the overlay goes away.
            ItemName.ShowName(0);
            if (Shop.Instance)
            {

                // State is saved and the shop is told to refresh only while the shop still exists.
                SaveData();
                Shop.Instance.PreviewProduct(AutoGoto);
                Shop.Instance.FlagRefreshAndResort();
            }

            Shop.Overlays.Remove(this);

            if (_anchor)
            {
                // Destroys the anchor that was moved out of this overlay's canvas, since it now
                // lives under the scroll scene.
                GameObject.Destroy(_anchor.gameObject);
            }
            base.OnDestroy();
        }

        // called from unity

        public virtual void OnClick(Tabs tab)
        {
            // Switching tabs clears the product preview and the tab's notification badge.
            Shop.Instance.PreviewProduct(0);
            ResetTabNotificationIcon(tab);
        }

        public virtual void OnClick(EquipButton equipbutton)
        {
            Shop.Instance.PreviewProduct(0);
        }

        public void OnCollapseToggle(int index)
        {

            // An index outside 0 to 3 flips no flag, but the items are still re-sorted.
            if (index >= 0 && index < 4)
            {
                _collapsed[index] = !_collapsed[index];
            }
            var items = _items.GetComponentsInChildren<ShopItem>(true);
            OverlayHorizontalLayoutSort(items);
            // The button rotation follows the new flag.
            ToggleButton(index, _collapsed[index]);
        }

        protected void ApplyEquippedName()
        {
            int equippedId = 0;
            for (int i = 0; i < _available.Count; i++)
            {
                // Same rule as in UpdateGameObjects: the last equipped available item wins, and 0
                // means none.
                equippedId = (_available[i].Product.GetProductState() ==
                    ShopProduct.EProductState.EQUIPPED) ? _available[i].Product.ItemId : equippedId;
            }
            ItemName.ShowName(equippedId);
        }

        private void ToggleButton(int index, bool active)
        {
            Debug.Log("ToggleButton");
            Button button = null;

            switch ((EToggleType)index)
            {
                case EToggleType.FEATURED:
                    button = FeaturedButton;
                    break;
                case EToggleType.AVATAR:
                    button = AvatarButton;
                    break;
                case EToggleType.AVAILABLE:
                    button = AvailableButton;
                    break;
                default:
                    break;
            }

            if (button)
            {
                Quaternion q = button.transform.rotation;

                Vector3 euler = q.eulerAngles;
                // A collapsed section turns its button to 90 degrees on z; an expanded one sets it
                // back to 0. OWNED and other indexes have no button, so nothing rotates.
                euler.z = active ? 90f : 0f;

                q.eulerAngles = euler;

                button.transform.rotation = q;
            }
        }

        public virtual void Refresh(int itemId = -1, bool needResort = false)
        {
            // The base version uses neither argument: it updates the item name and starts the
            // countdown that leads to OnScrollRectPopulated.
            ApplyEquippedName();
            ApplyScrollRectReady();
        }


        #endregion
    }
}
