/*
 * Picks which powerup a player receives with a two-stage weighted draw. A static table, built
 * once, holds one weight per powerup category for each race position 0 to 3, plus a fifth row used
 * before the game starts. GetPowerup can first give a trailing player a teleporter outright.
 * Otherwise it draws a category from the chosen row in proportion to its weights, then picks
 * uniformly among the caller's active powerups of that category.
 */
using com.syvefen.fra.gamePlay;
using System.Collections.Generic;
using UnityEngine;

namespace com.syvefen.fra.powerups
{
    public class PowerupChance
    {
        /// <summary>
        /// Indexed as [row][(int)category]. It is filled by the static initializer before first use
        /// and only read afterwards in this class.
        /// </summary>
        static List<List<float>> powerupSlotChances = MakePowerupChances();

        private static List<List<float>> MakePowerupChances()
        {
            List<List<float>> c = new List<List<float>>();

            // Rows 0 to 3 match clamped race positions and row 4 is the pre-start row, so the
            // count must stay at five for the lookups in GetPowerup to stay in range.
            for (int i = 0; i < 5; ++i)
            {
                c.Add(new List<float>());
            }

            // default setup
            for (int i = 0; i < c.Count; ++i)
            {
                // Every category starts at weight 0.1 and keeps it unless overwritten below. The
                // enum cast is used directly as a list index, so category values must run from 0
                // upward without gaps.
                for (int j = 0; j < System.Enum.GetValues(typeof(Powerup.PowerupCategory)).Length; j++)
                {
                    c[i].Add(0.1f);
                }
            }

            // ALWAYS CHANGE this when adding new Catetories
            int position = 0;
            // A row's weights need not sum to 1, because GetPowerup draws against the row total. A
            // weight of 0 makes that category impossible at this position.
            c[position][(int)Powerup.PowerupCategory.TRAP] = 0.31f;
            c[position][(int)Powerup.PowerupCategory.SPECIAL_TELEPORTER] = 0f;
            c[position][(int)Powerup.PowerupCategory.UTILITY] = 0.1f;
            c[position][(int)Powerup.PowerupCategory.OFFENSIVE] = 0.23f;
            c[position][(int)Powerup.PowerupCategory.DEFENSIVE] = 0.36f;
            c[position][(int)Powerup.PowerupCategory.SPEED] = 0f;
            c[position][(int)Powerup.PowerupCategory.GLOBALOFFENSIVE] = 0f;

            position = 1;
            c[position][(int)Powerup.PowerupCategory.TRAP] = 0.23f;
            c[position][(int)Powerup.PowerupCategory.SPECIAL_TELEPORTER] = 0.1f;
            c[position][(int)Powerup.PowerupCategory.UTILITY] = 0.2f;
            c[position][(int)Powerup.PowerupCategory.OFFENSIVE] = 0.17f;
            c[position][(int)Powerup.PowerupCategory.DEFENSIVE] = 0.2f;
            c[position][(int)Powerup.PowerupCategory.SPEED] = 0.1f;
            c[position][(int)Powerup.PowerupCategory.GLOBALOFFENSIVE] = 0f;

            position = 2;
            c[position][(int)Powerup.PowerupCategory.TRAP] = 0.23f;
            c[position][(int)Powerup.PowerupCategory.SPECIAL_TELEPORTER] = 0.15f;
            c[position][(int)Powerup.PowerupCategory.UTILITY] = 0.22f;
            c[position][(int)Powerup.PowerupCategory.OFFENSIVE] = 0.2f;
            c[position][(int)Powerup.PowerupCategory.DEFENSIVE] = 0.05f;
            c[position][(int)Powerup.PowerupCategory.SPEED] = 0.15f;
            c[position][(int)Powerup.PowerupCategory.GLOBALOFFENSIVE] = 0f;

            position = 3;
            c[position][(int)Powerup.PowerupCategory.TRAP] = 0.06f;
            c[position][(int)Powerup.PowerupCategory.SPECIAL_TELEPORTER] = 0.25f;
            c[position][(int)Powerup.PowerupCategory.UTILITY] = 0.09f;
            c[position][(int)Powerup.PowerupCategory.OFFENSIVE] = 0.3f;
            c[position][(int)Powerup.PowerupCategory.DEFENSIVE] = 0f;
            c[position][(int)Powerup.PowerupCategory.SPEED] = 0.3f;
            c[position][(int)Powerup.PowerupCategory.GLOBALOFFENSIVE] = 0f;

            // Row 4 is used whenever gameStarted is false, whatever the position.
            position = 4;
            c[position][(int)Powerup.PowerupCategory.TRAP] = 0.3f;
            c[position][(int)Powerup.PowerupCategory.SPECIAL_TELEPORTER] = 0.1f;
            c[position][(int)Powerup.PowerupCategory.UTILITY] = 0.2f;
            c[position][(int)Powerup.PowerupCategory.OFFENSIVE] = 0.3f;
            c[position][(int)Powerup.PowerupCategory.DEFENSIVE] = 0f;
            c[position][(int)Powerup.PowerupCategory.SPEED] = 0.1f;
            c[position][(int)Powerup.PowerupCategory.GLOBALOFFENSIVE] = 0f;

            return c;
        }

