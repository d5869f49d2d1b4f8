/*
 * Label that shows a shop item's name by id. It is reached through the static ShowName, which
 * notifies ScrollElement and then forwards the id to the instance stored by the most recent Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.config;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.scenes.shop
{
    public class ItemName : MonoBehaviour
    {
        public Text NameText;

        int _itemId;

        private static ItemName _instance = null;
        public static void ShowName(int itemid)
        {
            ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.ITEMNAME, itemid > 0 ? -999999f : 0f);
            _instance.ApplyName(itemid);
        }


        public void ApplyName(int item)
        {
            _itemId = item;
            // Without a NameText assigned, only the id is stored. Ids of zero or less blank the
            // text, and unknown ids leave it unchanged.
            if (NameText != null)
            {
                if (_itemId > 0)
                {
                    ShopProduct product;
                    if (Shop.GetProduct(_itemId, out product, false))
                    {
                        NameText.text = product.GetName();
                    }
                }
                else
                {
                    NameText.text = string.Empty;
                }
            }
        }

        void Awake()
        {
            _instance = this;
        }

        void Start() { }
        void Update() { }
    }
}
