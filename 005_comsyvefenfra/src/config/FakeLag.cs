/*
 * Product holds one store item's definition as read from JSON by Newtonsoft through the
 * JsonProperty-tagged protected fields, and exposes those fields through plain getters.
 * ShopProduct adds runtime state on top: an ownership state, an optional sale that overrides price
 * and purchase id, and a per-instance cache of icon sprites loaded from Resources. Price queries
 * go through the virtual GetPrice, so callers such as GetPriceString see the state and sale rules
 * of ShopProduct. SkinProduct adds nothing to ShopProduct.
 */
using com.syvefen.fra.model;
using com.syvefen.fra.utils;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.config
{
    public class Product
    {
        /// <summary>
        /// Values are cast to and from the int _currency field, so the explicit numbers must match
        /// the JSON data; 7 is not assigned to any member.
        /// </summary>
        public enum ECurrency { COINS = 0, GEMS = 1, Iap = 2, Spin = 3, Achievement = 4, Gift = 5, Bundle = 6, Rating = 8, Xp = 9, CoinsAndGem = 10 }

        [JsonProperty("price")]
        protected int _price;
        [JsonProperty("currency")]
        protected int _currency;
        [JsonProperty("title")]
        protected string _name;
        [JsonProperty("version")]
        protected int _version;
        [JsonProperty("storeVersion")]
        protected int _storeVersion;
        [JsonProperty("rare")]
        protected int _rare;
        [JsonProperty("theme")]
        protected int _theme;
        [JsonProperty("slot")]
        protected int _slot;
        [JsonProperty("preOwned")]
        protected bool _isPreOwned;
        [JsonProperty("lvlreq")]
        protected int _lvlreq;
        [JsonProperty("prestigereq")]
        protected int _prestigereq;
        [JsonProperty("hidden")]
        protected bool _hidden;
        [JsonProperty("text")]
        protected string _text;
        [JsonProperty("tier")]
        protected int _tier;
        [JsonProperty("gems")]
        protected int _gems;
        [JsonProperty("description")]
        protected string _description;
        [JsonProperty("golden")]
        protected bool _golden;
        [JsonProperty("avatarId")]
        protected int _avatarId;
        [JsonProperty("gift")]
        protected bool _gift;
        [JsonProperty("clanBoost")]
        protected bool _clanBoost;
        [JsonProperty("starterPack")]
        protected bool _starterPack;
        [JsonProperty("board")]
        protected bool _board;
        [JsonProperty("chestlu")]
        protected int _chestlu;
        [JsonProperty("chestll")]
        protected int _chestll;
        [JsonProperty("chestru")]
        protected int _chestru;
        [JsonProperty("chestrl")]
        protected int _chestrl;
        [JsonProperty("chestConfig")]
        protected int _chestConfig;
        [JsonProperty("contains")]
        protected StarterPackContents _startPackContents;
        [JsonProperty("crate")]
        protected CrateContains _crate;
        [JsonProperty("arenaPrize")]
        protected bool _arenaPrize;
        [JsonProperty("clanPrize")]
        protected bool _clanPrize;
        [JsonProperty("weeklyPrice")]
        protected bool _weeklyPrice;

        public Product()
        {
        }

        public bool IsGift()
        {
            return _gift;
        }

        public bool IsCrate()
        {
            // A product counts as a crate exactly when the JSON supplied a "crate" object.
            return !(_crate == null);
        }

        public StarterPackContents GetStarterPackContents()
        {
            return _startPackContents;
        }

        public bool IsClanBoost()
        {
            return _clanBoost;
        }

        public bool IsStarterPack()
        {
            return _starterPack;
        }

        public bool IsBoard()
        {
            return _board;
        }

        public int GetLUConfig()
        {
            return _chestlu;
        }

        public int GetLLConfig()
        {
            return _chestll;
        }

        public int GetRUConfig()
        {
            return _chestru;
        }

        public int GetRLConfig()
        {
            return _chestrl;
        }

        public int GetChestConfig()
        {
            return _chestConfig;
        }

        public CrateContains GetCrate()
        {
            return _crate;
        }

        public string GetPriceString()
        {
            // Uses the virtual GetPrice, so on a ShopProduct this is the sale price or 0 for a
            // product that is not available.
            var text = GetPrice().ToString();
            // Only coins and gems get a unit; for example 500 coins gives "500 coins " with a
            // trailing space, while 500 of any other currency gives just "500".
            switch (GetCurrency())
            {
                case ECurrency.COINS:
                    text += " coins ";
                    break;
                case ECurrency.GEMS:
                    text += " gems ";
                    break;
                default:
                    break;
            }

            return text;
        }

        public virtual int GetPrice()
        {
            return _price;
        }

        /// <summary>
        /// Writes the raw base price and currency only; on a ShopProduct an active sale or
        /// non-available state still overrides what GetPrice returns.
        /// </summary>
        internal void SetPrice(int price, ECurrency currency)
        {
            _price = price;
            _currency = (int) currency;
        }

        public ECurrency GetCurrency()
        {
            return (ECurrency) _currency;
        }

        public string GetName()
        {
            return _name;
        }

        public int GetTier()
        {
            return _tier;
        }

        public int GetGems()
        {
            return _gems;
        }

        public void SetText(string s)
        {
            _text = s;
        }

        public string GetText()
        {
            return _text;
        }

        public void SetName(string s)
        {
            _name = s;
        }

        public bool IsPreOwned()
        {
            return _isPreOwned;
        }

        public int GetVersion()
        {
            return _version;
        }

        public int GetStoreVersion()
        {
            // A stored 0 means "not set", so the item's own version is used instead; for example
            // version 40 with storeVersion 0 gives 40.
            if (_storeVersion == 0)
            {
                return _version;
            }

            return _storeVersion;
        }

        public int GetLvl()
        {
            return _lvlreq;
        }

        public int GetPrestige()
        {
            return _prestigereq;
        }

        public bool IsHidden()
        {
            return _hidden;
        }

        public bool GetGolden()
        {
            return _golden;
        }

        public int GetAvatarID()
        {
            return _avatarId;
        }

        public bool IsPrize()
        {
            // True when any one of the three prize flags is set.
            return _clanPrize || _arenaPrize || _weeklyPrice;
        }

        public bool IsClanPrize()
        {
            return _clanPrize;
        }

        public string GetPrizeInfo()
        {
            // Checked in order clan, arena, weekly, so a product flagged as both clan and arena
            // prize reports "CLAN PRIZE"; an empty string means it is not a prize.
            if (_clanPrize)
            {
                return "CLAN PRIZE";
            }

            if (_arenaPrize)
            {
                return "ARENA PRIZE";
            }

            if (_weeklyPrice)
            {
                return "LEAGUE PRIZE";
            }

            return string.Empty;

        }
    }

    /// <summary>
    /// Adds mutable runtime state to a product: purchase state, product type, item id, an optional
    /// sale and cached icon sprites.
    /// </summary>
    public class ShopProduct : Product
    {
        public enum EProductState { AVAILABLE, OWNED, EQUIPPED, HIDDEN, LOCKED }

        public enum EProductType { ACCESSORY, POWERUP, OUTFITSLOT, OTHER }

        public const int NUM_RARE_LEVELS = 4;

        private EProductState _state;

        private EProductType _type;

        /// <summary>
        /// -1 until an id is assigned; GetIcon uses this value when no explicit id is passed.
        /// </summary>
        private int _itemID = -1;


        private SaleModel _sale;

        /// <summary>
        /// Starts as Invalid and is left for other code to assign.
        /// </summary>
        public AccessoriesIndecies AccessoryType = AccessoriesIndecies.Invalid;

        /// <summary>
        /// Cache of sprites that loaded successfully, keyed by icon id, so each id is loaded from
        /// Resources once per product instance.
        /// </summary>
        private readonly global::System.Collections.Generic.Dictionary<int, Sprite> _sprites =
            new global::System.Collections.Generic.Dictionary<int, Sprite>();

        public ShopProduct()
        {
        }

        public EProductType GetProductType()
        {
            return this._type;
        }

        public EProductState GetProductState()
        {
            return this._state;
        }

        public int ItemId
        {
            get { return _itemID; }
            set
            {
                _itemID = value;
                // Every id change runs UpdateInfo, as SetSale also does.
                UpdateInfo();
            }
        }

        public int PurchaseRequestId
        {
            get
            {
                // While a sale is attached, purchases are requested with the sale's id instead of
                // the item id.
                if (_sale != null)
                {
                    return _sale.SaleId;
                }
                return ItemId;
            }
        }

        public void SetSale(SaleModel s)
        {
            _sale = s;
            UpdateInfo();
        }

        public void SetType(EProductType T)
        {
            _type = T;
        }

        void UpdateInfo()
        {
        }

        public int GetRare()
        {
            // A value above NUM_RARE_LEVELS only logs an error; the value is still returned
            // unchanged.
            if (_rare > NUM_RARE_LEVELS)
            {
                Debug.LogError(
                    "GetRare() number of rare levels has changed please update NUM_RARE_LEVELS");
            }

            return _rare;
        }

        public int GetTheme()
        {
            return _theme;
        }


        public int GetSlot()
        {
            return _slot;
        }

        public bool IsNew()
        {
            // Both branches require the store version to equal the minimum build, and between them
            // they cover equal and unequal versions, so the result is true exactly when
            // GetStoreVersion() equals ApplicationConfig's minimum build.
            return ((GetStoreVersion() == GetVersion()) &&
                    GetStoreVersion() == ApplicationConfig.Instance.GetMinBuild())
                   || ((GetStoreVersion() != GetVersion()) && GetStoreVersion() == ApplicationConfig.Instance.GetMinBuild());
        }

        public Sprite GetIcon(int id = -1)
        {
            // An explicit id of 0 or more overrides the item id; the default -1 means use ItemId.
            var targetID = ItemId;
            if (id > -1)
                targetID = id;
            if (_sprites.ContainsKey(targetID))
            {
                return _sprites[targetID];
            }
            // Ids from 11201 to 12999 return null without touching Resources or the cache.
            if (targetID > 11200 && targetID < 13000)
            {
                return null;
            }
            Sprite mySprite;
            mySprite = Resources.Load<Sprite>("Images/ui/store/icons/" + targetID);
            // Unity's implicit bool check; a failed load is not cached, so the same missing id is
            // retried on the next call.
            if (mySprite)
                _sprites.Add(targetID, mySprite);
            return mySprite;
        }
        public Sprite GetChestOpen(int id)
        {
            Sprite mySprite;
            // Unlike GetIcon, this loads from Resources on every call and caches nothing.
            mySprite = Resources.Load<Sprite>("Images/ui/store/openchest/" + id);
            return mySprite;
        }
        public override int GetPrice()
        {
            // Anything owned, equipped, hidden or locked costs 0; only an available product
            // reports a price.
            if (this._state != EProductState.AVAILABLE)
            {
                return 0;
            }
            if (_sale != null)
                return _sale.SalePrice;

            return base.GetPrice();
        }

        public bool OnSale()
        {
            return !(_sale == null);
        }

        public float GetSale()
        {
            // Compares the sale price with the raw _price field, not GetPrice(), so state does not
            // affect it; for example price 200 and sale price 150 give (1 - 0.75) * 100 = 25.
            if (OnSale())
                return ((1f - ((float)_sale.SalePrice / (float)_price)) * 100f);
            return 0f;
        }
        public SaleModel GetSaleModel()
        {
            return _sale;
        }

        public void Purchase()
        {
            this._state = EProductState.OWNED;
        }

        /// <summary>
        /// Returns a used gift to AVAILABLE rather than OWNED.
        /// </summary>
        public void GiftUsed()
        {
            this._state = EProductState.AVAILABLE;
        }

        public void BuyLock(bool buylock = true)
        {
            // Unlocking always goes back to AVAILABLE, whatever the state was before the lock.
            if (buylock)
            {
                this._state = EProductState.LOCKED;
            }
            else
            {
                this._state = EProductState.AVAILABLE;
            }
        }

        public void Hide(bool b = true)
        {
            if (b)
            {
                this._state = EProductState.HIDDEN;
            }
            else
            {
                this._state = EProductState.AVAILABLE;
            }
        }

        public void Equip(bool b = true)
        {
            // Unequipping drops to OWNED, while Hide(false) and BuyLock(false) drop to AVAILABLE.
            if (b)
            {
                this._state = EProductState.EQUIPPED;
            }
            else
            {
                this._state = EProductState.OWNED;
            }
        }
    }

    public class SkinProduct : ShopProduct
    {
        public SkinProduct()
        {
        }
    }
}
