/*
 * Shows a popup that lists free-gem offers built from the award config. On the first open it marks
 * the account as asked and sends an earn-currency status request, leaving the sawblade loading
 * icon spinning. Later opens build the list at once and hide the icon. A status response rebuilds
 * the whole list and hides the icon, while a claim response re-applies data only to the entries
 * with the claimed id.
 */
using System.Collections.Generic;
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes {
	public class FreeGemsPopup : BaseScene {
		#region  Fields

		readonly List<FreeGemsElement> _listElements = new List<FreeGemsElement>();
		private Dictionary<int, FreeGemsConfig> _freeGemsConfig;
		public GameObject ElementContainer;
		public GameObject ElementPrefab;
		public Image Sawblade;

		#endregion

		#region  // INITIALIZE

		protected override void Awake() {
			base.Awake();
			_freeGemsConfig = Config.Instance.AwardConfig.FreeGems;
			// The flag is set before the request goes out, so a later open takes the else branch
			// even if this request's response never arrives.
			if (!Storage.Instance.PlayerAccount.AskedForFreeGems) {
				Storage.Instance.PlayerAccount.AskedForFreeGems = true;
				SocialServer.Instance.SendRequest(new GetEarnCurrencyStatusRequest());
			} else {
				CreateElements();
				Sawblade.enabled = false;
			}
		}

		private void ApplyData(FreeGemsElement element, FreeGemsConfig info, int id) {
			element.Id = id;
			element.Title.text = info.Title;
			element.Text.text = info.Text;
			element.Reward.text = info.Reward.ToString();
			element.Link = info.Link;
			// Completion is read from the account's completed ids on every call, so re-applying
			// after a claim reflects the list as it stands then.
			element.Complete = Storage.Instance.PlayerAccount.FreeGemsComplete.Contains(id);
		}

		private void DestroyExistingElements() {
			// Every child of the container is destroyed, not only the entries tracked in
			// _listElements.
			for (int i = ElementContainer.transform.childCount - 1; i >= 0; --i) {
				Destroy(ElementContainer.transform.GetChild(i).gameObject);
			}
			_listElements.Clear();
		}

		private void CreateElements() {
			if (_freeGemsConfig == null) {
				return;
			}
			foreach (var key in _freeGemsConfig.Keys) {
				var value = _freeGemsConfig[key];
				var gameObject = Instantiate(ElementPrefab);
				// Passing false keeps the prefab's local layout rather than its world position.
				gameObject.transform.SetParent(ElementContainer.transform, false);
				var element = gameObject.GetComponent<FreeGemsElement>();
				ApplyData(element, value, key);
				_listElements.Add(element);
			}
			SortData();
		}

		private void SortData() { }

		#endregion

		#region  // DISPATCHER RESPONSES

		public override void SuccessCallback(Response response) {
			base.SuccessCallback(response);
			if (response is GetEarnCurrencyStatusResponse) {
				DestroyExistingElements();
				CreateElements();
				Sawblade.enabled = false;
			} else if (response is ClaimEarnCurrencyResponse) {
				var id = ((ClaimEarnCurrencyResponse) response).EarnCurrencyId;
				// Claims for ids missing from the config are ignored; a duplicate id in the list
				// gets each of its entries refreshed.
				if (_freeGemsConfig != null && _freeGemsConfig.ContainsKey(id)) {
					for (int i = 0; i < _listElements.Count; ++i) {
						var element = _listElements[i];
						if (element.Id == id) {
							ApplyData(element, _freeGemsConfig[id], id);
						}
					}
				}
			}
		}

		#endregion

		#region  // UPDATE

		internal void Update() {
			if (Sawblade != null && Sawblade.enabled) {
				// Scaling by deltaTime keeps the turn per second the same at any frame rate.
				Sawblade.transform.Rotate(VectorUtils.SawbladeLoadingIconRotateDir * Time.deltaTime * -125);
			}
		}

		#endregion
	}
}
