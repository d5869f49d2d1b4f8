/*
 * Runs the daily login reward overlay, which shows a strip of day slots for the player's
 * consecutive login streak. It marks today's slot, lists each day's reward, and offers a claim for
 * today while it is unclaimed. Awake gathers the day slots, and Start draws everything once from
 * the stored PlayerAccount and the award configuration. The claim handlers send a claim request,
 * either directly or through a rewarded video. SuccessCallback then plays a coin animation from
 * the reward image that was claimed and either moves to the spinning wheel or checks today's slot.
 */
using System.Collections;
using System.Collections.Generic;
using com.syvefen.fra.utils;
using System.Linq;
using com.syvefen.core.network.json;
using com.syvefen.fra.analytics;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.ui;
using com.syvefen.fra.network.message.challenge;
using com.syvefen.fra.ads;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
    public class DailyLogin : BaseScene
    {
        /// <summary>
        /// Number of slots in the strip. Longer streaks are drawn in fast-forward form and clamp
        /// the current day to this value.
        /// </summary>
        public const int NumberOfDays = 5;

        /// <summary>
        /// Day slot objects in child order under DaysBackground; index 0 is day 1.
        /// </summary>
        private List<GameObject> _days;
        /// <summary>
        /// Marker placed over today's slot; the slot itself is hidden while the marker sits in its
        /// place.
        /// </summary>
        private GameObject _todaysImage;

        private GameObject _comeBack;

        public Text BestStreakText;
        public Image FastForwardImage;

        public Sprite CoinsSprite;
        public Sprite CoinsDoubleSprite;
        public Sprite SpinSprite;
        public Sprite SpinDoubleSprite;

        public Sprite CurrencyCoinSprite;
        public Sprite CurrencySpinSprite;

        public Sprite DayGrey;
        public Sprite DayOrange;

        private GameObject _offerBackground;
        private GameObject _basicOfferBackground;

        public GameObject NoAdClaimButton;
        private GameObject _singleSackNoAd;
        public GameObject ClaimButton;
        private GameObject _singleSackAd;
        public GameObject AdButton;
        private GameObject _doubleSackAd;

	    /// <summary>
	    /// The reward image the coin animation starts from. Each claim handler sets it to the image
	    /// being claimed before sending the request.
	    /// </summary>
	    private GameObject _toSpawnJuiceFrom;

        /// <summary>
        /// Login streak clamped to 1..NumberOfDays. It selects the award config for today's offer.
        /// </summary>
        private int _currentDay;

        protected override void Awake()
        {
            base.Awake();
	        
            _days = new List<GameObject>();

            _comeBack = Canvas.transform.Find("Anchor/Background/ComeBack").gameObject;
            _todaysImage = Canvas.transform.Find("Anchor/Background/DaysBackground/Today").gameObject;
            _offerBackground = Canvas.transform.Find("Anchor/Background/OfferBackground").gameObject;
            _basicOfferBackground = Canvas.transform.Find("Anchor/Background/BasicOfferBackground").gameObject;

            Transform daysBackground = Canvas.transform.Find("Anchor/Background/DaysBackground");
            // Takes every child but the last as a day slot. The count gathered here drives the
            // rendering loop and its indices into the award configs.
            for (int i = 0; i < daysBackground.childCount - 1; i++)
            {
                _days.Add(daysBackground.GetChild(i).gameObject);
            }
        }

        protected override void Start()
        {
            base.Start();
            
            SetSortingOrder(98);
            
            SetupOverlay();

            // Defaults the animation source to the basic offer's reward image, which SetupOverlay
            // assigns only when the current day is below 3.
            _toSpawnJuiceFrom = _singleSackNoAd;
        }

        /// <summary>
        /// Reads the streak from PlayerAccount, draws the day strip, then picks a panel. From day 3
        /// on it is the offer with an ad option, before that the basic offer, and once today is
        /// claimed the come-back message.
        /// </summary>
        private void SetupOverlay()
        {
            //THE LOGIC
            PlayerAccount account = Storage.Instance.PlayerAccount;
            // The plural S appears only above one: 1 gives BEST STREAK: 1 DAY and 4 gives BEST
            // STREAK: 4 DAYS.
            BestStreakText.text = string.Format("BEST STREAK: {0} DAY{1}", account.TopConsecutiveLoginCount, account.TopConsecutiveLoginCount > 1 ? "S" : string.Empty);
            int dayCount = account.ConsecutiveLoginCount;
            _currentDay = account.ConsecutiveLoginCount;
            // The raw count stays in dayCount for labels and fast-forward, while the clamped value
            // only chooses configs. For example, a streak of 8 shows DAY 8 but uses day 5's award.
            _currentDay = ClampCurrentDay(_currentDay);
            // Today counts as new only when the account has a current login entry that is not yet
            // claimed. With no entry, today is treated as claimed.
            bool newToday = (account.CurrentConsecutiveLogin != null && account.CurrentConsecutiveLogin.Claimed == 0);
            FastForwardImage.enabled = (dayCount > NumberOfDays);

            //THE RENDERING
            for (int i = _days.Count - 1; i >= 0; i--)
            {
                // Fast-forward applies when the streak is longer than the strip; the result does
                // not depend on i.
                bool fastFoward = dayCount > NumberOfDays;

                // Award configs are keyed by day number from 1, so slot i reads day i + 1.
                ConsecutiveChallengeConfig consecutiveConfig = Config.Instance.AwardConfig.ConsecutiveLoginConfigs[i + 1];

                if (fastFoward)
                {
                    // In fast-forward the last slot becomes today's marker with the real count,
                    // for example DAY 8. Its check shows only if today is already claimed, the
                    // middle slots turn grey, and the first slot is left as it is.
                    if (i == _days.Count - 1)
                    {
                        _todaysImage.SetActive(true);
                        _todaysImage.transform.Find("DayText").GetComponent<Text>().text = "DAY " + dayCount;
                        _todaysImage.transform.position = _days[i].transform.position;
                        _todaysImage.transform.Find("CheckImage").GetComponent<Image>().enabled = !newToday;
                        _days[i].SetActive(false);
                    }
                    else if (i != 0)
                    {
                        _days[i].transform.Find("InProgress").GetComponent<Image>().sprite = DayGrey;
                    }
                }
                else
                {
                    //Normal logins
                    int cycle = i + 1;

                    //Highlight the completed ones
                    if (cycle == dayCount)
                    {
                        _todaysImage.SetActive(true);

                        string plusSymbol = string.Empty;
                        // The last day gets a plus sign, so a streak of 5 shows DAY 5+.
                        if (cycle == NumberOfDays)
                        {
                            plusSymbol = "+";
                        }
                        
                        _todaysImage.transform.Find("DayText").GetComponent<Text>().text = "DAY " + dayCount +plusSymbol;
                        _todaysImage.transform.position = _days[i].transform.position;
                        _todaysImage.transform.Find("CheckImage").GetComponent<Image>().enabled = !newToday;
                        _days[i].SetActive(false);
                    }
                    else if (i > 0 && i < 4)
                    {
                        //Display text according to prior to current or after.
                        if (cycle > dayCount)
                        {
                            // Only slots for days 2 to 4 are restyled here. A future day turns
                            // orange and its check is hidden.
                            _days[i].transform.Find("InProgress").GetComponent<Image>().sprite = DayOrange;
                            _days[i].transform.Find("CheckImage").GetComponent<Image>().enabled = false;
                        }
                        else
                        {
                            // A day already passed turns grey. Days 1 and 5 are never restyled in
                            // this branch unless they are today.
                            _days[i].transform.Find("InProgress").GetComponent<Image>().sprite = DayGrey;
                        }
                    }
                }
                
                // The last slot never gets a reward label or currency icon. Other slots show their
                // amount and icon, while spin-reward days hide both.
                if (i != _days.Count - 1)
                {
                    if (consecutiveConfig.SpinReward <= 0)
                    {
                        SetTextLabelPrize(_days[i].transform.Find("RewardText").GetComponent<Text>(), consecutiveConfig, 1);

                        _days[i].transform.Find("CurrencyImage").GetComponent<Image>().sprite = GetCurrencySpriteForConfig(consecutiveConfig);
                    }
                    else
                    {
                        _days[i].transform.Find("RewardText").gameObject.SetActive(false);
                        _days[i].transform.Find("CurrencyImage").gameObject.SetActive(false);
                    }
                }
            }
            
            // Today's offer uses the clamped day, so any streak beyond 5 offers day 5's award.
            ConsecutiveChallengeConfig config = Config.Instance.AwardConfig.ConsecutiveLoginConfigs[_currentDay];
            
            // From day 3 the offer panel with an ad option is used. For a spin reward its amounts
            // and icons are hidden; for coins it shows the single and doubled amounts, for example
            // 50 and 100.
            if (_currentDay >= 3)
            {
                bool isSpinAward = config.SpinReward > 0;
                
                if (isSpinAward)
                {
                    _offerBackground.transform.Find("RewardImage/RewardText").gameObject.SetActive(false);
                    _offerBackground.transform.Find("RewardImage/Icon").gameObject.SetActive(false);
                    _offerBackground.transform.Find("RewardImage").GetComponent<Image>().enabled = false;
	    
                    _offerBackground.transform.Find("RewardDoubleImage/RewardText").gameObject.SetActive(false);
                    _offerBackground.transform.Find("RewardDoubleImage/Icon").gameObject.SetActive(false);
                    _offerBackground.transform.Find("RewardDoubleImage").GetComponent<Image>().enabled = false;
                }
                else
                {
                    _offerBackground.transform.Find("RewardImage/RewardText").GetComponent<Text>().text = config.SoftCurrencyReward.ToString();
                    _offerBackground.transform.Find("RewardImage").GetComponent<Image>().sprite = CoinsSprite;

                    _offerBackground.transform.Find("RewardDoubleImage/RewardText").GetComponent<Text>().text = (config.SoftCurrencyReward * 2).ToString();
                    _offerBackground.transform.Find("RewardDoubleImage").GetComponent<Image>().sprite = CoinsDoubleSprite;

                    _offerBackground.transform.Find("RewardImage/SpinImage").gameObject.SetActive(false);
                    _offerBackground.transform.Find("RewardDoubleImage/SpinImage").gameObject.SetActive(false);
                }
                
                // These two images are the animation sources for a plain claim and an ad claim;
                // they are assigned only in this branch.
                _singleSackAd = _offerBackground.transform.Find("RewardImage").gameObject;
                _doubleSackAd = _offerBackground.transform.Find("RewardDoubleImage").gameObject;

                // Only one of these panels is visible: the offer while today is unclaimed,
                // otherwise the come-back message.
                _offerBackground.SetActive(newToday);
                _comeBack.SetActive(!newToday);
                _basicOfferBackground.SetActive(false);
            }
            else
            {
                // Before day 3 only the basic offer without an ad is shown, with the single amount
                // and its matching sprite.
                SetTextLabelPrize(_basicOfferBackground.transform.Find("RewardImage/RewardText").GetComponent<Text>(), config, 1);
                _singleSackNoAd = _basicOfferBackground.transform.Find("RewardImage").gameObject;
                _basicOfferBackground.transform.Find("RewardImage").GetComponent<Image>().sprite = GetSpriteForConfig(config, false);

                _offerBackground.SetActive(false);
                _basicOfferBackground.SetActive(newToday);
                _comeBack.SetActive(!newToday);
            }
        }

        /// <summary>
        /// Writes the reward times multiplier into the label, with spins taking precedence over
        /// coins. For example, 30 coins with multiplier 1 shows 30. When neither reward is
        /// positive, the label keeps its existing text.
        /// </summary>
        private void SetTextLabelPrize(Text label, ConsecutiveChallengeConfig config,int multiplier)
        {
            int reward = 0;

            if (config.SpinReward > 0)
            {
                reward = config.SpinReward * multiplier;
            }
            else if (config.SoftCurrencyReward > 0)
            {
                reward = config.SoftCurrencyReward * multiplier;
            }

            if (reward > 0)
            {
                label.text = reward.ToString();
            }
        }

        /// <summary>
        /// Picks the reward sprite, spins before coins, in its doubled or single form. It returns
        /// null when the config has neither reward, which leaves the Image without a sprite.
        /// </summary>
        private Sprite GetSpriteForConfig(ConsecutiveChallengeConfig config, bool doublePrize)
        {
            if (config.SpinReward > 0)
            {
                if (doublePrize)
                {
                    return SpinDoubleSprite;
                }
                else
                {
                    return SpinSprite;
                }
            }
            else if (config.SoftCurrencyReward > 0)
            {
                if (doublePrize)
                {
                    return CoinsDoubleSprite;
                }
                else
                {
                    return CoinsSprite;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Uses the same precedence for the small currency icon and returns null when there is no
        /// reward.
        /// </summary>
        private Sprite GetCurrencySpriteForConfig(ConsecutiveChallengeConfig config)
        {
            if (config.SpinReward > 0)
            {
                return CurrencySpinSprite;
            }
            if (config.SoftCurrencyReward > 0)
            {
                return CurrencyCoinSprite;
            }
            
            return null;
        }

        /// <summary>
        /// Maps any streak into 1..NumberOfDays: 0 or below gives 1, 7 gives 5, and 3 stays 3.
        /// </summary>
        private int ClampCurrentDay(int dayCount)
        {
            if (dayCount <= 0)
            {
                return 1;
            }
            if (dayCount > NumberOfDays)
            {
                return NumberOfDays;
            }
            return dayCount;
        }

        /// <summary>
        /// Claims today's reward without an ad. If ShowDisconnectAlert returns true, the call ends
        /// before anything changes. The button is hidden at once so it cannot be pressed twice, and
        /// the request carries the raw streak count with the ad flag false.
        /// </summary>
        public void ClaimNoAdDailyChallenge()
        {
            if (MainMenu.ShowDisconnectAlert())
            {
                return;
            }
            
            _toSpawnJuiceFrom = _singleSackNoAd;

            NoAdClaimButton.SetActive(false);
            //ClamCurrentDay isn't needed.
            SocialServer.Instance.QueueRequest(new ClaimConsecutiveLoginRequest(Storage.Instance.PlayerAccount.ConsecutiveLoginCount, false));
        }

        /// <summary>
        /// Plain claim from the ad offer. It hides both buttons, the doubled image and the panel
        /// text, so the single image remains as the animation source, then queues the claim with
        /// the ad flag false.
        /// </summary>
        public void ClaimDailyChallenge()
        {
            if (MainMenu.ShowDisconnectAlert())
            {
                return;
            }

            _toSpawnJuiceFrom = _singleSackAd;

            ClaimButton.SetActive(false);
            AdButton.SetActive(false);
            _doubleSackAd.SetActive(false);
            _offerBackground.transform.Find("Text").gameObject.SetActive(false);
	       
            SocialServer.Instance.QueueRequest(new ClaimConsecutiveLoginRequest(Storage.Instance.PlayerAccount.ConsecutiveLoginCount, false));
        }

        /// <summary>
        /// Ad claim. It hides the single image and both buttons so the doubled image remains, then
        /// hands the claim request, with the ad flag true, to AdInterface along with the video
        /// reward type instead of queueing it here.
        /// </summary>
        public void WatchAdAndClaimDailyChallenge()
        {
            if (MainMenu.ShowDisconnectAlert())
            {
                return;
            }

            _toSpawnJuiceFrom = _doubleSackAd;

            AdButton.SetActive(false);
            ClaimButton.SetActive(false);
            _singleSackAd.SetActive(false);
            _offerBackground.transform.Find("Text").gameObject.SetActive(false);

            Request request = new ClaimConsecutiveLoginRequest(Storage.Instance.PlayerAccount.ConsecutiveLoginCount, true);
            AdInterface.Instance.ShowVideo(request, RewardType.ConsecutiveLoginVideo);
        }

        /// <summary>
        /// Handles only claim responses. Any coins fly from the claimed image to the coin counter
        /// and the streak is logged. A spin reward then swaps this scene for the spinning wheel;
        /// otherwise today's check appears with a bounce.
        /// </summary>
        public override void SuccessCallback(Response response)
        {
            if (response is ClaimConsecutiveLoginResponse)
            {
                ClaimConsecutiveLoginResponse claimLoginResponse = (ClaimConsecutiveLoginResponse) response;
                if (claimLoginResponse.SoftCurrencyReward > 0)
                {
                    GameObject animParentGO = Canvas.transform.Find("Anchor").gameObject;
                    // The animation's end point is the coin element's scroll target position.
                    GameObject coins = PlayerAccount.GetCurrencyElement(Product.ECurrency.COINS, false);
                    ScrollElement se = coins.GetComponent<ScrollElement>();

                    if (animParentGO && coins)
                    {
	                    CurrencyJuiceAnimation.CreateCoinAnimation(
            				    animParentGO.transform, 
				    _toSpawnJuiceFrom.transform.position,
				    se.TargetPosition(), 
				    claimLoginResponse.SoftCurrencyReward, 
				    Product.ECurrency.COINS);
			    }
                }
		        
                FraAnalytics.LogConsecutiveLoginStat(Storage.Instance.PlayerAccount.ConsecutiveLoginCount, Storage.Instance.PlayerAccount.TopConsecutiveLoginCount);

                if (claimLoginResponse.SpinReward > 0)
                {
                    // The overlay is unloaded before the wheel loads, so spin rewards play no
                    // check animation.
                    ChangeScene.UnloadScene(ChangeScene.LoadableScene.DailyLogin);
                    ChangeScene.LoadScene(ChangeScene.LoadableScene.SpinningWheel, true);
                }
                else
                {
                    Image checkImage = _todaysImage.transform.Find("CheckImage").GetComponent<Image>();
                    checkImage.enabled = true;    
                
                    // Scales the check from zero to full size; BounceIn sets the timing.
                    StartCoroutine(BounceIn(checkImage.transform, 2.5f, Vector3.zero, Vector3.one));
                }
            }
        }
        
        /// <summary>
        /// Unloads the scene this object lives in by matching its name, ignoring case, to a
        /// LoadableScene value. Enum.Parse throws ArgumentException when no value matches.
        /// </summary>
        public void Close()
        {
            ChangeScene.LoadableScene sceneToClose =
                    (ChangeScene.LoadableScene) System.Enum.Parse(typeof(ChangeScene.LoadableScene), gameObject.scene.name, true);
            ChangeScene.UnloadScene(sceneToClose);
        }

        /// <summary>
        /// Eases the scale from one value to another in fixed-update steps. The step is speed
        /// divided by the distance between the two scales, times fixedDeltaTime, so the run lasts
        /// about distance / speed seconds. For 0 to 1 on all axes the distance is about 1.732. With
        /// speed 2.5 and a fixedDeltaTime of 0.02, the step is about 0.0289, giving about 35 steps
        /// or 0.7 s.
        /// </summary>
        private static IEnumerator BounceIn(Transform transform, float speed, Vector3 from, Vector3 to)
        {
            transform.localScale = from;
            
            float step = speed / (from - to).magnitude * Time.fixedDeltaTime;
            float t = 0;
            
            while (t <= 1.0f)
            {
                t += step; // Goes from 0 to 1, incrementing by step each time
                transform.localScale = CoroutineUtils.EaseOut(t, 1.0f, from, to - from);
                yield return new WaitForFixedUpdate();
            }
            
            // On the last step t passes 1, so the final scale is set exactly here.
            transform.localScale = to;
        }
    }
}
