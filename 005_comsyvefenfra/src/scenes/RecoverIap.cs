/*
 * A scene that replays stored in-app purchase receipts to the server one at a time. Start
 * snapshots the receipt count and copies the gem and item lists. CheckRemainingReceipts sends the
 * next receipt, gems first, and is re-run from every success or error callback, which drives the
 * sequence. Update times out after 10 seconds without activity, after which callbacks no longer
 * advance it. The button appears once all receipts are resolved or on timeout.
 */
using System;
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message.iap;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
	public class RecoverIap : BaseScene 
	{
		public Text PendingText;
		public GameObject Button;
		
		/// <summary>
		/// The total is fixed at Start; recovery counts as finished once successes plus fails reach
		/// it.
		/// </summary>
		private int _receiptsAtStart;
		private int _successes;
		private int _fails;
		private List<ReceiptToRecover> _gemsToRecover; 
		private List<ReceiptToRecover> _itemsToRecover;
		/// <summary>
		/// Reset on every check, so the timeout measures the gap since the last callback or send.
		/// </summary>
		private DateTime _lastActivity;
		private InAppPurchaseRecovery _recoverer;
		private bool _timedOut;
		
		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Start()
		{
			base.Start();
			
			_recoverer = Storage.Instance.InAppPurchaseRecovery;
			_receiptsAtStart = GetRemainingReceipts();
			_gemsToRecover = new List<ReceiptToRecover>();
			_gemsToRecover.AddRange(_recoverer.GetGemReceipts());
			_itemsToRecover = new List<ReceiptToRecover>();
			_itemsToRecover.AddRange(_recoverer.GetItemReceipts());
			_lastActivity = DateTime.UtcNow;
			
			CheckRemainingReceipts();
		}

		private void CheckRemainingReceipts()
		{
			if (_timedOut)
			{
				return;
			}
			
			_lastActivity = DateTime.UtcNow;
			// With 3 receipts, 2 successes and 1 failure give 3 >= 3, so the text reads "RECOVERED
			// 2/3 PURCHASES". With zero receipts it finishes at once.
			var finished = _successes + _fails >= _receiptsAtStart;
			Button.SetActive(finished);
			
			if (finished)
			{
				PendingText.text = string.Format("RECOVERED {0}/{1} PURCHASES", _successes, _receiptsAtStart);
			}
			else
			{
				PendingText.text = string.Format("RECOVERING {0}/{1}\nPLEASE WAIT..", _successes, _receiptsAtStart);
				// Pops the front of a list after sending, so each receipt is sent once; all gem
				// receipts go before any item receipt.
				if (_gemsToRecover.Count > 0)
				{
					RecoverInAppPurchaseReceipt(_gemsToRecover[0]);
					_gemsToRecover.RemoveAt(0);
				}
				else if (_itemsToRecover.Count > 0)
				{
					RecoverInAppPurchaseReceipt(_itemsToRecover[0]);
					_itemsToRecover.RemoveAt(0);
				}
			}
		}

		private int GetRemainingReceipts()
		{
			return _recoverer == null ? 0 : _recoverer.GetGemReceipts().Count + _recoverer.GetItemReceipts().Count;
		}

		protected void Update()
		{
			if (_timedOut)
			{
				return;
			}
			
			var finished = _successes + _fails >= _receiptsAtStart;
			if (finished)
			{
				return;
			}
			
			// Once set, both this method and CheckRemainingReceipts return early for the rest of
			// the scene.
			_timedOut = (DateTime.UtcNow - _lastActivity) > TimeSpan.FromSeconds(10.0);

			if (_timedOut)
			{
				PendingText.text = string.Format("RECOVERED {0}/{1} PURCHASES\nTIMED OUT, PLEASE TRY LATER", _successes, _receiptsAtStart);
				Button.SetActive(true);
			}
		}

		private void RecoverInAppPurchaseReceipt(ReceiptToRecover receipt)
		{
			var platform = Application.platform;
			// Only Android and iOS builds can send; other platforms log and return without a
			// request.
			if (platform != RuntimePlatform.Android && platform != RuntimePlatform.IPhonePlayer)
			{
				Loggers.System.Error("Cannot recover receipt for platform {0}", platform);
				return;
			}

			var playerId = Storage.Instance.PlayerAccount.PlayerId;
			var authToken = Storage.Instance.PlayerAccount.AuthToken;

			// A positive ItemId marks an item purchase, otherwise gems; only the Android requests
			// carry the encoded signature.
			if (receipt.ItemId > 0)
			{
				if (platform == RuntimePlatform.Android)
				{
					SocialServer.Instance.PostSecureRequest(new BuyItemIapAndroidRequest(playerId, authToken, receipt.ItemId, receipt.Receipt, receipt.EncodedSignature));
				}
				else if (platform == RuntimePlatform.IPhonePlayer)
				{
					SocialServer.Instance.PostSecureRequest(new BuyItemIapIosRequest(playerId, authToken, receipt.ItemId, receipt.Receipt));
				}
			}
			else
			{
				if (platform == RuntimePlatform.Android)
				{
					SocialServer.Instance.PostSecureRequest(new BuyGemsAndroidRequest(playerId, authToken, receipt.Receipt, receipt.EncodedSignature));
				}
				else if (platform == RuntimePlatform.IPhonePlayer)
				{
					SocialServer.Instance.PostSecureRequest(new BuyGemsIosRequest(playerId, authToken, receipt.Receipt));
				}
			}
		}
		
		public override void SuccessCallback(Response response)
		{
			base.SuccessCallback(response);

			// Only the three purchase response types count, but any callback re-runs the check.
			if (response is BuyItemIapResponse || response is BuyGemsIosResponse || response is BuyGemsAndroidResponse)
			{
				_successes++;
			}
			
			CheckRemainingReceipts();
		}

		public override void ErrorCallback(Response response)
		{
			base.ErrorCallback(response);

			if (response is BuyItemIapResponse || response is BuyGemsIosResponse || response is BuyGemsAndroidResponse)
			{
				_fails++;
			}
			
			CheckRemainingReceipts();
		}
	}
}
