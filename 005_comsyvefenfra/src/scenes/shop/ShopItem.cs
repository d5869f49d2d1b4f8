/*
 * Displays one shop product as a clickable tile and turns clicks on it into preview, purchase,
 * equip or gift actions. SetProduct stores a ShopProduct and runs Refresh, which calls a fixed
 * sequence of Set* methods; each one shows, hides or fills one optional child object from the
 * product's state, type, price, sale and flags. Purchasing, Equipping and EquippingPrime are
 * static, so every tile shares them: each tile reads them to pick its button colours, and the two
 * property setters also update the info and buy buttons or ask the Shop for a refresh. Awake must
 * capture the button's colours before any colouring runs, and SetProduct must come before OnClick
 * or any Set* method, since those read _product without a null check.
 */
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.core.log;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.utils;
using com.syvefen.fra.ui;
using System;
using System.Collections.Generic;
using com.syvefen.fra.iap;

namespace com.syvefen.fra.scenes.shop
{
    public class ShopItem : MonoBehaviour
    {


        public SpriteMapper SpriteMapper;
        /// <summary>
        /// Each sprite list is indexed directly by an int taken from the product: RarityIcons by
        /// rarity, ZoneIcons by theme and PrestigeIcons by prestige. Only slot 0 of PrizeIcons is
        /// read, and only slots 0 and 2 of CurrencyIcons.
        /// </summary>
        public List<Sprite> RarityIcons = new List<Sprite>();
        public List<Sprite> ZoneIcons = new List<Sprite>();
        public List<Sprite> CurrencyIcons = new List<Sprite>();
        public List<Sprite> FrameTypes = new List<Sprite>();
        public List<Sprite> PrizeIcons = new List<Sprite>();
        public List<Sprite> PrestigeIcons = new List<Sprite>();
        /// <summary>
        /// Nothing in this class changes this value, so SetIcon hides the icon for hidden products
        /// only, and never for the item being previewed.
        /// </summary>
        private bool _permanentIcons = true;

        public GameObject PriceIcon;
        public GameObject Price;
        public GameObject Name;
        public GameObject Icon;
        public GameObject Buy;
        public GameObject Sale;
        public GameObject New;
        public GameObject Rarity;
        public GameObject Zone;
        public GameObject Q;
        public GameObject Info;
        public GameObject Frame;
        public GameObject Owned;
        public GameObject Equipped;
        public GameObject Avatar;
        public GameObject Prestige;
        public GameObject Level;
        public GameObject Timer;

        private ShopProduct _product;
        private Button _button;
        /// <summary>
        /// Awake replaces this Unity default with the button's own colours. Reset and the
        /// AVAILABLE, HIDDEN and default cases of SetColor then fall back to the prefab's look, not
        /// to Unity's.
        /// </summary>
        private ColorBlock _defaultColour = ColorBlock.defaultColorBlock;

        public Color OwnedColour = new Color(0.7f, 0.7f, 0.8f, 1);
        public Color EquippedColour = new Color(0.7f, 0.9f, 0.7f, 1);
        public Color EquippingColour = Color.yellow;
        public Color PreviewColour = new Color(0.99f, 0.75f, 0.05f, 1);
        /// <summary>
        /// Magenta is the "not set" marker. While the field is left magenta, tiles that are not
        /// owned or equipped keep _defaultColour. Any other colour overrides both the normal and
        /// the highlighted colour of those tiles.
        /// </summary>
        public Color NotOwnedOrEquipped = Color.magenta; // Functions as a way to enable useage of NormalColor variable

        /// <summary>
        /// When true, a second click on the previewed tile only cancels the preview, and the Buy
        /// child stays hidden. When false, the Buy child is shown on the previewed tile, and the
        /// second click sends a purchase request.
        /// </summary>
        public static bool BuyButtonSystem = true; // Weather the buying system works by preview and confirm

        public static int EquippingPrimeCallback = -1;  // The equipping prime (item aimed to equip) based on ITEMID. -1 if not used
        /// <summary>
        /// OnClick passes this value as the slot argument of Shop.Instance.Equip when equipping a
        /// powerup. Accessories and outfit slots pass their AccessoryType instead.
        /// </summary>
        public static int EquippingPrime = -1;  // The equipping prime (item aimed to equip) based on ITEMID. -1 if not used

