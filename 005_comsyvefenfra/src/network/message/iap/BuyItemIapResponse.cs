/*
 * Applies an item purchase confirmed by the server: it records the item, grants any rewards,
 * completes the purchase and clears the stored receipt.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.iap;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.iap
{
	public class BuyItemIapResponse : Response
	{
		[JsonProperty("x")]
		public int ItemId;

		[JsonProperty("e")]
		public string Receipt;

		[JsonProperty("n")]
		public RewardContainer Rewards;

		public BuyItemIapResponse() : base()
		{

		}

		public override void Execute()
		{
			// An ItemId of zero or less adds nothing, and an item already bought is not added a
			// second time.
			if(ItemId > 0 && !Storage.Instance.PlayerAccount.IsItemBought(ItemId))
				Storage.Instance.PlayerAccount.ItemsOwned.Add(ItemId);

			if(Rewards != null && Rewards.ContainsReward())
				Storage.Instance.PlayerAccount.GiveReward(Rewards);

			InAppPurchase.GetInstance().SuccessFromServer(Receipt);
			Storage.Instance.InAppPurchaseRecovery.RemoveReceipt(Receipt);
			IapOverlay.Hide();
		}

		public override void ExecuteFailed()
		{
			bool receiptNotValid = ErrorCode == 7;
			bool sameProductIdUsed = ErrorCode == 3;
			// Codes 7 (receiptNotValid) and 3 (sameProductIdUsed) keep the receipt for recovery;
			// every other failure completes the purchase and removes the receipt.
			if(!receiptNotValid && !sameProductIdUsed)
			{
				InAppPurchase.GetInstance().SuccessFromServer(Receipt);
				Storage.Instance.InAppPurchaseRecovery.RemoveReceipt(Receipt);
			}
		}
	}
}
