/*
 * Slides a UI element off screen and back depending on which page the scene's scroll view shows.
 * Each frame UpdateHide moves _perc toward 1 (hidden) or 0 (shown) at a randomised speed, and
 * UpdateMove places the element at its start position plus Move × _perc. ShouldHide makes the
 * choice: a forced timer set through TriggerSpecial wins, then unread chat, then a match of the
 * rounded scroll against HideScroll. Every instance joins a static list in Awake and leaves it in
 * OnDestroy, which lets TriggerSpecial reach elements by id.
 */
using System.Collections.Generic;
using System.Linq;
using com.syvefen.core.log;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.globals;
using com.syvefen.fra.scenes;
using UnityEngine;

namespace com.syvefen.fra.ui
{
    public class ScrollElement : MonoBehaviour
    {
        public enum ESpecialTrigger
        {
            NONE,
            PLAYERINFO,
            COINS,
            GEMS,
            SKULLS,
            MAIL,
            FRIENDS,
            CONTROLS,
            UPBUTTONS,
            EXPORTER,
            ONBOARDINGUP,
            ONBOARDINGDOWN,
            ONBOARDINGPU,
            BUYBUTTON,
            POSTGAMEMUL,
            ITEMNAME,
            NOTIFICATION,
            DAILYLOGIN,
            FINDINGGAME,
            INFOBUTTON
        }

        public bool ShowIfUnreadMessages = false;
        public Vector3 Move = Vector3.zero;
        /// <summary>
        /// Page values on which the element hides, compared with the scroll after rounding both to
        /// int.
        /// </summary>
        public List<float> HideScroll = new List<float>();
        /// <summary>
        /// Base rate per second at which _perc changes; SpeedVariation spreads it evenly around
        /// that base.
        /// </summary>
        public float Speed = 1.5f;
        public float SpeedVariation = 0.5f;

        /// <summary>
        /// 0 is the original position and 1 is fully moved by Move; it starts at 1, so an element
        /// that ApplyAbsoluteStart does not snap slides in from hidden.
        /// </summary>
        float _perc = 1f;
        float _speed = 0f;

        /// <summary>
        /// Positive means seconds of forced showing left, negative means seconds of forced hiding
        /// left, and 0 means no override.
        /// </summary>
        float _forcedShowTimer = 0f;

        Vector3 _original = Vector3.zero;
        bool _originalSet = false;
        bool _absoluteStart = true;

        public Vector3 CoinJuiceAnimationOffset = Vector3.zero;
        private RectTransform _rectTransform;

        public RectTransform OverrideRectTransform = null;

        public ESpecialTrigger SpecialTriggerID = ESpecialTrigger.NONE;

        static List<ScrollElement> Elements = new List<ScrollElement>();

        /// <summary>
        /// Invoked when a hide begins from the fully shown position.
        /// </summary>
        public System.Action OnStartedHide;