        public ShopProduct Product { get { return _product; } }
        private static int _purchasing = 0; // the actual buy system information, based on ITEMID, beware its static
        /// <summary>
        /// ID 0 means no item is being previewed. The setter sends crate IDs (keys of Shop.Crates)
        /// to the info button and gives the buy button 0. Any other ID goes to the buy button, and
        /// the info button gets 0. Setting 0, as OnClick does, takes the second branch unless
        /// Shop.Crates holds key 0.
        /// </summary>
        public static int Purchasing
        {
            get { return _purchasing; }
            set
            {
                _purchasing = value;
                if (Shop.Crates.ContainsKey(_purchasing))
                {
                    InfoButton.ShowInfo(_purchasing);
                    BuyButton.Purchasing(0);
                }
                else
                {
                    InfoButton.ShowInfo(0);
                    BuyButton.Purchasing(_purchasing);
                }
            }
        }
        /// <summary>
        /// True only on the tile whose product ID matches the shared Purchasing value, and never
        /// while Purchasing is 0.
        /// </summary>
        public bool ImBuyingThis { get { return Product.ItemId == Purchasing && Purchasing != 0; } }

        private static int _equipping = 0;
        /// <summary>
        /// Values of 0 or more are stored and make the Shop refresh all tiles through
        /// FlagRefresh(-1). A negative value, for example -1, is stored as 0 and triggers no
        /// refresh.
        /// </summary>
        public static int Equipping
        {
            get { return _equipping; }
            set
            {
                _equipping = value;
                if (_equipping > -1)
                {
                    Shop.Instance.FlagRefresh(-1);
                }
                else
                {
                    _equipping = 0;
                }
            }
        }


        public void SetProduct(ShopProduct info)
        {
            _product = info;
            Refresh();
        }

        public bool HasProduct()
        {
            return !(_product == null);
        }

        /// <summary>
        /// Before cloning, the template's button is recoloured as if its product were AVAILABLE.
        /// The shared Purchasing and Equipping values still take precedence inside SetColor. A
        /// template without a product is cloned as it is.
        /// </summary>
        public static ShopItem Instatiate(ShopItem s)
        {
            if (s.HasProduct())
            {
                s.SetColor(ShopProduct.EProductState.AVAILABLE);
            }
            ShopItem item = Instantiate(s);
            return item;
        }

        /// <summary>
        /// Order matters here. SetLocked runs after SetPrice, so a locked product's price and price
        /// icon end up hidden whatever SetPrice chose. SetState runs after both, so an active
        /// duration item's "ACTIVE" label is the last word on the Owned child.
        /// </summary>
        private void Refresh()
        {
            SetIcon(_product.GetIcon(-1));
            SetName(_product.GetName());
            SetPrice(_product.GetPrice(), _product.GetCurrency());
            SetColor(_product.GetProductState());
            SetBuying();
            SetSale(_product.GetSale());
            SetNew(_product.IsNew());
            SetZone(_product.GetTheme());
            SetRarity(_product.GetRare());
            SetLocked();
            SetQ();
            SetInfo();
            SetFrame();
            SetState();
            SetAvatar();
            SetTimer();
        }
        
