/*
 * Applies the start of an arena run. Execute counts the run, opens a fresh ArenaRunModel, and then
 * either uses up a free run or overwrites balances with the server's CurrencyNow totals. Failures
 * are logged only for one specific error code.
 */
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.arena
{
	public class PayForArenaRunResponse : Response
	{
		[JsonProperty("a")]
		public Dictionary<Product.ECurrency, int> CurrencySpent;

		[JsonProperty("b")]
		public Dictionary<Product.ECurrency, int> CurrencyNow;

		public PayForArenaRunResponse() : base()
		{
			//  De-serialised
		}

		public override void Execute()
		{
			ArenaStateData arenaState = Storage.Instance.ArenaState;
			arenaState.NumberOfArenaRunsStarted++;
			arenaState.ActiveArenaRun = new ArenaRunModel();

			if (CurrencyNow == null)
			{
				// The counter has already been incremented, so the very first run never uses a
				// free run. For example, a change from 0 to 1 skips the decrement, while a change
				// from 1 to 2 with 3 free runs left leaves 2.
				if (arenaState.NumberOfArenaRunsStarted > 1 && arenaState.RemainingFreeRunsThisCycle > 0)
				{
					arenaState.RemainingFreeRunsThisCycle--;
				}
			}
			else
			{
				// Each listed currency is set to the server's total, not reduced by CurrencySpent.
				foreach (var key in CurrencyNow.Keys)
				{
					Storage.Instance.PlayerAccount.SetCurrency(key, CurrencyNow[key]);
				} 
			}
		}

		public override void ExecuteFailed()
		{
			if (ErrorCode == 1005)
			{
				Loggers.Game.Error("Could not claim Arena Run");
			}
		}
	}
}
