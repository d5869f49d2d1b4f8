/*
 * Shows the local player's header from Storage.Instance.PlayerAccount: icon, name, clan, rating
 * with a league progress bar, level with an xp bar, prestige and league art, and timed booster
 * icons. Awake registers the static Instance, caches the booster children, records the league and
 * rating at that moment, and calls Refresh, which sets every widget at once. RefreshWithAnimation
 * records the bars' current fill and the shown level, and Update then moves the bars and rating
 * number toward the stored values over AnimationTime. It loads the LeagueUp or LevelUp scene when
 * a bar wraps, then ends with a Refresh. Start builds and orders the booster icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.syvefen.fra.ads;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
public class PlayerInfoHandler : MonoBehaviour
{
    /// <summary>
    /// Milliseconds, since Update compares it with TotalMilliseconds, so 2000 makes the animation
    /// last two seconds.
    /// </summary>
    private const float AnimationTime = 2000f;

    public SpriteMapper SpriteMapper;

    public Text NameText;
    public Text ClanNameText;
    public Text RatingText;
    public Text LevelText;
    public Image Prestige;
    public Image RatingBar;
    public Image XpBar;
    public Image LeagueIcon;
    public Image LeagueNumeralIcon;
    public Image PlayerIcon;

    private ScrollElement _scrollElement;

    private GameObject _bonusXpInfo;
    private GameObject _dobuleCoinInfo;
    private GameObject _clanSelfXpInfo;
    private GameObject _clanOtherXpInfo;
    private GameObject _xpPotionInfo;
    public GameObject MaxLevelFlashPrestige;

    /// <summary>
    /// Animation state: RefreshWithAnimation writes these fields together and Update reads them;
    /// nothing animates while _shouldAnimate is false.
    /// </summary>
    private bool _shouldAnimate;
    private float _ratingBarFillAtAnimationStart;
    private float _xpBarAtAnimationStart;
    private String _lvlTextStart;
    private int _ratingStart;
    private int _ratingAwake;
    /// <summary>
    /// Can lie in the future when a delay is passed, in which case Update skips frames until it is
    /// reached.
    /// </summary>
    private DateTime _animationStart = DateTime.MinValue;
    /// <summary>
    /// True when the stored level is above the level text captured at animation start, which forces
    /// the xp bar to travel once past full.
    /// </summary>
    private bool _lvlRoundTrip;
    private bool _ratingRoundTrip;
    /// <summary>
    /// One-shot guards for the overlay scenes: _notShownLevelUp is re-armed by each
    /// RefreshWithAnimation, while _notShownLeagueUp is armed only in Awake.
    /// </summary>
    private bool _notShownLevelUp;
    /// <summary>
    /// Baseline for Refresh's league-up check; it is set only in Awake.
    /// </summary>
    private int _leagueAtAwake;
    private int _leagueAtStart;
    private bool _notShownLeagueUp;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no handler is alive.
    /// </summary>
    public static PlayerInfoHandler Instance;

    private CanvasPop _layerCanvas;

    protected void Awake()
    {
        PlayerInfoHandler.Instance = this;
        this._scrollElement = GetComponent<ScrollElement>();
        // Starting to hide the scroll element fades out the most recently created text bubble.
        _scrollElement.OnStartedHide = HideAllInfoBubbles;
        // These child paths must exist under this object, because Transform.Find returns null for
        // a missing path and the .gameObject access would then throw.
        this._bonusXpInfo = this.transform.Find("Boosters/BonusXp").gameObject;
        this._dobuleCoinInfo = this.transform.Find("Boosters/DoubleCoins").gameObject;
        _clanSelfXpInfo = transform.Find("Boosters/BonusXpClanSelf").gameObject;
        _clanOtherXpInfo = transform.Find("Boosters/BonusXpClanOther").gameObject;
        _xpPotionInfo = transform.Find("Boosters/BonusXpPotion").gameObject;

        // Baselines are taken before the first Refresh, so a later Refresh can detect a league
        // rise and each animation can count rating up from this value.
        _leagueAtAwake = Storage.Instance.PlayerAccount.League;
        this._ratingAwake = Storage.Instance.PlayerAccount.Rating;
        _notShownLeagueUp = true;
        _notShownLevelUp = true;
        Refresh();
    }

    protected void OnDestroy()
    {
        PlayerInfoHandler.Instance = null;
    }

    protected void Start()
    {
        // Booster icons are set up only here and through external calls to SetUpAndSortXpBoosters,
        // because Refresh does not touch them.
        SetUpAndSortXpBoosters();
    }

    /// <summary>
    /// Snaps every widget straight to the stored account values with no animation. Update also
    /// calls it when an animation finishes, so the final frame is exact.
    /// </summary>
    public void Refresh()
    {
        Storage storage = Storage.Instance;

        int icon = storage.PlayerAccount.Icon;
        Sprite playerIconSprite = this.SpriteMapper.GetPlayerIcon(icon);
        this.PlayerIcon.sprite = playerIconSprite;
        this.NameText.text = storage.PlayerAccount.Username;

        int rating = storage.PlayerAccount.Rating;
        this.RatingText.text = string.Empty + rating;

        int league = Storage.Instance.PlayerAccount.League;
        this.RatingBar.fillAmount = GetRatingBarFill(league);
        // Loads the LeagueUp scene at most once per handler, when the league has risen above the
        // Awake value. For example, with league 2 at Awake and 3 now, it loads and clears the
        // flag.
        if (_notShownLeagueUp && league > _leagueAtAwake)
        {
            ChangeScene.LoadScene(ChangeScene.LoadableScene.LeagueUp, true, true);
            _notShownLeagueUp = false;
        }

        int prestige = storage.PlayerAccount.Prestige;

        this.LevelText.text = string.Empty + storage.PlayerAccount.GetLevel();
        this.LevelText.color = this.SpriteMapper.GetPrestigeTextColors(prestige);
        ClanState clanState = storage.PlayerAccount.ClanState;
        if (clanState != null)
        {
            ClanNameText.text = clanState.Name;
        }
        else
        {
            ClanNameText.text = "No Clan";
        }

        XpBar.fillAmount = GetXpBarFill();

        this.Prestige.sprite = this.SpriteMapper.GetPrestigeIcon(prestige);
        int playerLeague = storage.PlayerAccount.League;
        this.SpriteMapper.SetLeagueShieldAndNumeral(playerLeague, this.LeagueIcon, this.LeagueNumeralIcon);
        // MaxLevelFlashPrestige is only ever switched on here and in Update, never off.
        if (Storage.Instance.PlayerAccount.GetLevel() >= Config.Instance.AwardConfig.MaxLevel)
        {
            MaxLevelFlashPrestige.SetActive(true);
        }
    }

    /// <summary>
    /// Returns how far the rating has moved from the current league's threshold toward the next
    /// league's threshold, clamped to [0, 1]. At Arena or above the bar is full. Example: threshold
    /// 1000, next 1500, rating 1200 gives 200 / 500 = 0.4. The int difference is divided by a
    /// float, so this is float division.
    /// </summary>
    private float GetRatingBarFill(int league)
    {
        if (league >= (int) League.Arena)
        {
            return 1f;
        }

        Storage storage = Storage.Instance;
        int ratingForLeague = (int) Config.Instance.AwardConfig.GetRatingForLeague(league);
        int currentRatingDiff = storage.PlayerAccount.Rating - ratingForLeague;
        float ratingDifferenceForNextLeague = Config.Instance.AwardConfig.GetRatingForNextLeague(league) - ratingForLeague;
        float perc = currentRatingDiff / ratingDifferenceForNextLeague;
        perc = Mathf.Clamp(perc, 0f, 1f);
        return perc;
    }

    /// <summary>
    /// Returns xp over the xp needed for this level and prestige, mapped into [0.075, 0.925]. At
    /// max level it returns 1.
    /// </summary>
    private float GetXpBarFill()
    {
        Storage storage = Storage.Instance;
        bool atMaxLevel = storage.PlayerAccount.GetLevel() >= Config.Instance.AwardConfig.MaxLevel;
        if (atMaxLevel)
        {
            return 1f;
        }

        float xpNeededToLevelUp = Config.Instance.AwardConfig.GetXpNeededToLevelUp(storage.PlayerAccount.GetLevel(), storage.PlayerAccount.Prestige);
        float playerXp = storage.PlayerAccount.GetExperience();
        float perc = playerXp / xpNeededToLevelUp;

        // the percentage will be mapped from [0, 1] to [minBarFillPerc, maxBarFillPerc] becasue mesh not symetrical
        float fromMinBarFillPerc = 0.075f;
        float fromMaxBarFillPerc = 0.925f;
        float fromFillRange = fromMaxBarFillPerc - fromMinBarFillPerc;
        // Example: 300 of 600 xp gives perc 0.5, so 0.5 * 0.85 + 0.075 = 0.5; 0 xp gives 0.075.
        float toFill = perc * fromFillRange + fromMinBarFillPerc;
        return toFill;
    }

    /// <summary>
    /// Adds a new CanvasPop component with the given PopTime on every call, so each animated
    /// refresh attaches another one.
    /// </summary>
    private void StartLayer(float time = 3f) {
        _layerCanvas = gameObject.AddComponent<CanvasPop>();
        _layerCanvas.PopTime = time;
    }

    /// <summary>
    /// Each frame while animating, waits for a delayed start and then interpolates. Once
    /// AnimationTime has passed, it stops and calls Refresh.
    /// </summary>
    protected void Update()
    {
        if (_shouldAnimate == true)
        {
            DateTime now = DateTime.UtcNow;
            if (now < _animationStart)
            {
                return;
            }
            double msSinceStart = (DateTime.UtcNow - _animationStart).TotalMilliseconds;
            if (msSinceStart > AnimationTime)
            {
                _shouldAnimate = false;
                Refresh();
            }
            else
            {
                // Fraction of the animation elapsed. For example, 500 ms into 2000 gives 0.25.
                float percDone = (float)(msSinceStart / AnimationTime);

                // The target uses _leagueAtStart, so after a league wrap increments it, the bar
                // aims at the fill for the next league.
                float wantedRatingBarFill = GetRatingBarFill(_leagueAtStart);
                bool positiveGains = Storage.Instance.PlayerAccount.Rating > _ratingStart;
                float lerpRating = LerpBar(_ratingBarFillAtAnimationStart, wantedRatingBarFill, percDone, _ratingRoundTrip, positiveGains);

                // While gaining, a lerped value below the current fill means the bar passed full,
                // which is a league boundary. LeagueUp loads once and _leagueAtStart advances. The
                // assignment below then overwrites the 0 with lerpRating.
                if (lerpRating < RatingBar.fillAmount && positiveGains && _notShownLeagueUp)
                {
                    ChangeScene.LoadScene(ChangeScene.LoadableScene.LeagueUp, true, true);
                    _leagueAtStart++;
                    _notShownLeagueUp = false;
                    RatingBar.fillAmount = 0;
                }

                // The rating text counts linearly from _ratingStart to the stored rating,
                // truncated by the int cast. For example, 1000 to 1100 at 0.25 shows 1025.
                int actualRating = _ratingStart + (int) ((Storage.Instance.PlayerAccount.Rating - _ratingStart) * percDone);
                RatingText.text = actualRating.ToString();
                RatingBar.fillAmount = lerpRating;

                float wantedXpBarFill = GetXpBarFill();
                float lerpxp = LerpBar(_xpBarAtAnimationStart, wantedXpBarFill, (float)(msSinceStart / AnimationTime), _lvlRoundTrip, true);
                // A drop below the current fill means the xp bar wrapped, so the level shows the
                // start level plus one. int.Parse needs the captured level text to be numeric.
                // LevelUp loads once per animation.
                if (lerpxp < XpBar.fillAmount)
                {
                    LevelText.text = string.Empty + (int.Parse(_lvlTextStart) + 1);

                    if (_notShownLevelUp)
                    {
                        ChangeScene.LoadScene(ChangeScene.LoadableScene.LevelUp, true, true);
                        if (Storage.Instance.PlayerAccount.GetLevel() >= Config.Instance.AwardConfig.MaxLevel)
                        {
                            MaxLevelFlashPrestige.SetActive(true);
                        }

                        _notShownLevelUp = false;
                    }
                }
                XpBar.fillAmount = lerpxp;
            }
        }
    }

    /// <summary>
    /// Interpolates a fill from a to b. For gains where b &lt; a, or when a wrap is forced, it
    /// travels forward through full over 1 + b - a and wraps at 1. Example: a 0.8, b 0.3 gives
    /// distance 0.5, and at percDone 0.6 the fill is 1.1 - 1 = 0.1. Since a + distance never
    /// exceeds 1 + b, one subtraction is enough. Losses are always a straight line.
    /// </summary>
    private float LerpBar(float a, float b, float percDone, bool oneTripAround, bool positiveGains)
    {
        if (positiveGains)
        {
            // if we went from ~100% to ~5%, we have rounded the scope
            if (b < a || oneTripAround)
            {
                float distToTripAround = 1 + b - a;
                float roundTripFill = a + percDone * distToTripAround;
                if (roundTripFill >= 1)
                {
                    roundTripFill -= 1;
                }
                return roundTripFill;
            }
            float dist = b - a;
            return a + dist * percDone;
        }
        // we already know we are going lower, i.e. using negative exp
        float negDist = b - a;
        return a + negDist * percDone;
    }

    /// <summary>
    /// Starts the animation now, using the bars' current fills as the origin, so the values left by
    /// the last Refresh are where movement begins. The player icon updates immediately rather than
    /// animating.
    /// </summary>
    public void RefreshWithAnimation()
    {
        _animationStart = DateTime.UtcNow;

        int icon = Storage.Instance.PlayerAccount.Icon;
        Sprite playerIconSprite = SpriteMapper.GetPlayerIcon(icon);
        PlayerIcon.sprite = playerIconSprite;

        _shouldAnimate = true;
        _ratingBarFillAtAnimationStart = RatingBar.fillAmount;
        _xpBarAtAnimationStart = XpBar.fillAmount;
        // The start level comes from the displayed text, so the int.Parse on the next lines needs
        // numeric text.
        _lvlTextStart = GetLevelStart();
        // The rating counts from the value recorded at Awake, not from what is currently
        // displayed.
        _ratingStart = _ratingAwake;
        _lvlRoundTrip = Storage.Instance.PlayerAccount.GetLevel() > int.Parse(_lvlTextStart);
        _ratingRoundTrip = false;
        _notShownLevelUp = true;
        _leagueAtStart = Storage.Instance.PlayerAccount.League;

        StartLayer(3f);
    }

    /// <summary>
    /// Falls back to the stored level when the level text is empty, so parsing always has a value
    /// to work on.
    /// </summary>
    private String GetLevelStart()
    {
        String level = this.LevelText.text;

        if (String.IsNullOrEmpty(level))
        {
            return string.Empty + Storage.Instance.PlayerAccount.GetLevel();
        }
        return level;
    }

    /// <summary>
    /// Same as the parameterless overload, except that the start is pushed delayInSeconds into the
    /// future and the CanvasPop uses the delay as its PopTime.
    /// </summary>
    public void RefreshWithAnimation(float delayInSeconds)
    {
        _animationStart = DateTime.UtcNow.AddSeconds(delayInSeconds);

        int icon = Storage.Instance.PlayerAccount.Icon;
        Sprite playerIconSprite = this.SpriteMapper.GetPlayerIcon(icon);
        PlayerIcon.sprite = playerIconSprite;

        _shouldAnimate = true;
        _ratingBarFillAtAnimationStart = RatingBar.fillAmount;
        _xpBarAtAnimationStart = XpBar.fillAmount;
        _lvlTextStart = GetLevelStart();
        _ratingStart = _ratingAwake;
        _lvlRoundTrip = Storage.Instance.PlayerAccount.GetLevel() > int.Parse(_lvlTextStart);
        _ratingRoundTrip = false;
        _notShownLevelUp = true;
        _leagueAtStart = Storage.Instance.PlayerAccount.League;

        StartLayer(delayInSeconds);
    }

    /// <summary>
    /// Only the most recently created bubble is faded, not every open one.
    /// </summary>
    public void HideAllInfoBubbles()
    {
        TextBubbleFactory.FadeOutLastTextBubbleCreated();
    }

    /// <summary>
    /// The icon stays hidden unless double-coin time is positive, in which case it shows the
    /// formatted remaining time.
    /// </summary>
    private void SetUpDoubleCoinInfo()
	{
		this._dobuleCoinInfo.SetActive(false);

		if(Storage.Instance.PlayerAccount.DoubleCoinTimeLeft > 0)
		{
			this._dobuleCoinInfo.SetActive(true);
			this._dobuleCoinInfo.GetComponentInChildren<Text>().text = this.TimerFormatter(Storage.Instance.PlayerAccount.DoubleCoinTimeLeft);
		}
	}

	public void ToggleDoubleCoinInfoBubble()
	{
        ToggleInfoBubble(_dobuleCoinInfo, "You get double coins for a limited time. Go game!");
	}

    /// <summary>
    /// The icon is active only while BonusXpTimeLeft is positive; both the video-ready branch and
    /// the final branch leave it hidden.
    /// </summary>
    private void SetUpBonusXpInfo()
    {
		if(Storage.Instance.PlayerAccount.BonusXpTimeLeft > 0)
		{
			this._bonusXpInfo.SetActive(true);
			this._bonusXpInfo.GetComponentInChildren<Text>().text = this.TimerFormatter(Storage.Instance.PlayerAccount.BonusXpTimeLeft);
		}
		else if (AdInterface.Instance.IsVideoReady() && Storage.Instance.PlayerAccount.GetLevel() > 4)
		{
			this._bonusXpInfo.SetActive(false);
        }
		else
		{
			this._bonusXpInfo.SetActive(false);
		}
    }

	public void ToggleBonusXpInfoBubble()
	{
		ToggleInfoBubble(_bonusXpInfo, "Video boost: 2x xp. Go play!");
	}

    private void SetUpClanXpBoostSelfInfo() {
        _clanSelfXpInfo.SetActive(false);

        if (Storage.Instance.PlayerAccount.ClanSelfXpBoostTimeLeft > 0)
        {
            _clanSelfXpInfo.SetActive(true);
            _clanSelfXpInfo.GetComponentInChildren<Text>().text = TimerFormatter(Storage.Instance.PlayerAccount.ClanSelfXpBoostTimeLeft);
        }
    }

    public void ToggleClanXpBoostSelfBubble() {
        ToggleInfoBubble(_clanSelfXpInfo, "Clan supporter: 1.5x xp!");
    }

    private void SetUpXpPotionSelfInfo() {
        _xpPotionInfo.SetActive(false);

        if (Storage.Instance.PlayerAccount.XpPotionBoostTimeLeft > 0)
        {
            _xpPotionInfo.SetActive(true);
            _xpPotionInfo.GetComponentInChildren<Text>().text = TimerFormatter(Storage.Instance.PlayerAccount.XpPotionBoostTimeLeft);
        }
    }

    public void ToggleXpPotionSelfBubble() {
        ToggleInfoBubble(_xpPotionInfo, "Xp potion: 1.5x xp!");
    }

    public void ToggleClanXpBoostOtherBubble() {
        ToggleInfoBubble(_clanOtherXpInfo, "2% Bonus xp for each clan supporter!");
    }

    /// <summary>
    /// Shows "x" plus the number of supporters among the clan members, for example "x3". It stays
    /// hidden when the player has no clan, the member list is null or empty, or no member is a
    /// supporter.
    /// </summary>
    private void SetUpClanXpBoostOtherInfo() {
        _clanOtherXpInfo.SetActive(false);

        if (Storage.Instance.PlayerAccount.IsInClan()) {
            List<Friend> members = Storage.Instance.PlayerAccount.GetClanMembers();
            int count = 0;
            if (members != null && members.Count > 0) {
                count += members.Count((t) => t.IsSupporter());
                if (count > 0) {
                    _clanOtherXpInfo.SetActive(true);
                    _clanOtherXpInfo.GetComponentInChildren<Text>().text = "x" + count;
                }
            } 
        }
    }

	/// <summary>
	/// Rounds the time to minutes and shows up to 120 as "N MIN". Above that it rounds minutes to
	/// hours and shows up to 24 as "N H", otherwise days. Example: 200000 s gives 3333 min, then 56
	/// h, then "2 DAYS"; 0 s gives "0 MIN".
	/// </summary>
	private string TimerFormatter(int secondsLeft)
	{
		int minutesLeft = Mathf.RoundToInt (secondsLeft / 60f);
        if (minutesLeft <= 120) {
            return minutesLeft + " MIN";
        }

		int hoursLeft = Mathf.RoundToInt (minutesLeft / 60f);
	    if (hoursLeft <= 24)
	    {
	        return hoursLeft + " H";
	    }

		int daysLeft = Mathf.RoundToInt (hoursLeft / 24f);
	    return daysLeft + " DAYS";
	}

	public void ToggleCoinInfoBubble()
	{
		// The currency element is the bubble's parent, so nothing appears if that element is
		// inactive.
		ToggleInfoBubble(PlayerAccount.GetCurrencyElement(Product.ECurrency.COINS, false), "<color=\"orange\">COINS</color> ARE USED TO BUY ARENA ENTRY, ANIMALS AND CLOTHING. THEY ARE GAINED FROM QUESTS, CHESTS AND OTHER SOURCES.");
	}

	public void ToggleGemInfoBubble()
	{
		ToggleInfoBubble(PlayerAccount.GetCurrencyElement(Product.ECurrency.GEMS, false), "<color=\"green\">GEMS</color> CAN BE USED TO BUY SKINS, GIFTS AND OTHER SPECIAL ITEMS. THEY CAN ALSO BE CONVERTED TO COINS.");
	}

    /// <summary>
    /// Toggles the rating text between the plain rating and "rating/needed", using the "/" as the
    /// marker for the current mode. At Arena or above only the plain form is possible.
    /// </summary>
    public void ToggleRatingInfoBubble() {
        if (RatingText.text.Contains("/"))
        {
            RatingText.text = string.Empty + Storage.Instance.PlayerAccount.Rating;
        }
        else if (Storage.Instance.PlayerAccount.League < (int) League.Arena) {
            int ratingNeeded = (int) Config.Instance.AwardConfig.GetRatingForNextLeague(Storage.Instance.PlayerAccount.League);
        	RatingText.text = string.Empty + Storage.Instance.PlayerAccount.Rating + "/" + LargeNumberFormatter.FormatLargeNumber(ratingNeeded);
        }
    }

    public void ToggleLeagueInfoBubble() {
        ToggleInfoBubble(LeagueIcon.gameObject, LeagueModel.GetLeagueName((League) Storage.Instance.PlayerAccount.League) + ": " + StringUtils.FloatStringWith1Decimal(Config.Instance.AwardConfig.GetXpBonusFactor(Storage.Instance.PlayerAccount.League)) + "x xp!");
    }

    /// <summary>
    /// Does nothing for an inactive parent. It looks for a direct child named "Bubble" and fades it
    /// out if one is found; otherwise it creates a bubble with uppercased text and gives it that
    /// name, so the name is what makes the toggle work.
    /// </summary>
    public static void ToggleInfoBubble(GameObject parent, string text) {
        if (!parent.activeSelf)
        {
            return;
        }

        Transform res = parent.transform.Find("Bubble");
        if (res) {
            res.GetComponent<TextBubble>().FadeOut();
        }
        else
        {
            TextBubbleFactory.CreateTextBubble(parent.transform, text.ToUpper()).name = "Bubble";
        }
    }

	/// <summary>
	/// Orders boosters by ascending remaining time.
	/// </summary>
	private static int CompareFunction(KeyValuePair<GameObject, int> a, KeyValuePair<GameObject, int> b)
	{
		return a.Value.CompareTo(b.Value);
	}
		
	/// <summary>
	/// Only icons that are active and have positive time take part in sorting; others keep their
	/// place.
	/// </summary>
	private void AddToListIfActive(List<KeyValuePair<GameObject, int>> list, GameObject timerIconObject, int value)
	{
		if(timerIconObject.activeSelf && value > 0)
		{
			list.Add(new KeyValuePair<GameObject, int>(timerIconObject, value));
		}
	}
	
	/// <summary>
	/// Sorts the active boosters by remaining time and sets each icon's sibling index to its
	/// position in the sorted list, so shorter timers come first. The clan-other icon is ranked by
	/// ClanOtherXpBoostTimeLeft, not by its supporter count.
	/// </summary>
	public void SortXpBoostersOnTime()
	{
		List<KeyValuePair<GameObject, int>> boosts = new List<KeyValuePair<GameObject, int>>();
		
		this.AddToListIfActive(boosts, this._bonusXpInfo, Storage.Instance.PlayerAccount.BonusXpTimeLeft);
		this.AddToListIfActive(boosts, this._dobuleCoinInfo, Storage.Instance.PlayerAccount.DoubleCoinTimeLeft);
		this.AddToListIfActive(boosts, this._clanSelfXpInfo, Storage.Instance.PlayerAccount.ClanSelfXpBoostTimeLeft);
		this.AddToListIfActive(boosts, this._clanOtherXpInfo, Storage.Instance.PlayerAccount.ClanOtherXpBoostTimeLeft);
		this.AddToListIfActive(boosts, this._xpPotionInfo, Storage.Instance.PlayerAccount.XpPotionBoostTimeLeft);
		
		boosts.Sort(CompareFunction);
		
		for(int i = boosts.Count - 1; i >= 0; i--)
		{
			boosts[i].Key.transform.SetSiblingIndex(i);
		}
	}
	
	/// <summary>
	/// SortXpBoostersOnTime only includes icons that are active at that moment, so the four set-ups
	/// before it decide what gets sorted. The xp potion icon is set up afterwards, so the sort sees
	/// its previous active state.
	/// </summary>
	public void SetUpAndSortXpBoosters()
	{
		this.SetUpDoubleCoinInfo();
		this.SetUpBonusXpInfo();
	    SetUpClanXpBoostSelfInfo();
	    SetUpClanXpBoostOtherInfo();
		this.SortXpBoostersOnTime();
		this.SetUpXpPotionSelfInfo();
	}

	/// <summary>
	/// World position of the level text, used as the point that experience effects move toward.
	/// </summary>
	public Vector3 GetExperienceTargetPosition() {
		return LevelText.transform.position;
	}
}
}
