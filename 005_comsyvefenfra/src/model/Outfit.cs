/*
 * Holds a character's appearance as two integer lists serialized under the JSON keys "a" and "b":
 * item ids by accessory slot and power-up ids by power-up slot. A slot's position in the list is
 * the integer value of its AccessoriesIndecies or PowerUpIndecies member. Setters grow the list
 * with zeros up to the slot, and getters return 0 for any slot past the end of the list. Static
 * builders produce a default outfit and a randomized bot outfit. OutfitStruct carries the same two
 * lists under the same keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using com.syvefen.fra.config;
using com.syvefen.fra.scenes;

namespace com.syvefen.fra.model
{
    /// <summary>
    /// Uses the same JSON keys as Outfit, so both serialize to the same shape.
    /// </summary>
    public class OutfitStruct
    {
        [JsonProperty("a")]
        public readonly List<int> AvatarComponentList;
        [JsonProperty("b")]
        public readonly List<int> PowerUpsList;

        public OutfitStruct(List<int> avatarComponentList, List<int> powerUpsList)
        {
            AvatarComponentList = avatarComponentList;
            PowerUpsList = powerUpsList;
        }
    }

    /// <summary>
    /// The list fields are readonly references, but their contents change through the slot setters.
    /// </summary>
    public class Outfit
    {
        [JsonProperty("a")]
        public readonly List<int> AvatarComponentList;
        [JsonProperty("b")]
        public readonly List<int> PowerUpsList;

        public Outfit()
        {
            AvatarComponentList = new List<int>();
            PowerUpsList = new List<int>();
        }

        /// <summary>
        /// Only declared here; nothing in this class sets or reads it.
        /// </summary>
        public bool Dirty
        {
            get;
            set;
        }

        /// <summary>
        /// The struct receives the same list instances, not copies, so later slot changes on this
        /// outfit show through it.
        /// </summary>
        public OutfitStruct GetOutfitStruct()
        {
            return new OutfitStruct(AvatarComponentList, PowerUpsList);
        }

        /// <summary>
        /// Pads with zeros before writing, e.g. an empty list and index 3 first add entries 0–3,
        /// then set index 3 to itemId.
        /// </summary>
        private void SetAccessory(AccessoriesIndecies property, int itemId)
        {
            int index = (int) property;
            int listSize = this.AvatarComponentList.Count;
            if (index >= listSize)
            {
                for (int i = listSize; i < (index + 1); i++)
                {
                    this.AvatarComponentList.Add(0);
                }
            }
            this.AvatarComponentList[index] = itemId;
        }

        public int Avatar
        {
            get { return this.GetAccessory(AccessoriesIndecies.Avatar); }
            set { this.SetAccessory(AccessoriesIndecies.Avatar, value); }
        }

        public int Hat
        {
            get { return this.GetAccessory(AccessoriesIndecies.Hat); }
            set { this.SetAccessory(AccessoriesIndecies.Hat, value); }
        }

        public int Feet
        {
            get { return this.GetAccessory(AccessoriesIndecies.Feet); }
            set { this.SetAccessory(AccessoriesIndecies.Feet, value); }
        }

        public int Glasses
        {
            get { return this.GetAccessory(AccessoriesIndecies.Glasses); }
            set { this.SetAccessory(AccessoriesIndecies.Glasses, value); }
        }

        public int Chest
        {
            get { return this.GetAccessory(AccessoriesIndecies.Chest); }
            set { this.SetAccessory(AccessoriesIndecies.Chest, value); }
        }

        public int Trail
        {
            get { return this.GetAccessory(AccessoriesIndecies.Trail); }
            set { this.SetAccessory(AccessoriesIndecies.Trail, value); }
        }

        public int Neck
        {
            get { return this.GetAccessory(AccessoriesIndecies.Neck); }
            set { this.SetAccessory(AccessoriesIndecies.Neck, value); }
        }

        public int Handheld
        {
            get { return this.GetAccessory(AccessoriesIndecies.Handheld); }
            set { this.SetAccessory(AccessoriesIndecies.Handheld, value); }
        }

        public int Skin
        {
            get { return this.GetAccessory(AccessoriesIndecies.Skin); }
            set { this.SetAccessory(AccessoriesIndecies.Skin, value); }
        }

        public void SetAvatarComponents(List<int> avatarComponents)
        {
            // An incoming list shorter than the enum's name count minus one is treated as invalid
            // and replaced by the default outfit.
            if (avatarComponents.Count < System.Enum.GetNames(typeof(AccessoriesIndecies)).Length - 1)
            {
                SetDefaultOutfit(this);
                return;
            }

            // The incoming list uses the AccessoriesIndecies slot order. For example, index 1 is
            // Skin and index 8 is Handheld.
            SetAccessory(AccessoriesIndecies.Avatar, avatarComponents[0]);
            SetAccessory(AccessoriesIndecies.Hat, avatarComponents[2]);
            SetAccessory(AccessoriesIndecies.Feet, avatarComponents[6]);
            SetAccessory(AccessoriesIndecies.Glasses, avatarComponents[3]);
            SetAccessory(AccessoriesIndecies.Chest, avatarComponents[7]);
            SetAccessory(AccessoriesIndecies.Trail, avatarComponents[5]);
            SetAccessory(AccessoriesIndecies.Neck, avatarComponents[4]);
            SetAccessory(AccessoriesIndecies.Handheld, avatarComponents[8]);
            SetAccessory(AccessoriesIndecies.Skin, avatarComponents[1]);
        }

        public override string ToString()
        {
            // Serializes the whole object with Json.NET, including both lists under "a" and "b".
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        public int GetAccessory(AccessoriesIndecies indexEnum)
        {
            int index = (int) indexEnum;

            // A slot past the end of the list reads as 0, which is also the value the default
            // outfit uses for an empty slot.
            if (index >= this.AvatarComponentList.Count)
            {
                return 0;
            }

            return this.AvatarComponentList[index];
        }

        public int GetPowerUp(PowerUpIndecies indexEnum)
        {
            int index = (int) indexEnum;

            // Same rule as accessories: a missing power-up slot reads as 0.
            if (index >= this.PowerUpsList.Count)
            {
                return 0;
            }

            return this.PowerUpsList[index];
        }

        public string GetPowerupName(PowerUpIndecies indexEnum)
        {
            ShopProduct info;
            // Returns an empty string when the shop has no product for the slot's id, including id
            // 0.
            if (Shop.GetProduct(this.GetPowerUp(indexEnum), out info))
            {
                return info.GetName();
            }

            return string.Empty;
        }

        public static Outfit GetBotOutfit()
        {
            Outfit toReturn = new Outfit();
            int avatarRange = Random.Range(1006, 1006);
            toReturn.SetAccessory(AccessoriesIndecies.Avatar, avatarRange);
            toReturn.SetAccessory(AccessoriesIndecies.Skin, 0);
            // Unity's integer Random.Range excludes its upper bound, so each slot gets one of two
            // ids, e.g. 3001 or 3002 for the hat.
            toReturn.SetAccessory(AccessoriesIndecies.Hat, Random.Range(3001, 3003));
            toReturn.SetAccessory(AccessoriesIndecies.Glasses, Random.Range(4001, 4003));
            toReturn.SetAccessory(AccessoriesIndecies.Neck, Random.Range(5001, 5003));
            toReturn.SetAccessory(AccessoriesIndecies.Trail, Random.Range(6001, 6003));
            toReturn.SetAccessory(AccessoriesIndecies.Feet, Random.Range(7001, 7003));
            toReturn.SetAccessory(AccessoriesIndecies.Chest, Random.Range(8001, 8003));
            toReturn.SetAccessory(AccessoriesIndecies.Handheld, Random.Range(9001, 9003));
            return toReturn;
        }

        /// <summary>
        /// Avatar 1006 with every other slot at 0; also used by SetAvatarComponents for lists that
        /// are too short.
        /// </summary>
        private static void SetDefaultOutfit(Outfit outfit)
        {
            outfit.SetAccessory(AccessoriesIndecies.Avatar, 1006);
            outfit.SetAccessory(AccessoriesIndecies.Skin, 0);
            outfit.SetAccessory(AccessoriesIndecies.Hat, 0);
            outfit.SetAccessory(AccessoriesIndecies.Glasses, 0);
            outfit.SetAccessory(AccessoriesIndecies.Neck, 0);
            outfit.SetAccessory(AccessoriesIndecies.Trail, 0);
            outfit.SetAccessory(AccessoriesIndecies.Feet, 0);
            outfit.SetAccessory(AccessoriesIndecies.Chest, 0);
            outfit.SetAccessory(AccessoriesIndecies.Handheld, 0);
        }

        /// <summary>
        /// Returns a new Outfit each call, so callers can change it without affecting other
        /// outfits.
        /// </summary>
        public static Outfit GetDefaultOutfit()
        {
            Outfit toReturn = new Outfit();
            SetDefaultOutfit(toReturn);

            return toReturn;
        }
    }
}
