/*
 * Drives a light made of an on Image and an off Image, switching them each frame according to a
 * state derived from a SpinningWheel spin state. Idle lights step through MainColors once per
 * second, offset by TriggerValue. Spinning lights light up when the static GlobalValue or
 * GlobalValueSecondary angle comes near their TriggerValue. Error states blink red, and reward
 * shows random RewardColours. The statics are shared by every instance, so one writer drives all
 * lights at once.
 */
using System;
using System.Collections.Generic;
using com.syvefen.fra.scenes;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace com.syvefen.fra.ui
{
    public class CarnivalLight : MonoBehaviour
    {
        public enum ELightState
        {
            NONE,
            TIME,
            VALUES_360,
            ERROR,
            REWARD
        }

        /// <summary>
        /// Degrees added as half-window before the modulo checks in UpdateValue360State. It is also
        /// the hit threshold there.
        /// </summary>
        private float _triggerValueRange = 20.0f;
        public Image OnSprite;
        public Image OffSprite;

        /// <summary>
        /// Starts in TIME, so lights cycle MainColors before any spin state is set.
        /// </summary>
        private ELightState State = ELightState.TIME;

        public List<Color> MainColors = new List<Color>();
        public List<Color> SpinningColours = new List<Color>();
        public List<Color> RewardColours = new List<Color>();

        public float TriggerValue { get; set; }
        public static float GlobalValue { get; set; }
        public static float GlobalValueSecondary { get; set; }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            UpdateColours();
        }

        private void UpdateColours()
        {
            switch (State)
            {
                case ELightState.NONE:
                    UpdateOffState();
                    break;
                case ELightState.TIME:
                    UpdateTimeState();
                    break;
                case ELightState.VALUES_360:
                    UpdateValue360State();
                    break;
                case ELightState.REWARD:
                    UpdateRewardState();
                    break;
                default:
                    UpdateErrorState();
                    break;
            }
        }

        private void UpdateRewardState()
        {
            OnSprite.enabled = true;
            OffSprite.enabled = false;
            // A new colour is drawn every frame while in this state.
            OnSprite.color = RewardColours[Random.Range(0, RewardColours.Count - 1)];
        }

        private void UpdateOffState()
        {
            OffSprite.enabled = true;
            OnSprite.enabled = false;
        }

        private void UpdateTimeState()
        {
            int offset = (int)TriggerValue;

            // Example: TriggerValue 3 and Time.time 7.6 with four MainColors give (7 + 3) % 4 = 2.
            // Lights with consecutive TriggerValues therefore show consecutive colours.
            int colorIndex = ((int)Time.time + offset) % this.MainColors.Count;

            this.OnSprite.color = this.MainColors[colorIndex];
            this.OnSprite.enabled = true;
            this.OffSprite.enabled = false;
        }

        private void UpdateErrorState()
        {
            // Alternates every half second: Time.time 0.4 gives 0, which shows the off image; 0.6
            // gives 1, which shows the on image in red.
            bool showRed = ((int)(Time.time * 2f)) % 2 == 0;
            this.OffSprite.enabled = showRed;
            this.OnSprite.enabled = !showRed;
            this.OnSprite.color = Color.red;
        }

        private void UpdateValue360State()
        {
            float targetDegree = GlobalValue;
            float triggerValue = TriggerValue;

            this.Fix360CheckValue(ref targetDegree, ref triggerValue);

            // Example: GlobalValue 100 and TriggerValue 95 shift to 280 and 275, so newTargetDeg =
            // 280 - 275 + 10 = 15. Since 15 % 60 = 15, which is at most 20, the light turns on
            // with SpinningColours[0].
            float newTargetDeg = targetDegree - triggerValue + this._triggerValueRange / 2;

            // Check first section
            if (Mathf.Abs(newTargetDeg) % 60 <= this._triggerValueRange)
            {
                this.OnSprite.color = this.SpinningColours[0];
                this.OnSprite.enabled = true;
                this.OffSprite.enabled = false;
            }
            else
            {
                OnSprite.color = Color.black;
                this.OnSprite.enabled = false;
                this.OffSprite.enabled = true;
            }

            // check second section
            targetDegree = GlobalValueSecondary;

            this.Fix360CheckValue(ref targetDegree, ref triggerValue);

            newTargetDeg = targetDegree - triggerValue + this._triggerValueRange / 2;

            // The secondary angle repeats every 30 degrees. When it hits and the first check
            // already lit the light, its colour is averaged with the first one and alpha is forced
            // to 1.
            if (Mathf.Abs(newTargetDeg) % 30 <= this._triggerValueRange)
            {
                Color damageColour = this.SpinningColours[1];

                if (this.OnSprite.enabled)
                {
                    damageColour += this.OnSprite.color;
                    damageColour /= 2;
                    damageColour.a = 1.0f;
                }

                this.OnSprite.enabled = true;
                this.OffSprite.enabled = false;

                this.OnSprite.color = damageColour;
            }
        }

        /// <summary>
        /// Shifts both angles by 180 degrees in place: values above 180 drop by 180, and others,
        /// including exactly 180, rise by 180. For example, 190 becomes 10 and 30 becomes 210.
        /// </summary>
        private void Fix360CheckValue(ref float f, ref float v)
        {
            if (f > 180.0f)
            {
                f = f - 180.0f;
            }
            else
            {
                f = f + 180.0f;
            }


            if (v > 180.0f)
            {
                v = v - 180.0f;
            }
            else
            {
                v = v + 180.0f;
            }
        }

        /// <summary>
        /// Maps the wheel's phase onto a light state. Spin states not listed fall back to NONE,
        /// which shows only the off image.
        /// </summary>
        public void SetStateFromSpin(SpinningWheel.ESpinState state)
        {
            switch (state)
            {
                case SpinningWheel.ESpinState.SPIN:
                case SpinningWheel.ESpinState.SLOWING:
                case SpinningWheel.ESpinState.STOP:
                    State = ELightState.VALUES_360;
                    break;

                case SpinningWheel.ESpinState.IDLE:
                    State = ELightState.TIME;
                    break;

                case SpinningWheel.ESpinState.WAITSERVERRESPONSE:
                case SpinningWheel.ESpinState.TIMEOUT:
                    State = ELightState.ERROR;
                    break;

                case SpinningWheel.ESpinState.REWARD:
                    State = ELightState.REWARD;
                    break;

                default:
                    State = ELightState.NONE;
                    break;

            }
        }
    }
}
