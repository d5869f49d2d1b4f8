/*
 * Tracks a player's progress through onboarding as an integer stage (1–6) plus a set of onboarding
 * challenges keyed by id, stored locally in PlayerPrefs as JSON. The constructor merges the
 * server's list of claimed challenge ids into the stored set, then replays a claim of the highest
 * one to rebuild the stage. Gameplay callbacks (game started or played, kills, rating, outfit
 * changes) add progress only to the challenges that belong to the current stage, persist them and
 * refresh any challenge UI. Claiming a challenge advances the stage, reports it to analytics and
 * queues it to the social server. Reaching stage 6 swaps the onboarding challenge UI for the
 * regular one.
 */
using System.Collections.Generic;
using com.syvefen.core.log;
using com.syvefen.fra.ui;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    public class OnboardingState
    {
        // The one set of onboarding stages that GetCurrentOnboardingState is compared with.
        public const int Movement = 1;               // the onboarding level
        public const int WaitingForName = 2;         // back in the main menu, name not chosen yet
        public const int PowerupStep = 3;            // bots race at full pace from here
        public const int ShowStore = 4;              // the shop opens at once after login
        public const int LvlUpAfterExpedition = 5;   // arena stage; daily rewards and invites unlock
        public const int Completed = 6;              // graduated

        /// <summary>
        /// The order matters: the stage must be set before the challenges load, because the final
        /// claim replay compares against it; stored challenges must load before server claims are
        /// applied on top of them.
        /// </summary>
        public OnboardingState(int currentState, List<int> alreadyClaimedChallenges)
        {
            SetCurrentOnboardingState(currentState);

            if (alreadyClaimedChallenges == null)
            {
                _alreadyClaimedChallenges = new List<int>();
            }
            else
            {
                _alreadyClaimedChallenges = alreadyClaimedChallenges;
            }

            // Stored challenges come from a previous session; without a stored key, the set starts
            // empty.
            if (UnityEngine.PlayerPrefs.HasKey("OnboardingChallenges")) _onboardingChallenges = JsonConvert.DeserializeObject<DailyChallenges>(UnityEngine.PlayerPrefs.GetString("OnboardingChallenges"));
            else _onboardingChallenges = new DailyChallenges();

            int highestChallengeId = 0;
            foreach(int id in _alreadyClaimedChallenges)
            {
                // Marks each server-claimed id as claimed in memory only; the single disk write
                // happens through the claim replay below.
                SetLocallyClaimedOnboardingChallenge(id, false);

                if(id > highestChallengeId) 
                    highestChallengeId = id;
            }

            // Remove the claimed state for unclaimed challenges
            // since we need to update that from the server state.
            foreach (int id in _onboardingChallenges.Keys)
            {
                // A locally claimed challenge missing from the server list is reverted to
                // unclaimed, so the server decides what counts as claimed.
                if (_onboardingChallenges[id].IsCompleted() == true && _onboardingChallenges[id].IsClaimed() == true && !_alreadyClaimedChallenges.Contains(id))
                {
                    _onboardingChallenges[id].SetClaimed(false);
                }
            }

            // Replaying only the highest claimed id rebuilds the stage, e.g. server claims [1001,
            // 1003] replay 1003, which moves the stage to 4 if 1003 reports completed; this also
            // writes to disk and may queue a state request to the server.
            if (highestChallengeId > 0) 
                OnClaimedOnboardingChallenge(highestChallengeId);
        }

        /// <summary>
        /// Read lazily from PlayerPrefs once and cached in _forcedVideoAd; the setter updates both
        /// the stored value and the cache.
        /// </summary>
        public bool HasShownForcedVideoAd
        {
            get
            {
                if (!_forcedVideoAd.HasValue) 
                    _forcedVideoAd = UnityEngine.PlayerPrefs.GetInt("OnboardingForcedVideoAd", 0);
                return _forcedVideoAd == 1;
            }
            set
            {
                UnityEngine.PlayerPrefs.SetInt("OnboardingForcedVideoAd", value ? 1 : 0);
                _forcedVideoAd = value ? 1 : 0;
            }
        }

        /// <summary>
        /// True when no free name change is left or the flag was stored; otherwise true only when
        /// the username is no longer the default "Me". The setter writes only the flag.
        /// </summary>
        public bool HasSatName
        {
            get
            {
                bool hasSatName = UnityEngine.PlayerPrefs.GetInt("OnboardingSatName", 0) == 1;
                if (!Storage.Instance.PlayerAccount.HaveFreeNameChange || hasSatName)
                {
                    return true;
                }
                else
                {
                    // Passed the name gate but still has a name of "Me"
                    bool changedName = !Storage.Instance.PlayerAccount.Username.Equals("Me");

                    return changedName;
                }
            }
            set
            {
                UnityEngine.PlayerPrefs.SetInt("OnboardingSatName", value ? 1 : 0);
            }
        }

        public bool HasEquipedPowerup
        {
            get
            {
                return UnityEngine.PlayerPrefs.GetInt("EquipedPowerup", 0) == 1;
            }
            set
            {
                UnityEngine.PlayerPrefs.SetInt("EquipedPowerup", value ? 1 : 0);
            }
        }

        public bool ShowClaimDauilyChallengeHelperHand()
        {
            // Shows the helper hand only in the main menu, after at least one game ended while a
            // completed challenge waited to be claimed.
            if (_gamesWithClaimingChallenge > 0 && utils.SceneIsLoaded.MainMenu())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Counts a game only while an unclaimed completed challenge exists; reset is checked
        /// afterwards, so passing true always leaves the counter at 0.
        /// </summary>
        public void IncrementGamesPlayedWithoutClaiming(bool reset=false)
        {
            if(HaveUnclaimedChallenges())
            {
                _gamesWithClaimingChallenge++;
            }

            if(reset)
            {
                _gamesWithClaimingChallenge = 0;
            }
        }

        public bool ReadyToShowInviteFriends()
        {
            if (IsOnboardingCompleted()) return true;

            // Stage 5 is LvlUpAfterExpedition, where invites unlock.
            return _currentState >= 5;
        }

        public int GetCurrentOnboardingState()
        {
            return _currentState;
        }

        public bool InForcedChestState()
        {
            if (HasShownForcedVideoAd) return false;
            // Covers stages 3 and 4 (PowerupStep and ShowStore), and only until the forced video
            // ad has been shown.
            return _currentState >= 3 && _currentState <= 4;
        }

        /// <summary>
        /// Assigning the stage here also reports it to analytics, so the constructor and every
        /// claim that changes the stage go through this method.
        /// </summary>
        public void SetCurrentOnboardingState(int newState)
        {
            _currentState = newState;
            FraAnalytics.SetOnboardingState(_currentState);
        }

        public void WriteOnboardingChallenges()
        {
            // Relies on DailyChallenges.ToString producing the JSON that the constructor later
            // deserializes.
            var serializedVal = _onboardingChallenges.ToString();
            UnityEngine.PlayerPrefs.SetString("OnboardingChallenges", serializedVal);
        }

        /// <summary>
        /// Fills a slot only when the current stage equals requiredState; stored progress is used
        /// if present, otherwise a fresh zero-progress challenge is created. An id that the server
        /// reported as claimed is also marked claimed in the store.
        /// </summary>
        private void AddChallenge(DailyChallenges toReturn, int slot, int requiredState, int id)
        {
            // Workaround for missing challenge store
            if (_onboardingChallenges == null)
            {
                if (_currentState == requiredState)
                {
                    toReturn[slot] = DailyChallengeInfo.CreateOnboardingDailyChallenge(id, 0, false, false);
                    if (_alreadyClaimedChallenges != null && _alreadyClaimedChallenges.Contains(id))
                    {
                        SetLocallyClaimedOnboardingChallenge(id, false);
                    }
                }

                return;
            }

            if (_currentState == requiredState)
            {
                if (_onboardingChallenges.ContainsKey(id))
                {
                    toReturn[slot] = _onboardingChallenges[id];
                }
                else
                {
                    toReturn[slot] = DailyChallengeInfo.CreateOnboardingDailyChallenge(id, 0, false, false);
                }

                if (_alreadyClaimedChallenges != null && _alreadyClaimedChallenges.Contains(id))
                {
                    SetLocallyClaimedOnboardingChallenge(id, false);
                }
            }
        }

        /// <summary>
        /// Returns null for an id that has no entry, rather than creating one.
        /// </summary>
        public DailyChallengeInfo GetOnboardingChallenge(int id)
        {
            if (!_onboardingChallenges.ContainsKey(id))
            {
                return null;
            }

            return _onboardingChallenges[id];
        }

        /// <summary>
        /// A challenge counts as unclaimed only when it is completed but not yet claimed;
        /// in-progress challenges are ignored.
        /// </summary>
        public bool HaveUnclaimedChallenges()
        {
            bool unclaimedChallenges = false;
            foreach (int id in _onboardingChallenges.Keys)
            {
                if (_onboardingChallenges[id].IsCompleted() == true && _onboardingChallenges[id].IsClaimed() == false)
                {
                    unclaimedChallenges = true;
                    break;
                }
            }
            return unclaimedChallenges;
        }


        /// <summary>
        /// Only the current stage's challenges end up in the result, e.g. stage 2 gives slot 1 =
        /// 1001, and stage 5 gives slots 1–3 = 1005, 1006, 1007; stages 1 and 6 give an empty set.
        /// </summary>
        public DailyChallenges CreateChallenges()
        {
            DailyChallenges toReturn = new DailyChallenges();
            AddChallenge(toReturn, 1, 2, 1001); // Get your first game in
            AddChallenge(toReturn, 1, 3, 1003); // Win a game in a row
            AddChallenge(toReturn, 1, 4, 1004); // Reach a rating
            AddChallenge(toReturn, 1, 5, 1005); // Go into arena and get one kill
            AddChallenge(toReturn, 2, 5, 1006); // Get another kill
            AddChallenge(toReturn, 3, 5, 1007); // Win in arena
            return toReturn;
        }

        public void OnClaimedOnboardingChallenge(int challengeIdClaimed)
        {
            Loggers.Game.Info("Claimed onboarding challenge {0}", challengeIdClaimed);
            int oldState = _currentState;
            // Marking the claim first makes CompletedOnboardingChallenge below see the claimed
            // challenge as completed when deciding on the next stage.
            SetLocallyClaimedOnboardingChallenge(challengeIdClaimed, true);

            if (challengeIdClaimed == 1001)
            {
                _currentState = 3;
            }
            else if (challengeIdClaimed == 1003)
            {
                // Stage 4 requires 1003 to report completed; otherwise the stage stays unchanged.
                if (CompletedOnboardingChallenge(1003))
                    _currentState = 4;
            }
            else if (challengeIdClaimed == 1004)
            {
                _currentState = 5;
            }
            else if (challengeIdClaimed == 1005 || challengeIdClaimed == 1006 || challengeIdClaimed == 1007)
            {
                // The last three challenges may be claimed in any order; graduation happens on
                // whichever claim finds all three completed.
                if (CompletedOnboardingChallenge(1005) && CompletedOnboardingChallenge(1006) && CompletedOnboardingChallenge(1007))
                {
                    _currentState = 6; // GRADUATED
                    OnboardingCompleted();
                }
            }

            // _currentState was assigned directly above, so this call reports the new stage to
            // analytics; once onboarding is complete, every later claim re-sends the state even if
            // it did not change.
            if (oldState != _currentState || _onboardingComplete)
            {
                SetCurrentOnboardingState(_currentState);
                SocialServer.Instance.QueueRequest(new NewOnboardingStateRequest(_currentState, _onboardingComplete));
            }

            // A claim clears the count of games played while a challenge waited to be claimed.
            IncrementGamesPlayedWithoutClaiming(true);
        }

        /// <summary>
        /// Progress 999 is used as the value of a finished challenge, whether the entry exists or
        /// is created here.
        /// </summary>
        private void SetLocallyClaimedOnboardingChallenge(int id, bool writeToDisk)
        {
            if (_onboardingChallenges.ContainsKey(id))
            {
                _onboardingChallenges[id].SetProgression(999);
                _onboardingChallenges[id].SetAchieved(true);
                _onboardingChallenges[id].SetClaimed(true);
            }
            else
            {
                _onboardingChallenges[id] = DailyChallengeInfo.CreateOnboardingDailyChallenge(id, 999, true, true);
            }

            if (writeToDisk) WriteOnboardingChallenges();
        }

        /// <summary>
        /// Treats a missing entry as not completed; completion itself is decided by
        /// DailyChallengeInfo.IsCompleted.
        /// </summary>
        public bool CompletedOnboardingChallenge(int id)
        {
            if (_onboardingChallenges == null)
            {
                return false;
            }

            return _onboardingChallenges != null && _onboardingChallenges.ContainsKey(id) && _onboardingChallenges[id].IsCompleted();
        }

        /// <summary>
        /// Overwrites progress regardless of the current stage, creates the entry if it is missing,
        /// then saves and refreshes the UI.
        /// </summary>
        private void SetDailyChallengeProgression(int id, int prgoression)
        {          
            if (_onboardingChallenges.ContainsKey(id))
            {
                _onboardingChallenges[id].SetProgression(prgoression);
            }
            else
            {
                _onboardingChallenges[id] = DailyChallengeInfo.CreateOnboardingDailyChallenge(id, prgoression, false, false);
            }

            WriteOnboardingChallenges();
            TryRefreshDailyChallengeContainer();
        }

        /// <summary>
        /// Ignores events outside requiredState; a missing entry starts at the increment, e.g. 3
        /// kills on a new 1006 entry give progress 3.
        /// </summary>
        private void IncrementDailyChallenge(int requiredState, int id, int increment)
        {
            if (_currentState == requiredState)
            {
                if (_onboardingChallenges.ContainsKey(id))
                {
                    _onboardingChallenges[id].SetProgression(_onboardingChallenges[id].GetProgression() + increment);
                }
                else
                {
                    _onboardingChallenges[id] = DailyChallengeInfo.CreateOnboardingDailyChallenge(id, increment, false, false);
                }

				WriteOnboardingChallenges();
                TryRefreshDailyChallengeContainer();
            }
        }
   
        public void StartedAGame(bool friendGame, bool wasArena)
        {
            // Starting an arena game counts toward 1005 at stage 5, and PlayedAGame also counts
            // arena games toward 1005.
            if (wasArena) IncrementDailyChallenge(5, 1005, 1);
        }

        public void PlayedAGame(bool won, bool friendGame, bool wasArena)
        {
            IncrementDailyChallenge(2, 1001, 1); // Play a game
            // A loss at stage 3 resets the streak before 1003 is completed, e.g. win, win, loss
            // leaves progress 0.
            if (won) IncrementDailyChallenge(3, 1003, 1); // Win a game & Value counted is consecutive wins in this case.
            else if (_currentState == 3 && !CompletedOnboardingChallenge(1003)) SetDailyChallengeProgression(1003, 0);
            if (won && wasArena) IncrementDailyChallenge(5, 1007, 1); // Win a game in arena

            if (wasArena) IncrementDailyChallenge(5, 1005, 1); // Play a game in arena

            // Ids 1008–1010 advance only at stage 6.
            IncrementDailyChallenge(6, 1010, 1);
        }

        public void ChangedOutfit(bool changedAccesories, bool changedPowerUps)
        {
            if (changedAccesories)
            {
                IncrementDailyChallenge(6, 1009, 1);
            }

            if (changedPowerUps)
            {
                IncrementDailyChallenge(6, 1008, 1);
            }
        }

        public void GotKills(int kills)
        {
            IncrementDailyChallenge(5, 1006, kills);
        }

        public void GotRating()
        {
            // Sets 1004 to the account's current rating instead of adding to it, at any stage.
            SetDailyChallengeProgression(1004, Storage.Instance.PlayerAccount.Rating); // Reach a rating
        }

        private void TryRefreshDailyChallengeContainer()
        {
            // Refreshes every onboarding challenge component in the loaded scenes; none present
            // means nothing happens.
            OnboardingDailyChallenge[] dailyChallenges = UnityEngine.GameObject.FindObjectsOfType<OnboardingDailyChallenge>();

            for (int i = 0; i < dailyChallenges.Length; i++)
            {
                dailyChallenges[i].RefreshDailyChallenges();
            }
        }

        public void OnboardingCompleted()
        {
            _onboardingComplete = true;

            // Removes every onboarding scene-modifier component so the scenes behave as they do
            // after onboarding.
            scenes.OnboardingSceneModifier[] onboardingModifiers = UnityEngine.GameObject.FindObjectsOfType<scenes.OnboardingSceneModifier>();
            for (int i = 0; i < onboardingModifiers.Length; i++)
            {
                UnityEngine.GameObject.Destroy(onboardingModifiers[i]);
            }

            scenes.MainMenu mainMenu = UnityEngine.GameObject.FindObjectOfType<scenes.MainMenu>();
            OnboardingDailyChallenge oldDailyChallenge = UnityEngine.GameObject.FindObjectOfType<OnboardingDailyChallenge>();

            // Fallback for new onbaording daily challenge component creation
            if (mainMenu && oldDailyChallenge)
            {
                // The new DailyChallenge component goes on the same game object and reuses the old
                // component's container and cell prefabs, then the main menu is pointed at it
                // before the old component is destroyed; this happens only when both objects exist
                // in the loaded scenes.
                UnityEngine.GameObject go = oldDailyChallenge.gameObject;
                DailyChallenge newDailyChallenge = go.AddComponent<DailyChallenge>();
                newDailyChallenge.DailyChallengeContainer = oldDailyChallenge.DailyChallengeContainer;
                newDailyChallenge.DailyChallengeCellPrefab = oldDailyChallenge.DailyChallengeCellPrefab;
                newDailyChallenge.DailyRewardCellPrefab = oldDailyChallenge.DailyRewardCellPrefab;
                mainMenu.DailyChallengeController = newDailyChallenge;

                UnityEngine.GameObject.Destroy(oldDailyChallenge);
            }

            // Onboarding completion is also reported once to the third-party tracking library
            // through a tutorial-completion event.
            LogOnboardingOverForAppsFlyer();
        }

        private void LogOnboardingOverForAppsFlyer()
        {
            var afParams = new System.Collections.Generic.Dictionary<string, string>();
            afParams.Add("af_success", "true");
            afParams.Add("af_content_id", "1");
            AppsFlyer.trackRichEvent("af_tutorial_completion", afParams);
        }

        public bool IsOnboardingCompleted()
        {
            return _onboardingComplete;
        }

        /// <summary>
        /// Onboarding stage, compared against the constants above; changed only by the constructor,
        /// SetCurrentOnboardingState and OnClaimedOnboardingChallenge.
        /// </summary>
        private int _currentState;
        /// <summary>
        /// Challenge ids the server reports as claimed; used to decide which stored claims to keep.
        /// </summary>
        private List<int> _alreadyClaimedChallenges;
        /// <summary>
        /// Stored challenges keyed by id; loaded once in the constructor and saved after each
        /// change.
        /// </summary>
        private readonly DailyChallenges _onboardingChallenges;
        /// <summary>
        /// Null until HasShownForcedVideoAd is first read or written.
        /// </summary>
        private int? _forcedVideoAd;
        private bool _onboardingComplete;
        /// <summary>
        /// Number of games ended while a completed challenge waited to be claimed.
        /// </summary>
        private int _gamesWithClaimingChallenge;
    }
}
