/*
 * Keeps three pools of powerup prefabs (exclusive, regular and hidden), fills the local player's
 * empty inventory with a drawn item ID, and spawns a copy when a powerup is used. AddPowerup turns
 * the race standing into a position bucket, asks PowerupChance for an ID from the outfit-filtered
 * pool, rerolls to break streaks, and stores the ID in Owner.PowerupInventory. UsePowerup later
 * looks the ID up, instantiates the prefab, gives it an identifier and hands it to the pool and
 * the base class. A prefab with a PowerupRepeat component queues extra uses in _repeats, and
 * Update fires them one per frame through UsePowerup with repeat set. InvalidityCheck runs for the
 * main player on each added, used and repeated powerup, and empties the inventory or the queue
 * when a count passes its limit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.model;
using com.syvefen.fra.powerups;
using com.syvefen.fra.utils;
using com.syvefen.core.log;

namespace com.syvefen.fra.gamePlay.abilities
{
    public class PlayerAbilityPowerups : PlayerAbility
    {
        /// <summary>
        /// Regular prefabs: GetPowerupPrefab searches them after ExclusivePowerups, and
        /// GetOutfitPowerups keeps only those whose ITEMID is in the equipped list.
        /// </summary>
        public System.Collections.Generic.List<Powerup> MyPowerups = new System.Collections.Generic.List<Powerup>();
        /// <summary>
        /// Extra prefabs that AllPowerups includes and that every non-arena outfit pool gets on top
        /// of the equipped ones; they are searched last.
        /// </summary>
        public System.Collections.Generic.List<Powerup> HiddenPowerups = new System.Collections.Generic.List<Powerup>();
        /// <summary>
        /// When this list has entries, AddPowerup draws from it alone and UsePowerup searches only
        /// here, so the other two lists are ignored.
        /// </summary>
        public System.Collections.Generic.List<Powerup> ExclusivePowerups = new System.Collections.Generic.List<Powerup>();
        /// <summary>
        /// Set to true and never changed here, so GetOutfitPowerups goes on to filter by outfit for
        /// the main player and for bots.
        /// </summary>
        private bool _useOutfitPowerups = true;
        /// <summary>
        /// Counts how many draws in a row returned _lastPowerupGot; once it reaches 2, AddPowerup
        /// rerolls up to three times.
        /// </summary>
        private int _samePowerupInARow;
        /// <summary>
        /// Starts at -1, so a first draw that returns any other ID leaves the streak count at 0.
        /// </summary>
        private int _lastPowerupGot = -1;

        /// <summary>
        /// Runs only when the application config turns JSON on for powerups, and reloads just the
        /// regular and hidden prefabs, not the exclusive ones.
        /// </summary>
        private void LoadJSONData()
        {
            if (!ApplicationConfig.Instance.ApplyJSONToPowerups())
                return;

            for (int i = 0; i < MyPowerups.Count; i++)
            {
                MyPowerups[i].LoadJSONData();
            }

            for (int i = 0; i < HiddenPowerups.Count; i++)
            {
                HiddenPowerups[i].LoadJSONData();
            }
        }

        /// <summary>
        /// Sets every AudioSource under each regular prefab to full 3D sound with linear rolloff
        /// between 8 and 20 units; hidden and exclusive prefabs are not touched.
        /// </summary>
        private void ChangeSoundSettings()
        {
			Debug.LogWarning("Changing all powerup sound settings!!!");
            for (int i = 0; i < MyPowerups.Count; i++)
            {
                var p = MyPowerups[i];
                UnityEngine.AudioSource[] sources = p.gameObject.GetComponentsInChildren<UnityEngine.AudioSource>();
                for (int j = 0; j < sources.Length; j++)
                {
                    sources[j].minDistance = 8.0f;
                    sources[j].maxDistance = 20.0f;
                    sources[j].spatialBlend = 1f;
                    sources[j].rolloffMode = UnityEngine.AudioRolloffMode.Linear;
                }
            }
        }

        protected override void Awake()
        {
            LoadJSONData();
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        protected override void Update()
        {
            // Counts down the queued repeats before the base update; at most one repeat fires per
            // frame.
            UpdateRepeats();
            base.Update();
        }

        /// <summary>
        /// Looks in the exclusive list first, then the regular one, then the hidden one, so an ID
        /// found in several lists resolves to the first match; an unknown ID gives null.
        /// </summary>
        public override Powerup GetPowerupPrefab(int itemID)
        {
            for (int i = 0; i < ExclusivePowerups.Count; i++)
            {
                if (itemID == ExclusivePowerups[i].ITEMID)
                {
                    return ExclusivePowerups[i];
                }
            }
            for (int i = 0; i < MyPowerups.Count; i++)
            {
                if (itemID == MyPowerups[i].ITEMID)
                {
                    return MyPowerups[i];
                }
            }

            for (int i = 0; i < HiddenPowerups.Count; i++)
            {
                if (itemID == HiddenPowerups[i].ITEMID)
                {
                    return HiddenPowerups[i];
                }
            }
            return null;
        }

        public override void Kill(int powerupType, int powerupID, int powerupOwner, bool remote)
        {
            // Dropping the queued repeats on death keeps pending waves from firing after the kill.
            _repeats.Clear();
            base.Kill(powerupType, powerupID, powerupOwner, remote);
        }

        /// <summary>
        /// Draws only for a local player whose inventory is -1 (empty); a remote player or a filled
        /// inventory goes to the base class. On this path it returns false only when MyPowerups is
        /// empty and no exclusive or onboarding item applies.
        /// </summary>
        public override bool AddPowerup(System.Collections.Generic.List<int> powerUpsEquipped)
        {
            Powerup p = null;
            if (Owner.IsLocalPlayer && Owner.PowerupInventory == -1)
            {
                // For the time being, random power ups in arena. This won't change until we see how this works out
                // also in arena it can be empty, we might change this in the future
                if (ExclusivePowerups.Count > 0)
                {
                    // The int overload of Random.Range leaves out the upper bound, so each
                    // exclusive prefab has the same chance.
                    int powerUp = UnityEngine.Random.Range(0, ExclusivePowerups.Count);
                    Owner.PowerupInventory = ExclusivePowerups[powerUp].ITEMID;
                    p = GetPowerupPrefab(Owner.PowerupInventory);
					p.OnPickup(Owner);
                    return true;
                }
                
                if (GameController.GameMode == GameMode.Onboarding)
                {
                    // Onboarding always hands out this fixed ID, whatever the player's position.
                    Owner.PowerupInventory = 10008;
                    p = GetPowerupPrefab(Owner.PowerupInventory);
                    p.OnPickup(Owner);
                    return true;
                }

                if (MyPowerups.Count == 0)
                {
                    Debug.LogError("NO POWERUPS ADDED!");
                    return false;
                }
                // powerups unlocked by platform level.
                List<Powerup> lp = GetOutfitPowerups(powerUpsEquipped);
                

                // A position of 0 counts as unknown and becomes last place; for example, with 6
                // players it is set to 6.
                if (Owner.LocalRacePosition == 0)
                {
                    Owner.LocalRacePosition = GameController.Players.Count;
                }
                // A zero-based index that serves as the bucket for PowerupChance: 1st place gives
                // 0 and 2nd gives 1, and the checks below can raise it to 2 or 3.
                int racePosition = Owner.LocalRacePosition - 1;


                // ONLY ARENA
                if (GameController.GameMode == GameMode.Arena)
                {                   
                    // In arena, 3rd place or worse becomes bucket 3 if the position equals the
                    // number of unfinished players, and bucket 2 otherwise; with 5 players and 1
                    // finished, position 4 gives 3 and position 3 gives 2.
                    if (Owner.LocalRacePosition > 2) // 3rd or more
                    {
                        int playersActuallyInRace = 0;
                        for (int i = 0; i < GameController.Players.Count; i++)
                        {
                            if (!GameController.Players[i].IsFinished)
                            {
                                playersActuallyInRace++;
                            }
                        }

                        if (Owner.LocalRacePosition == playersActuallyInRace)
                        {
                            racePosition = 3;
                        }
                        else
                        {
                            racePosition = 2;
                        }
                    }
                }
                else
                {
                    // Outside arena, only last place among connected players is moved to bucket 3,
                    // and everyone else keeps LocalRacePosition - 1; with 6 players and one
                    // disconnected, position 5 gives 3 while position 3 stays 2.
                    int playersActuallyInRace = GameController.Players.Count;
                    for (int i = 0; i < GameController.Players.Count; i++)
                    {
                        if (GameController.Players[i].FinishState == FinishState.Disconnected)
                        {
                            playersActuallyInRace--;
                        }
                    }

                    if (Owner.LocalRacePosition == playersActuallyInRace)
                    {
                        racePosition = 3;
                    }
                }

                // The draw depends on the outfit pool, the bucket, the distance to the next
                // position and whether the race has started.
                int chosenPowerup = PowerupChance.GetPowerup(lp, racePosition, Owner.NextPositionDistance, Owner.GameStarted);
                // A repeated ID bumps the streak: the first draw of an ID leaves it at 0, the
                // second in a row makes it 1 and the third makes it 2. If all three rerolls match
                // again, it stays at 2, so the next matching draw rerolls too.
                if (chosenPowerup == _lastPowerupGot)
                {
                    _samePowerupInARow += 1;
                }
                else
                {
                    _samePowerupInARow = 0;
                }

                // if it happens twice, we try again, 3 times max
                if (_samePowerupInARow >= 2)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        chosenPowerup = PowerupChance.GetPowerup(lp, racePosition, Owner.NextPositionDistance, Owner.GameStarted);
                        if (chosenPowerup != _lastPowerupGot)
                        {
                            _samePowerupInARow = 0;
                            break;
                        }
                    }
                }
                // Records the final pick, not the first draw, so a reroll that succeeds starts a
                // new streak.
                _lastPowerupGot = chosenPowerup;

                Owner.PowerupInventory = chosenPowerup;
                p = GetPowerupPrefab(Owner.PowerupInventory);
                // The running count of added powerups is checked against the box limit; on failure
                // the inventory is emptied, but OnPickup below still runs.
                Owner.PowerupsAdded++;
                if (InvalidityCheck(-1, Owner.PowerupsAdded, p))
                {
                    Owner.PowerupInventory = -1;                    
                }

				p.OnPickup(Owner);

                return true;
            }
            else
            {
                return base.AddPowerup(powerUpsEquipped);
            }
        }
        /// <summary>
        /// Regular and hidden prefabs only; exclusive ones are left out.
        /// </summary>
        public List<Powerup> AllPowerups()
        {
            List<Powerup> ap = new List<Powerup>();
            ap.AddRange(MyPowerups);
            ap.AddRange(HiddenPowerups);
            return ap;
        }

        /// <summary>
        /// Builds the pool to draw from. It falls back to AllPowerups for remote human players, for
        /// a null or empty equipped list, and when no equipped ID matches and no hidden prefab was
        /// added.
        /// </summary>
        public List<Powerup> GetOutfitPowerups(List<int> powerUpsEquipped)
        {

            if (!_useOutfitPowerups)
            {
                return AllPowerups();
            }
            // Opponets will always have the full power set
            if (!Owner.MainPlayer && !Owner.IsBot)
            {
                return AllPowerups();
            }

            if (powerUpsEquipped == null || powerUpsEquipped.Count <= 0)
            {
                // this can happen in tutorial, it doesn't matter
                // tutorial will always use powerups defined in json file.

                if (!UnityEngine.Application.isEditor)
                {
                    // The error is logged only outside the editor, and the full set is returned
                    // either way.
                    Loggers.Game.Error("Power Up List Is Invalid {0}", powerUpsEquipped);
                }
                return AllPowerups();
            }

            List<Powerup> powerups = new List<Powerup>();

            // Follows the order of the equipped list: an ID listed twice is added twice, and IDs
            // not found in MyPowerups are dropped.
            for (int i = 0; i < powerUpsEquipped.Count; i++)
            {
                int pID = powerUpsEquipped[i];
                for (int j = 0; j < MyPowerups.Count; j++)
                {
                    if (MyPowerups[j].ITEMID == pID)
                    {
                        powerups.Add(MyPowerups[j]);
                    }
                }
            }

            // Hidden prefabs join every non-arena pool but never the arena one.
            if (GameController.GameMode != GameMode.Arena)
            {
                powerups.AddRange(HiddenPowerups);
            }

            if (powerups.Count == 0)
            {
                Debug.LogWarning("huh?");
                return AllPowerups();
            }

            return powerups;
        }
        /*
         * what this does:
         * the important thing to consider is, right where this function receives an id,
         * we increment the totalPowerups count (PowerupsUsed)
         * after this wave of repeats is done.
         * if the wave was hacked, then the subsequent waves will be reached that much faster,
         * so they should have caught it much earlier. (we need this check on main player use too) 
        */
        private bool InvalidityCheck(int repeatnum = -1, int totalPowerups = -1, Powerup p = null)
        {

            // Anyone but the main player passes at once. A repeat count above 2, or a total above
            // twice the box count plus one while boxes exist, marks the call invalid and logs it;
            // 4 boxes give a limit of 9, so the tenth powerup fails. Callers pass -1 for the test
            // they want skipped, since -1 can exceed neither limit.
            if (!Owner.MainPlayer)
            {
                return false;
            }
            bool invalid = false;
            // repeats are by two's (repeatnum 2 should be check = 1 in actual count)
            // meaning 2 waves was reached
            // repatnum 1 means the timer was zero, the first wave check won't be reached on the count
            // repeatnum 2 means the first repeated wave check now has a positive count in the repeats list
            // bigger repeatnum means subsequent waves were reached
            if (repeatnum > 2)
            {
                invalid = true;
            }

            // this only works before the game starts
            if (Box.Boxes != null)
            {
                int boxes = Box.Boxes.Count;
                if (boxes > 0)
                {
                    // remember we add 2 times the amount of boxes (test), and we check for 1 extra amount of boxes (test)
                    // spamming by 2 is allowed so we need another + boxes
                    int circumvent = boxes * 2 + 1;
                    if (totalPowerups > circumvent)
                    {
                        invalid = true;
                    }
                }
            }

            if (invalid)
            {
                // The log shows Owner's PowerupsUsed and PowerupsAdded, not the totalPowerups
                // argument.
                Debug.LogError("HACK WARNING   player:" + Storage.Instance.PlayerAccount.PlayerId +
                    "  powerup:" + p + "      repeats:" + repeatnum + "   repeatcount" + _repeats.Count + "        totalpowerups" + Owner.PowerupsUsed + " added" + Owner.PowerupsAdded);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pending repeat uses; each entry counts down its own time and fires once.
        /// </summary>
        private List<PowerupRepeatInfo> _repeats = new List<PowerupRepeatInfo>();
        /// <summary>
        /// One scheduled repeat: id is the identifier the first use was given, time is the seconds
        /// left, and itemid is the prefab to spawn.
        /// </summary>
        class PowerupRepeatInfo
        {
            public int id;
            public float time;
            public int itemid;
        }

        private void ActivateRepeats(Powerup p, int identifier)
        {
            // Only prefabs with a PowerupRepeat component schedule repeats, and a Num above 2 is
            // rejected before anything is queued.
            PowerupRepeat pr = p.GetComponent<PowerupRepeat>();
            if (pr)
            {
                int repeatNum = pr.Num;
                if (InvalidityCheck(repeatNum, -1, p))
                {
                    return;
                }


                for (int i = 0; i < pr.Num; i++)
                {
                    PowerupRepeatInfo pri = new PowerupRepeatInfo();
                    // Entries are spaced out: with Num 3 and Delay 0.5 they fire at 0.5, 1.0 and
                    // 1.5 seconds.
                    pri.time = pr.Delay * (i + 1);
                    pri.itemid = p.ITEMID;
                    pri.id = identifier;
                    _repeats.Add(pri);
                }
            }
        }
        /// <summary>
        /// Counts entries down in order until one reaches zero. That entry fires as a repeat use,
        /// is removed, and the method returns, so the entries after it miss that frame's countdown.
        /// </summary>
        private void UpdateRepeats()
        {
            for (int i = 0; i < _repeats.Count; i++)
            {
                _repeats[i].time -= UnityEngine.Time.deltaTime;
                if (_repeats[i].time <= 0.0f)
                {
                    UsePowerup(_repeats[i].itemid, _repeats[i].id, true);
                    // After the removal, the size of the remaining queue is checked, and for the
                    // main player more than 2 still queued clears the whole queue.
                    _repeats.RemoveAt(i);
                    // repeats here will be cleared after the wave is used.
                    if (InvalidityCheck(_repeats.Count, -1, null))
                    {
                        _repeats.Clear();
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Repeats are scheduled only for a first use whose identifier is -1, so queued entries
        /// carry -1. Repeat uses, and uses with any other identifier, spawn without queuing more.
        /// </summary>
        private Powerup InstatiatePowerup(Powerup p, int identifier, bool repeat = false)
        {
            if (!repeat)
            {
                if (identifier == -1)
                {
                    ActivateRepeats(p, identifier);
                }
            }

            return UnityEngine.Object.Instantiate(p) as Powerup;
        }

        /// <summary>
        /// The POWERUP action goes into the bot memory even for an ID below 0, which then returns
        /// without spawning anything.
        /// </summary>
        public override void UsePowerup(int powerUpId, int identifier, bool repeat = false, List<int> targets = null)
        {
            PlayerAbilityBotv2.AddMemory(new PlayerAbilityBotv2.AIMemoryCell(PlayerAbilityBotv2.EAIAction.POWERUP, Owner));
            if (powerUpId < 0)
            {
                return;
            }

            Powerup powerUpUsed = null;

            //force importance to exclusive powerups
            if (ExclusivePowerups.Count > 0)
            {
                // When any exclusive prefab exists, only that list is searched, so a regular or
                // hidden ID finds nothing and reaches the error log below.
                for (int i = 0; i < ExclusivePowerups.Count; ++i)
                {
                    if (powerUpId == ExclusivePowerups[i].ITEMID)
                    {
                        powerUpUsed = InstatiatePowerup(ExclusivePowerups[i], identifier, repeat);
                        powerUpUsed.Owner = Owner;
                        powerUpUsed.transform.parent = Powerup.PowerupContainer.transform;
                        powerUpUsed.transform.position = Owner.transform.position;
                        break;
                    }
                }
            }
            else
            {
                //My powerups first
                for (int i = 0; i < MyPowerups.Count; ++i)
                {
                    if (powerUpId == MyPowerups[i].ITEMID)
                    {
                        powerUpUsed = InstatiatePowerup(MyPowerups[i], identifier, repeat);
                        powerUpUsed.Owner = Owner;
                        powerUpUsed.transform.parent = Powerup.PowerupContainer.transform;
                        powerUpUsed.transform.position = Owner.transform.position;
                        break;
                    }
                }
                //Then custom ones
                for (int i = 0; i < HiddenPowerups.Count; ++i)
                {
                    // Hidden prefabs are searched after the regular ones.
                    if (powerUpId == HiddenPowerups[i].ITEMID)
                    {
                        powerUpUsed = InstatiatePowerup(HiddenPowerups[i], identifier, repeat);
                        powerUpUsed.Owner = Owner;
                        powerUpUsed.transform.parent = Powerup.PowerupContainer.transform;
                        powerUpUsed.transform.position = Owner.transform.position;
                        break;
                    }
                }
            }

            if (powerUpUsed)
            {
                // Only first uses count toward PowerupsUsed and empty the inventory; repeats leave
                // both alone.
                if (!repeat)
                {
                    Owner.PowerupsUsed++;
                    if (InvalidityCheck(-1, Owner.PowerupsUsed, powerUpUsed))
                    {
                        Owner.PowerupInventory = -1;
                    }
                }

                Powerup.AddToPool(powerUpUsed);
                // Local or offline uses take a new identifier from the shared counter, offset by
                // PlayerIdentity * 10000, so a counter of 42 for identity 3 gives 30042. Remote
                // uses keep the identifier they were sent.
                if (Owner.IsLocalPlayerNetwork() || !GameController.IsNetworkGame)
                {
                    powerUpUsed.IDENTIFIER = Powerup.NEXT_IDENTIFIER++;
                    // To solve the problem of arena having a single powerup in between all players
                    powerUpUsed.IDENTIFIER += powerUpUsed.Owner.PlayerIdentity * 10000;
                }
                else
                {
                    powerUpUsed.IDENTIFIER = identifier;
                }
                powerUpUsed.RemoteTargets = targets;
                if (!repeat)
                {
                    Owner.PowerupInventory = -1;
                }
                // The base class is told only after a copy was actually spawned.
                base.UsePowerup(powerUpId, identifier, repeat, targets);
            }
            else
            {
                Debug.LogError("FAILED TO INSTAIATE POWERUP " + powerUpId);
            }
        }
    }
}
