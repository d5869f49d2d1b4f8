/*
 * Shows the name of the shop item currently in view and opens its crate info scene when tapped.
 * The static ShowInfo reaches the single live instance, which is registered in Awake and cleared
 * in OnDestroy.
 */
using com.syvefen.fra.config;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
    public class InfoButton : MonoBehaviour
    {
        public Text ItemName;

        private ShopProduct _product;
        private int _itemId = -1;

        private static InfoButton _instance;


        public void Awake()
        {
            _instance = this;
        }

        private void OnDestroy()
        {
            _instance = null;
        }


        public static void ShowInfo(int itemid)
        {
            // Calls made before any Awake, or after the instance is destroyed, do nothing.
            if (_instance)
            {
                ScrollElement.TriggerSpecial(ScrollElement.ESpecialTrigger.INFOBUTTON, itemid > 0 ? -999999f : 0f);
                _instance.ApplyName(itemid);
            }
        }

        public void ApplyName(int item)
        {
            _itemId = item;
            // Ids of zero or less clear the label, while a lookup that fails leaves the old text
            // in place.
            if (_itemId > 0)
            {
                if (Shop.GetProduct(_itemId, out _product, false) && _product != null)
                {
                    ItemName.text = _product.GetName();
                }
            }
            else
            {
                ItemName.text = string.Empty;
            }
        }

        void Start() { }
        
        void Update() { }

        public void ButtonOnClick()
        {
            if (_product != null) {
                // ShopInfo.Product is static state that the loaded info scene reads in its Start,
                // so it must be set before the scene is loaded.
                ShopInfo.Product = _product;
                ChangeScene.LoadScene(ChangeScene.LoadableScene.CrateInfo, true, true);
            }
        }
    }
}
