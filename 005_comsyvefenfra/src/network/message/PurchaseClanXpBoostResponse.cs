/*
 * Applies a clan XP boost purchase. The remaining boost time and the new balance of the spent
 * currency are stored, the XP booster list is rebuilt, and an open shop is flagged to refresh.
 * Both the success and failure handlers end by releasing the buy button's wait state.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using com.syvefen.fra.scenes.shop;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.network.message
{
	public class PurchaseClanXpBoostResponse : Response
	{
		[JsonProperty ("a")] public int TimeRemaining;
		[JsonProperty ("b")] public Product.ECurrency CurrencyType;
		[JsonProperty ("c")] public int RemainingCurrency;

		public PurchaseClanXpBoostResponse()
		{
		}

		public override void Execute()
		{
			Storage.Instance.PlayerAccount.ClanSelfXpBoostTimeLeft = TimeRemaining;
			Storage.Instance.PlayerAccount.SetCurrency(CurrencyType, RemainingCurrency);
            PlayerInfoHandler.Instance.SetUpAndSortXpBoosters();
			// The shop is refreshed only when its scene is loaded and its instance also tests
			// true.
			if(SceneIsLoaded.Shop() && Shop.Instance)
			{
				Shop.Instance.FlagRefreshAndResort(-1);
			}

			BuyButton.WaitForServerResponse (false);
		}

		public override void ExecuteFailed()
		{
			// Code 2 (cannot afford) and code 3 (boost already active) get specific messages. Any
			// other code is shown as a number in the dialogue.
			if (ErrorCode == 2) {
				ModalDialogue.CreateForceYes ("Failure", "Cannot afford Clan Xp Boost");
			} else if (ErrorCode == 3) {
				ModalDialogue.CreateForceYes ("Failure", "You already have a Clan Xp Boost active");
			} else {
				ModalDialogue.CreateForceYes ("Failure", string.Format("Got Error Code: {0}", ErrorCode));
			}

			BuyButton.WaitForServerResponse (false);
		}
	}
}
