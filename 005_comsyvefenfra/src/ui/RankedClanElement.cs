/*
 * Drives one clan row of a leaderboard that expands to show clan battle stats. Toggle flips the
 * expanded state, borrows a details panel from the leaderboard's pool and fills it if DetailedData
 * is already set; otherwise the labels stay empty and a sawblade spins until a later GotDetails
 * call has data. Each frame Update tweens the row's LayoutElement minHeight between 70 and 155 and
 * spins the sawblade while loading, and HardClose resets all of it at once. _details is only
 * assigned by an expanding Toggle, so the members that touch the panel expect that call first.
 */
using com.syvefen.core.log;
using com.syvefen.fra.model;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class RankedClanElement : MonoBehaviour
    {
        /// <summary>
        /// Durations in seconds of the expand and shrink tweens, and the starting values of the two
        /// countdown fields below.
        /// </summary>
        public const float SecondsToExpand = 0.15f;
        public const float SecondsToShrink = 0.1f;
        /// <summary>
        /// Row heights for the collapsed and expanded states; the shrink step hardcodes their
        /// difference, 85.
        /// </summary>
        public const float StandardSize = 70f;
        public const float ExpandedSize = 155f;
        /// <summary>
        /// Panel borrowed from the pool on each expand; null until the first expanding Toggle.
        /// </summary>
        private RankedDetails _details;
        public ClanLeaderboardHeader BasicData;
        public ClanLeaderboardDetails DetailedData;
        /// <summary>
        /// Flipped by Toggle and cleared by HardClose; picks which branch the size tween runs.
        /// </summary>
        public bool Expanded;
        private bool _legendaryStats;
        /// <summary>
        /// True only while expanded and waiting for details that were not cached; drives the
        /// sawblade spin and its enabled flag.
        /// </summary>
        private bool playAnimation;
        /// <summary>
        /// Countdowns started from SecondsToExpand and SecondsToShrink and reduced by
        /// Time.deltaTime on each animating frame.
        /// </summary>
        private float _secondsTilExpanded;
        private float _secondsTilShrunk;
        public LayoutElement ExpandedLayoutElement;
        /// <summary>
        /// Set by Toggle, cleared when a tween reaches its end or by HardClose; while false,
        /// DoSizeChangeAnimation does nothing.
        /// </summary>
        private bool _changeElementSizeAnimation;
        /// <summary>
        /// Height the expand tween starts from; Toggle sets it back to StandardSize on each
        /// collapse.
        /// </summary>
        private float startValue = StandardSize;
        /// <summary>
        /// Turned into hex strings for the rich-text labels: primary for the captions, secondary
        /// for the values.
        /// </summary>
        public Color DetailedPrimaryColor;
        public Color DetailedSecondaryColor;
        public Color LegendaryPrimaryColor;
        public Color LegendarySecondaryColor;
        public CanvasGroup CanvasGroup;
        public ClanEmblem Emblem;
        public Text PlacementLabel;
        public Text UsernameLabel;
        public Text ClanLabel;
        public Text RankingLabel;
        public Text LevelLabel;
        public Image Prestige;
        public Image CellBackground;
        public Sprite UnselectedBackground;
        public Sprite SelectedBackground;
        
        public SpriteMapper SmallSpriteMapper;

        /// <summary>
        /// Flips the row and starts the height tween; inCache says the details are already held,
        /// which keeps the loading sawblade off. Returns the new Expanded value.
        /// </summary>
        public bool Toggle(bool inCache)
        {

            Expanded = !Expanded;
            // The spinner runs only when opening a row whose details still have to arrive.
            playAnimation = Expanded && !inCache;
            if (Expanded)
            {
                _secondsTilExpanded = SecondsToExpand;
                // Every expand takes a fresh panel with cleared labels, so text from another row
                // never shows.
                CheckAndCreateDetails();
                // With data present the labels are filled now; otherwise they stay empty until
                // GotDetails runs with data.
                if (DetailedData != null)
                {
                    GotDetails();
                }
                else
                {
                    _details.LeftLabels.text = string.Empty;
                    _details.RightLabel.text = string.Empty;
                }
                _details.gameObject.SetActive(true);
            }
            else
            {
                _secondsTilShrunk = SecondsToShrink;
                // Reset so the next expand tweens up from the collapsed height.
                startValue = StandardSize;
                // A cached row refills and keeps its panel visible while shrinking;
                // DoSizeChangeAnimation deactivates it when the countdown ends. An uncached row
                // hides it at once.
                if (inCache)
                {
                    GotDetails();
                    ShowDetails();
                }
                else
                {
                    HideDetails();
                }
            }

            // Sawblade is optional on the panel, hence the null check.
            if (_details.Sawblade != null)
            {
                _details.Sawblade.enabled = playAnimation;
            }
            
            // Both directions hand the rest to DoSizeChangeAnimation on the next Update.
            _changeElementSizeAnimation = true;
            return Expanded;
        }

        private void CheckAndCreateDetails()
        {
            // SetParent with worldPositionStays false keeps the panel's local layout values, so it
            // sits inside this row's expanding area.
            _details = com.syvefen.fra.scenes.Leaderboard.ClanDetails.GetNextDetails();
            _details.transform.SetParent(ExpandedLayoutElement.gameObject.transform, false);
            _details.LeftLabels.text = string.Empty;
            _details.RightLabel.text = string.Empty;
        }

        /// <summary>
        /// Snaps the row shut in one call with no shrink tween: clears both timers and flags, hides
        /// the panel and restores the collapsed height and background.
        /// </summary>
        public void HardClose()
        {
            Expanded = false;
            playAnimation = false;
            _changeElementSizeAnimation = false;
            _secondsTilExpanded = 0f;
            _secondsTilShrunk = 0f;
            _details.gameObject.SetActive(false);
            ExpandedLayoutElement.minHeight = StandardSize;
            CellBackground.sprite = UnselectedBackground;
        }

        private void DoSizeChangeAnimation()
        {
            if (_changeElementSizeAnimation)
            {
                if (Expanded)
                {
                    CellBackground.sprite = SelectedBackground;
                    // Progress is 1 minus remaining/SecondsToExpand, then eased; 0.05 s into 0.15
                    // s gives 1/3 before easing, and the height moves from startValue toward 155.
                    _secondsTilExpanded -= Time.deltaTime;
                    if (_secondsTilExpanded > 0f)
                    {
                        var finalValue = ExpandedSize;
                        var perc = CoroutineUtils.EaseOut(1 - _secondsTilExpanded / SecondsToExpand, 2);
                        ExpandedLayoutElement.minHeight = startValue + (finalValue - startValue) * perc;
                    }
                    else
                    {
                        // Snap to the exact target so frame timing can't leave the height short,
                        // then stop animating.
                        ExpandedLayoutElement.minHeight = ExpandedSize;
                        _changeElementSizeAnimation = false;
                    }

                    // Checked on every animating frame, so details that arrive mid-tween appear at
                    // once and stop the spinner.
                    if (DetailedData != null)
                    {
                        ShowDetails();
                        if (_details.Sawblade != null)
                        {
                            _details.Sawblade.enabled = false;
                        }

                        playAnimation = false;
                    }
                }
                else
                {
                    // Shrinking is linear: with 0.05 of 0.1 s left the height is 70 + 85 × 0.5 =
                    // 112.5.
                    _secondsTilShrunk -= Time.deltaTime;
                    if (_secondsTilShrunk > 0f)
                    {
                        ExpandedLayoutElement.minHeight = StandardSize + 85f * (_secondsTilShrunk / SecondsToShrink);
                    }
                    else
                    {
                        // The panel hides only once the row has finished shrinking.
                        _details.gameObject.SetActive(false);
                        _changeElementSizeAnimation = false;
                        ExpandedLayoutElement.minHeight = StandardSize;
                        CellBackground.sprite = UnselectedBackground;
                    }
                }

            }
        }

        /// <summary>
        /// While loading, rotates the sawblade by VectorUtils.SawbladeLoadingIconRotateDir times
        /// -125 per second, frame-rate independent through Time.deltaTime.
        /// </summary>
        private void DoSawbladeAnimation()
        {
            if (Expanded && playAnimation && _details.Sawblade != null)
            {
                _details.Sawblade.transform.Rotate(VectorUtils.SawbladeLoadingIconRotateDir*Time.deltaTime*-125f);
            }
        }

        /// <summary>
        /// Runs the height tween before the spinner each frame.
        /// </summary>
        public void Update()
        {
            DoSizeChangeAnimation();
            DoSawbladeAnimation();
        }

        public void ShowDetails()
        {
            _details.gameObject.SetActive(true);
        }

        public void HideDetails()
        {
            _details.gameObject.SetActive(false);
        }

        /// <summary>
        /// Formats DetailedData into two rich-text labels built from color tags; with no data set
        /// it logs an error and leaves the panel untouched.
        /// </summary>
        public void GotDetails()
        {
            if (DetailedData == null)
            {
                Loggers.NetworkSocial.Error("Not Received DetailedData, still tried to call GotDetails() for RankedClanElement");
                return;
            }
            var primaryHex = ToRgbHex(DetailedPrimaryColor);
            var secondaryHex = ToRgbHex(DetailedSecondaryColor);
            var leftLabel = string.Format("<color={0}>CLAN BATTLE WINS:</color> <color={1}>{2}</color>\n", primaryHex, secondaryHex, LargeNumberFormatter.FormatLargeNumber(DetailedData.ClanBattleWins));
            // Win rate stays 0 when no games were played, which avoids dividing by zero; 30 wins
            // in 40 games gives 75.
            var winRate = 0f;
            if (DetailedData.ClanBattleGames > 0)
            {
                winRate = ((float)DetailedData.ClanBattleWins/(float)DetailedData.ClanBattleGames)*100f;
            }
            var winRatePercentage = ClanUiUtils.GetPercentageString(winRate);
            leftLabel += string.Format("<color={0}>CLAN BATTLE WIN RATE:</color> <color={1}>{2}</color>%", primaryHex, secondaryHex, winRatePercentage);
            // The member count is always shown against a fixed 50 in the text.
            var rightLabel = string.Format("<color={0}>MEMBERS:</color> <color={1}>{2}/50</color>\n", primaryHex, secondaryHex, DetailedData.NumberOfMembers);
            rightLabel += string.Format("<color={0}>SUPPORTERS:</color> <color={1}>{2}</color>\n", primaryHex, secondaryHex, DetailedData.NumberOfSupporters);
            
            _details.LeftLabels.text = leftLabel;
            _details.RightLabel.text = rightLabel;
            
            // If the expand tween has already ended, the panel is shown here; otherwise
            // DoSizeChangeAnimation shows it on its next frame.
            if (Expanded && !_changeElementSizeAnimation)
            {
                ShowDetails();
                if (_details.Sawblade != null)
                {
                    _details.Sawblade.enabled = false;
                }
            }
        }

        /// <summary>
        /// Builds a #RRGGBB string for rich-text colour tags, ignoring alpha; Color(1, 0.5, 0)
        /// gives #FF7F00.
        /// </summary>
        public static string ToRgbHex(Color c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
        }

        private static byte ToByte(float f)
        {
            // Clamping keeps the result within 0–255; the cast truncates, so 0.5 × 255 = 127.5
            // becomes 127.
            f = Mathf.Clamp01(f);
            return (byte)(f*255);
        }

        /// <summary>
        /// Activates the row and turns its CanvasGroup on through CanvasGroupUtil; HideCanvasGroup
        /// only deactivates the GameObject.
        /// </summary>
        internal void ShowCanvasGroup()
        {
            this.gameObject.SetActive(true);
            CanvasGroupUtil.ToggleCanvasGroup(CanvasGroup, true);
        }

        internal void HideCanvasGroup()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clan rows always take the prestige-0 text colour from SmallSpriteMapper.
        /// </summary>
        public void SetLevel(int level)
        {
            LevelLabel.text = level.ToString();
            LevelLabel.color = SmallSpriteMapper.GetPrestigeTextColors(0);
        }
    }
}
