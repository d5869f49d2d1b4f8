/*
 * Holds the player's daily challenge map, the timing of the next unlock, and a one-minute throttle
 * on refreshes. Progress values from the game server are merged into the challenges in the map,
 * matched by challenge id.
 */
using System;
using System.Collections.Generic;
using com.syvefen.core.log;

namespace com.syvefen.fra.model
{
    public class DailyChallengeState
    {
        public DailyChallenges DailyChallenges;

        public DateTime UnlockTimeSampledAt;
        public long SecondsUntilNextUnlock;
        private DateTime _lastRefreshedDailyChallenges = DateTime.MinValue;

        /// <summary>
        /// ids and progressions are parallel lists: the progress at index j belongs to the id at
        /// index j. Each local challenge takes the first matching server entry. Local challenges
        /// with no match keep their progress. DailyChallenges must be set before this is called.
        /// </summary>
        public void UpdateWithGameServerValues(List<int> ids, List<int> progressions)
        {
            foreach (var index in DailyChallenges.Keys)
            {
                var local = DailyChallenges[index];
                for (var j = 0; j < ids.Count; j++)
                {
                    var serverId = ids[j];

                    if (local.GetChallengeId() != serverId) continue;
                    local.SetProgression(progressions[j]);
                    Loggers.Player.Debug("Got updated daily challenge values from server {0} : {1}", serverId, progressions[j]);
                    break;
                }
            }
        }

        /// <summary>
        /// Starts from DateTime.MinValue, so the first check passes. After a refresh, this stays
        /// false until 60 seconds have passed.
        /// </summary>
        public bool CanRefreshDailyChallenges()
        {
            return ((DateTime.UtcNow - _lastRefreshedDailyChallenges).TotalSeconds >= 60);
        }

        public void RefreshDailyChallengeTimestamp()
        {
            _lastRefreshedDailyChallenges = DateTime.UtcNow;
        }

    }
}
