/*
 * Holds the current map theme: each MapTheme component copies its inspector value into the static
 * Theme on Awake. ClearColor maps some themes to a color whose 0–255 components are divided by
 * 255.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.syvefen.fra.map {
    public enum Theme
    {
        None,
        Forest,
        Arena,
        Toyland,
        Volcano,
        Tropical,
        Farmlands,
        Winterlands,
        Halloween,
        ThanksGiving,
        Christmas,
        ChristmasWinter,
        Comic_Spring_1,
        Comic_Halloween,
        Comic_Farmlands,
        Comic_Winter_1,
    };

    public class MapTheme : MonoBehaviour
    {
        public Theme theme;
        public static Theme Theme;

        /// <summary>
        /// Only seven themes have entries. None, the holiday themes and the Comic themes are
        /// absent, and the Dictionary indexer throws KeyNotFoundException for them.
        /// </summary>
        public static Dictionary<Theme, Color> ClearColor = new Dictionary<Theme, Color>()
        {
            {Theme.Forest, new Color(97f/255f, 243/255f, 251f/255f) },
            {Theme.Arena , new Color(166/255f, 251/255f, 251f/255f)},
            {Theme.Toyland , new Color(254/255f, 1f, 193/255f)},
            {Theme.Volcano , new Color(130/255f, 94/255f, 134f/255f)},
            {Theme.Tropical , new Color(137/255f, 204/255f, 250/255f)},           
            {Theme.Farmlands , new Color(112/255f, 237/255f, 248/255f)},
            {Theme.Winterlands , new Color(22/255f, 95/255f, 160/255f)},
        };
        /// <summary>
        /// Whichever component runs Awake last sets the static value.
        /// </summary>
        void Awake()
        {
            Theme = theme;
        }
    }
}
