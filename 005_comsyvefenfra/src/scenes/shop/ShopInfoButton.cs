/*
 * Button that publishes its Product to ShopInfo.Product, then loads the crate info scene when the
 * item id is a key of Shop.Crates and the powerup info scene otherwise.
 */
using com.syvefen.fra.config;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;

namespace com.syvefen.fra.scenes.shop
{
	public class ShopInfoButton : MonoBehaviour
	{
	    public ShopProduct Product { get; set; }

		public void Awake() {}

		public void Start() {}

		public void Update() {}

		public void OnClick()
		{
			ShopInfo.Product = Product;
			if (Shop.Crates.ContainsKey(Product.ItemId))
			{
				ChangeScene.LoadScene(ChangeScene.LoadableScene.CrateInfo, true, true);
			}
			else
			{
				ChangeScene.LoadScene(ChangeScene.LoadableScene.PowerupInfo, true, true);
			}
		}
	}
}
