/*
 * Runs the shop scene. It keeps static catalogues of products, powerups, crates and outfit slots
 * keyed by item id. It decides each product's display state (hidden, locked, owned) from the
 * player's level, prestige, active themes and ownership, and it equips items into the currently
 * selected Outfit. Equipping and purchase handling only mark a refresh as pending; Update then
 * redraws either the open shop overlays or the featured list once per frame. Purchases go through
 * PurchaseRequest, which checks the balance and the skin/avatar pairing before queueing a server
 * request whose reply is handled in SuccessCallback or ErrorCallback.
 */
using System;
using System.Collections.Generic;
using ArabicSupport;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.map;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.iap;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.scenes.shop;
using com.syvefen.fra.spine;
using com.syvefen.fra.ui;
using static com.syvefen.fra.ui.Tabs;
using com.syvefen.fra.utils;


namespace com.syvefen.fra.scenes
{
    /// <summary>
    /// Used as a single scene instance reached through Instance. The product dictionaries and the
    /// purchase context below are static, so they outlive any one instance.
    /// </summary>
    public class Shop : BaseScene
    {
        /// <summary>
        /// Account level passed to IsLevelOrAboveCheckPrestige in OnEnterScene to enable the outfit
        /// button. The info bubble text writes the same 15 out as plain text.
        /// </summary>
        public const int OUTFITS_MIN_LVL = 15;
        /// <summary>
        /// List root named "Featured", found by name in Awake. Update refreshes it only while no
        /// shop overlay is open.
        /// </summary>
        private GameObject _featuredList = null;
        public GameObject Avatar;
        public GiftFriendOverlay GiftOverlay;
        public Outfit Outfit { get; set; }
        /// <summary>
        /// Open shop overlays. While any are listed, UpdateRefresh refreshes them instead of the
        /// featured list, and OpenShopOverlay closes each of them before loading another.
        /// </summary>
        public static List<ShopOverlay> Overlays = new List<ShopOverlay>();
        /// <summary>
        /// Catalogues keyed by item id and reached through static access. Products is read through
        /// GetProduct, which also writes active sale data onto the stored product instance.
        /// </summary>
        public static IDictionary<int, ShopProduct> Products = new Dictionary<int, ShopProduct>();
        public static IDictionary<int, ShopProduct> Powerups = new Dictionary<int, ShopProduct>();
        public static IDictionary<int, ShopProduct> Crates = new Dictionary<int, ShopProduct>();
        public static IDictionary<int, ShopProduct> OutfitSlots = new Dictionary<int, ShopProduct>();
        /// <summary>
        /// Outfit slot products in OutfitSlots key order, filled once by GetOutfitProducts.
        /// LoadOutfit indexes it by SelectedOutfitIndex, so position i must hold the slot for
        /// outfit index i.
        /// </summary>
        private List<ShopProduct> _outfits = new List<ShopProduct>();
        /// <summary>
        /// One list per powerup slot; tabs 1..6 are stored at indexes 0..5. Each list is sorted by
        /// SortLvlPrestige on first scene entry. HasPowerupStateRestriction removes entries as the
        /// player progresses, so the lists only shrink.
        /// </summary>
        private List<List<ShopProduct>> _levelSortedPowerupList = new List<List<ShopProduct>>();
        private SpineSetupController _spineAvatarController;
        private SpineAnimationHandler _spineHandler;
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null whenever no shop scene exists.
        /// </summary>
        public static Shop Instance = null;
        public GameObject OutfitButton;
        public GameObject OutfitDisabledButton;
        public Zone Zone;
        public Image PrimaryActiveZone;
        public Image NextZone;
        public Text TimeToNextZone;
        public SpriteMapper SpriteMapper;
		/// <summary>
		/// Top-up context written by HandleTopup just before the GemTopUp scene is loaded.
		/// </summary>
		public static int GemsNeeded { get; set; }
        public static int CoinsNeeded { get; set; }
        public static int PurchaseItem { get; set; }
        public static Product.ECurrency Currency { get; set; }
        /// <summary>
        /// Pending refresh for UpdateRefresh. 0 means none, -1 means refresh every item, and any
        /// other value is the item id to refresh in the featured list.
        /// </summary>
        private int _flagRefresh;
        /// <summary>
        /// Asks the next refresh to resort and to run the main menu notification check.
        /// </summary>
        private bool _flagResort;
        /// <summary>
        /// Item id currently previewed on the avatar, or 0 when none. PreviewProduct clears this
        /// item's slot before showing the next one.
        /// </summary>
        private int _lastPreview;
        public static bool ArenaPurchase { get; set; }

        protected override void Awake()
        {
            // Assigned before base.Awake so anything the base class runs can already reach
            // Shop.Instance.
            Instance = this;
            base.Awake();
            _spineAvatarController = Avatar.GetComponentInChildren<SpineSetupController>();
            _spineHandler = Avatar.GetComponentInChildren<SpineAnimationHandler>();
            // GameObject.Find only returns active objects, so the featured list must be active in
            // the hierarchy when the scene wakes.
            _featuredList = GameObject.Find("Featured");
			if (!_featuredList)
			{
				Debug.LogError("Shop::FeaturedList missing!");
			}
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Instance = null;
        }

        public void OpenShopOverlay(ChangeScene.LoadableScene scene)
        {
            // Every listed overlay is asked to close before the requested overlay scene is loaded.
            if (Overlays.Count > 0)
            {
                for (int i = 0; i < Overlays.Count; i++)
                {
                    Overlays[i].CloseScene();
                }
                ChangeScene.LoadScene(scene, true);
            }
            else
            {
                ChangeScene.LoadScene(scene, true);
            }
        }

        public static void ResetActiveSales()
        {
            // Walks the active sale list and strips the sale from each matching product.
            // GetProduct reattaches the sale first, and SetSale(null) then removes it from the
            // stored product.
            List<SaleModel> sales = Storage.Instance.StoreState.ActiveSales;
            for (int i = 0; i < sales.Count; i++)
            {
                ShopProduct product;
                if (GetProduct(sales[i].ItemId, out product))
                {
                    product.SetSale(null);
                }
            }
        }

        public void LoadOutfit()
        {
            // Nothing is loaded until storage, the account and its outfit list all exist; the shop
            // then keeps whatever Outfit it already had.
            if (Storage.Instance == null || Storage.Instance.PlayerAccount == null || Storage.Instance.PlayerAccount.Outfits == null)
            {
                return;
            }

            // Fills _outfits lazily so it can be indexed by the selected outfit index.
            if (_outfits.Count == 0)
            {
                GetOutfitProducts();
            }
            // Marks the selected outfit slot product as equipped. SelectedOutfitIndex must be
            // below the number of outfit slots, or the index is out of range.
            _outfits[Storage.Instance.PlayerAccount.SelectedOutfitIndex].Equip();

            Outfit = Storage.Instance.PlayerAccount.Outfits[Storage.Instance.PlayerAccount.SelectedOutfitIndex];
            _spineAvatarController.SetOutfit(Outfit);
            // Re-equips every stored component with applyOutfit false, so ApplyOutfit at the end
            // redraws the avatar only once. Each slot already holds the same id, so Equip leaves
            // Outfit.Dirty unset and loading alone never triggers a save.
            for (int i = 0; i < Outfit.AvatarComponentList.Count; i++)
            {
                Equip(Outfit.AvatarComponentList[i], i, true, false);
            }
            for (int i = 0; i < Outfit.PowerUpsList.Count; i++)
            {
                Equip(Outfit.PowerUpsList[i], i, true, false);
            }
            ApplyOutfit();
        }