        public static int GetPowerup(List<Powerup> activePowerups, int position, float distanceToNextPlayer, bool gameStarted)
        {
            // Shortcut: with at least four players, the player in the last position (Count - 1)
            // who is more than 30 units behind gets the first teleporter in activePowerups. If
            // none is listed, the weighted draw runs as usual.
            if (GameController.Players.Count >= 4 && position == (GameController.Players.Count - 1) && distanceToNextPlayer > 30f)
            {
                //check if teleporter in list is available and return id (and categroy is special). if nothing is found, then position will defined what get ride
                for (int i = 0; i < activePowerups.Count; ++i)
                {
                    if (activePowerups[i].Category == Powerup.PowerupCategory.SPECIAL_TELEPORTER)
                        return activePowerups[i].ITEMID;
                }
            }

            // Positions past 3 share row 3, so position 6 of 8 draws from row 3.
            position = Mathf.Clamp(position, 0, 3);

            if (!gameStarted)
            {
                position = 4;
            }

            List<float> chances = powerupSlotChances[position];

            float max = 0;
            for (int i = 0; i < chances.Count; ++i)
            {
                max += chances[i];
            }

            // Unity's float Random.Range includes both ends, so the small margins keep target
            // strictly between 0 and the total.
            float target = Random.Range(0.00001f, max - 0.00001f);

            float currentMax = 0;

            for (int i = 0; i < chances.Count; ++i)
            {
                currentMax += chances[i];

                // Cumulative scan: with weights 0.3, 0.2, 0.5 and target 0.4, the sums are 0.3 and
                // then 0.5, so index 1 wins. A zero weight leaves the sum unchanged and can never
                // be the first to pass target.
                if (target < currentMax)
                {
                    //We got a category
                    List<int> ids = new List<int>();
                    for (int j = 0; j < activePowerups.Count; ++j)
                    {
                        if ((int)activePowerups[j].Category == i)
                        {
                            ids.Add(activePowerups[j].ITEMID);
                        }
                    }

                    // The drawn category has weight but no matching powerup in the caller's list.
                    // The list contents are logged and the constant 10008 is returned in place of
                    // a listed id.
                    if (ids.Count == 0)
                    {
                        //This is a fail safe, but it should not happen unless you mess up the activePowerup list
                        string cat = string.Empty;
                        for (int j = 0; j < activePowerups.Count; ++j)
                        {
                            cat += activePowerups[j].Category + " , ";
                        }
                        Debug.LogError("PowerupChance-GetPowerup() Trying to find powerups in category " + i + "  activepowerups " + activePowerups.Count + " cat " + cat);
                        return 10008;
                    }

                    // The int overload excludes its upper bound, giving each index from 0 to Count
                    // - 1 equal odds.
                    int resIndex = Random.Range(0, ids.Count);
                    if (resIndex > ids.Count - 1)
                    {
                        Debug.LogError("PowerupChance-GetPowerup() Too few categories " + i + "  activepowerups " + activePowerups.Count);
                        return 10008;
                    }
                    return ids[resIndex];
                }
            }

            // Reached only if no cumulative sum passed target; the call then ends in an exception.
            Debug.LogError("could not find a powerup to give a player on position " + position);
            throw new System.Exception("Failed to find powerup");
        }
    }
}
