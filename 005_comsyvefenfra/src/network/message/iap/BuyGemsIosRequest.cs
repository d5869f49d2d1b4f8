/*
 * iOS gem purchase: the request sends the receipt without a signature, and the response updates
 * the hard-currency total, logs the counts of valid and invalid transactions, hides the overlay
 * and completes the purchase.
 */
using com.syvefen.core.network.json;
using com.syvefen.core.log;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.scenes;
using com.syvefen.fra.model;
using com.syvefen.fra.iap;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace com.syvefen.fra.network.message.iap
{
	public class BuyGemsIosRequest : Request
	{
		[JsonProperty("r")]
		public string Receipt;
		
		[JsonProperty("p")]
		public string PlayerId;
		
		[JsonProperty("a")]
		public string AuthToken;

		public BuyGemsIosRequest(string playerId, string authToken, string receipt) : base(FraRequestTypes.Secure.BuyGemsIos)
		{
			PlayerId = playerId;
			AuthToken = authToken;
			Receipt = receipt;
		}
	}

	public class BuyGemsIosResponse : Response
	{
		[JsonProperty("c")]
		public int CurrentHardCurrency;

		[JsonProperty("e")]
		public string Receipt;

		/// <summary>
		/// Private, and used only by the log line in Execute.
		/// </summary>
		[JsonProperty("f")]
		List<string> ValidReceiptTransactions;

		[JsonProperty("g")]
		List<string> InvalidReceiptTransactions;

		public int GemsToAddVisually;

		public BuyGemsIosResponse() : base()
		{

		}

		public override void Execute()
		{
			// Computed from the old balance before the overwrite below, so a server total of 80
			// over a local 30 gives 50.
			GemsToAddVisually = CurrentHardCurrency - Storage.Instance.PlayerAccount.HardCurrency;

			Storage.Instance.PlayerAccount.HardCurrency = CurrentHardCurrency;

			Loggers.NetworkSocial.Info("IAP result {0} valid transactions, {1} invalid transactions", ValidReceiptTransactions.Count, InvalidReceiptTransactions.Count);

			IapOverlay.Hide();
			InAppPurchase.GetInstance().SuccessFromServer(Receipt);
			Storage.Instance.InAppPurchaseRecovery.RemoveReceipt(Receipt);
		}

		public override void ExecuteFailed()
		{
			// Here the checked code is 7, not the 3 used by the Android response; with 7 the
			// receipt stays in recovery, and otherwise the purchase is completed and the receipt
			// removed.
			bool receiptNotValid = ErrorCode == 7;
			if(!receiptNotValid)
			{
				InAppPurchase.GetInstance().SuccessFromServer(Receipt);
				Storage.Instance.InAppPurchaseRecovery.RemoveReceipt(Receipt);
			}
		}
	}
}
