/*
 * Fills a help screen that lists leagues from highest to lowest. For each row under LeagueList it
 * sets the league's shield and numeral sprites, XP bonus factor and minimum rating, and it marks
 * the player's current league. It then scrolls the list toward the current league using the summed
 * heights of the rows above it, and starts the league reset countdown from the stored timer.
 */
using com.syvefen.core.log;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Response = com.syvefen.core.network.json.Response;
using UnityEngine;

namespace com.syvefen.fra.scenes
{
    public class TopPlayersHelp : BaseScene
    {
        public GameObject LeagueList;
        public SpriteMapper SpriteMapper;
        public ScrollRect Scroll;
        public VerticalLayoutGroup Vertical;
        public TimerText LeagueResetTimer;
        protected override void Start()
        {
            base.Start();
            SetLeagueValues();
        }

        private void SetLeagueValues()
        {
            AwardConfiguration awardConfig = Config.Instance.AwardConfig;
            League currentLeague = (League)Storage.Instance.PlayerAccount.League;
            bool foundCurrent = false;
            float bottomHeight = 0;
            for(int i = 0; i < LeagueList.transform.childCount; i++)
            {
                // Row 0 is league 17 and each later row is one league lower, so the child order
                // must match descending league order.
                League leagueIndex = (League)(17 - i);
                int rating = (int)awardConfig.GetRatingForLeague((int)leagueIndex);
                Image shield = LeagueList.transform.GetChild(i).Find("Shield").GetComponent<Image>();
                Image numeral = LeagueList.transform.GetChild(i).Find("Shield/Image").GetComponent<Image>();
                
                // set profile league shield and numeral
                SpriteMapper.SetLeagueShieldAndNumeral((int)leagueIndex, shield, numeral);
                // set profile league xp bonus
                LeagueList.transform.GetChild(i).Find("XpStar/XpText").GetComponent<Text>().text = "x" + StringUtils.FloatStringWith1Decimal(awardConfig.GetXpBonusFactor((int)leagueIndex));
                string leaderText = string.Empty;
                if(currentLeague == leagueIndex)
                {
                    leaderText = "     <color=#442211FF>YOU ARE HERE!</color>";
                    foundCurrent = true;
                }
                // Only rows above the current league count here, because foundCurrent is set
                // before this check; each of those rows adds its minimum height plus 15. If the
                // current league isn't in the list, every row is counted.
                if (!foundCurrent) {
                    var cell = LeagueList.transform.GetChild(i).GetComponent<LayoutElement>();
                    bottomHeight += cell.minHeight + 15;
                }
                // set profile league minimum rating
                if (leagueIndex == League.Wood)
                {
                    // The lowest league shows START! instead of a minimum rating.
                    LeagueList.transform.GetChild(i).Find("Text").GetComponent<Text>().text = "START!" + leaderText;
                }else
                {
                    LeagueList.transform.GetChild(i).Find("Text").GetComponent<Text>().text = rating + "+" + leaderText;
                }
            }
            float totalheight = 2255;
            // A normalized position of 1 is the top of a ScrollRect, so subtracting the rows'
            // share of the total height moves down to the current league. Rows above it that total
            // 451 give 1 - 451/2255 = 0.8.
            Scroll.verticalNormalizedPosition = 1-(bottomHeight /totalheight);
            LeagueResetTimer.SetSecondsRemaining(Storage.Instance.LeagueResetTimer.GetSecondsRemaining());
        }
    }
}
