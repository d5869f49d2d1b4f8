/*
 * Keeps one daily challenge's id, completion time, progress and achieved and claimed flags as
 * compact JSON fields, and stores the two flags as 0 or 1. Progress and percentages are measured
 * against the goal that the award config gives for the challenge id. SetProgression caps progress
 * at that goal and raises the achieved flag. CompareTo uses the flags and percentages to order
 * challenges for display.
 */
using System;
using Newtonsoft.Json;
using com.syvefen.fra.config;

namespace com.syvefen.fra.model
{
    public class DailyChallengeInfo : IComparable<DailyChallengeInfo>
    {
        /// <summary>
        /// Key into the award config's daily challenge data; the goal for progress is looked up
        /// with this id.
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        private int _challengeId;

        /// <summary>
        /// Timestamp read from JSON; it is returned as stored and never set here.
        /// </summary>
        [JsonProperty(PropertyName = "t")]
        private long _completedAt;

        [JsonProperty(PropertyName = "p")]
        private int _progression;

        [JsonProperty(PropertyName = "a")]
        private int _achieved;

        [JsonProperty(PropertyName = "c")]
        private int _claimed;

        public int GetChallengeId()
        {
            return _challengeId;
        }

        public long GetCompletedAtTimestamp()
        {
            return _completedAt;
        }

        public int GetProgression()
        {
            return _progression;
        }

        /// <summary>
        /// Ids from 1000 to 1999 count as onboarding, so 1500 is onboarding and 2000 is not.
        /// </summary>
        public bool IsOnboarding()
        {
            return GetChallengeId() >= 1000 && GetChallengeId() < 2000;
        }

        public bool IsCompleted()
        {
            return _achieved == 1;
        }

        public bool IsClaimed()
        {
            return _claimed == 1;
        }

        /// <summary>
        /// Returns 0 when the config has no data for the id. With progress 3 and goal 5 this gives
        /// 0.6, and progress 7 gives 1, so the result stays between 0 and 1 for non-negative
        /// progress.
        /// </summary>
        public float GetPercentComplete()
        {
            var data = Config.Instance.AwardConfig.GetDailyChallengeData(_challengeId);
            if (data == null) return 0;
            var goal = data.goal;
            return _progression >= goal ? 1 : ((float)_progression) / goal;
        }

        /// <summary>
        /// The new value is stored first, so an id missing from the config keeps it uncapped.
        /// Reaching the goal caps progress at the goal and sets achieved. Falling below the goal
        /// never clears an achieved flag that was already set.
        /// </summary>
        public void SetProgression(int newProgression)
        {
            _progression = newProgression;

            var data = Config.Instance.AwardConfig.GetDailyChallengeData(_challengeId);
            if (data == null) return;

            var goal = data.goal;
            if (_progression < goal) return;
            _progression = goal;
            _achieved = 1;
        }

        /// <summary>
        /// The flags are set before SetProgression runs, so progress at or above the goal forces
        /// achieved to 1 even when achieved is passed as false.
        /// </summary>
        public static DailyChallengeInfo CreateOnboardingDailyChallenge(int id, int progression, bool achieved, bool claimed)
        {
            var dailyChallengeInfo = new DailyChallengeInfo {_challengeId = id, _achieved = achieved ? 1 : 0, _claimed = claimed ? 1 : 0};
            dailyChallengeInfo.SetProgression(progression);
            
            return dailyChallengeInfo;
        }

        public void SetAchieved(bool b)
        {
            _achieved = b ? 1 : 0;
        }

        public void SetClaimed(bool b)
        {
            _claimed = b ? 1 : 0;
        }

        /// <summary>
        /// Sort order: achieved but unclaimed first, then by percent complete descending, then
        /// unstarted ones by id descending. Claimed challenges go last. If both are claimed, they
        /// compare as equal.
        /// </summary>
        public int CompareTo(DailyChallengeInfo other)
        {
            // The claimed checks come first, so a claimed challenge sorts after every unclaimed
            // one, whatever its progress.
            if (_claimed == 1 && other._claimed == 1) return 0;
            if (_claimed == 1) return 1;
            if (other._claimed == 1) return -1;
            if (_achieved == 1 && other._achieved == 0) return -1;
            if (_achieved == 0 && other._achieved == 1) return 1;

            //Both unstarted
            if (_progression == 0 && other._progression == 0)
            {
                // The comparison is negated, so ids 5 and 9 give 1 and id 9 comes first.
                return - _challengeId.CompareTo(other._challengeId);
            }

            // The arguments are swapped so the higher share sorts first: 0.8 against 0.5 gives -1,
            // which puts this challenge ahead.
            var percent = GetPercentComplete();
            return other.GetPercentComplete().CompareTo(percent);
        }
    }
}
