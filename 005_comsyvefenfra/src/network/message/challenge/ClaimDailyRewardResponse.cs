/*
 * Applies a claimed daily reward. Execute stores the updated daily rewards state, then sets one
 * balance from the server's figures according to the type claimed. Failures are logged at info
 * level together with their error code.
 */
using com.syvefen.core.log;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
	public class ClaimDailyRewardResponse : Response
	{
		[JsonProperty("a")]
		public DailyRewards UpdatedDailyRewardsState;
		
		[JsonProperty("b")]
		public RewardType RewardTypeClaimed;
		
		[JsonProperty("c")]
		public RewardContainer RewardValue;
		
		[JsonProperty("d")]
		public int NewValueFromServer;
		
		public ClaimDailyRewardResponse() : base()
		{
			//  De-serialised
		}

		public override void Execute()
		{
			Loggers.Game.Info("Claimed daily reward {0}, new value {1}", RewardTypeClaimed, NewValueFromServer);
			Storage.Instance.PlayerAccount.RemainingDailyRewards = UpdatedDailyRewardsState;
			
			// Coin and gem types use NewValueFromServer. Types other than these and XpBoostChest
			// only update the stored daily rewards state.
			if (RewardTypeClaimed == RewardType.CoinChest || RewardTypeClaimed == RewardType.CoinVideo)
			{
				// NewValueFromServer is the new total, not a delta, so a value of 500 sets soft
				// currency to exactly 500.
				Storage.Instance.PlayerAccount.SoftCurrency = NewValueFromServer;
			}
			else if (RewardTypeClaimed == RewardType.GemChest || RewardTypeClaimed == RewardType.GemVideo)
			{
				Storage.Instance.PlayerAccount.HardCurrency = NewValueFromServer;
			}
			else if (RewardTypeClaimed == RewardType.XpBoostChest)
			{
				// The level is set only when LevelReward is above 0. Experience is set to the
				// server's total in both branches.
				if (RewardValue.LevelReward > 0)
				{
					Storage.Instance.PlayerAccount.SetExperience(RewardValue.TotalExperience);
					Storage.Instance.PlayerAccount.SetLevel(RewardValue.TotalLevel);
				}
				else
				{
					Storage.Instance.PlayerAccount.SetExperience(RewardValue.TotalExperience);	
				}
			}

		}

		public override void ExecuteFailed()
		{
			Loggers.Game.Info("Could not claim daily {0}", ErrorCode);
		}
	}
}
