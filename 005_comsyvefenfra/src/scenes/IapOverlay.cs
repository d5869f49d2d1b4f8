/*
 * Shows one store overlay while a purchase runs. Show creates it and records the product, and the
 * first Update then starts the purchase and sets a five-second timer. The overlay hides itself
 * once the timer runs out. UpdateOverlay changes the text and resets the timer, and the player's
 * party state reads as in the store until Hide.
 */
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.iap;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
	public class IapOverlay : MonoBehaviour {
		private static GameObject _instance;

		private static string _productId;
		private static float _timeLeftShowingOverlay;

		public Text InfoText;

		protected void Start()
		{
			PartyModule.Instance.PlayerChangedBubbleState(PlayerState.IN_STORE);
			UpdateOverlay("Contacting store", 8);
		}

		protected void Update()
		{
			if (_timeLeftShowingOverlay > 0) {
				_timeLeftShowingOverlay -= Time.deltaTime;
			}
			// Hides only when no purchase is waiting; a pending product resets the timer instead,
			// which replaces the eight seconds set in Start.
			if (_timeLeftShowingOverlay <= 0 && _productId == null) {
				Debug.Log("hide IAP overlay on timeout");
				Hide();
			} else if(_productId != null) {
				_timeLeftShowingOverlay = 5;
				InAppPurchase.GetInstance().BuyProductId(_productId);
				_productId = null;
			}
		}

		private void OnApplicationPause()
		{
			if (_instance != null && _timeLeftShowingOverlay > 0) {
				// Each pause call adds three seconds to the countdown.
				_timeLeftShowingOverlay += 3;
			}
		}

		public static void UpdateOverlay(string newText, float timeToHide)
		{
			if (_instance != null) {
				_timeLeftShowingOverlay = timeToHide;
				_instance.GetComponentInChildren<Text>().text = newText;
			}
		}

		public static void Show(Transform canvasTransform, string productId)
		{
			// A second Show while an overlay exists is ignored, along with its product.
			if (_instance) {
				return;
			}
			_productId = productId;
			_instance = Instantiate(Resources.Load<GameObject>("Prefab/UI/IapOverlay"));
			_instance.transform.SetParent(canvasTransform, false);
			_instance.transform.localScale = _instance.transform.localScale.SetAllVectorComponentsTo(1f);
			_instance.transform.localPosition = _instance.transform.localPosition.SetAllVectorComponentsTo(0f);

			var canvas = _instance.GetComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingLayerName = "UIOverlay";
		}

		public static void Hide()
		{
			if (_instance)
			{
				PartyModule.Instance.PlayerChangedBubbleState(PlayerState.ONLINE);
				Destroy(_instance);
				_instance = null;
			}
		}
	}
}
