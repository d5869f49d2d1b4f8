/*
 * Shop tab buttons that recolor themselves and report clicks to a ShopOverlay. Each live tab sits
 * in a static list from Awake to OnDestroy, so tabs can be clicked by ID from elsewhere. A click
 * marks this tab active, resets every other tab the overlay lists to inactive, then hands the tab
 * to the overlay.
 */
using com.syvefen.fra.scenes.shop;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class Tabs : MonoBehaviour
    {
        public Image Background;
        public Image Icon;
        public Color SelectedColor = Color.blue;
        public Color DefaultColor = Color.white;
        public EOverlayTab ID;

        /// <summary>
        /// Must be assigned before OnClick runs, since both UnClickOther and OnClick dereference
        /// it.
        /// </summary>
        public ShopOverlay ShopOverlay { get; set; }

        public static List<Tabs> TabsList = new List<Tabs>();
        public void Awake()
        {
            TabsList.Add(this);
        }

        // Use this for initialization
        public void Start()
        {

        }

        private void OnDestroy()
        {
            TabsList.Remove(this);
        }

        // Update is called once per frame
        public void Update()
        {

        }


        /// <summary>
        /// Clicks every registered tab whose ID matches, not just the first one found.
        /// </summary>
        public static void ForceClickTab(EOverlayTab index) {
            for(int i = 0; i < TabsList.Count; i++) {
                if(TabsList[i].ID == index) {
                    TabsList[i].OnClick();
                }
            }
        }


        /// <summary>
        /// The active state swaps the two colors so the background takes SelectedColor. Images that
        /// are unassigned are skipped.
        /// </summary>
        public void ApplyColor(bool active)
        {
            if (active)
            {
                if (Icon)
                    Icon.color = DefaultColor;
                if (Background)
                    Background.color = SelectedColor;
            }
            else
            {
                if (Icon)
                    Icon.color = SelectedColor;
                if (Background)
                    Background.color = DefaultColor;
            }
        }

        private void UnClickOther()
        {
            for (int i = 0; i < ShopOverlay.TabsList.Count; ++i)
            {
                if (ShopOverlay.TabsList[i] == this)
                    continue;

                ShopOverlay.TabsList[i].ApplyColor(false);
            }
        }

        /// <summary>
        /// Order matters: this tab is colored active before the others are reset, and the overlay
        /// hears of the click last.
        /// </summary>
        public void OnClick()
        {
            ApplyColor(true);
            UnClickOther();
            ShopOverlay.OnClick(this);
        }

        public enum EOverlayTab
        {
            GROUP0 = 0,
            GROUP1 = 1,
            GROUP2 = 2,
            GROUP3 = 3,
            GROUP4 = 4,
            GROUP5 = 5,
            GROUP6 = 6,
            GROUP7 = 7
        }
    }
}
