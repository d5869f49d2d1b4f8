/*
 * Picks which post-game reward to drop, if any. ChestTypeToDrop first gives a CoinChest during a
 * window of onboarding. Otherwise it randomly chooses between the chest list and the ad list, and
 * forces the ad list after long streaks of games without an ad. It tries the chosen list and then
 * the other one through GetRewardToGiveFromList. That method gates on level, session and streak
 * counters, then rolls each type's configured likelihood against the remaining daily rewards. A
 * successful pick resets the PlayerAccount streak counters, and StarterPack is the last fallback.
 */
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using System.Collections.Generic;
using UnityEngine;

namespace com.syvefen.fra.ads {
    public class DailyRewardChestPicker {
        /// <summary>
        /// Set true by ChestTypeToDrop when the ad-streak thresholds are met. For ad lists,
        /// GetRewardToGiveFromList then skips the random roll and gives any type that still has
        /// daily rewards left.
        /// </summary>
        private bool _forceAdIfAvailable = false;

        private static readonly List<RewardType> ChestsToCheck = new List<RewardType>() { RewardType.CoinChest, RewardType.XpBoostChest };
        private static readonly List<RewardType> AdsToCheck = new List<RewardType>() { RewardType.CoinVideo };
        /// <summary>
        /// Static scratch list, so it is shared by every instance. Each call clears and refills it,
        /// then empties it while drawing.
        /// </summary>
        private static readonly List<RewardType> UtilityList = new List<RewardType>();

        /// <summary>
        /// Returns false only when an onboarding state exists and is before PowerupStep. A null
        /// onboarding state allows drops.
        /// </summary>
        public bool CanDropChest() {
            OnboardingState onb = Storage.Instance.OnboardingState;
            if(onb != null && onb.GetCurrentOnboardingState() < OnboardingState.PowerupStep) {
                return false;
            }
            return true;
        }

        public void DropChest() {
        }

        /// <summary>
        /// Returns Invalid right away for ad lists when the player is below level 5 or when the ad
        /// button should not be shown.
        /// </summary>
        private RewardType GetRewardToGiveFromList(List<RewardType> listToGetRewardFrom, bool normalChest) {
            if(!normalChest && Storage.Instance.PlayerAccount.GetLevel() < 5) {
                return RewardType.Invalid;
            }
            if(!normalChest && AdInterface.Instance.ShouldNotShowAdButton()) {
                return RewardType.Invalid;
            }

            // After the first game of a session, both streak counters must be at least 2 to
            // continue. For example, with a chest streak of 1 and an ad streak of 5 in the second
            // game, nothing drops.
            if(Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameChest <= 1 ||
               Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameAd <= 1) {
                if(Storage.Instance.PlayerAccount.GamesPlayedThisSession > 1) {
                    return RewardType.Invalid;
                }
            }

            UtilityList.Clear();
            UtilityList.AddRange(listToGetRewardFrom);
            AwardConfiguration config = Config.Instance.AwardConfig;
            DailyRewards dailyRewardsLeft = Storage.Instance.PlayerAccount.RemainingDailyRewards;
            List<RewardType> goodRewardList = new List<RewardType>();

            // Draws each type once, in random order and without replacement. Types with daily
            // rewards left roll with Likelihood and are remembered in goodRewardList. Exhausted
            // types roll with Likelihood100. The first passing roll wins: with CoinChest at 2
            // left, Likelihood 0.3 and a Random.value of 0.25, CoinChest is returned. A null
            // RemainingDailyRewards skips the loop.
            while(dailyRewardsLeft != null && UtilityList.Count > 0) {
                int pickedIndex = UnityEngine.Random.Range(0, UtilityList.Count);
                RewardType currentReward = UtilityList[pickedIndex];
                UtilityList.RemoveAt(pickedIndex);

                int remainingRewards = dailyRewardsLeft.GetRemainingRewardsForType(currentReward);
                float likelihood;
                if(remainingRewards > 0) {
                    likelihood = config.GetRewardConfigForRewardType(currentReward).Likelihood;
                    goodRewardList.Add(currentReward);
                } else {
                    likelihood = config.GetRewardConfigForRewardType(currentReward).Likelihood100;
                }

                // The greater-than-zero check keeps a likelihood of 0 from ever passing, even when
                // Random.value returns exactly 0.
                if(likelihood > 0f && UnityEngine.Random.value <= likelihood) {
                    ResetChestCounters(normalChest);
                    return currentReward;
                }
            }
            // The fallbacks below pick only from goodRewardList, which holds the types that still
            // had daily rewards left.
            if(Storage.Instance.PlayerAccount != null && Storage.Instance.PlayerAccount.RemainingDailyRewards != null) {
                if(Storage.Instance.PlayerAccount.RemainingDailyRewards.GamesPlayedToday < 100) {
                    // Below 100 games today, a good reward is guaranteed when the ad path is
                    // forced or after 3 or more games in a row without a chest.
                    if((_forceAdIfAvailable && !normalChest) || Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameChest >= 3) {
                        if(goodRewardList.Count > 0) {
                            Debug.Log("override randomness and give a chest < 100");
                            int pickedIndex = UnityEngine.Random.Range(0, goodRewardList.Count);
                            ResetChestCounters(normalChest);
                            return goodRewardList[pickedIndex];
                        }
                    }
                }
                // On the first game of the day, a good reward is given whenever one exists.
                if(Storage.Instance.PlayerAccount.RemainingDailyRewards.GamesPlayedToday == 0 && goodRewardList.Count > 0) {
                    int pickedIndex = UnityEngine.Random.Range(0, goodRewardList.Count);
                    ResetChestCounters(normalChest);
                    return goodRewardList[pickedIndex];
                }
            }
            return RewardType.Invalid;
        }

