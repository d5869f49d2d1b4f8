/*
 * Asset that holds the sprite and colour lists used to draw player icons, prestige marks, league
 * badges, roman numerals and theme images. Its lookups fall back to element 0 when an index is out
 * of range. Player icons beyond the listed ones are loaded from Resources and cached in a static
 * dictionary shared by every SpriteMapper instance. SetLeagueShieldAndNumeral combines the league
 * lookups to fill two UI Images.
 */
using System.Collections.Generic;
using com.syvefen.fra.config;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.utils
{
    [CreateAssetMenu]
    public class SpriteMapper : ScriptableObject
    {

        public Color PrimaryColor;
        public Color SecondaryColor;

        public List<Sprite> PlayerIcons;

        public List<Sprite> PrestigeIcons;

        public List<Sprite> LeagueBadges;
        public List<Sprite> LeagueIcons;
        public List<Sprite> RomanNumerals;
        public List<Color> RomanNumeralColors;
        public List<Color> PrestigeTextColors;
        public List<Sprite> PrimaryThemeSprites;
        public List<Sprite> NextThemeSprites;

        /// <summary>
        /// Static, so sprites loaded through any instance are shared, keyed by icon id.
        /// </summary>
        private static Dictionary<int, Sprite> _storedSprites = new Dictionary<int, Sprite>();

        public Sprite GetPlayerIcon(int id)
        {
            // Is this on the preloaded list or a new icon?
            bool hasIconConfig = Config.Instance.IconConfig.HasConfig(id);
            // Ids of zero or below, and ids with no icon config, get the default first icon.
            if (id <= 0 || !hasIconConfig)
                return PlayerIcons[0];

            // Ids 1 to Count map to PlayerIcons[id-1]; with 10 listed icons, id 10 gives
            // PlayerIcons[9] and id 11 goes on to the cache and Resources.
            if (id > 0 && id < PlayerIcons.Count + 1)
                return PlayerIcons[id - 1];

            if (_storedSprites.ContainsKey(id))
                return _storedSprites[id];

            // Loads Images/ui/playerinfo/playericons/<id>; a failed load is not cached, so the
            // next call tries again.
            Sprite mappedIcon = Resources.Load<Sprite>("Images/ui/playerinfo/playericons/" + id);

            if (mappedIcon != null)
            {
                _storedSprites[id] = mappedIcon;
                return mappedIcon;
            }

            return PlayerIcons[0];
        }

        private static Sprite GetSpriteInList(List<Sprite> list, int index)
        {
            // An out-of-range index, negative or too large, falls back to list[0], so each list
            // needs at least one element or this throws.
            if (index >= 0 && index < list.Count)
                return list[index];
            else
                return list[0];
        }

        private static Color GetColorInList(List<Color> list, int index)
        {
            if (index >= 0 && index < list.Count)
                return list[index];
            else
                return list[0];
        }

        public Sprite GetPrestigeIcon(int id)
        {
            return GetSpriteInList(PrestigeIcons, id);
        }

        public Sprite GetLeagueBadge(int league)
        {
            return GetSpriteInList(LeagueBadges, league);
        }

        public Sprite GetLeagueIcon(int id)
        {
            return GetSpriteInList(LeagueIcons, id);
        }

        public Sprite GetRomanNumeral(int id)
        {
            return GetSpriteInList(RomanNumerals, id);
        }

        public Color GetRomanNumeralColor(int id)
        {
            return GetColorInList(RomanNumeralColors, id);
        }

        public Color GetPrestigeTextColors(int id)
        {
            return GetColorInList(PrestigeTextColors, id);
        }

        public void SetLeagueShieldAndNumeral(int league, Image shieldImage, Image numeralImage)
        {
            if (shieldImage != null)
            {
                shieldImage.sprite = GetLeagueIcon(league);
                // The numeral is touched only when the shield got a sprite, and it uses the same
                // league index as the shield.
                if (shieldImage.sprite != null && numeralImage != null)
                {
                    numeralImage.sprite = GetRomanNumeral(league);
                    if (numeralImage.sprite != null)
                    {
                        numeralImage.enabled = true;
                        numeralImage.color = GetRomanNumeralColor(league);
                    }
                    else
                    {
                        // Hides the numeral when its list yields no sprite for this league.
                        numeralImage.enabled = false;
                    }
                }
            }
        }

        public Sprite GetActivePrimaryThemeSprite(com.syvefen.fra.map.Theme activePrimaryTheme)
        {
            // Theme values are shifted down by one, so theme 1 picks element 0; theme 0 gives -1
            // and falls back to element 0.
            return GetSpriteInList(PrimaryThemeSprites, (int)activePrimaryTheme - 1);
        }

        public Sprite GetNextThemeSprite(com.syvefen.fra.map.Theme nextTheme)
        {
            return GetSpriteInList(NextThemeSprites, (int)nextTheme - 1);
        }
    }
}