        /// <summary>
        /// Shown only for crates on sale. The remaining time is model.EndTime minus the seconds
        /// elapsed since StoreState.SalesReceivedTime, so EndTime is treated as an offset from that
        /// moment. For example, EndTime 3600 with sales received 600 seconds ago gives 3000
        /// seconds.
        /// </summary>
        private void SetTimer()
        {
            if(Timer != null) {
                if(_product.OnSale() && _product.IsCrate()) {
                    Timer.SetActive(true);
                    var model = _product.GetSaleModel();
                    var secondsFromSaleReceived = 
                        (long)(DateTime.UtcNow - Storage.Instance.StoreState.SalesReceivedTime).TotalSeconds;
                    Timer.GetComponentInChildren<TimerText>().SetSecondsRemaining(model.EndTime - secondsFromSaleReceived);
                }
                else {
                    Timer.SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Avatar is shown only for skins. Its sprite is replaced only when a SpriteMapper is
        /// assigned; otherwise it keeps whatever sprite it had.
        /// </summary>
        private void SetAvatar()
        {
            if (Avatar)
            {
                // Check if it is a skin
                var IsSkin = Product.AccessoryType == AccessoriesIndecies.Skin;
                Avatar.SetActive(IsSkin);

                if (IsSkin)
                {
                    if (SpriteMapper != null)
                    {
                        Avatar.GetComponent<Image>().sprite = SpriteMapper.GetPlayerIcon(Product.GetAvatarID());
                    }
                }
            }
        }

        /// <summary>
        /// Item 11003 counts as active while ClanSelfXpBoostTimeLeft is positive, and item 11004
        /// while XpPotionBoostTimeLeft is positive. Every other ID returns false. SetPrice,
        /// SetState and OnClick all consult this check.
        /// </summary>
        private bool IsDurationItemActive()
        {
            if (_product.ItemId == 11003 &&
                Storage.Instance.PlayerAccount.ClanSelfXpBoostTimeLeft > 0)
            {
                return true;
            }
            else if (_product.ItemId == 11004 &&
                Storage.Instance.PlayerAccount.XpPotionBoostTimeLeft > 0)
            {
                return true;
            }
            return false;
        }

        private void SetState()
        {
            if (Owned)
            {
                Owned.SetActive(_product.GetProductState() == ShopProduct.EProductState.OWNED);
            }

            // This runs after the state check, so an active duration item shows the Owned child
            // with the text "ACTIVE" even when its state is not OWNED.
            if (Owned && IsDurationItemActive())
            {
                Owned.SetActive(true);
                Owned.GetComponent<Text>().text = "ACTIVE";
            }

            if (Equipped)
            {
                Equipped.SetActive(_product.GetProductState() == ShopProduct.EProductState.EQUIPPED);
            }
        }

        /// <summary>
        /// Info is shown for non-hidden powerups and for every OTHER product. The OTHER test
        /// ignores state, so hidden OTHER products show it too. The product is handed to the first
        /// ShopInfoButton found under this tile.
        /// </summary>
        private void SetInfo()
        {
            if (Info)
            {
                bool showInfo = _product.GetProductType() == ShopProduct.EProductType.POWERUP &&
                    _product.GetProductState() != ShopProduct.EProductState.HIDDEN;
                showInfo = showInfo || _product.GetProductType() == ShopProduct.EProductType.OTHER;
                Info.SetActive(showInfo);
                if (showInfo)
                {
                    var btn = GetComponentInChildren<ShopInfoButton>();
                    if (btn)
                    {
                        btn.Product = _product;
                    }
                }
            }
        }

        private void SetFrame()
        {
            if (Frame)
            {
                bool golden = _product.GetGolden();
                Frame.SetActive(golden);
            }
        }

        /// <summary>
        /// The Prestige badge is visible only for LOCKED products, but its sprite and the Level
        /// text and colour are written every time. The locked branch below hides the price and
        /// price icon, undoing what SetPrice set.
        /// </summary>
        private void SetLocked()
        {
            if (Prestige)
            {
                Prestige.SetActive(_product.GetProductState() == ShopProduct.EProductState.LOCKED);
                Prestige.GetComponent<Image>().overrideSprite = GetPrestigeSprite(_product.GetPrestige());
                // Set lvl
                if(Level)
                {
                    Level.GetComponent<Text>().text = _product.GetLvl().ToString();
                    Level.GetComponent<Text>().color = SpriteMapper.GetPrestigeTextColors(_product.GetPrestige());
                }

            }

            // If its locked there is a special message inside but no border and it cant be bought.
            if (_product.GetProductState() == ShopProduct.EProductState.LOCKED)
            {
                if (PriceIcon)
                {
                    PriceIcon.SetActive(false);
                }
                if (Price)
                {
                    Price.SetActive(false);
                }
            }
        }

        private void SetQ()
        {
            // "Secret Product" 
            if (Q)
            {
                // Q is active exactly when the product is HIDDEN and inactive in every other
                // state.
                if (_product.GetProductState() == ShopProduct.EProductState.HIDDEN)
                {
                    Q.SetActive(true);
                }
                else
                {
                    Q.SetActive(false);
                }
            }
            else
            {
                Debug.LogWarning("Q GameObject not set up");
            }
        }

        /// <summary>
        /// Restores the colour block captured in Awake. It does nothing when there is no Button
        /// component.
        /// </summary>
        public void Reset()
        {
            if (_button)
            {
                _button.colors = _defaultColour;
            }
        }

        private void SetColor(ShopProduct.EProductState s)
        {
            if (_button)
            {
                // Precedence is preview first, then equipping, then product state. For example, an
                // OWNED item whose ID equals Equipping gets EquippingColour, not OwnedColour. The
                // parameter s only picks the switch case; both ID checks use _product.
                ColorBlock c = _button.colors;

                // Colour handling
                if (Purchasing == _product.ItemId)
                {
                    c.highlightedColor = PreviewColour;
                    c.normalColor = PreviewColour;
                }
                else if (Equipping == _product.ItemId)
                {
                    c.highlightedColor = EquippingColour;
                    c.normalColor = EquippingColour;
                }
                else
                {
                    // The AVAILABLE, HIDDEN and default cases start again from _defaultColour.
                    // OWNED and EQUIPPED change only the normal and highlighted colours of the
                    // current block, so its other colours carry over from the last assignment.
                    switch (s)
                    {
                        case ShopProduct.EProductState.AVAILABLE:
                            c = _defaultColour;
                            // Sets a color if its othervise called, something else might aim to future proof this, such as a way to differentiate between
                            if (NotOwnedOrEquipped != Color.magenta) // Functions as a way to enable useage of NormalColor variable
                            {
                                c.normalColor = NotOwnedOrEquipped;
                                c.highlightedColor = NotOwnedOrEquipped;
                            }
                            break;
                        case ShopProduct.EProductState.OWNED:
                            c.normalColor = OwnedColour;
                            c.highlightedColor = OwnedColour;
                            break;
                        case ShopProduct.EProductState.EQUIPPED:
                            c.normalColor = EquippedColour;
                            c.highlightedColor = EquippedColour;
                            break;
                        case ShopProduct.EProductState.HIDDEN:
                            c = _defaultColour;
                            // Sets a color if its othervise called, something else might aim to future proof this, such as a way to differentiate between
                            if (NotOwnedOrEquipped != Color.magenta) // Functions as a way to enable useage of NormalColor variable
                            {
                                c.normalColor = NotOwnedOrEquipped;
                                c.highlightedColor = NotOwnedOrEquipped;
                            }
                            break;
                        default:
                            c = _defaultColour;
                            // Sets a color if its othervise called, something else might aim to future proof this, such as a way to differentiate between
                            if (NotOwnedOrEquipped != Color.magenta) // Functions as a way to enable useage of NormalColor variable
                            {
                                c.normalColor = NotOwnedOrEquipped;
                                c.highlightedColor = NotOwnedOrEquipped;
                            }
                            break;
                    }
                }

                _button.colors = c;
            }
        }

        private Sprite GetPrizeIcon(int i)
        {
            // SetZone is the only caller and always asks for index 0.
            return PrizeIcons[i];
        }

        /// <summary>
        /// Zone is shown for any nonzero theme and for clan prizes. A clan prize uses prize sprite
        /// 0 when that sprite is non-null. Otherwise a non-negative theme picks its ZoneIcons
        /// entry, or null when the list is too short, and a negative theme keeps the old sprite.
        /// </summary>
        private void SetZone(int zone)
        {
            if (Zone)
            {
                Zone.SetActive(zone != 0 || _product.IsClanPrize());
                if (_product.IsClanPrize() && GetPrizeIcon(0))
                {
                    Zone.GetComponent<Image>().sprite = GetPrizeIcon(0);
                }

                else if (zone >= 0)
                {
                    Zone.GetComponent<Image>().sprite = GetZoneSprite(zone);
                }
            }
            else
            {
                Debug.LogWarning("Zone GameObject not set up");
            }
        }

        /// <summary>
        /// Returns null when the prestige index is at or past the end of the list, which blanks the
        /// image instead of throwing.
        /// </summary>
        private Sprite GetPrestigeSprite(int prestige)
        {
            if (PrestigeIcons.Count > prestige)
            {
                return PrestigeIcons[prestige];
            }
            return null;
        }

        /// <summary>
        /// Same bounds rule as GetPrestigeSprite: a theme at or past ZoneIcons.Count yields null.
        /// </summary>
        private Sprite GetZoneSprite(int zone)
        {
            if (ZoneIcons.Count > zone)
            {
                return ZoneIcons[zone];
            }
            return null;
        }

        private void SetRarity(int rare)
        {
            if (Rarity)
            {
                // Rarity 0 hides the badge, and hidden products never show it. The sprite is still
                // assigned in both cases.
                Rarity.SetActive(rare != 0 && _product.GetProductState() != ShopProduct.EProductState.HIDDEN);
                Rarity.GetComponent<Image>().sprite = GetRaritySprite(rare);
            }
            else
            {
                Debug.LogWarning("Rarity GameObject not set up");
            }
        }

        private Sprite GetRaritySprite(int rare)
        {
            // Prevents error by Index Out of Bounds
            if (RarityIcons.Count > rare)
            {
                return RarityIcons[rare];
            }
            else
            {
                Debug.LogWarning("No GetRaritySprite() available for index");
                return null;
            }
        }

        private void SetNew(bool b)
        {
            if (New)
            {
                // A product with an active positive sale gets no New badge, and neither does a
                // hidden product, so only undiscounted visible items can show it.
                bool shouldBeNew = b && _product.GetProductState() != ShopProduct.EProductState.HIDDEN;
                if (_product.OnSale() && _product.GetSale() > 0)
                    shouldBeNew = false;
                New.SetActive(shouldBeNew);
            }
            else
            {
                Debug.LogWarning("New GameObject not set up");
            }
        }

        private void SetSale(float s)
        {
            if (Sale)
            {
                // The badge appears only for a nonzero discount on an AVAILABLE or HIDDEN product.
                // "{0:0}" rounds to a whole number, so 25.4 becomes "-25%" and 12.5 becomes
                // "-13%".
                if (s == 0 ||
                    (_product.GetProductState() != ShopProduct.EProductState.AVAILABLE && _product.GetProductState() != ShopProduct.EProductState.HIDDEN))
                {
                    Sale.SetActive(false);
                }
                else
                {
                    Sale.SetActive(true);
                    Sale.GetComponentInChildren<Text>().text = string.Format("-{0:0}%", s);
                }
            }
            else
            {
                Debug.LogWarning("Sale GameObject not set up");
            }
        }

        private void SetBuying()
        {
            if (Buy)
            {
                // Visible only in direct-buy mode (BuyButtonSystem false) and only on the tile
                // being previewed.
                Buy.SetActive(!BuyButtonSystem && ImBuyingThis);
            }
            else
            {
                Debug.LogWarning("Buy GameObject not set up");
            }
        }

        private void SetName(string itemname)
        {
            if (Name)
            {
                // The label is visible only for non-hidden POWERUP or OTHER products. The text is
                // set in every case, so it is ready if the state changes.
                Name.SetActive(_product.GetProductState() != ShopProduct.EProductState.HIDDEN &&
                  (_product.GetProductType() == ShopProduct.EProductType.POWERUP ||
                  _product.GetProductType() == ShopProduct.EProductType.OTHER));
                Name.GetComponent<Text>().text = itemname;
            }
            else
            {
                Debug.LogWarning("No ShopItem.Name prefab GameObject found");
            }
        }

        private void SetIcon(Sprite i)
        {
            if (Icon)
            {
                // Hidden products never show their icon. A null sprite leaves the current one in
                // place, which matters because Refresh passes GetIcon(-1) unchecked.
                Icon.SetActive(_product.GetProductState() != ShopProduct.EProductState.HIDDEN && (!ImBuyingThis || _permanentIcons));
                if (i)
                {
                    Icon.GetComponent<Image>().sprite = i;
                }
            }
            else
            {
                Debug.LogWarning("No ShopItem.Icon prefab GameObject found");
            }
        }

        private void SetPrice(int price, Product.ECurrency currency)
        {
            if (Price)
            {
                // No price text is shown for hidden products, prizes or active duration items.
                bool hasPrice = _product.GetProductState() != ShopProduct.EProductState.HIDDEN &&
                    !_product.IsPrize() &&
                    !this.IsDurationItemActive();
                    
                Price.SetActive(hasPrice);
                if (hasPrice)
                {
                    // A positive in-app price shows the store's localized string, looked up by
                    // BaseProductPath plus the item ID. The label is then moved to x = 0 and
                    // centred. Other currencies print the number, and a price of 0 prints an empty
                    // string.
                    if (price > 0 && currency == config.Product.ECurrency.Iap)
                    {
                        Price.GetComponent<Text>().text = InAppPurchase.GetInstance().GetLocalPrice(InAppPurchase.BaseProductPath + _product.ItemId);
                        Price.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Price.GetComponent<RectTransform>().anchoredPosition.y);
                        Price.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
                    }
                    else
                    {
                        Price.GetComponent<Text>().text = price == 0 ? string.Empty : price.ToString();
                    }
                }
            }
            else
            {
                Debug.LogWarning("No ShopItem._price prefab GameObject found");
            }

            if (PriceIcon)
            {
                // The currency icon follows the same rules as the price text, with one extra case:
                // a price of 0 also hides it.
                if (price == 0 || _product.GetProductState() == ShopProduct.EProductState.HIDDEN || _product.IsPrize() || this.IsDurationItemActive())
                {
                    PriceIcon.SetActive(false);
                }
                else
                {
                    PriceIcon.SetActive(true);

                    if (CurrencyIcons.Count == 0) // for organization only. Without a Sprite we don't need to do anything.
                    {
                        return;
                    }

                    // COINS uses slot 0 and GEMS uses slot 2, so the list needs at least three
                    // entries once gem prices appear. Iap hides the icon because the text already
                    // holds a local price. Other currencies keep the prefab's sprite.
                    switch (currency)
                    {
                        case config.Product.ECurrency.COINS:
                            PriceIcon.GetComponent<Image>().sprite = CurrencyIcons[0];
                            break;
                        case config.Product.ECurrency.GEMS:
                            PriceIcon.GetComponent<Image>().sprite = CurrencyIcons[2];
                            break;
                        case config.Product.ECurrency.Iap:
                            PriceIcon.SetActive(false);
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                Debug.LogWarning("No ShopItem.PriceIcon prefab GameObject found");
            }
        }

        /// <summary>
        /// Unity calls Awake when the object is instantiated. A clone made by Instatiate therefore
        /// captures the template's copied colours as its default block.
        /// </summary>
        private void Awake()
        {
            _button = GetComponent<Button>();
            if (_button)
            {
                _defaultColour = _button.colors;
            }
        }

        private void Start()
        {
        }

        private void Update()
        {
        }
        /// <summary>
        /// Loads powerup 10016 into this tile without calling Refresh. Purchasing passes through 0
        /// first when it already holds this ID, so both setter branches run before it points at the
        /// item again. The item is then previewed, marked as Equipping, and the Shop is asked to
        /// refresh and resort.
        /// </summary>
        public void OnboardingPurchase()
        {
            ShopProduct powerup = null;
            Shop.GetPowerup(10016, out powerup);
            _product = powerup;
            if(Purchasing == _product.ItemId)
                Purchasing = 0;
            Purchasing = _product.ItemId;
            Shop.Instance.PreviewProduct(Purchasing);
            Equipping = _product.ItemId;
            Shop.Instance.FlagRefreshAndResort(-1);
            
        }
        /// <summary>
        /// Does nothing for an ID that Shop.GetProduct cannot find. Setting Equipping to 0
        /// afterwards also triggers a second FlagRefresh(-1) through the setter.
        /// </summary>
        public static void StartPurchasing(int itemId)
        {
            ShopProduct p;
            if (Shop.GetProduct(itemId, out p, false))
            {
                Shop.Instance.PreviewProduct(itemId);
                Shop.Instance.FlagRefresh(-1);
                Equipping = 0;
            }
        }

        /// <summary>
        /// HIDDEN and LOCKED tiles ignore clicks. An AVAILABLE tile that is not an active duration
        /// item starts a preview on the first click. A second click either buys it or cancels the
        /// preview, depending on BuyButtonSystem.
        /// </summary>
        public void OnClick()
        {
            if (_product == null)
            {
                return;
            }

            if (_product.GetProductState() == ShopProduct.EProductState.HIDDEN ||
              _product.GetProductState() == ShopProduct.EProductState.LOCKED)
            {
                return;
            }
            else if (_product.GetProductState() == ShopProduct.EProductState.AVAILABLE && !IsDurationItemActive())
            {
                if (ImBuyingThis)
                {
                    if (!BuyButtonSystem)
                    {
                        Shop.Instance.PreviewProduct(0);
                        Shop.Instance.FlagRefreshAndResort(-1);
                        Shop.Instance.PurchaseRequest(_product);
                    }
                    else
                    {
                        Shop.Instance.PreviewProduct(0);
                        Shop.Instance.FlagRefresh(-1);
                    }
                }
                else
                {
                    StartPurchasing(_product.ItemId);
                }
            }
            // This block is separate from the branch above, not an else. An AVAILABLE duration
            // item with time left skips the branch above, because of its IsDurationItemActive
            // test, and is handled here as if it were owned.
            if (_product.GetProductState() == ShopProduct.EProductState.OWNED || _product.GetProductState() == ShopProduct.EProductState.EQUIPPED || this.IsDurationItemActive())
            {
                ShopProduct p;
                // The previous preview ID is kept so the refresh can include the tile that just
                // lost its preview colour.
                int LastPurchasedID = Purchasing;
                Purchasing = 0;
                Shop.Instance.FlagRefresh(LastPurchasedID);

                // The powerup is looked up again, and only an OWNED, not-yet-equipped copy is
                // equipped, into the EquippingPrime slot. Success sets
                // EquipButton.FlagScaleAniation and notifies the onboarding state when one exists.
                if (_product.GetProductType() == ShopProduct.EProductType.POWERUP)
                {
                    // Equip boosters
                    Shop.GetPowerup(_product.ItemId, out p);

                    if (p != null)
                    {
                        if (p.GetProductState() != ShopProduct.EProductState.EQUIPPED)
                        {
                            if (p.GetProductState() == ShopProduct.EProductState.OWNED)
                            {
                                if (!Shop.Instance.Equip(p.ItemId, EquippingPrime, true, true))
                                {
                                    Loggers.Game.Info("Failed to Equip Item");
                                }
                                else
                                {
                                    EquipButton.FlagScaleAniation = true;
                                    if (Storage.Instance.OnboardingState != null)
                                    {
                                        Storage.Instance.OnboardingState.ChangedOutfit(false, true);
                                    }
                                }
                            }
                        }
                    }
                }
                if (_product.GetProductType() == ShopProduct.EProductType.OTHER)
                {
                    if (_product.IsGift())
                    {
                        // Gift products open the Shop's gift overlay for this item ID instead of
                        // equipping anything.
                        Shop.Instance.GiftOverlay.ActivateOverlay(true, null, _product.ItemId);
                    }
                }

                if (_product.GetProductType() == ShopProduct.EProductType.ACCESSORY)
                {
                    // Equip an outfit
                    bool isOwned = _product.GetProductState() == ShopProduct.EProductState.OWNED;
                    Shop.GetProduct(_product.ItemId, out p, false);

                    if (p == null)
                    {
                        Shop.GetOutfitSlot(_product.ItemId, out p);
                    }

                    if (p != null)
                    {
                        if (p.GetProductType() == ShopProduct.EProductType.OTHER)
                        {
                            return;
                        }

                        if (!Shop.Instance.Equip(p.ItemId, (int)p.AccessoryType, isOwned, true))
                        {
                            Loggers.Game.Info("Failed to Equip Item");
                        }
                    }
                }
                if (_product.GetProductType() == ShopProduct.EProductType.OUTFITSLOT)
                {
                    // Equip an outfit slot
                    bool isOwned = _product.GetProductState() == ShopProduct.EProductState.OWNED;

                    Shop.GetOutfitSlot(_product.ItemId, out p);

                    if (p != null && Shop.Instance.Equip(p.ItemId, (int)p.AccessoryType, isOwned, true) == false)
                    {
                        if (isOwned)
                        {
                            Loggers.Game.Info("Failed to Equip Item");
                        }
                    }
                }
            }
        }
    }
}
