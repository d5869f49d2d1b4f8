/*
 * Base info scene that fills the title, description and icon from the static Product, which
 * callers set before loading the scene. Title and text are upper-cased, and nothing is filled when
 * Product is null.
 */
using com.syvefen.fra.config;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
    public class ShopInfo : BaseScene
    {
        public static ShopProduct Product { get; set; }
        public Text Title;
        public Text Info;
        public Image Icon;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            if (Product != null)
            {
                Title.text = Product.GetName().ToUpper();
                Info.text = Product.GetText().ToUpper();
                Icon.sprite = Product.GetIcon(-1);
            }
        }

        void Update()
        {
        }
    }
}