        /// <summary>
        /// Forces elements with the given id to show for a positive time, or to hide for a negative
        /// one, in seconds; 0 ends a forced state.
        /// </summary>
        public static void TriggerSpecial(ESpecialTrigger type, float time = 0f)
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                if (Elements[i] != null)
                {
                    if (Elements[i].SpecialTriggerID == type)
                    {
                        Elements[i].ForcedTrigger(time);
                    }
                }
            }
        }

        public void ForcedTrigger(float time)
        {
            _forcedShowTimer = time;
        }

        public void Awake()
        {
            Elements.Add(this);

            _rectTransform = GetComponent<RectTransform>();

            // When assigned, OverrideRectTransform is the transform that moves instead of this
            // object's own.
            if (OverrideRectTransform)
            {
                _rectTransform = OverrideRectTransform;
            }

            _speed = GetNewSpeed();
        }

        bool _absoluteStartControls = false;
        bool _absoluteStartInGame = false;

        private bool InGame()
        {
            return GameController.Players.Count > 0 && GameController.Players[0] != null;
        }

        void OnDestroy()
        {
            Elements.Remove(this);
        }

        /// <summary>
        /// Speed + random × variation − variation/2, made positive: with 1.5 and 0.5 it lies
        /// between 1.25 and 1.75, so a full slide takes about 0.57 to 0.8 s.
        /// </summary>
        float GetNewSpeed()
        {
            float speed = Mathf.Abs(Speed + Random.Range(0f, 1f) * SpeedVariation - (SpeedVariation / 2f));
            return speed;
        }

        public void Start()
        {
            // The hide state is snapped before the start position is recorded, and _originalSet
            // lets UpdateMove run only after both.
            ApplyAbsoluteStart();
            _original = _rectTransform.anchoredPosition;
            _originalSet = true;
        }

        /// <summary>
        /// Snaps _perc to the current hide state so the element doesn't animate when the scene
        /// starts; CONTROLS elements and elements in a running game skip the snap unless their flag
        /// is set.
        /// </summary>
        private void ApplyAbsoluteStart()
        {
            if (SpecialTriggerID == ScrollElement.ESpecialTrigger.CONTROLS)
            {
                if (!_absoluteStartControls)
                {
                    return;
                }
            }
            if (_absoluteStart)
            {
                if (_absoluteStartInGame || !InGame())
                {
                    _perc = ShouldHide(SceneController.Instance.GetScrollRectScroll()) ? 1f : 0f;
                }
            }
        }

        public void Update()
        {
            UpdateHide();

            UpdateMove();
        }

        private void UpdateMove()
        {
            // Until Start has recorded the original position, moving is skipped.
            if (!_originalSet)
            {
                return;
            }
            Vector3 newLocalPos = _rectTransform.anchoredPosition;
            newLocalPos = _original + (Move * _perc);
            _rectTransform.anchoredPosition = newLocalPos;
        }

        /// <summary>
        /// World point at -Move × _perc plus CoinJuiceAnimationOffset in the element's local space,
        /// so the current slide amount is taken back out.
        /// </summary>
        public Vector3 TargetPosition()
        {
            return _rectTransform.TransformPoint(-Move * _perc + CoinJuiceAnimationOffset);
        }

        /// <summary>
        /// Each call also moves a forced timer one frame's deltaTime toward 0, so the override
        /// lasts as long as the calls that consume it.
        /// </summary>
        bool ShouldHide(float targetScroll)
        {
            if (_forcedShowTimer > 0f)
            {
                _forcedShowTimer = Mathf.Clamp(_forcedShowTimer -= Time.deltaTime, 0f, _forcedShowTimer);
                return false;
            }
            else if (_forcedShowTimer < 0f)
            {
                _forcedShowTimer = Mathf.Clamp(_forcedShowTimer += Time.deltaTime, _forcedShowTimer, 0f);
                return true;
            }

            if (ShowIfUnreadMessages && Chat.UnreadMessages)
            {
                return false;
            }

            for (int i = 0; i < HideScroll.Count; i++)
            {
                // Rounding means a scroll of 2.4 matches an entry of 2, so the element hides
                // through most of the way around that page.
                if (Mathf.RoundToInt(HideScroll[i]) == Mathf.RoundToInt(targetScroll))
                {
                    return true;
                }
            }

            return false;
        }

        void UpdateHide()
        {
            //Lerp _perc up or down from 0 to 1 and back
            if (ShouldHide(SceneController.Instance.GetScrollRectScroll()))
            {
                if (_perc < 1f)
                {
                    // Fires once per hide, on the frame the element leaves the shown position.
                    if (_perc <= 0f && OnStartedHide != null)
                    {
                        OnStartedHide();
                    }
                    _perc += Time.deltaTime * _speed;
                    if (_perc >= 1f)
                    {
                        // A new random speed for the next slide, and a clamp to the exact end.
                        _speed = GetNewSpeed();
                        _perc = 1f;
                    }
                }
            }
            else
            {
                if (_perc > 0f)
                {
                    _perc -= Time.deltaTime * _speed;

                    if (_perc <= 0f)
                    {
                        _speed = GetNewSpeed();
                        _perc = 0f;
                    }
                }
            }
        }

        void OnDrawGizmos()
        {
        }
    }
}
