/*
 * Shows a clan emblem built from six indices: banner colour, emblem background colour, base sprite
 * and colour, and icon sprite and colour. These index the BannerColors, SpriteColors,
 * ClanBaseSprites and ClanIconSprites arrays. The SetEmblem overloads and the Next* methods change
 * the indices and then call RefreshEmblem, which writes the looked-up colours and sprites onto the
 * Image fields. All colour indices except the banner one share the SpriteColors palette.
 * Separately, StartMoveIn and Update slide the emblem from StartPos to TargetPos along MoveInCurve
 * over 0.75 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.ui
{
	public class ClanEmblem : MonoBehaviour {


		/// <summary>
		/// Local positions for the vertical slide: the emblem starts 125 units up and settles 7
		/// units up.
		/// </summary>
		static readonly Vector3 StartPos = new Vector3(0.0f, 125.0f, 0.0f);
		static readonly Vector3 TargetPos = new Vector3(0.0f, 7.0f, 0.0f);

		/// <summary>
		/// Length of the slide in seconds; Update normalises the remaining time against it.
		/// </summary>
		private const float TimeToMoveIn = 0.75f;

		public Color[] BannerColors;
		public Color[] SpriteColors;
		public Sprite[] ClanBaseSprites;
		public Sprite[] ClanIconSprites;

		public Image Banner;
		public Image BackgroundEmblem;
		public Image Base;
		public Image Icon;
        public Text ClanName;
	    public Image ExperienceBar;
        public Image LevelBackground;
        public Text LevelLabel;
        public bool HideName = false;

        /// <summary>
        /// Callers must keep each index within its array, because RefreshEmblem looks them up
        /// without bounds checks.
        /// </summary>
        int _currentBannerColorIndex = 0;
        int _currentEmblemBackgroundColorIndex = 0;
        int _currentBaseSpriteIndex = 0;
        int _currentBaseColorIndex = 0;
        int _currentIconSpriteIndex = 0;
        int _currentIconColorIndex = 0;

        public bool MoveInVertically = false;
	    /// <summary>
	    /// Set by StartMoveIn and cleared by Update when the slide ends.
	    /// </summary>
	    public bool MoveInStarted = false;
	    public AnimationCurve MoveInCurve;
	    private float _moveInTime = 0;

	    // Use this for initialization
        internal void Awake()
        {
            // Draws the zero indices before any SetEmblem call. The name shows unless HideName is
            // set, and the level and experience displays start hidden.
            RefreshEmblem();
            if (this.ClanName != null)
                this.ClanName.enabled = !this.HideName;

            if (this.ExperienceBar != null)
                this.ExperienceBar.enabled = false;

            if (this.LevelBackground != null)
                this.LevelBackground.gameObject.SetActive(false);
        }

		public Color GetBannerColor()
		{
			return BannerColors [_currentBannerColorIndex];
		}

		public Sprite GetBaseSprite()
		{
			return ClanBaseSprites [_currentBaseSpriteIndex];
		}

        public void SetEmblem(List<int> clanBadge)
        {
            // The list is read by position as banner, background emblem colour, base colour, icon
            // colour, base sprite and icon sprite. This order differs from the six-int overload's
            // parameters. Null or shorter lists leave the emblem unchanged, and extra entries are
            // ignored.
            if (clanBadge == null || clanBadge.Count < 6) {
                return;
            }

            this._currentBannerColorIndex = clanBadge[0];
            this._currentEmblemBackgroundColorIndex = clanBadge[1];
            this._currentBaseColorIndex = clanBadge[2];
            this._currentIconColorIndex = clanBadge[3];
            this._currentBaseSpriteIndex = clanBadge[4];
            this._currentIconSpriteIndex = clanBadge[5];

            RefreshEmblem();
        }

		public Color GetBaseColor()
		{
			return SpriteColors [_currentBaseColorIndex];
		}

		public Sprite GetIconSprite()
		{
			return ClanIconSprites [_currentIconSpriteIndex];
		}

		public Color GetIconColor()
		{
			return SpriteColors [_currentIconColorIndex];
		}

		public Color GetEmblemBackgroundColor()
		{
			return SpriteColors [_currentEmblemBackgroundColorIndex];
		}

		public int GetBannerColorIndex()
		{
			return _currentBannerColorIndex;
		}

		public int GetEmblemBackgroundColorIndex()
		{
			return _currentEmblemBackgroundColorIndex;
		}

		public int GetBaseSpriteIndex()
		{
			return _currentBaseSpriteIndex;
		}

		public int GetBaseColorIndex()
		{
			return _currentBaseColorIndex;
		}

		public int GetIconSpriteIndex()
		{
			return _currentIconSpriteIndex;
		}

		public int GetIconColorIndex()
		{
			return _currentIconColorIndex;
		}

		private void RefreshEmblem()
		{
			// With an empty BannerColors the refresh is skipped. No other array is checked before
			// indexing.
			if (BannerColors.Length <= 0)
				return;

			Color bannerColor = GetBannerColor ();
			Color emblemBackgroundColor = GetEmblemBackgroundColor ();
			Sprite baseSprite = GetBaseSprite ();
			Color baseSpriteColor = GetBaseColor ();
			Sprite iconSprite = GetIconSprite ();
			Color iconSpriteColor = GetIconColor ();

			// Banner is optional; BackgroundEmblem, Base and Icon must be assigned.
			if (Banner != null)
				Banner.color = bannerColor;

			BackgroundEmblem.color = emblemBackgroundColor;
			Base.sprite = baseSprite;
            Base.color = baseSpriteColor;
			Icon.sprite = iconSprite;
            Icon.color = iconSpriteColor;
		}

        public void SetEmblem(int bannerColorIndex, int backgroundEmblemColorIndex, int baseSpriteIndex, int baseColorIndex, int iconSpriteIndex, int iconColorIndex)
		{
			_currentBannerColorIndex = bannerColorIndex;
			_currentEmblemBackgroundColorIndex = backgroundEmblemColorIndex;
			_currentBaseSpriteIndex = baseSpriteIndex;
			_currentBaseColorIndex = baseColorIndex;
			_currentIconSpriteIndex = iconSpriteIndex;
			_currentIconColorIndex = iconColorIndex;
			RefreshEmblem ();
        }

        public void SetEmblem(com.syvefen.fra.model.Emblem emblem)
        {
            if (emblem == null) {
                return;
            }

            this._currentBannerColorIndex = emblem.BackgroundColor;
            this._currentEmblemBackgroundColorIndex = emblem.BackgroundEmblemColor; 
            this._currentBaseSpriteIndex = emblem.ShapeSymbol;
            this._currentBaseColorIndex = emblem.ShapeColor;
            this._currentIconSpriteIndex = emblem.IconSymbol;
            this._currentIconColorIndex = emblem.IconColor;

            RefreshEmblem ();
        }

        public void SetDefaultValues()
        {
            // Indices in this overload's order: banner 9, background 0, base sprite 6, base colour
            // 11, icon sprite 9, icon colour 10.
            this.SetEmblem(9, 0, 6, 11, 9, 10);
        }

        public void SetClanName(string clanName)         
        {
            // Shows the name even if HideName hid it at Awake.
            this.ClanName.enabled = true;
            this.ClanName.text = clanName;
        }

		public void SetEmblem( ClanEmblem otherEmblem )
		{
			// Takes only the arrays this emblem lacks, so an emblem without its own palettes can
			// mirror another. The indices are then copied as they are.
			if (BannerColors.Length <= 0)
				BannerColors = otherEmblem.BannerColors;

			if (SpriteColors.Length <= 0)
				SpriteColors = otherEmblem.SpriteColors;

			if (ClanBaseSprites.Length <= 0)
				ClanBaseSprites = otherEmblem.ClanBaseSprites;

			if (ClanIconSprites.Length <= 0)
				ClanIconSprites = otherEmblem.ClanIconSprites;
			
			_currentBannerColorIndex = otherEmblem._currentBannerColorIndex;
			_currentEmblemBackgroundColorIndex = otherEmblem._currentEmblemBackgroundColorIndex;
			_currentBaseSpriteIndex = otherEmblem._currentBaseSpriteIndex;
			_currentBaseColorIndex = otherEmblem._currentBaseColorIndex;
			_currentIconSpriteIndex = otherEmblem._currentIconSpriteIndex;
			_currentIconColorIndex = otherEmblem._currentIconColorIndex;

			// Only this emblem's ClanName is checked; otherEmblem must have a ClanName.
			if( ClanName != null )
				SetClanName( otherEmblem.ClanName.text );

			RefreshEmblem ();
		}

		public void NextBannerColor(int delta)
		{

			// The delta is clamped to one step either way, so NextBannerColor(5) moves by +1.
			// HandleOverflow then wraps the ends.
			_currentBannerColorIndex += Mathf.Clamp( delta, -1, 1 );
			_currentBannerColorIndex = HandleOverflow (_currentBannerColorIndex, BannerColors.Length);
			RefreshEmblem ();
		}

		public void NextBackgroundEmblemColor(int delta)
		{
			_currentEmblemBackgroundColorIndex += Mathf.Clamp( delta, -1, 1 );
			_currentEmblemBackgroundColorIndex = HandleOverflow (_currentEmblemBackgroundColorIndex, SpriteColors.Length);
			RefreshEmblem ();
		}
		public void NextBaseSprite(int delta)
		{
			_currentBaseSpriteIndex += Mathf.Clamp( delta, -1, 1 );
			_currentBaseSpriteIndex = HandleOverflow (_currentBaseSpriteIndex, ClanBaseSprites.Length);
			RefreshEmblem ();
		}
		public void NextBaseColor(int delta)
		{
			_currentBaseColorIndex += Mathf.Clamp( delta, -1, 1 );
			_currentBaseColorIndex = HandleOverflow (_currentBaseColorIndex, SpriteColors.Length);
			RefreshEmblem ();
		}
		public void NextIconSprite(int delta)
		{
			_currentIconSpriteIndex += Mathf.Clamp( delta, -1, 1 );
			_currentIconSpriteIndex = HandleOverflow (_currentIconSpriteIndex, ClanIconSprites.Length);
			RefreshEmblem ();
		}
		public void NextIconColor(int delta)
		{
			_currentIconColorIndex += Mathf.Clamp( delta, -1, 1 );
			_currentIconColorIndex = HandleOverflow (_currentIconColorIndex, SpriteColors.Length);
			RefreshEmblem ();
		}

		/// <summary>
		/// Wraps an out-of-range index: below zero becomes arrayLength - 1, and above the end
		/// becomes 0. With length 4, -3 gives 3 and 9 gives 0.
		/// </summary>
		private int HandleOverflow( int newValue, int arrayLength )
		{
			if (newValue < 0) {
				newValue = arrayLength - 1;
			} else if (newValue > arrayLength - 1) {
				newValue = 0;
			}

			return newValue;
		}

	    public void SetClanLevel(int level)
	    {
	        // Reveals the level badge that Awake hid; both LevelLabel and LevelBackground must be
	        // assigned.
	        this.LevelLabel.text = level.ToString();
	        this.LevelBackground.gameObject.SetActive(true);
	    }

		public void Update()
		{
			if (this.MoveInStarted) {
				_moveInTime -= Time.deltaTime;
				if (_moveInTime > 0.0f) {
					
					// Example: with 0.3 seconds left, elapsedPercent = 1 - 0.3 / 0.75 = 0.6, and
					// the position blends StartPos and TargetPos by the curve's value at 0.6.
					float elapsedPercent = 1.0f - _moveInTime / TimeToMoveIn;

					float curveValue = this.MoveInCurve.Evaluate (elapsedPercent);

					transform.localPosition = ClanEmblem.StartPos * (1.0f - curveValue) + ClanEmblem.TargetPos * curveValue;
				} else {
					// The last frame skips the curve and snaps to TargetPos, so the slide always
					// ends exactly there.
					this.MoveInStarted = false;
					transform.localPosition = ClanEmblem.TargetPos;
				}
			}
		}

		public void StartMoveIn()
		{
			// Does nothing unless MoveInVertically is set. Otherwise it restarts the slide from
			// StartPos, even mid-slide.
			if (this.MoveInVertically) {
				this.MoveInStarted = true;
				this._moveInTime = ClanEmblem.TimeToMoveIn;
				transform.localPosition = ClanEmblem.StartPos;
			}
		}
    }
}
