/*
 * Applies a claimed achievement. Execute first copies the server's progression, claimed flag and
 * tier onto the locally stored achievement record, then mirrors the unlock to the platform game
 * service. The platform step runs only when the service is valid and the achievement has config,
 * and it runs whether or not the local record was found.
 */
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.gameServices;
using com.syvefen.fra.model;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.network.message.challenge
{
	public class ClaimAchievementResponse : Response
	{
		[JsonProperty("s")]
		public int CoinReward;
		
		[JsonProperty("h")]
		public int GemReward;
		
		[JsonProperty("i")]
		public int AchievementId;
		
		[JsonProperty("a")]
		public AchievementData NewAchievementStatus;

		[JsonProperty("b")]
		public int? ItemReward;
		
		public ClaimAchievementResponse() : base()
		{
			//  De-serialised
		}

		public override void Execute()
		{
			// A missing local record is skipped silently, and the platform unlock below still
			// runs.
			AchievementData achievementData = Storage.Instance.AchievementState.GetAchievement(AchievementId);
			if (achievementData != null)
			{
				achievementData.Progression = NewAchievementStatus.Progression;
				achievementData.Claimed = NewAchievementStatus.Claimed;
				achievementData.Tier = NewAchievementStatus.Tier;
			}

			GameService gameService = GameServicesSingleton.Get().Service();
			bool gameServiceValid = gameService.IsValid();
			AchievementConfig achievementConfig = Config.Instance.AwardConfig.GetAchievement(AchievementId);

			// With no valid service or no config, nothing is sent to the platform, but local data
			// has already been updated.
			if (gameServiceValid && achievementConfig != null)
			{
				AchievementStep nextStep;
				if (achievementConfig.MultipleSteps())
				{
					// Lower tiers are unlocked from the highest down. For example, tier 3 unlocks
					// platform steps 2, 1 and 0 in that order, then step 3 below if GetStep
					// returns it. Tier 0 skips the loop.
					if (NewAchievementStatus.Tier > 0)
					{
						//  Go backwards to ensure previous steps are already completed
						for (int i = NewAchievementStatus.Tier - 1; i >= 0; i--)
						{
							AchievementStep achievementStep = achievementConfig.GetStep(i);
							gameService.UnlockAchievement(achievementStep.GetPlatformAchievementId(Application.platform));
						}
					}

					nextStep = achievementConfig.GetStep(NewAchievementStatus.Tier);
				}
				else
				{
					nextStep = achievementConfig.GetStep(0);
				}
				
				// When GetStep returns null, no final unlock is sent.
				if (nextStep != null)
				{
					gameService.UnlockAchievement(nextStep.GetPlatformAchievementId(Application.platform));
				}
			}
		}
	}
}
