using System;
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.fra.config;
using com.syvefen.fra.gameServices;
using Newtonsoft.Json;
using UnityEngine;

namespace com.syvefen.fra.model
{
    public class AchievementMap: Dictionary<int, AchievementData>
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }
    }

    public class AchievementState
    { 
        public AchievementMap Achievements;

        public DateTime LastAskedForAchievements = DateTime.MinValue;

        /// <summary>
        /// Rate-limits achievement requests to one a minute; MinValue makes the first call always
        /// return true.
        /// </summary>
        public bool ShouldAskForAchievements()
        {
            return (DateTime.UtcNow - LastAskedForAchievements).TotalMinutes >= 1;
        }

        /// <summary>
        /// Returns null when the map is absent or the key is unknown, never throws.
        /// </summary>
        public AchievementData GetAchievement(int key)
        {
            if (Achievements != null && Achievements.ContainsKey(key))
                return Achievements[key];
            return null;
        }

        /// <summary>
        /// We need to do this on bootstrap as to synch with the player progression on the game services. It's possible the Player has unlocked Achievements outside the game
        /// </summary>
        public void CheckForCompletedAchievementsAndUpdateGameServices()
        {
	        // A null map means nothing to sync, so no game service call is made.
	        if (Achievements != null)
	        {
				AwardConfiguration awardConfiguration = Config.Instance.AwardConfig;
		        GameService service = GameServicesSingleton.Get().Service();
		        bool isPlayerLoggedIn = service.IsValid();
		        // Without a logged-in service nothing is pushed; the sync has to be run again
		        // later.
		        if (!isPlayerLoggedIn)
		        {
			        Loggers.System.Info("No valid game service for doing Achievements");
			        return;
				}

		        foreach (int aKey in Achievements.Keys)
		        {
			        // The config may have no entry for a stored key; UnlockAchievement then skips
			        // it.
			        AchievementConfig achievementConfiguration = awardConfiguration.GetAchievement(aKey);
					AchievementData a = Achievements[aKey];
					UnlockAchievement(achievementConfiguration, a, service);
				}
	        }
        }

        private void UnlockAchievement(AchievementConfig config, AchievementData data, GameService service)
        {
	        // Hidden achievements are never pushed to the platform service.
	        if (data != null && config != null && !config.Hidden)
	        {
		        Loggers.Config.Trace("Player has progression for ach {0} {1} claimed: {2} tier: {3}", config.Title, data.Progression, data.Claimed, data.Tier);
		        //Get the step as it implies what the progression should be
		        UnlockAchievementsStepsBelowCurrent(config, data.Tier, service);
		        AchievementStep s = config.GetStep(data.Tier);
		        string platformAchievementId = null;
		        float progression = data.Progression;
		        if (s != null)
		        {
			        platformAchievementId = s.GetPlatformAchievementId(Application.platform);

		        }
		        Loggers.Config.Trace("Platform id: {0}, config step {1} prog: {2}", platformAchievementId, s, progression);

		        // A step without an id for this platform is skipped rather than sent as null.
		        if (s != null && platformAchievementId != null)
		        {
			        //We set the progression here. The service should only unlock if the player gets to 100%
			        service.SetAchievementProgression(platformAchievementId, progression);
		        }
	        }
        }

        /// <summary>
        /// Walks from stepIndex-1 down to 0, so tier 3 unlocks steps 2, 1 and 0.
        /// </summary>
        private void UnlockAchievementsStepsBelowCurrent(AchievementConfig config, int stepIndex, GameService service)
        {
	        if (config.MultipleSteps() && stepIndex > 0)
	        {
		        //Get the lower one and unlock it
		        for (int aStepIndex = stepIndex - 1; aStepIndex >= 0; aStepIndex--)
		        {
			        AchievementStep s = config.GetStep(aStepIndex);
			        // GetStep here is null-checked, like the current step in
			        // UnlockAchievement.
			        string platformAchievementId = s != null ? s.GetPlatformAchievementId(Application.platform) : null;
			        if (platformAchievementId != null)
				        service.UnlockAchievement(platformAchievementId);
		        }
	        }
        }
    }

	
}
