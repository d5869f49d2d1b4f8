/*
 * Fills a store button with the gem amount and the local price for one purchase tier. Start finds
 * the two Text children and fills them. Update keeps retrying until the store returns a non-empty
 * price.
 */
using UnityEngine;
using com.syvefen;
using com.syvefen.fra.iap;
using com.syvefen.fra.audio;
using com.syvefen.fra.config;
using UnityEngine.UI;

namespace com.syvefen.fra.utils
{
	public class IAPButtonInfo : MonoBehaviour {
		public int Tier;

		Text _numGems;
		Text _cost;

		bool _iapReady = false;

		void Start () {
			_numGems = transform.Find("GemAmountText").GetComponent<Text>();
			_cost = transform.Find("GemPriceImage/GemPriceText").GetComponent<Text>();

			SetCostInfo();
		}

		private void SetCostInfo()
		{
			// The product id is BaseProductPath followed by the tier number.
			string idName = InAppPurchase.BaseProductPath + Tier;

			_numGems.text = string.Empty + Config.Instance.StoreConfig.GetGemPurchase(Tier).GetGems();
			_cost.text = InAppPurchase.GetInstance().GetLocalPrice(idName);

			if (_cost.text.Length>0)
			{
				_iapReady = true;
			}
		}
			
		void Update () 
		{
			if (!_iapReady)
			{
				SetCostInfo();
			}
		}
	}
}
