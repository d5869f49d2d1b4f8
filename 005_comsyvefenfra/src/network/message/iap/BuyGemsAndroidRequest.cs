/*
 * Android gem purchase: the request sends the receipt and its signature with the player's
 * credentials, and the response stores the new hard-currency total, reports success to
 * InAppPurchase and removes the receipt from recovery storage.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.scenes;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.iap;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.iap
{
	public class BuyGemsAndroidRequest : Request
	{
		[JsonProperty("r")]
		public string Receipt;

		[JsonProperty("e")]
		public string EncodedSignature;
		
		[JsonProperty("p")]
		public string PlayerId;
		
		[JsonProperty("a")]
		public string AuthToken;

		public BuyGemsAndroidRequest(string playerId, string authToken, string receipt, string signature) : base(FraRequestTypes.Secure.BuyGemsAndroid)
		{
			PlayerId = playerId;
			AuthToken = authToken;
			Receipt = receipt;
			EncodedSignature = signature;
		}
	}

	public class BuyGemsAndroidResponse : Response
	{
		[JsonProperty("c")]
		public int CurrentHardCurrency;

		[JsonProperty("e")]
		public string Receipt;

		public int GemsToAddVisually;

		public BuyGemsAndroidResponse() : base()
		{

		}

		public override void Execute()
		{
			// Must run before HardCurrency is overwritten; for example, a local 100 and a server
			// total of 150 give 50.
			GemsToAddVisually = CurrentHardCurrency - Storage.Instance.PlayerAccount.HardCurrency;
			
			Storage.Instance.PlayerAccount.HardCurrency = CurrentHardCurrency;
			IapOverlay.Hide();
			InAppPurchase.GetInstance().SuccessFromServer(Receipt);
			Storage.Instance.InAppPurchaseRecovery.RemoveReceipt(Receipt);
		}

		public override void ExecuteFailed()
		{
			// Only the code this variable names receiptNotValid skips completion and leaves the
			// receipt in InAppPurchaseRecovery; any other error still reports success and removes
			// the receipt.
			bool receiptNotValid = ErrorCode == 3;
			if(!receiptNotValid)
			{
				InAppPurchase.GetInstance().SuccessFromServer(Receipt);
				Storage.Instance.InAppPurchaseRecovery.RemoveReceipt(Receipt);
			}
		}
	}
}
