/*
 * Works like the clan row above, but for one player: Toggle borrows a panel from the
 * player-details pool, GotDetails formats game, win, kill and 2v2 stats, and Update tweens the row
 * height and spins a loading sawblade. Player rows add a legendary block: when DetailedData has a
 * positive LegendaryRating, GotDetails fills three more labels, sets _legendaryStats and restarts
 * the expand tween toward 260 instead of 185. ResetLegendaryStats clears the data and that flag so
 * the next load starts fresh. _details is only assigned by an expanding Toggle, so the members
 * that use it need that call first.
 */
using com.syvefen.core.log;
using com.syvefen.fra.model;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
    public class RankedPlayerElement : MonoBehaviour
    {
        public const float SecondsToExpand = 0.15f;
        public const float SecondsToShrink = 0.1f;
        public const float StandardSize = 70f;
        /// <summary>
        /// Collapsed height 70, normal expanded 185, and 260 when the legendary block is shown.
        /// </summary>
        public const float ExpandedSize = 185f;
        public const float ExpandedLegendarySize = 260f;
        /// <summary>
        /// Panel borrowed from the player-details pool on each expand; null until then.
        /// </summary>
        private RankedDetails _details;
        public RankedPlayer RankedPlayerData;
        public com.syvefen.fra.model.RankedPlayerDetails DetailedData;
        public bool Expanded;
        /// <summary>
        /// Set by GotDetails when LegendaryRating is positive and cleared by ResetLegendaryStats;
        /// selects the 260 target height.
        /// </summary>
        private bool _legendaryStats;
        /// <summary>
        /// True only while expanded and waiting for uncached details; drives the sawblade spin.
        /// </summary>
        private bool playAnimation;
        private float _secondsTilExpanded;
        private float _secondsTilShrunk;
        public LayoutElement ExpandedLayoutElement;
        private bool _changeElementSizeAnimation;
        /// <summary>
        /// Start height of the expand tween; GotDetails sets it to the current height so the
        /// legendary growth continues from where the row already is.
        /// </summary>
        private float startValue = StandardSize;
        public Color DetailedPrimaryColor;
        public Color DetailedSecondaryColor;
        public Color LegendaryPrimaryColor;
        public Color LegendarySecondaryColor;
        public CanvasGroup CanvasGroup;
        public Text PlacementLabel;
        public Text UsernameLabel;
        public Text ClanLabel;
        public Text RankingLabel;
        public Text LevelLabel;
        public Image Prestige;
        public Image CellBackground;
        public Sprite UnselectedBackground;
        public Sprite SelectedBackground;
        public Image PlayerIcon;

        public SpriteMapper SpriteMapper;
        /// <summary>
        /// Flips the row and starts the height tween; inCache true means the details are already
        /// held, so no spinner. Returns the new Expanded value.
        /// </summary>
        public bool Toggle(bool inCache)
        {

            Expanded = !Expanded;
            playAnimation = Expanded && !inCache;
            if (Expanded)
            {
                // Fresh panel on each expand, with labels cleared before any fill.
                CheckAndCreateDetails();
                if (DetailedData != null)
                {
                    GotDetails();
                }
                else
                {
                    _details.LeftLabels.text = string.Empty;
                    _details.RightLabel.text = string.Empty;
                }
                _secondsTilExpanded = SecondsToExpand;
                _details.gameObject.SetActive(true);
            }
            else
            {
                // Collapsing a cached row keeps the panel shown with the spinner off until the
                // shrink ends; otherwise the labels are cleared and the panel hidden at once.
                _secondsTilShrunk = SecondsToShrink;
                startValue = StandardSize;
                if (inCache)
                {
                    ShowDetails();
                }
                else
                {
                    HideDetails();
                }
            }

            // playAnimation is false on every collapse, so the spinner is always switched off
            // there.
            if (_details.Sawblade != null)
            {
                _details.Sawblade.enabled = playAnimation;
            }
            
            _changeElementSizeAnimation = true;
            return Expanded;
        }

        private void CheckAndCreateDetails()
        {
            // SetParent with worldPositionStays false keeps the panel's local layout values inside
            // this row's expanding area.
            _details = com.syvefen.fra.scenes.Leaderboard.RankedPlayerDetails.GetNextDetails();
            _details.transform.SetParent(ExpandedLayoutElement.gameObject.transform, false);
            _details.LeftLabels.text = string.Empty;
            _details.RightLabel.text = string.Empty;
        }

        /// <summary>
        /// Closes instantly with no tween and also wipes both labels; the legendary flag and
        /// DetailedData are left as they are.
        /// </summary>
        public void HardClose()
        {
            Expanded = false;
            playAnimation = false;
            _changeElementSizeAnimation = false;
            _secondsTilExpanded = 0f;
            _secondsTilShrunk = 0f;
            _details.LeftLabels.text = string.Empty;
            _details.RightLabel.text = string.Empty;
            _details.gameObject.SetActive(false);
            ExpandedLayoutElement.minHeight = StandardSize;
            CellBackground.sprite = UnselectedBackground;
        }

        /// <summary>
        /// One frame of the height tween: expanding eases from startValue toward 185 or 260 by
        /// elapsed/SecondsToExpand, and shrinking runs linearly down to 70.
        /// </summary>
        private void DoSizeChangeAnimation()
        {
            if (_changeElementSizeAnimation)
            {
                if (Expanded)
                {
                    CellBackground.sprite = SelectedBackground;
                    _secondsTilExpanded -= Time.deltaTime;
                    if (_secondsTilExpanded > 0f)
                    {
                        var finalValue = _legendaryStats ? ExpandedLegendarySize : ExpandedSize;
                        var perc = CoroutineUtils.EaseOut(1 - _secondsTilExpanded / SecondsToExpand, 2);
                        ExpandedLayoutElement.minHeight = startValue + (finalValue - startValue) * perc;
                    }
                    else
                    {
                        ExpandedLayoutElement.minHeight = _legendaryStats ? ExpandedLegendarySize : ExpandedSize;
                        _changeElementSizeAnimation = false;
                    }

                    // Once DetailedData is set, this block snaps to the final height and ends the
                    // tween in the same frame, so an expand with data already present reaches full
                    // size on its first Update.
                    if (DetailedData != null)
                    {
                        ShowDetails();
                        _details.Sawblade.enabled = false;

                        playAnimation = false;
                        ExpandedLayoutElement.minHeight = _legendaryStats ? ExpandedLegendarySize : ExpandedSize;
                        _changeElementSizeAnimation = false;
                    }
                }
                else
                {
                    _secondsTilShrunk -= Time.deltaTime;
                    if (_secondsTilShrunk > 0f)
                    {
                        // With 0.05 of 0.1 s left the height is 70 + 115 × 0.5 = 127.5.
                        ExpandedLayoutElement.minHeight = StandardSize + (ExpandedSize-StandardSize) * (_secondsTilShrunk / SecondsToShrink);
                    }
                    else
                    {
                        _details.gameObject.SetActive(false);
                        _changeElementSizeAnimation = false;
                        ExpandedLayoutElement.minHeight = StandardSize;
                        CellBackground.sprite = UnselectedBackground;
                    }
                }

            }
        }

        /// <summary>
        /// Rotates the sawblade by the rotate direction times -125 per second while an uncached
        /// expand waits for data.
        /// </summary>
        private void DoSawbladeAnimation()
        {
            if (Expanded && playAnimation)
            {
                _details.Sawblade.transform.Rotate(VectorUtils.SawbladeLoadingIconRotateDir*Time.deltaTime*-125f);
            }
        }

        public void Update()
        {
            DoSizeChangeAnimation();
            DoSawbladeAnimation();
        }

        /// <summary>
        /// Shows the panel and turns the spinner off in one step.
        /// </summary>
        public void ShowDetails()
        {
            _details.Sawblade.enabled = false;
            _details.gameObject.SetActive(true);
        }

        /// <summary>
        /// Clears the labels before hiding so a reused panel starts empty.
        /// </summary>
        public void HideDetails()
        {
            _details.LeftLabels.text = string.Empty;
            _details.RightLabel.text = string.Empty;
            _details.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds both rich-text stat columns from DetailedData, which must be set. WinRate is a
        /// fraction scaled by 100 for display, while the 2v2 rate is wins over games and stays 0
        /// with no games; 12 wins in 16 games gives 75.
        /// </summary>
        public void GotDetails()
        {
            var primaryHex = ToRgbHex(DetailedPrimaryColor);
            var secondaryHex = ToRgbHex(DetailedSecondaryColor);
            var leftLabel = string.Format("<color={0}>GAMES:</color> <color={1}>{2}</color>\n", primaryHex, secondaryHex, LargeNumberFormatter.FormatLargeNumber(DetailedData.NumberOfGames));
            var winRate = DetailedData.WinRate * 100f;
            var winRatePercentage = ClanUiUtils.GetPercentageString(winRate);
            leftLabel += string.Format("<color={0}>WINS:</color> <color={1}>{2}</color>%\n", primaryHex, secondaryHex, winRatePercentage);
            leftLabel += string.Format("<color={0}>KILLS:</color> <color={1}>{2}</color>", primaryHex, secondaryHex, LargeNumberFormatter.FormatLargeNumber(DetailedData.Kills));

            var rightLabel = string.Format("<color={0}>2v2 GAMES:</color> <color={1}>{2}</color>\n", primaryHex, secondaryHex, LargeNumberFormatter.FormatLargeNumber(DetailedData.TwoVsTwoGames));
            var team2winRate = 0f;
            if (DetailedData.TwoVsTwoGames > 0)
            {
                team2winRate = ((float)DetailedData.TwoVsTwoWins/(float)DetailedData.TwoVsTwoGames)*100f;
            }
            var team2winRatePercentage = ClanUiUtils.GetPercentageString(team2winRate);
            rightLabel += string.Format("<color={0}>2v2 WINS:</color> <color={1}>{2}</color>%\n", primaryHex, secondaryHex, team2winRatePercentage);
            var bestRating = LargeNumberFormatter.FormatLargeNumber(DetailedData.BestRating);
            rightLabel += string.Format("<color={0}>BEST RATING:</color> <color={1}>{2}</color>", primaryHex, secondaryHex, bestRating);

            _details.LeftLabels.text = leftLabel;
            _details.RightLabel.text = rightLabel;

            // A positive LegendaryRating fills the three legendary labels and restarts the expand
            // tween from the current height, so the row grows to 260.
            if (DetailedData.LegendaryRating > 0)
            {
                var primaryHex2 = ToRgbHex(LegendaryPrimaryColor);
                var secondaryHex2 = ToRgbHex(LegendarySecondaryColor);
                var legendaryRating = LargeNumberFormatter.FormatLargeNumber(DetailedData.LegendaryRating);
                _details.Legendary1.text = string.Format("<color={0}>LEGENDARY RATING:</color> <color={1}>{2}</color>", primaryHex2, secondaryHex, legendaryRating);
                _details.Legendary2.text = string.Format("<color={0}>BEST:</color> <color={1}>{2}</color>", secondaryHex2, secondaryHex, DetailedData.BestPlacement);
                _details.Legendary3.text = string.Format("<color={0}>LAST:</color> <color={1}>{2}</color>", secondaryHex2, secondaryHex, DetailedData.LastPlacement);
                _legendaryStats = true;
                _changeElementSizeAnimation = true;
                _secondsTilExpanded = SecondsToExpand;
                startValue = ExpandedLayoutElement.minHeight;
            }

            // Shown right away only when no tween is pending; in the legendary case
            // DoSizeChangeAnimation shows it.
            if (Expanded && !_changeElementSizeAnimation)
            {
                ShowDetails();
            }
        }

        /// <summary>
        /// Returns the row to its pre-data state: no details, normal target height, and the spinner
        /// enabled so the next expand shows loading.
        /// </summary>
        public void ResetLegendaryStats()
        {
            DetailedData = null;
            _legendaryStats = false;
            if (_details != null && _details.Sawblade != null)
            {
                _details.Sawblade.enabled = true;
            }
        }

        /// <summary>
        /// Builds #RRGGBB without alpha for colour tags; Color(0, 1, 0.5) gives #00FF7F.
        /// </summary>
        public static string ToRgbHex(Color c)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
        }

        private static byte ToByte(float f)
        {
            // Clamped to 0–1, then truncated by the cast, so 0.5 becomes 127.
            f = Mathf.Clamp01(f);
            return (byte)(f*255);
        }

        /// <summary>
        /// Activates the row and turns its CanvasGroup on; HideCanvasGroup only deactivates the
        /// GameObject.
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
        /// The sprite comes from SpriteMapper, keyed by the given icon id.
        /// </summary>
        public void SetPlayerIcon(int icon)
        {
            PlayerIcon.sprite = SpriteMapper.GetPlayerIcon(icon);
        }

        /// <summary>
        /// The level text colour follows the prestige value, unlike clan rows, which always use
        /// prestige 0.
        /// </summary>
        public void SetPlayerLevelAndPrestige(int level, int prestige)
        {
            LevelLabel.text = level.ToString();
            Prestige.sprite = SpriteMapper.GetPrestigeIcon(prestige);
            LevelLabel.color = SpriteMapper.GetPrestigeTextColors(prestige);
        }
    }
}
