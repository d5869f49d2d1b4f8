/*
 * Declares a powerup subtype of ShopInfo that adds only an empty constructor.
 */
using com.syvefen.fra.model;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes.shop
{
	public class ShopPowerupInfo : ShopInfo
	{
		#region Public
		
		public ShopPowerupInfo()
		{
		}

		#endregion
	}
}