        private void ApplyOutfit()
        {
            // Needs both the avatar object and a loaded Outfit; otherwise the displayed avatar is
            // left as it is.
            if (Avatar && Outfit != null)
            {
                // Any Text under the avatar is emptied.
                Text text = Avatar.GetComponentInChildren<Text>();
                if (text)
                {
                    string mesh = "AVATAR\n";
                    for (int i = 0; i < Outfit.AvatarComponentList.Count; i++)
                    {
                        mesh += "ITEM " + Outfit.AvatarComponentList[i] + "\n";
                    }
                    text.text = string.Empty;
                }
                // Slot index i is cast to AccessoriesIndecies, so AvatarComponentList positions
                // follow that enum. EquipAccessory likewise treats index 0 as the avatar slot and
                // index 1 as the skin slot.
                for (int i = 0; i < Outfit.AvatarComponentList.Count; i++)
                {
                    _spineAvatarController.SetAccessory((AccessoriesIndecies)i, Outfit.AvatarComponentList[i]);
                }
            }
        }

        public void SaveOutfit()
        {
            // Only dirty outfits are sent. The flag is cleared before the request, so repeated
            // calls send nothing until the outfit changes again. The request carries the index
            // selected at call time, which is why EquipOutfitSlot saves before it changes
            // SelectedOutfitIndex.
            if (Outfit != null && Outfit.Dirty)
            {
                Outfit.Dirty = false;
                SocialServer.Instance.SendRequest(new ChangeOutfitRequest(Storage.Instance.PlayerAccount.SelectedOutfitIndex, Outfit));
                PartyModule.Instance.PlayerChangedOutfit();
            }
        }

        public void OutfitResponse(ChangeOutfitResponse r)
        {
            // Only logs the result. A failed save does not mark the Outfit dirty again.
            if (r.Success())
                Debug.Log("outfit saved");
            else
                Debug.Log("outfit save failed");
        }

        private void CloseOverlays()
        {
            // Used when leaving the scene; OpenShopOverlay runs the same loop before it loads
            // another overlay.
            for (int i = 0; i < Overlays.Count; i++)
            {
                Overlays[i].CloseScene();
            }
        }



        public override void OnScroll()
        {
        }

        /// <summary>
        /// ApplyProductState calls this for every product type, not only for powerups.
        /// </summary>
        public static bool PowerupIsLevelRestricted(ShopProduct product)
        {
            return PowerupIsLevelRestricted(product.GetLvl(), product.GetPrestige());
        }

        /// <summary>
        /// Prestige outranks level. Take a player at prestige 1, level 20: (lvl 25, prestige 1) is
        /// restricted; (50, 0) is not, because its prestige is lower; (1, 2) is restricted by
        /// prestige alone.
        /// </summary>
        public static bool PowerupIsLevelRestricted(int lvl, int prestige)
        {
            if (prestige == Storage.Instance.PlayerAccount.Prestige)
            {
                return lvl > Storage.Instance.PlayerAccount.GetLevel();
            }
            return prestige > Storage.Instance.PlayerAccount.Prestige;
        }