        /// <summary>
        /// The chest streak is reset for every reward. The ad streak is reset only when an ad-list
        /// reward is given.
        /// </summary>
        private void ResetChestCounters(bool normalChest) {
            Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameChest = 0;
            if(!normalChest) {
                Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameAd = 0;
            }
        }

        public RewardType ChestTypeToDrop() {
            if(Storage.Instance.OnboardingState != null) {
                int state = Storage.Instance.OnboardingState.GetCurrentOnboardingState();
                if(!Storage.Instance.OnboardingState.HasShownForcedVideoAd &&
                   state >= OnboardingState.PowerupStep && state <= OnboardingState.ShowStore) {
                    return RewardType.CoinChest;
                }
            }

            RewardType reward;

            // About two thirds of calls start with the chest list, because Random.value must
            // exceed 0.33.
            bool normalChest = UnityEngine.Random.value > 0.33f;
            // For example, an ad streak of 7 with no ads watched this session forces the ad list,
            // and so does a streak of 10 or more whatever was watched.
            if((Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameAd >= 6 && Storage.Instance.PlayerAccount.AdsWatchedThisSession == 0) ||
                Storage.Instance.PlayerAccount.GamesInARowWithoutPostGameAd >= 10) {
                normalChest = false;
                _forceAdIfAvailable = true;
            }

            if(normalChest) {
                reward = GetRewardToGiveFromList(ChestsToCheck, true);
            } else {
                reward = GetRewardToGiveFromList(AdsToCheck, false);
            }
            if(reward != RewardType.Invalid) {
                return reward;
            }

            // The second attempt uses the other list and goes through the same level, session and
            // streak gates again.
            if(normalChest) {
                reward = GetRewardToGiveFromList(AdsToCheck, false);
            } else {
                reward = GetRewardToGiveFromList(ChestsToCheck, true);
            }
            // StarterPack is only offered when both attempts returned Invalid.
            if(reward == RewardType.Invalid && ShouldDropStartpackChest()) {
                return RewardType.StarterPack;
            }

            return reward;
        }

        /// <summary>
        /// True only for levels 7 to 9, with ShowPostGameStarterPack set and item 11006 not owned.
        /// </summary>
        private bool ShouldDropStartpackChest() {
            PlayerAccount account = Storage.Instance.PlayerAccount;
            if(account.ItemsOwned.Contains(11006)) {
                return false;
            }

            if(account.GetLevel() > 6 && account.GetLevel() < 10 && account.ShowPostGameStarterPack) {
                return true;
            }

            return false;
        }
    }
}
