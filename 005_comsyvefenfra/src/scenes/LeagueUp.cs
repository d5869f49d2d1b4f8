/*
 * Shows the league-promotion screen. Awake reads the player's league from storage, looks up the
 * previous and current league configs, and fills the title, name tag, multiplier and description
 * texts. The shield starts on the previous league. The SetSprite animation callback then swaps it
 * to the new league and plays the sound, so the visual change follows the animation rather than
 * Awake. Start refreshes the party lobby state when the player is in a party. OnClick opens the
 * league info scene only for league 1.
 */
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.partyserver;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
#pragma warning disable 0649

    public class LeagueUp : UpBase
    {
        public Image LeagueIcon;
        public Image RomanNumeral;
        public SpriteMapper SpriteMapperBig;
        public Text Username;
        public Text LeagueTitle;
        public Text DescriptionText;
        public Text LevelBefore;
        public Text LevelAfter;
        public Text MultiplierBefore;
        public Text MultiplierAfter;
        public SetSprite ChangeSprite;
        public GameObject OkButton;
        public AudioSource LeagueUpSound;

        /// <summary>
        /// For any league other than 1 this does nothing; only league 1 continues to the
        /// LeagueUpInfo scene.
        /// </summary>
        public void OnClick()
        {
            int playerLeague = Storage.Instance.PlayerAccount.League;

            if (playerLeague == 1)
            {
                ChangeScene.LoadScene(ChangeScene.LoadableScene.LeagueUpInfo, true, true);
                return;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            {
                // The stored league is already the new one, so the previous league is taken as
                // playerLeague - 1; for league 3, config ids 2 and 3 are looked up.
                int playerLeague = Storage.Instance.PlayerAccount.League;

                LeagueModel previousLeague = Config.Instance.AwardConfig.GetLeagueForId(playerLeague - 1);
                LeagueModel currentLeague = Config.Instance.AwardConfig.GetLeagueForId(playerLeague);

                if (LeagueTitle)
                {
                    LeagueTitle.text = currentLeague.Name;
                }

                if (Username)
                {
                    // Joins the account name and its code with '#' to form the full name tag.
                    Username.text = Storage.Instance.PlayerAccount.Username + "#" + Storage.Instance.PlayerAccount.UsernameCode;
                }

                if (SpriteMapperBig)
                {
                    // Starts on the previous league's shield and numeral; the callback below
                    // switches to the current league when the animation reaches its event, and the
                    // sound plays at that same moment.
                    SpriteMapperBig.SetLeagueShieldAndNumeral(playerLeague - 1, LeagueIcon, RomanNumeral);

                    if (ChangeSprite)
                    {
                        // The lambda captures the local playerLeague, so it uses the league read
                        // in Awake even if it runs later.
                        ChangeSprite.ActionToCall = () =>
                        {
                            SpriteMapperBig.SetLeagueShieldAndNumeral(playerLeague, LeagueIcon, RomanNumeral);
                            LeagueUpSound.Play();
                        };
                    }
                }

                // check previous and new league. do texts
                if (previousLeague != null && currentLeague != null)
                {
                    // Reached only when both league ids exist in the config; if either lookup
                    // returns null, the multiplier and description texts keep whatever the scene
                    // set.
                    float previousMultiplier = previousLeague.XpMultiplier;
                    float currentMultiplier = currentLeague.XpMultiplier;

                    if (MultiplierBefore)
                    {
                        MultiplierBefore.text = string.Format("{0}", StringUtils.FloatStringWith1Decimal(previousMultiplier));
                    }

                    if (MultiplierAfter)
                    {
                        MultiplierAfter.text = string.Format("{0}", StringUtils.FloatStringWith1Decimal(currentMultiplier));
                    }

                    if (DescriptionText)
                    {
                        // A positive rating selects the text naming the next target; zero or less
                        // selects the top-league wording instead.
                        float nextRating = Config.Instance.AwardConfig.GetRatingForNextLeague(playerLeague);

                        if (nextRating > 0)
                        {
                            DescriptionText.text = string.Format(
                                "YOU NOW GET A <color=#666666ff>x{0}</color> EXPERIENCE MULTIPLIER.\nREACH <color=#666666ff>{1} RATING</color> TO LEAGUE UP AGAIN.",
                                StringUtils.FloatStringWith1Decimal(currentMultiplier),
                                nextRating
                            );
                        }
                        else
                        {
                            DescriptionText.text = string.Format(
                                "YOU NOW GET A <color=#666666ff>x{0}</color> EXPERIENCE MULTIPLIER.\nYOU ARE NOW AMONGST THE BEST PLAYERS IN THE WORLD.",
                                StringUtils.FloatStringWith1Decimal(currentMultiplier)
                            );
                        }
                    }
                }

                // Both the before and after labels receive the same current level value.
                int level = Storage.Instance.PlayerAccount.GetLevel();

                if (LevelBefore)
                {
                    LevelBefore.text = level.ToString();
                }

                if (LevelAfter)
                {
                    LevelAfter.text = level.ToString();
                }

                if (OkButton)
                {
                    // Set to zero scale first so the button is invisible until the scale-in
                    // coroutine grows it to full size.
                    OkButton.transform.localScale = Vector3.zero;
                    StartCoroutine(CoroutineUtils.ScaleInCoroutine(OkButton, 1.75f, 1.5f, Vector3.zero, Vector3.one));
                }
            }
        }

        protected override void Start()
        {
            base.Start();

            // The lobby state is refreshed only while in a party; outside a party the party module
            // is not called.
            if (PartyModule.Instance.InParty())
            {
                PartyModule.Instance.NewPlayerLobbyState();
            }
        }
    }

#pragma warning restore 0649
}