        /// <summary>
        /// Decides which level-restricted powerups are buy-locked. Only the two lowest
        /// still-restricted powerups in the product's slot qualify, so the next unlocks show as
        /// locked and later ones are not locked here.
        /// </summary>
        private bool HasPowerupStateRestriction(ShopProduct product)
        {
            if (product.GetProductType() != ShopProduct.EProductType.POWERUP)
            {
                return false;
            }

            if (!PowerupIsLevelRestricted(product))
            {
                return false;
            }

            int playerLvl = Storage.Instance.PlayerAccount.GetLevel();
            int playerPrestige = Storage.Instance.PlayerAccount.Prestige;
            int prodctSlot = product.GetSlot();

            // The cache is built in OnEnterScene. Before that, or for a slot beyond the six lists
            // built, nothing is locked.
            if (prodctSlot < _levelSortedPowerupList.Count)
            {
                // Remove powerups that are no long level restricted
                for (int i = 0; i < _levelSortedPowerupList[prodctSlot].Count; i++)
                {
                    // Removing while iterating: i-- revisits the index that the next element moved
                    // into. The removal stays in the cache for later calls.
                    if (!PowerupIsLevelRestricted(_levelSortedPowerupList[prodctSlot][i].GetLvl(), _levelSortedPowerupList[prodctSlot][i].GetPrestige()))
                    {
                        _levelSortedPowerupList[prodctSlot].RemoveAt(i);
                        i--;
                    }
                }
                // Check if the proudct is close to the player level
                for (int i = 0; i < _levelSortedPowerupList[prodctSlot].Count; i++)
                {
                    // Only indexes 0 and 1 are checked. Example: restricted levels [22, 25, 30] in
                    // one slot lock the level 22 and 25 powerups but not the level 30 one.
                    if (i > 1)
                    {
                        break;
                    }
                    if (_levelSortedPowerupList[prodctSlot][i].ItemId == product.ItemId)
                    {
                        return true;
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Brings one product's state in line with the account. The checks run in sequence, and
        /// each sees the state left by the one before. The order is ownership first, then hiding,
        /// then unhiding, then buy-locking last. previous is only read for outfit slots and is
        /// supplied by RefreshProductState.
        /// </summary>
        public void ApplyProductState(ShopProduct product, ShopProduct previous = null)
        {
            bool isLevelRestricted = PowerupIsLevelRestricted(product);
            // Only accessories can be theme restricted: the product's theme matches neither the
            // primary nor the secondary theme, and themes 0 and 1 are never restricted. Example:
            // theme 3 with active themes 2 and 4 is restricted.
            bool isThemeRestricted =
                product.GetProductType() == ShopProduct.EProductType.ACCESSORY &&
                (
                 (int)Storage.Instance.ThemeState.primaryTheme != product.GetTheme() && (int)Storage.Instance.ThemeState.secondaryTheme != product.GetTheme()
                 && product.GetTheme() > 1)
                 ;

            bool isOwned = Storage.Instance.PlayerAccount.IsItemBought(product.ItemId);
            // True when the preceding outfit slot is still unbought, LOCKED or HIDDEN. Such a slot is
            // hidden, so outfit slots appear one at a time in the order RefreshProductState visits
            // them.
            bool wasOutfitUnlocked =
                product.GetProductType() == ShopProduct.EProductType.OUTFITSLOT && previous != null &&
                (previous.GetProductState() == ShopProduct.EProductState.AVAILABLE ||
                 previous.GetProductState() == ShopProduct.EProductState.LOCKED ||
                 previous.GetProductState() == ShopProduct.EProductState.HIDDEN);
            // Outfit slots also need the account's prestige to reach the slot's prestige.
            bool isPrestigeRestricted = product.GetProductType() == ShopProduct.EProductType.OUTFITSLOT && product.GetPrestige() > Storage.Instance.PlayerAccount.Prestige;
            // An outfit slot is buy-locked only when it is the first slot, or its predecessor is
            // past the unbought, LOCKED and HIDDEN states, and the slot is still out of reach by
            // level or prestige.
            bool isOutfitRestricted =
                product.GetProductType() == ShopProduct.EProductType.OUTFITSLOT &&
                !wasOutfitUnlocked &&
                (isLevelRestricted || isPrestigeRestricted);

            // For powerups, see HasPowerupStateRestriction; it is always false for other product
            // types.
            bool isStateRestricted = HasPowerupStateRestriction(product);

            // Hidden accessories: owned ones are marked purchased, and the rest are explicitly
            // hidden.
            if (product.GetProductType() == ShopProduct.EProductType.ACCESSORY && product.IsHidden())
            {
                if (isOwned)
                {
                    product.Purchase();
                }
                else
                {
                    product.Hide();
                }
            }

            // An owned product never stays in AVAILABLE or HIDDEN state.
            if (product.GetProductState() == ShopProduct.EProductState.AVAILABLE || product.IsHidden())
            {
                if (isOwned)
                {
                    product.Purchase();
                }
            }

            // An unowned visible product is hidden while any restriction applies, including an
            // outfit slot whose predecessor is still pending.
            if (product.GetProductState() == ShopProduct.EProductState.AVAILABLE)
            {
                if (isLevelRestricted || isThemeRestricted)
                {
                    product.Hide();
                }
                if (wasOutfitUnlocked || isPrestigeRestricted)
                {
                    product.Hide();
                }
            }

            // The reverse case: a hidden product is shown again once no restriction is left, so
            // items reappear after a level-up or a theme change.
            if (product.GetProductState() == ShopProduct.EProductState.HIDDEN)
            {
                if (!isLevelRestricted && !isThemeRestricted && !wasOutfitUnlocked && !isPrestigeRestricted)
                {
                    product.Hide(false);
                }
            }

            // A prize is only shown once it is owned.
            if (product.IsPrize() && !isOwned)
            {
                product.Hide();
            }

            // Locking is undone only for products currently in LOCKED state, so owned or hidden
            // products are not touched here.
            if (isStateRestricted || isOutfitRestricted)
            {
                product.BuyLock();
            }
            else
            {
                if (product.GetProductState() == ShopProduct.EProductState.LOCKED)
                {
                    product.BuyLock(false);
                }
            }
        }

        /// <summary>
        /// Visits every entry of Products without a predecessor, then OutfitSlots in the order of
        /// OutfitSlots.Keys, handing each slot the one visited just before it. That order decides
        /// which outfit slot appears next.
        /// </summary>
        private void RefreshProductState()
        {
            foreach (int key in Products.Keys)
            {
                ShopProduct product;
                if (Products.TryGetValue(key, out product))
                {
                    ApplyProductState(product);
                }
            }
            ShopProduct previous = null;
            foreach (int key in OutfitSlots.Keys)
            {
                ShopProduct product;
                if (OutfitSlots.TryGetValue(key, out product))
                {
                    ApplyProductState(product, previous);
                    previous = product;
                }
            }
        }

        /// <summary>
        /// LoadOutfit needs the avatar components found in Awake. The refresh with resort is then
        /// carried out by the first Update.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            LoadOutfit();
            FlagRefreshAndResort();
        }

        public override void OnEnterScene()
        {
            base.OnEnterScene();
            // The per-slot powerup cache is built once per instance. Tab i is stored at index i-1,
            // which matches GetSlot() in HasPowerupStateRestriction, because GetPowerups selects
            // products by GetSlot()+1.
            if (_levelSortedPowerupList.Count == 0)
            {
                for (int i = 1; i < 7; i++)
                {
                    List<ShopProduct> itemList = new List<ShopProduct>();
                    itemList.AddRange(GetPowerups((EOverlayTab)i));
                    SortLvlPrestige(ref itemList);
                    _levelSortedPowerupList.Add(itemList);
                }
            }

            // Every visit reloads the outfit from storage, so changes made elsewhere show up, and
            // it schedules a refresh.
            _spineAvatarController.PlayTrail(true);
            LoadOutfit();
            FlagRefresh();
            // The server and the party are told the player is in the shop; OnLeaveScene reports
            // the matching outgoing state.
            SocialServer.Instance.SendPlayerStateRequest(com.syvefen.fra.model.PlayerState.Shop);
            PartyModule.Instance.PlayerChangedBubbleState(com.syvefen.fra.network.partyserver.PlayerState.IN_STORE);
            FraAnalytics.LookedAtScene("shop");
            ApplyNotifications();
            // May open an overlay at once if ShopOverlay.AutoGoto asks to jump to a product.
            HandleAutoPurchase();
            // The countdown label is set once on entry and is not updated per frame here.
            long timeToNextZone = Storage.Instance.ThemeState.nextChangeTimer.GetSecondsRemaining();
            TimeToNextZone.text = string.Format("NEXT AREA IN: {0}", StringUtils.FormatTime(timeToNextZone));
            // The outfit button is interactable only when the account passes the outfit level
            // check; the disabled cover is shown otherwise.
            if (OutfitButton)
            {
                bool isOutfitLevel = Storage.Instance.PlayerAccount.IsLevelOrAboveCheckPrestige(OUTFITS_MIN_LVL, 0);
                OutfitButton.GetComponent<Button>().interactable = isOutfitLevel;
                OutfitDisabledButton.SetActive(!isOutfitLevel);
            }
        }

        private void ApplyNotifications()
        {
            // If the golden notification was set, one is subtracted from the powerup menubar
            // count. The flag is then cleared, and the current golden sale item is stored under
            // the "lastgoldenfeatured" preference.
            MainMenu.Instance().Notification(NotificationIcon.ENotificationType.MENUBAR_POWERUPS, MainMenu.Instance().GetNumNotifications(NotificationIcon.ENotificationType.MENUBAR_POWERUPS) - (MainMenu.GoldenNotification ? 1 : 0));
            MainMenu.GoldenNotification = false;
            PlayerPrefs.SetInt("lastgoldenfeatured", ShopOverlay.GoldenItemOnSale());
            MainMenu.Instance().UpdateNotifcations();
        }

        public void ToggleOutfitsDisabledInfo()
        {
            // The bubble text is fixed and does not read OUTFITS_MIN_LVL.
            PlayerInfoHandler.ToggleInfoBubble(OutfitButton, "<color=\"red\">OUTFITS</color> UNLOCKED AT LVL 15.  THIS FEATURE WILL ALLOW YOU TO KEEP UP TO THREE DIFFERENT OUTFITS.");
        }

        private void HandleAutoPurchase()
        {
            // AutoGoto holds an item id to jump to. Powerups are checked first, then products,
            // with the overlay chosen by accessory type. The value is not cleared here.
            if (ShopOverlay.AutoGoto > 0)
            {
                ShopProduct product;
                if (GetPowerup(ShopOverlay.AutoGoto, out product))
                {
                    OpenShopOverlay(ChangeScene.LoadableScene.shop_powerups);
                }
                else if (GetProduct(ShopOverlay.AutoGoto, out product))
                {
                    ChangeScene.LoadableScene scene;
                    switch (product.AccessoryType)
                    {
                        case AccessoriesIndecies.Avatar:
                            scene = ChangeScene.LoadableScene.shop_animals;
                            break;
                        case AccessoriesIndecies.Skin:
                            scene = ChangeScene.LoadableScene.shop_skins;
                            break;
                        default:
                            scene = ChangeScene.LoadableScene.shop_clothing;
                            break;
                    }
                    OpenShopOverlay(scene);
                }
                else
                {
                    Debug.LogError("ShopOverlay.AutoGoto Shop Error " + ShopOverlay.AutoGoto);
                }
            }
        }

        /// <summary>
        /// PreviewProduct(0) drops any preview and redraws the stored outfit. SaveOutfit then sends
        /// pending edits, and the overlays are closed before the player state is reported.
        /// </summary>
        public override void OnLeaveScene()
        {
            base.OnLeaveScene();
            PreviewProduct(0);
            SaveOutfit();
            CloseOverlays();
            _spineAvatarController.PlayTrail(false);

            // Reports the party state when in a party, and plain online otherwise.
            if (PartyModule.Instance.InParty())
            {
                SocialServer.Instance.SendPlayerStateRequest(com.syvefen.fra.model.PlayerState.InFriendParty);
            }
            else
            {
                SocialServer.Instance.SendPlayerStateRequest(com.syvefen.fra.model.PlayerState.Online);
            }

            PartyModule.Instance.PlayerChangedBubbleState(com.syvefen.fra.network.partyserver.PlayerState.ONLINE);
            if (Zone)
            {
                Zone.Close();
            }
        }

        /// <summary>
        /// Updates in place only the list items whose current product has the same item id as an
        /// entry of newlist. It neither adds nor removes items, and it skips null entries.
        /// </summary>
        public static void RefreshItemState(ShopProduct[] newlist, ref GameObject shoplist)
        {
            if (shoplist == null)
            {
                return;
            }
            ShopItem[] shoplistitems = shoplist.GetComponentsInChildren<ShopItem>(true);
            if (shoplist == null || newlist == null)
            {
                // With no new list, only the first item is deactivated.
                shoplistitems[0].gameObject.SetActive(false);
                return;
            }
            for (int i = 0; i < newlist.Length; ++i)
            {
                if (newlist[i] == null)
                {
                    continue;
                }
                for (int k = 0; k < shoplistitems.Length; ++k)
                {
                    if (shoplistitems[k].Product != null)
                    {
                        if (shoplistitems[k].Product.ItemId == newlist[i].ItemId)
                            shoplistitems[k].SetProduct(newlist[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the list hold exactly one ShopItem per entry of newlist, cloning or destroying
        /// items as needed, then assigns products. An itemid of -1 assigns every entry; any other
        /// id assigns only the entry with that id, as when UpdateRefresh passes the flagged item.
        /// </summary>
        public static void RefreshItemsWithProducts(ShopProduct[] newlist, ref GameObject shoplist, int itemid = -1, bool sort = true)
        {
            if (shoplist == null)
            {
                return;
            }
            ShopItem[] shoplistitems = shoplist.GetComponentsInChildren<ShopItem>(true);
            // A null or empty list deactivates the items instead of destroying them, so the
            // template item survives for later growth.
            if (newlist == null || newlist.Length == 0)
            {
                for (int i = 0; i < shoplistitems.Length; ++i)
                {
                    shoplistitems[i].gameObject.SetActive(false);
                }
                return;
            }
            // The first item is the template for clones, so at least one item must exist.
            if (shoplistitems.Length == 0)
            {
                Debug.LogError("shoplistitems.Length == 0");
                return;
            }
            if (shoplistitems.Length < newlist.Length)
            {
                // Each clone copies the template's position, parent and scale. Example: 2 items
                // and 5 products create 3 clones.
                for (int i = 0; i < newlist.Length - shoplistitems.Length; ++i)
                {
                    ShopItem inst = ShopItem.Instatiate(shoplistitems[0]);
                    inst.gameObject.SetActive(true);
                    inst.transform.position = shoplistitems[0].transform.position;
                    inst.transform.SetParent(shoplistitems[0].transform.parent);
                    inst.transform.localScale = shoplistitems[0].transform.localScale;
                }
            }
            // Both size checks use the count read before cloning, so this branch only runs when no
            // clones were made.
            if (shoplistitems.Length > newlist.Length)
            {
                int amountToDelete = shoplistitems.Length - newlist.Length;
                shoplistitems = shoplist.GetComponentsInChildren<ShopItem>(true);
                for (int i = 0; i < amountToDelete; i++)
                {
                    // Detaching before Destroy matters because Unity destroys the object later in
                    // the frame. Once detached, the following GetComponentsInChildren no longer
                    // returns it.
                    shoplistitems[i].transform.SetParent(null);
                    UnityEngine.Object.Destroy(shoplistitems[i].gameObject);
                }
            }
            // Re-read so the array includes new clones and leaves out the detached items.
            shoplistitems = shoplist.GetComponentsInChildren<ShopItem>(true);
            for (int k = 0; k < newlist.Length; ++k)
            {
                if (newlist[k] == null)
                {
                    continue;
                }
                if (itemid == -1)
                {
                    shoplistitems[k].SetProduct(newlist[k]);
                }
                if (itemid == newlist[k].ItemId)
                {
                    shoplistitems[k].SetProduct(newlist[k]);
                    break;
                }
            }
            // UpdateRefresh passes sort false for the featured list, so the sale order is kept.
            if (sort)
            {
                SortProducts(ref shoplist);
            }
        }


        /// <summary>
        /// Reorders by reassigning products to the existing ShopItems rather than moving
        /// GameObjects. The first item's product type picks the rule, so a list is expected to hold
        /// one product type.
        /// </summary>
        public static void SortProducts(ref GameObject shoplist)
        {
            ShopItem[] shoplistitems = shoplist.GetComponentsInChildren<ShopItem>(true);
            List<ShopProduct> itemList = new List<ShopProduct>();
            if (shoplistitems.Length < 2)
            {
                return;
            }
            // Lists with fewer than two items, or with no product on the first item, are left
            // unchanged.
            if (shoplistitems[0].Product == null)
            {
                return;
            }
            // Accessories: owned or equipped items come first, ordered by rarity then by price,
            // both highest first. Unowned items follow, ordered by rarity then by price, both
            // lowest first. Every sort here swaps only on strict inequality, so the later
            // SortRarest keeps the price order among items of equal rarity.
            if (shoplistitems[0].Product.GetProductType() == ShopProduct.EProductType.ACCESSORY)
            {
                List<ShopProduct> owned = new List<ShopProduct>();
                List<ShopProduct> notOwned = new List<ShopProduct>();
                for (int i = 0; i < shoplistitems.Length; i++)
                {
                    ShopItem item = shoplistitems[i];
                    ShopProduct product = item.Product;
                    if (product.GetProductState() == ShopProduct.EProductState.EQUIPPED || product.GetProductState() == ShopProduct.EProductState.OWNED)
                    {
                        owned.Add(product);
                    }
                    else
                    {
                        notOwned.Add(product);
                    }
                }
                SortPrice(ref owned);
                SortPrice(ref notOwned, false);

                SortRarest(ref owned);
                SortRarest(ref notOwned, false);

                itemList.AddRange(owned);
                itemList.AddRange(notOwned);
            }
            // Outfit slots are grouped by prestige in ascending order, and each group is ordered
            // by ascending level. SortPrestige with its default argument sorts lowest first.
            if (shoplistitems[0].Product.GetProductType() == ShopProduct.EProductType.OUTFITSLOT)
            {
                for (int i = 0; i < shoplistitems.Length; i++)
                {
                    itemList.Add(shoplistitems[i].Product);
                }
                SortPrestige(ref itemList);
                // Buckets are created up to the highest prestige, and empty buckets add nothing.
                // Example: prestiges [0, 2] give three buckets, with the middle one empty.
                int capacity = itemList[itemList.Count - 1].GetPrestige() + 1;
                List<List<ShopProduct>> levelSortedList = new List<List<ShopProduct>>(capacity);
                for (int i = 0; i < itemList.Count; i++)
                {
                    int prestige = itemList[i].GetPrestige();
                    while (prestige + 1 > levelSortedList.Count)
                    {
                        levelSortedList.Add(new List<ShopProduct>());
                    }
                    levelSortedList[prestige].Add(itemList[i]);
                }
                itemList.Clear();
                for (int i = 0; i < levelSortedList.Count; i++)
                {
                    List<ShopProduct> tempList = levelSortedList[i];
                    SortLevel(ref tempList);
                    levelSortedList[i] = tempList;
                    itemList.AddRange(levelSortedList[i]);
                }
            }
            // Powerups use the combined level-and-prestige key of SortLvlPrestige.
            if (shoplistitems[0].Product.GetProductType() == ShopProduct.EProductType.POWERUP)
            {
                for (int i = 0; i < shoplistitems.Length; i++)
                {
                    itemList.Add(shoplistitems[i].Product);
                }
                SortLvlPrestige(ref itemList);
            }
            // Lists of type OTHER are ordered by ascending level.
            if (shoplistitems[0].Product.GetProductType() == ShopProduct.EProductType.OTHER)
            {
                for (int i = 0; i < shoplistitems.Length; i++)
                {
                    itemList.Add(shoplistitems[i].Product);
                }
                SortLevel(ref itemList);
            }

            // The counts differ when no branch above matched the first item's product type, which
            // leaves itemList empty.
            if (itemList.Count != shoplistitems.Length)
            {
                Debug.LogError("sorting error");
            }
            for (int i = 0; i < shoplistitems.Length; i++)
            {
                shoplistitems[i].SetProduct(itemList[i]);
            }
        }

        /// <summary>
        /// Adjacent-swap sort that restarts from the front after every swap: i = 0, then i++ makes
        /// it 1. It is stable, and its cost grows quickly with list length. decending true puts the
        /// highest price first.
        /// </summary>
        public static void SortPrice(ref List<ShopProduct> list, bool decending = true)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    bool swap = list[i].GetPrice() > list[i - 1].GetPrice();
                    if (!decending)
                    {
                        swap = list[i].GetPrice() < list[i - 1].GetPrice();
                    }
                    if (swap)
                    {
                        ShopProduct temp = list[i - 1];
                        list[i - 1] = list[i];
                        list[i] = temp;
                        i = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same restart scheme as SortPrice, lowest level first.
        /// </summary>
        private static void SortLevel(ref List<ShopProduct> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    bool swap = list[i].GetLvl() < list[i - 1].GetLvl();
                    if (swap)
                    {
                        ShopProduct temp = list[i - 1];
                        list[i - 1] = list[i];
                        list[i] = temp;
                        i = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Orders by the key level + (prestige + 1) * 30, lowest first. Example: level 10 at
        /// prestige 0 gives 40 and level 5 at prestige 1 gives 65, so the prestige 0 item comes
        /// first.
        /// </summary>
        private static void SortLvlPrestige(ref List<ShopProduct> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    int currLvlNormalised = list[i].GetLvl() + ((list[i].GetPrestige() + 1) * 30);
                    int prevLvlNormalised = list[i - 1].GetLvl() + ((list[i - 1].GetPrestige() + 1) * 30);
                    bool swap = currLvlNormalised < prevLvlNormalised;
                    if (swap)
                    {
                        ShopProduct temp = list[i - 1];
                        list[i - 1] = list[i];
                        list[i] = temp;
                        i = 0;
                    }
                }
            }
        }

        /// <summary>
        /// With the default true the lowest prestige comes first; false puts the highest first.
        /// </summary>
        private static void SortPrestige(ref List<ShopProduct> list, bool decending = true)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    bool swap = list[i].GetPrestige() < list[i - 1].GetPrestige();
                    if (!decending)
                    {
                        swap = list[i].GetPrestige() > list[i - 1].GetPrestige();
                    }
                    if (swap)
                    {
                        ShopProduct temp = list[i - 1];
                        list[i - 1] = list[i];
                        list[i] = temp;
                        i = 0;
                    }
                }
            }
        }

        /// <summary>
        /// true puts the highest GetRare value first; false puts the lowest first.
        /// </summary>
        public static void SortRarest(ref List<ShopProduct> list, bool decending = true)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0)
                {
                    bool swap = list[i].GetRare() > list[i - 1].GetRare();
                    if (!decending)
                    {
                        swap = list[i].GetRare() < list[i - 1].GetRare();
                    }
                    if (swap)
                    {
                        ShopProduct temp = list[i - 1];
                        list[i - 1] = list[i];
                        list[i] = temp;
                        i = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Carries out at most one pending refresh per frame, so several FlagRefresh calls in one
        /// frame collapse into one.
        /// </summary>
        private void Update()
        {
            UpdateRefresh();
        }

        /// <summary>
        /// GetOutfitSlot always succeeds here because the loop walks OutfitSlots' own keys, so the
        /// array is fully filled in key order.
        /// </summary>
        private ShopProduct[] GetOutfitProducts()
        {
            ShopProduct[] outfiturlist = new ShopProduct[OutfitSlots.Count];
            int j = 0;
            foreach (int key in OutfitSlots.Keys)
            {
                ShopProduct outfit;
                if (GetOutfitSlot(key, out outfit))
                {
                    outfiturlist[j++] = outfit;
                }
            }
            // _outfits is only filled once; later calls return a fresh array and leave it
            // unchanged.
            if (_outfits.Count == 0)
            {
                _outfits.AddRange(outfiturlist);
            }
            return outfiturlist;
        }

        /// <summary>
        /// Featured items are the products on active sales, in sale order. A sale whose product
        /// GetProduct rejects leaves a null entry, which both list refresh methods skip. With no
        /// active sales, the store config supplies a random sale item list.
        /// </summary>
        private ShopProduct[] GetFeaturedProducts()
        {
            List<SaleModel> activeSales = Storage.Instance.StoreState.ActiveSales;
            if (activeSales != null && activeSales.Count > 0)
            {
                ShopProduct[] productList = new ShopProduct[activeSales.Count];
                for (int i = 0; i < activeSales.Count; i++)
                {
                    SaleModel sale = activeSales[i];
                    int itemId = sale.ItemId;
                    ShopProduct product;
                    if (GetProduct(itemId, out product))
                    {
                        productList[i] = product;
                    }
                    else
                    {
                        Debug.LogWarning("Sale item not found " + itemId);
                    }
                }
                return productList;
            }
            else
            {
                return Config.Instance.StoreConfig.GetRandomSaleItem();
            }
        }

        /// <summary>
        /// A golden product is withheld from lookups unless it is on sale or already owned or
        /// equipped.
        /// </summary>
        private static bool GoldRestricted(ShopProduct product)
        {
            if (product.GetGolden())
            {
                bool loaned = product.GetProductState() == ShopProduct.EProductState.EQUIPPED || product.GetProductState() == ShopProduct.EProductState.OWNED;
                if (product.OnSale() || loaned)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rule as GoldRestricted, applied to hidden products.
        /// </summary>
        private static bool HiddenConfigResticed(ShopProduct product)
        {
            if (product.IsHidden())
            {
                bool loaned = product.GetProductState() == ShopProduct.EProductState.EQUIPPED || product.GetProductState() == ShopProduct.EProductState.OWNED;
                if (product.OnSale() || loaned)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Besides the lookup, this attaches any matching active sale to the stored product, so
        /// every lookup refreshes its sale data. ignoreHidden skips the golden and hidden checks.
        /// When it returns false for a golden or hidden product, product is still set, so callers
        /// must test the result rather than null.
        /// </summary>
        public static bool GetProduct(int itemid, out ShopProduct product, bool ignoreHidden = false)
        {
            bool found = Products.TryGetValue(itemid, out product);
            if (found)
            {
                List<SaleModel> activeSales =  Storage.Instance.StoreState.ActiveSales;
                for (int i = 0; i < activeSales.Count; i++)
                {
                    if (activeSales[i].ItemId == product.ItemId)
                    {
                        product.SetSale(activeSales[i]);
                    }
                }
            }
            if (ignoreHidden)
            {
                return found;
            }
            if (found)
            {
                if (GoldRestricted(product) || HiddenConfigResticed(product))
                {
                    return false;
                }
            }
            return found;
        }

        /// <summary>
        /// A hidden powerup is reported as not found, but product is still set.
        /// </summary>
        public static bool GetPowerup(int itemid, out ShopProduct product)
        {
            bool found = Powerups.TryGetValue(itemid, out product);
            if (product != null && product.IsHidden())
            {
                return false;
            }
            return found;
        }

        /// <summary>
        /// A group of 0 selects every slot; otherwise a powerup belongs to tab GetSlot() + 1.
        /// Products whose store version is above the configured minimum build are left out.
        /// </summary>
        public static ShopProduct[] GetPowerups(EOverlayTab group)
        {
            List<ShopProduct> itemList = new List<ShopProduct>();
            foreach (int key in Powerups.Keys)
            {
                ShopProduct product;
                if (GetPowerup(key, out product))
                {
                    if (group == 0 || product.GetSlot() + 1 == (int)group)
                    {
                        if (!product.IsHidden() && product.GetStoreVersion() <= ApplicationConfig.Instance.GetMinBuild())
                        {
                            itemList.Add(product);
                        }
                    }

                }
            }
            return itemList.ToArray();
        }

        /// <summary>
        /// Plain lookup, with no visibility or sale handling.
        /// </summary>
        public static bool GetOutfitSlot(int itemid, out ShopProduct product)
        {
            return OutfitSlots.TryGetValue(itemid, out product);
        }

        public override void SuccessCallback(Response response)
        {
            // Server replies for shop requests are dispatched by response type.
            if (response is PurchaseItemResponse)
            {
                PurchaseItemResponse purchase = (PurchaseItemResponse)response;
                ShopProduct product;
                // Tries general products first, then outfit slots. The POWERUP branch below
                // therefore only runs for powerups that Products or OutfitSlots also contain.
                if (GetProduct(purchase.ItemId, out product) || GetOutfitSlot(purchase.ItemId, out product))
                {
                    product.Purchase();
                    if (product.GetProductType() == ShopProduct.EProductType.OTHER)
                    {
                        // Items of type OTHER are not equipped. They request a resort for their
                        // own id, which the call after the branches replaces with -1.
                        FlagRefreshAndResort(product.ItemId);
                    }
                    else if (product.GetProductType() != ShopProduct.EProductType.POWERUP)
                    {
                        // Accessories and outfit slots are equipped into the slot given by their
                        // AccessoryType. Powerups go to the slot held in
                        // ShopItem.EquippingPrimeCallback.
                        if (!Equip(product.ItemId, (int)product.AccessoryType))
                        {
                            Loggers.Game.Info("SuccessCallback : PurchaseItemResponse : Failed to Equip Item");
                        }
                        else if (Storage.Instance.OnboardingState != null)
                        {
                            Storage.Instance.OnboardingState.ChangedOutfit(changedAccesories: true, changedPowerUps: false);
                        }
                    }
                    else if (!Equip(product.ItemId, ShopItem.EquippingPrimeCallback))
                    {
                        Loggers.Game.Info("SuccessCallback : PurchaseItemResponse : Failed to Equip Item");
                    }
                    // Always ends with a full refresh and resort (id -1).
                    FlagRefreshAndResort();
                    if (product.ItemId != 10016)
                    {
                        // The analytics currency starts as the product's currency and then becomes
                        // the last key of CurrencyNow; if both coins and gems keys are present it
                        // is CoinsAndGem. Example: keys {COINS} log COINS even for a gem-priced
                        // product.
                        bool hasHardCurr = false;
                        bool hasSoftCurr = false;
                        Product.ECurrency currency = product.GetCurrency();
                        foreach (Product.ECurrency key in purchase.CurrencyNow.Keys)
                        {
                            currency = key;
                            if (key == Product.ECurrency.COINS)
                            {
                                hasSoftCurr = true;
                            }
                            else if (key == Product.ECurrency.GEMS)
                            {
                                hasHardCurr = true;
                            }
                        }
                        if (hasHardCurr && hasSoftCurr)
                        {
                            currency = Product.ECurrency.CoinsAndGem;
                        }
                        // Logged as a sale purchase when GetSale() is above zero.
                        FraAnalytics.LogPurchase(product.GetName(), product.ItemId, product.GetPrice(), currency, product.GetSale() > 0f);
                    }
                    MainMenu instance = MainMenu.Instance();
                    if (instance != null)
                    {

                        instance.CreatePlayerIconNotification();
                    }
                }
            }
            else if (response is ChooseOutfitResponse)
            {
                // EquipOutfitSlot has already set SelectedOutfitIndex, so reloading from storage
                // brings in the newly chosen outfit.
                LoadOutfit();
                ApplyOutfit();
            }
            else if (response is ChangeOutfitResponse)
            {
                ChangeOutfitResponse res = (ChangeOutfitResponse)response;
                OutfitResponse(res);
            }
            else if (response is PurchaseGiftResponse)
            {
                // Gift purchase: opens the gift overlay for the gift id, then marks the product
                // purchased and schedules a refresh.
                PurchaseGiftResponse giftResponse = (PurchaseGiftResponse)response;
                ShopProduct product;
                if (GetProduct(giftResponse.GiftId, out product))
                {
                    GiftOverlay.ActivateOverlay(true, null, giftResponse.GiftId);
                    product.Purchase();
                    FlagRefresh();
                    FraAnalytics.LogPurchase(product.GetName(), product.ItemId, product.GetPrice(), product.GetCurrency());
                }
            }
            else if (response is BuyItemIapResponse)
            {
                FlagRefresh();
            }
            else if (response is SendGiftResponse)
            {
                // Each sent gift uses one from the matching container. When the count reaches zero
                // or below, the product's gift is marked used.
                SendGiftResponse msg = (SendGiftResponse)response;
                ShopProduct product;
                if (GetProduct(msg.GiftType, out product))
                {
                    GiftContainer giftContainer = null;
                    if (Config.Instance.StoreConfig.IsAvatarGift(msg.GiftType))
                    {
                        giftContainer = Storage.Instance.PlayerAccount.AvatarGifts;
                    }
                    else if (Config.Instance.StoreConfig.IsAccessoryGift(msg.GiftType))
                    {
                        giftContainer = Storage.Instance.PlayerAccount.AccessoryGifts;
                    }

                    if (giftContainer != null)
                    {
                        giftContainer.GiftsToGive--;

                        if (giftContainer.GiftsToGive <= 0)
                        {
                            product.GiftUsed();
                            FlagRefresh();
                        }
                    }
                }
            }
        }

        public override void ErrorCallback(Response response)
        {
            // Only outfit saves and in-app purchase failures are handled here; every response then
            // also goes to base.ErrorCallback.
            if (response is PurchaseItemResponse)
            {

            }
            else if (response is ChangeOutfitResponse)
            {
                ChangeOutfitResponse res = (ChangeOutfitResponse)response;
                OutfitResponse(res);
            }
            else if (response is BuyItemIapResponse || response is BuyGemsAndroidResponse || response is BuyGemsIosResponse)
            {
                // Server error codes are sorted into the flags below. Each group picks a title and
                // body for ModalDialogue.CreateForceYes, which is passed a null callback.
                int serverErrorCode = response.ErrorCode;
                bool isAuthError = (serverErrorCode == 7 || serverErrorCode == 3);
                bool isAlreadyOwnIt = (serverErrorCode == 9 || serverErrorCode == 5);
                bool isRecoverAcc = serverErrorCode == 8;
                bool isIntegrityError = serverErrorCode == 6;
                string msgTitle;
                string msgBody;
                if (isAuthError)
                {
                    msgTitle = "OH NO!";
                    msgBody = "SOMETHING WENT WRONG WHEN TRYING TO BUY THE ITEM";
                }
                else if (isAlreadyOwnIt)
                {
                    msgTitle = "ERROR!";
                    msgBody = "SOMETHING WENT WRONG WHEN TRYING TO BUY THE ITEM";
                }
                else if (isRecoverAcc)
                {
                    msgTitle = "OH NO!";
                    msgBody = "SOMETHING WENT WRONG WHEN TRYING TO BUY THE ITEM!";
                }
                else if (isIntegrityError)
                {
                    msgTitle = "OH NO!";
                    msgBody = "SOMETHING WENT WRONG WHEN TRYING TO BUY THE ITEM";
                }
                else
                {
                    msgTitle = "OH NO";
                    msgBody = "SOMETHING WENT WRONG WHEN TRYING TO BUY THE ITEM";
                }

                ModalDialogue.CreateForceYes(msgTitle,
                    msgBody,
                    null);
            }
            base.ErrorCallback(response);
        }

        /// <summary>
        /// Returns true when the balance covers the price. Otherwise it highlights the currency,
        /// stores the shortfall in the static top-up fields, loads GemTopUp and returns false. A
        /// currency other than COINS or GEMS leaves the balance at 0, so the check passes.
        /// </summary>
        public bool HandleTopup(ShopProduct info)
        {
            int currentBalance = 0;
            switch (info.GetCurrency())
            {
                case Product.ECurrency.COINS:
                    currentBalance = Storage.Instance.PlayerAccount.SoftCurrency - info.GetPrice();
                    break;
                case Product.ECurrency.GEMS:
                    currentBalance = Storage.Instance.PlayerAccount.HardCurrency - info.GetPrice();
                    break;
            }
            if (currentBalance >= 0)
            {
                return true;
            }

            UpdateCurrency.ForceGlow(info.GetCurrency());

            if (info.GetCurrency() == Product.ECurrency.COINS)
            {
                // Example: a price of 500 coins with 300 owned gives a balance of -200. With a
                // GemRatio of 100, GemsNeeded is ceil(200 / 100) = 2 and CoinsNeeded is 200.
                GemsNeeded = Mathf.CeilToInt((float)Mathf.Abs(currentBalance) / Config.Instance.StoreConfig.GemRatio);
                CoinsNeeded = info.GetPrice() - Storage.Instance.PlayerAccount.SoftCurrency;
            }

            if (info.GetCurrency() == Product.ECurrency.GEMS)
            {
                // GemsNeeded takes currentBalance as it is, which is negative here: a price of 50
                // with 30 gems stores -20.
                GemsNeeded = currentBalance;
                CoinsNeeded = 0;
            }

            Currency = info.GetCurrency();
            PurchaseItem = info.PurchaseRequestId;
            ChangeScene.LoadScene(ChangeScene.LoadableScene.GemTopUp, true, true);
            return false;
        }

        /// <summary>
        /// Only skins are checked. A skin needs its avatar to be found and not unbought, HIDDEN or
        /// LOCKED state.
        /// </summary>
        private bool HandleSkinAvatarMissing(ShopProduct info)
        {
            if (info.AccessoryType != AccessoriesIndecies.Skin)
            {
                return true;
            }
            ShopProduct avatar;
            // An avatar that GetProduct rejects counts as missing as well: absent, or golden or
            // hidden without a sale or ownership.
            if (GetProduct(info.GetAvatarID(), out avatar))
            {
                if (avatar.GetProductState() == ShopProduct.EProductState.AVAILABLE
                    || avatar.GetProductState() == ShopProduct.EProductState.HIDDEN
                    || avatar.GetProductState() == ShopProduct.EProductState.LOCKED)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public bool PurchaseRequest(ShopProduct info)
        {
            // Checks run in order, funds first and then the skin's avatar. Either failure returns
            // false without contacting the server.
            if (!HandleTopup(info))
            {
                return false;
            }
            if (!HandleSkinAvatarMissing(info))
            {
                ShopProduct avatar;
                // AutoGoto is set to the avatar so the next shop entry jumps to it, and a popup
                // names the avatar. If the avatar cannot be looked up, the method just returns
                // false.
                if (GetProduct(info.GetAvatarID(), out avatar))
                {
                    ShopOverlay.AutoGoto = avatar.ItemId;
                    MissingAvatarPopup.Create(avatar.GetIcon(-1), avatar.GetName());
                }
                return false;
            }
            StoreConfiguration config = Config.Instance.StoreConfig;
            // Clan boosts, XP potions and gifts each use their own request, and the boost and
            // potion requests carry no id. Everything else sends the product's PurchaseRequestId.
            // In each branch one request is queued and the buy button is set to wait for the
            // server.
            if (config.IsClanBoost(info.ItemId))
            {
                BuyButton.WaitForServerResponse(true);
                SocialServer.Instance.QueueRequest(new PurchaseClanXpBoostRequest());
            }
            else if (config.IsXpPotion(info.ItemId))
            {
                BuyButton.WaitForServerResponse(true);
                SocialServer.Instance.QueueRequest(new PurchasePotionXpBoostRequest());
            }
            else if (config.IsGift(info.ItemId))
            {
                BuyButton.WaitForServerResponse(true);
                SocialServer.Instance.QueueRequest(new PurchaseGiftRequest(info.ItemId));
            }
            else
            {
                BuyButton.WaitForServerResponse(true);
                SocialServer.Instance.QueueRequest(new PurchaseItemRequest(info.PurchaseRequestId));
            }

            // The shop animation plays as soon as the request is queued, before any reply.
            _spineHandler.PlayShopAnimation(info.ItemId);
            
            return true;
        }

        /// <summary>
        /// Only sends the request. EquipOutfitSlot changes SelectedOutfitIndex, and
        /// ChooseOutfitResponse reloads the outfit.
        /// </summary>
        public void OutfitIndexRequest(int index)
        {
            SocialServer.Instance.SendRequest(new ChooseOutfitRequest(index));
        }

        /// <summary>
        /// Dispatches by catalogue: powerups first, then outfit slots, then general products.
        /// Depending on which catalogue matches, slot is a PowerUpsList index, an outfit slot
        /// argument or an AvatarComponentList index. Returns false when no catalogue accepts the
        /// id.
        /// </summary>
        public bool Equip(int itemid, int slot, bool add = true, bool applyOutfit = true)
        {
            ShopProduct product;
            if (GetPowerup(itemid, out product))
            {
                return EquipPowerup(product, slot, add);
            }
            if (GetOutfitSlot(itemid, out product))
            {
                return EquipOutfitSlot(product, slot, add);
            }
            if (GetProduct(itemid, out product))
            {
                return EquipAccessory(product, slot, add, applyOutfit);
            }
            return false;
        }

        /// <summary>
        /// Rejects a product already held in any other slot of the list. Otherwise, if the target
        /// slot holds a different non-zero item, that item is unequipped and flagged for refresh
        /// before the caller writes the new id. slot must be a valid index into itemList.
        /// </summary>
        private bool CanEquip(List<int> itemList, ShopProduct product, int slot, bool add = true)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                if (i == slot)
                {
                    continue;
                }

                if (product.ItemId == itemList[i])
                {
                    return false;
                }
            }

            if (itemList[slot] > 0 && itemList[slot] != product.ItemId)
            {
                ShopProduct itemToUnEquip;
                // The item being replaced may belong to any catalogue, so all three lookups are
                // tried.
                if (GetPowerup(itemList[slot], out itemToUnEquip) || 
                    GetProduct(itemList[slot], out itemToUnEquip) ||
                    GetOutfitSlot(itemList[slot], out itemToUnEquip))
                {
                    itemToUnEquip.Equip(false);
                    FlagRefresh(itemToUnEquip.ItemId);
                }
            }

            return true;
        }

        private bool EquipPowerup(ShopProduct product, int slot, bool add = true)
        {
            // Marks the outfit dirty only when the slot's id actually changes, then stores the id
            // and updates that slot's equip button.
            if (!CanEquip(Outfit.PowerUpsList, product, slot, add))
            {
                return false;
            }
            product.Equip(add);
            FlagRefresh(-1);
            if (Outfit.PowerUpsList[slot] != product.ItemId)
            {
                Outfit.Dirty = true;
            }
            Outfit.PowerUpsList[slot] = product.ItemId;
            EquipButton.SetPowerup(slot, product);
            return true;
        }


        private bool EquipOutfitSlot(ShopProduct product, int slot, bool add = true)
        {
            // With add true, subtracting the base id gives the new outfit index, for example 11203
            // selects outfit 2.
            if (add)
            {
                /**
                 * Check if the outfit should change
                 **/
                int newOutfitIndex = product.ItemId - 11201;
                if (newOutfitIndex != Storage.Instance.PlayerAccount.SelectedOutfitIndex)
                {
                    // index == the slot to change too. 
                    // AKA. '0th slot' == outfitslotitemid 11201 -> 11201 - 11201 = 0. 
                    OutfitIndexRequest(newOutfitIndex);
                    // Saves the outgoing outfit while SelectedOutfitIndex still names it, since
                    // SaveOutfit sends the index selected at call time.
                    SaveOutfit();
                }
                // Every item of the outgoing outfit is marked unequipped in the shop; the new
                // outfit's items are equipped again when ChooseOutfitResponse triggers LoadOutfit.
                for (int i = 0; i < Outfit.AvatarComponentList.Count; i++)
                {
                    if (Outfit.AvatarComponentList[i] == 0)
                    {
                        continue;
                    }
                    ShopProduct accessory;
                    if (GetProduct(Outfit.AvatarComponentList[i], out accessory))
                    {
                        accessory.Equip(false);
                    }
                }
                for (int i = 0; i < Outfit.PowerUpsList.Count; i++)
                {
                    if (Outfit.PowerUpsList[i] == 0)
                    {
                        continue;
                    }
                    ShopProduct accessory;
                    if (GetPowerup(Outfit.PowerUpsList[i], out accessory))
                    {
                        accessory.Equip(false);
                    }
                }
                Storage.Instance.PlayerAccount.SelectedOutfitIndex = newOutfitIndex;
            }
            // currentOutfit is read from the same field the check below compares, so any call with
            // add false returns false here.
            int currentOutfit = Storage.Instance.PlayerAccount.SelectedOutfitIndex;
            // This shop item is disabled and cant be added. 
            if (!add && currentOutfit == Storage.Instance.PlayerAccount.SelectedOutfitIndex)
            {
                return false;
            }
            product.Equip(add);
            // Only the slot at the selected index stays EQUIPPED; any other equipped outfit slot
            // is unequipped.
            for (int i = 0; i < _outfits.Count; i++)
            {
                if (_outfits[i].GetProductState() == ShopProduct.EProductState.EQUIPPED && currentOutfit != i)
                {
                    _outfits[i].Equip(false);
                }
            }
            return true;
        }

        public void PreviewProduct(int itemId)
        {
            // Shows itemId on the avatar without changing the Outfit. The previous preview's slot
            // is cleared to 0 first. Passing 0 ends previewing and redraws the stored outfit
            // through ApplyOutfit. ShopItem.Purchasing is set to the same id.
            ShopItem.Purchasing = itemId;
            ShopProduct last, product;
            if (_lastPreview > 0 && GetProduct(_lastPreview, out last))
            {
                _spineAvatarController.SetAccessory(last.AccessoryType, 0);
            }
            if (GetProduct(itemId, out product))
            {
                // A skin needs its avatar id to render; other accessories pass -1.
                int skin = product.AccessoryType == AccessoriesIndecies.Skin ? product.GetAvatarID() : -1;
                _spineAvatarController.SetAccessory(product.AccessoryType, itemId, skin);
            }
            if (itemId == 0)
            {
                ApplyOutfit();
            }
            _lastPreview = itemId;
        }

        /// <summary>
        /// Keeps avatar and skin consistent. Changing the avatar with applyOutfit true removes the
        /// current skin from slot 1. Equipping a skin for another avatar first equips that avatar
        /// in slot 0 with applyOutfit false, which skips the skin removal and so ends the
        /// recursion.
        /// </summary>
        private bool EquipAccessory(ShopProduct product, int slot, bool add = true, bool applyOutfit = true)
        {
            if (!CanEquip(Outfit.AvatarComponentList, product, slot, add))
            {
                return false;
            }
            if (product.AccessoryType == AccessoriesIndecies.Avatar)
            {
                bool sameAvatar = product.ItemId == Outfit.AvatarComponentList[0];
                if (applyOutfit && !sameAvatar)
                {
                    // Skins and Avatars are unlocked togheter
                    ShopProduct skin = null;
                    if (GetProduct(Outfit.AvatarComponentList[1], out skin))
                    {
                        EquipAccessory(skin, 1, false);
                    }
                }
                // An avatar is always equipped and never removed, whatever add was.
                add = true;
            }

            if (product.AccessoryType == AccessoriesIndecies.Skin)
            {
                bool sameSkin = product.GetAvatarID() == Outfit.AvatarComponentList[0];
                if (!sameSkin)
                {
                    // Skins and Avatars are unlocked togheter
                    ShopProduct avatar = null;
                    if (GetProduct(product.GetAvatarID(), out avatar))
                    {
                        EquipAccessory(avatar, 0, true, false);
                    }
                }
            }
            product.Equip(add);
            FlagRefresh(product.ItemId);
            // Removing writes 0 into the slot and equipping writes the id; Dirty is set only when
            // the stored value changes.
            int productId = add ? product.ItemId : 0;
            if (Outfit.AvatarComponentList[slot] != productId)
            {
                Outfit.Dirty = true;
            }
            Outfit.AvatarComponentList[slot] = productId;

            // Skipped during LoadOutfit and the nested calls above, so the avatar is redrawn only
            // once.
            if (applyOutfit)
            {
                ApplyOutfit();
            }
            return true;
        }

        private void UpdateRefresh()
        {
            // While overlays are open, each is refreshed in full (-1) with the resort flag.
            // Otherwise product states are recomputed and the featured list is refreshed,
            // unsorted, for the flagged id.
            if (_flagRefresh != 0)
            {
                if (Overlays.Count > 0)
                {
                    for (int i = 0; i < Overlays.Count; i++)
                    {
                        Overlays[i].Refresh(-1, _flagResort);
                    }
                }
                else
                {
                    RefreshProductState();
                    // RefreshItemsWithProducts resizes the list and assigns products;
                    // RefreshItemState then updates the items whose product id matches.
                    RefreshItemsWithProducts(GetFeaturedProducts(), ref _featuredList, _flagRefresh, false);
                    RefreshItemState(GetFeaturedProducts(), ref _featuredList);
                }
                
                UpdateNextZone();
                
                _flagRefresh = 0;
                // Only refreshes that asked for a resort trigger the main menu notification check.
                if (_flagResort)
                {
                    MainMenu.Instance().CheckForNotification();
                }
                _flagResort = false;
            }
        }

        private void UpdateNextZone()
        {
            Theme primaryTheme = Storage.Instance.ThemeState.primaryTheme;
            Theme secondaryTheme = Storage.Instance.ThemeState.secondaryTheme;
            // The next-zone image is derived from the primary theme and the active-zone image from
            // the secondary theme.
            NextZone.sprite = SpriteMapper.GetNextThemeSprite(primaryTheme);
            PrimaryActiveZone.sprite = SpriteMapper.GetActivePrimaryThemeSprite(secondaryTheme);
        }

        public void FlagRefresh(int itemId = -1)
        {
            // 0 is ignored because it means nothing is pending. The latest id replaces any earlier
            // pending one, and -1 refreshes every item.
            if (itemId != 0)
            {
                _flagRefresh = itemId;
            }
        }

        public void FlagRefreshAndResort(int itemId = -1)
        {
            // Works like FlagRefresh and also requests a resort. The resort request stays set even
            // if a later FlagRefresh changes the id before the refresh runs.
            if (itemId != 0)
            {
                _flagRefresh = itemId;
                _flagResort = true;
            }
        }
    }
}
