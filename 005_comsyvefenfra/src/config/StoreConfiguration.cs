/*
 * Holds the shop catalog by category and prepares it for lookup. Init tags each accessory category
 * with its type and drops products newer than the current build. It then counts golden products
 * per type into numGold and merges the accessory, boost and crate maps into All. Process then
 * gives each product its id and product type and fills in missing accessory prices from the prices
 * and goldFactor tables. Powerup products reach All later through AddPowerupProducts, and the
 * lookup methods read All or single category maps.
 */
using System;
using System.Collections.Generic;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes.shop;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.config
{
	public class StarterPackContents
	{
		[JsonProperty("gems")]
		public int Gems;
		[JsonProperty("coins")]
		public int Coins;
		[JsonProperty("gift")]
		public int GiftId;
	}
	
	public class StoreConfiguration : ConfigFile
	{
		/// <summary>
		/// Fixed product ids, checked by the Is… helpers and by GetRandomSaleItem.
		/// </summary>
		private const int AVATAR_GIFT_ID = 11001;
		private const int ACCESSORY_GIFT_ID = 11002;
		private const int CLAN_SELF_BOOST_ID = 11003;
		private const int XP_POTION_ID = 11004;

		public Dictionary<int, ShopProduct> avatars;
		public Dictionary<int, ShopProduct> skins;
		public Dictionary<int, ShopProduct> hats;
		public Dictionary<int, ShopProduct> glasses;
		public Dictionary<int, ShopProduct> necks;
		public Dictionary<int, ShopProduct> trails;
		public Dictionary<int, ShopProduct> feet;
		public Dictionary<int, ShopProduct> chest;
		public Dictionary<int, ShopProduct> handheld;
		public Dictionary<int, ShopProduct> boosts;
		public Dictionary<int, ShopProduct> outfitSlots;
		public Dictionary<int, ShopProduct> gems;
		public Dictionary<int, ShopProduct> crates;

		[JsonProperty ("arenaRun")] public Product ArenaRun;
		[JsonProperty ("createClan")] public Product CreateClan;

        [JsonProperty("gemRatio")]
        public int GemRatio;

		/// <summary>
		/// Prices are keyed by category, then rarity, and read by SetAccessoryPrice; goldFactor
		/// multiplies that price for golden items and uses the same rarity key.
		/// </summary>
		public Dictionary<EPriceCategory, Dictionary<int, int>> prices ;
		public Dictionary<int, int> goldFactor;

		/// <summary>
		/// Merged catalog built in Init, plus the powerup products added later; outfitSlots and
		/// gems are not in it.
		/// </summary>
		public Dictionary<int, ShopProduct> All = new Dictionary<int, ShopProduct>();
		private ShopProduct[] randomSaleProducts;

		/// <summary>
		/// Sized for nine type values; LoadGold and GetNumGold index it by the type cast to int.
		/// </summary>
		private int[] numGold = new int[9];

		public static string Path = "storeConfig";

		public override bool IsValid()
		{
			// Only avatars and outfitSlots are checked here; TagType, LoadGold,
			// RemoveItemsOnMinBuild and AddDictionary each tolerate a null map.
			if( avatars == null || outfitSlots == null )
			{
				return false;
			}

			return base.IsValid();
		}


		public static void AddDictionary<T>(ICollection<T> target, IEnumerable<T> source)
		{
			if (target == null || source == null)
			{
				Debug.LogError("Store ID mismatch");
				return;
			}

			foreach (var element in source)
			{
				// For dictionaries each element is a key/value pair, so Add throws if the key is
				// already in target; product ids must therefore be unique across every map merged
				// into All.
				target.Add(element);
			}
		}

		public static string GetCategoryNameFromProductId(int productId)
		{
			// The bounds are exclusive, so exact multiples of 1000 such as 2000 fall through to
			// the empty string, while 3500 gives Hat.
			if (productId > 1000 && productId < 2000)
			{
				return "Avatar";
			}

			if (productId > 2000 && productId < 3000)
			{
				return "Skin";
			}

			if (productId > 3000 && productId < 4000)
			{
				return "Hat";
			}

			if (productId > 4000 && productId < 5000)
			{
				return "Glasses";
			}

			if (productId > 5000 && productId < 6000)
			{
				return "Neck";
			}

            if (productId > 6000 && productId < 7000)
            {
                return "Trail";
            }

			if (productId > 7000 && productId < 8000)
			{
				return "Feet";
			}

			if (productId > 8000 && productId < 9000)
			{
				return "Chest";
			}

			if (productId > 9000 && productId < 10000)
			{
				return "Handheld";
			}

            if (productId > 10000 && productId < 11000)
            {
                return "Powerup";
            }

            if (productId > 11000 && productId < 12000)
            {
                return "Boost";
            }

            if (productId > 12000 && productId < 13000)
            {
                return "OutfitSlots";
            }

            if (productId > 13000 && productId < 14000)
            {
                return "Creates";
            }

			return String.Empty;
		}
		
		public override void Init( )
		{
			base.Init();
			
			// Tagging comes first because SetAccessoryPrice, run from Process, picks its price
			// category from AccessoryType; boosts and crates are not tagged here.
			TagType( AccessoriesIndecies.Avatar, avatars );
			TagType( AccessoriesIndecies.Skin, skins );
			TagType( AccessoriesIndecies.Hat, hats );
			TagType( AccessoriesIndecies.Glasses, glasses );
			TagType( AccessoriesIndecies.Neck, necks );
            TagType( AccessoriesIndecies.Trail, trails );
            TagType( AccessoriesIndecies.Feet, feet );
			TagType( AccessoriesIndecies.Chest, chest );
			TagType( AccessoriesIndecies.Handheld, handheld );

			// Filtering runs before counting and merging, so removed products count in neither
			// numGold nor All.
			RemoveItemsOnMinBuild(avatars);
			RemoveItemsOnMinBuild(skins);
			RemoveItemsOnMinBuild(hats);
			RemoveItemsOnMinBuild(glasses);
			RemoveItemsOnMinBuild(necks);
			RemoveItemsOnMinBuild(trails);
			RemoveItemsOnMinBuild(feet);
			RemoveItemsOnMinBuild(chest);
			RemoveItemsOnMinBuild(handheld);
			RemoveItemsOnMinBuild(boosts);
            RemoveItemsOnMinBuild(crates);
            
			LoadGold (AccessoriesIndecies.Avatar, avatars);
			LoadGold (AccessoriesIndecies.Skin, skins);
			LoadGold (AccessoriesIndecies.Hat, hats);
			LoadGold (AccessoriesIndecies.Glasses, glasses);
			LoadGold (AccessoriesIndecies.Neck, necks);
			LoadGold (AccessoriesIndecies.Trail, trails);
			LoadGold (AccessoriesIndecies.Feet, feet);
			LoadGold (AccessoriesIndecies.Chest, chest);
			LoadGold (AccessoriesIndecies.Handheld, handheld);
			
			AddDictionary( All, avatars );
			AddDictionary( All, skins );
			AddDictionary( All, hats );
			AddDictionary( All, glasses );
			AddDictionary( All, necks );
			AddDictionary( All, trails );
			AddDictionary( All, feet );
			AddDictionary( All, chest );
			AddDictionary( All, handheld );
			AddDictionary( All, boosts );
			// outfitSlots and gems stay out of All, so GetProduct never finds them; GetOutfitSlot
			// and GetGemPurchase read their own maps.
			AddDictionary( All, crates );
			Process( );
		}

		public int GetNumGold( AccessoriesIndecies type )
		{
			return numGold[( int ) type];
		}

		private void LoadGold( AccessoriesIndecies type, IDictionary<int, ShopProduct> list )
		{
			if( list == null )
			{
				return;
			}

			int golds = 0;

			foreach( var productId in list.Keys )
			{
				if( list[productId].GetGolden() )
				{
					golds++;
				}
			}

			numGold[( int ) type] = golds;
		}

		private void TagType( AccessoriesIndecies type, IDictionary<int, ShopProduct> list ) 
		{
			if( list == null )
			{
				return;
			}

			foreach( var itemId in list.Keys )
			{
				list[itemId].AccessoryType = type;
			}
		}

		private void RemoveItemsOnMinBuild(Dictionary<int, ShopProduct> dic)
		{
            if (dic == null)
            {
                Debug.LogWarning("1.7 Dictionary is null");
                return;
            }

			var itemsToRemove = new List<int>();

			foreach (var itemId in dic.Keys)
			{
				var shopProduct = dic[itemId];
				var minBuild = utils.ApplicationConfig.Instance.GetMinBuild();
				
				// A product is dropped only when both its version and its store version exceed the
				// minimum build. For example, with a minimum of 40, versions 41 and 38 keep it,
				// while 41 and 42 remove it.
				if (shopProduct.GetVersion() > minBuild && shopProduct.GetStoreVersion() > minBuild)    
				{
					itemsToRemove.Add(itemId);
				}
			}

			// Removal waits for a second pass, because removing from a Dictionary while
			// enumerating its keys throws.
			for (int i = 0; i < itemsToRemove.Count; i++)
			{
				dic.Remove(itemsToRemove[i]);
			}
		}

		private void Process() 
		{
			foreach( var pair in All )
			{
				var product = pair.Value;
				// Every product in All at this point, boosts and crates included, is set to
				// ACCESSORY first; the loops below then set boosts and crates to OTHER.
				product.SetType(ShopProduct.EProductType.ACCESSORY);
				product.ItemId = pair.Key;

				// Only a zero price is filled in, so a price given in the JSON takes precedence
				// over the table.
				if (product.GetPrice() == 0)
				{
					SetAccessoryPrice(product);
				}
			}

			foreach (var pair in outfitSlots)
			{
				var product = pair.Value;
				product.SetType(ShopProduct.EProductType.OUTFITSLOT);
				product.ItemId = pair.Key;
			}
			
			foreach (var pair in boosts)
			{
				var product = pair.Value;
				product.SetType(ShopProduct.EProductType.OTHER);
				product.ItemId = pair.Key;
			}
            foreach (var pair in crates)
            {
                var product = pair.Value;
                product.SetType(ShopProduct.EProductType.OTHER);
                product.ItemId = pair.Key;
            }
		}

		private void SetAccessoryPrice(ShopProduct product)
		{
			var type = product.AccessoryType;
			EPriceCategory category;
			Product.ECurrency currency = Product.ECurrency.COINS;
			switch (type)
			{
				case AccessoriesIndecies.Invalid: return;
				case AccessoriesIndecies.Avatar:
					category = EPriceCategory.Animal;
					break;
				case AccessoriesIndecies.Skin: 
					category = EPriceCategory.Skin;
					currency = Product.ECurrency.GEMS;
					break;
				case AccessoriesIndecies.Hat:
				case AccessoriesIndecies.Chest:
					category = EPriceCategory.MajorAccessory;
					break;
				default:
					category = EPriceCategory.MinorAccessory;
					break;
			}

			// Example: a golden hat of rarity 2, with prices[MajorAccessory][2] = 100 and
			// goldFactor[2] = 3, costs 300 coins. A rarity or category missing from the tables
			// throws KeyNotFoundException.
			int price = prices[category][product.GetRare()];
			if (product.GetGolden())
			{
				price *= goldFactor[product.GetRare()];
			}
			product.SetPrice( price, currency );
		}

		public ShopProduct GetProduct(int itemId)
		{
			if (All.ContainsKey(itemId)) {
				return All [itemId];
			}
			return null;
		}

		public ShopProduct[] GetRandomSaleItem()
		{
			// The first call fills the cache; later calls return the same array without rechecking
			// featured items or boost timers.
			if( randomSaleProducts != null && randomSaleProducts.Length > 0 )
			{
				return randomSaleProducts;
			}

			// Slot 0 holds a featured avatar, slot 1 a featured hat, and slot 2 a boost or chest
			// item; a slot stays null when nothing qualifies.
			randomSaleProducts = new ShopProduct[3];

			foreach( var productId in avatars.Keys )
			{
				ShopProduct product;
				if( avatars.TryGetValue( productId, out product ) )
				{
					if( ShopOverlay.IsPrimeFeatured( null, product, true ) )
					{
						randomSaleProducts[0] = product;
						break;
					}
				}
			}

			foreach( var productId in hats.Keys )
			{
				ShopProduct product;
				if( hats.TryGetValue( productId, out product ) )
				{
					if( ShopOverlay.IsPrimeFeatured( null, product, true ) )
					{
						randomSaleProducts[1] = product;
						break;
					}
				}
			}

			var playerAccount = model.Storage.Instance.PlayerAccount;
			
			ShopProduct xpPotion;
			// Slot 2 prefers the XP potion when its time left is under 1. Next comes the clan self
			// boost, if the player holds over 200 hard currency and that boost has under 1 left.
			// Last comes the first featured chest item in dictionary order.
			if (playerAccount.XpPotionBoostTimeLeft < 1 && boosts.TryGetValue(XP_POTION_ID, out xpPotion) && xpPotion != null)
			{
                randomSaleProducts[2] = xpPotion;
            }

            ShopProduct clanBoost;
            if (randomSaleProducts[2] == null && playerAccount.HardCurrency > 200 && playerAccount.ClanSelfXpBoostTimeLeft < 1 && boosts.TryGetValue(CLAN_SELF_BOOST_ID, out clanBoost) && clanBoost != null)
            {
                randomSaleProducts[2] = clanBoost;
            }

            if (randomSaleProducts[2] == null)
            {
                foreach (var productId in chest.Keys)
                {
                    ShopProduct product;
                    if (chest.TryGetValue(productId, out product))
                    {
                        if (ShopOverlay.IsPrimeFeatured(null, product, true))
                        {
                            randomSaleProducts[2] = product;
                            break;
                        }
                    }
                }
            }

			return randomSaleProducts;
		}

        public ShopProduct GetOutfitSlot(int itemId)
        {
            if (outfitSlots.ContainsKey(itemId))
            {
                return outfitSlots[itemId];
            }
            return null;
        }

        public ShopProduct GetGemPurchase(int tier)
        {
            // Returns the first gem product of the given tier in dictionary order, read through
            // Config.Instance's store rather than this object's own gems map.
            foreach (var productid in Config.Instance.StoreConfig.gems.Keys)
            {
                ShopProduct product;
                if (Config.Instance.StoreConfig.gems.TryGetValue(productid, out product))
                {
                    if (product.GetTier() == tier)
                    {
                        return product;
                    }
                }
            }
            return null;
        }

        public bool IsGift(int itemId)
        {
            return (IsAvatarGift(itemId) || IsAccessoryGift(itemId));
        }

        public bool IsClanBoost(int itemId)
        {
            // The lookup goes through All, so only ids merged there, boosts included, can count as
            // clan boosts.
            var boost = this.GetProduct(itemId);
            if(boost != null)
            {
                return boost.IsClanBoost();
            }
            return false;
        }

        public bool IsAvatarGift(int itemId)
        {
            return (itemId == AVATAR_GIFT_ID);
        }

        public bool IsAccessoryGift(int itemId)
        {
            return (itemId == ACCESSORY_GIFT_ID);
        }

        public bool IsXpPotion(int itemId)
        {
            return (itemId == XP_POTION_ID);
        }

        public bool IsBoard(int itemId)
        {
            var board = this.GetProduct(itemId);
            if (board != null)
            {
                return board.IsBoard();
            }
            return false;
        }
		
		public void AddPowerupProducts(Dictionary<int, ShopProduct> powerupProducts)
		{
			// Products added here miss Process, so they keep the type and price that InitStore set
			// on them.
			AddDictionary( All, powerupProducts );
		}
	}
}
