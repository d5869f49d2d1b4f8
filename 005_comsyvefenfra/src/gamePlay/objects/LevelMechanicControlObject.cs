/*
 * Tracks which area effect a game object is in (water, volcano airflow, ice or normal) and smooths
 * out changes between them. Area components change the InArea values through EnterAreaEffect and
 * ExitAreaEffect, or through the ice methods. Each Update, UpdateLevelAreaEffect picks a pending
 * effect by priority and sets a short timer. UpdatePendingAreaEffect then commits the pending
 * effect through ApplyEffect once the timer runs out, which fires the water callbacks. Area
 * components also read each description's Enabled flag and multiplier, and set a per-step
 * acted-upon flag that FixedUpdate clears.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using com.syvefen.fra;

namespace com.syvefen.fra.gamePlay.objects
{
    public class LevelMechanicControlObject : MonoBehaviour
    {
        /// <summary>
        /// Built in Awake. IsAreaEnabled, SetActedUpon, GetActedUpon and GetLevelMechanicMultiplier
        /// search it by Type.
        /// </summary>
        private List<LevelMechanicBaseDescription> _levelMechanicDescriptions;
        public delegate void OnEnter();

        /// <summary>
        /// OnTouchWater and OnUnTouchWater fire as soon as water is touched or left. OnEnterWater
        /// and OnExitWater fire only when the change is committed.
        /// </summary>
        public OnEnter OnTouchWater;
        public OnEnter OnUnTouchWater;
        public OnEnter OnEnterWater;
        public OnEnter OnExitWater;
        public OnEnter OnEnterVolcanoAirflow;

        /// <summary>
        /// The committed effect. It changes only in ApplyEffect.
        /// </summary>
        public LevelAreaEffect CurrentEffectType = LevelAreaEffect.Normal;

        /*
         * Input Section
         */

        [Header("Values might be overwritten by config")]
        public VolcanoAirflowDescription VolcanoAirflow = new VolcanoAirflowDescription();
        public SwimmingAreaDescription Swimming = new SwimmingAreaDescription();
        public IcePadDescription IcePad = new IcePadDescription();

        /// <summary>
        /// Effect waiting to be committed. The commit happens once the timer, counting down from a
        /// positive value, reaches zero or below.
        /// </summary>
        LevelAreaEffect _pendingEffect;
        float _pendingEffectTimer;

        public class LevelMechanicBaseDescription
        {
            public bool Enabled;
            /// <summary>
            /// Airflow uses this as a counter of overlapping areas, while water and ice set it to 1
            /// or 0.
            /// </summary>
            public int InArea { get; set; }
            public float EffectMultiplier;

            /// <summary>
            /// Set by an area after it pushes this object, so other areas of the same type skip it;
            /// FixedUpdate clears it.
            /// </summary>
            public bool ActedOnThisUpdate {get; set;}
            public LevelAreaEffect Type;
        }

        [Serializable]
        public class VolcanoAirflowDescription : LevelMechanicBaseDescription
        { public VolcanoAirflowDescription()
            {
                Type = LevelAreaEffect.VolcanoAirflow;
            }

        }

        [Serializable]
        public class SwimmingAreaDescription : LevelMechanicBaseDescription
        {
            public float Drag;
            public Vector2 EntrySpeedReduction;
            public SwimmingAreaDescription()
            {
                Type = LevelAreaEffect.Water;
            }
        }

        [Serializable]
        public class IcePadDescription : LevelMechanicBaseDescription
        {
            public float MaxSpeedFactor;
            public float JumpPenaltyFactor;
            public float AccelerationFactor;
            public IcePadDescription()
            {
                Type = LevelAreaEffect.Ice;
            }
        }

        void Awake()
        {
            // Only these two descriptions take part in the lookups below. IcePad is followed only
            // through its own InArea.
            _levelMechanicDescriptions = new List<LevelMechanicBaseDescription>();
            _levelMechanicDescriptions.Add(VolcanoAirflow);
            _levelMechanicDescriptions.Add(Swimming);
        }

        void FixedUpdate()
        {
            // Clears the per-step flags before the physics step, so each area type can act again
            // in this step.
            VolcanoAirflow.ActedOnThisUpdate = false;
            Swimming.ActedOnThisUpdate = false;
        }

        void Update()
        {
            UpdateLevelAreaEffect();
            UpdatePendingAreaEffect();
        }

        void UpdatePendingAreaEffect()
        {
            // Counts down only while positive. When it crosses zero, the pending effect is
            // committed once, with the current effect passed as the previous one.
            if (_pendingEffectTimer > 0)
            {
                _pendingEffectTimer -= Time.deltaTime;
                if (_pendingEffectTimer <= 0)
                {
                    ApplyEffect(_pendingEffect, CurrentEffectType);
                }
            }
        }

        void ApplyEffect(LevelAreaEffect next, LevelAreaEffect prev)
        {
            CurrentEffectType = next;

            // Water callbacks fire only on a real change into or out of water. For example,
            // switching from airflow to ice fires nothing.
            if (next == LevelAreaEffect.Water && prev != next)
            {
                if (OnEnterWater != null)
                {
                    OnEnterWater.Invoke();
                }
            }
            else if (prev == LevelAreaEffect.Water && next != prev)
            {
                if (OnExitWater != null)
                {
                    OnExitWater.Invoke();
                }
            }
        }

        void UpdateLevelAreaEffect()
        {
            // Water wins over airflow, which wins over ice. The 0.2 s timer and OnTouchWater start
            // only when water isn't already pending, so staying in water doesn't restart the
            // countdown.
            if (Swimming.InArea > 0)
            {
                if (_pendingEffect != LevelAreaEffect.Water)
                {
                    _pendingEffect = LevelAreaEffect.Water;
                    _pendingEffectTimer = 0.2f;

                    if (OnTouchWater != null)
                    {
                        OnTouchWater.Invoke();
                    }
                }
            }

            else if (VolcanoAirflow.InArea > 0)
            {
                // Airflow and ice reset a 0.01 s timer every frame they apply. With a typical
                // frame time of about 0.016 s, the commit happens in the same Update right
                // afterward.
                _pendingEffect = LevelAreaEffect.VolcanoAirflow;
                _pendingEffectTimer = 0.01f;
            }
            else if (IcePad.InArea > 0)
            {
                _pendingEffect = LevelAreaEffect.Ice;
                _pendingEffectTimer = 0.01f;
            }
            else
            {
                // no effects, send exit messages
                if (_pendingEffect == LevelAreaEffect.Water && CurrentEffectType != LevelAreaEffect.Water)
                {
                    _pendingEffect = CurrentEffectType;
                    _pendingEffectTimer = 0;

                    if (OnUnTouchWater != null)
                    {
                        OnUnTouchWater.Invoke();
                    }
                }

                // Leaving committed water schedules Normal after |velocity.x| / 2 seconds, clamped
                // to 0.2 to 0.25. For example, vx 0.3 gives 0.2 and vx 10 gives 0.25. The Normal
                // check stops this from restarting every frame.
                if (CurrentEffectType == LevelAreaEffect.Water && _pendingEffect != LevelAreaEffect.Normal)
                {
                    _pendingEffect = LevelAreaEffect.Normal;

                    if (OnUnTouchWater != null)
                    {
                        OnUnTouchWater.Invoke();
                    }

                    // wait to exit a little to remove flickering at the water
                    var player = gameObject.GetComponent<Player>();
                    if (player)
                    {
                        _pendingEffectTimer = Mathf.Clamp(Mathf.Abs(player.Velocity.x)/2f, 0.2f, 0.25f);
                    }
                    else
                    {
                        _pendingEffectTimer = 0.25f;
                    }
                }

                // Airflow and ice return to Normal almost at once.
                if (CurrentEffectType == LevelAreaEffect.VolcanoAirflow && _pendingEffect != LevelAreaEffect.Normal)
                {
                    _pendingEffect = LevelAreaEffect.Normal;
                    _pendingEffectTimer = 0.01f;
                }

                if (CurrentEffectType == LevelAreaEffect.Ice && _pendingEffect != LevelAreaEffect.Normal)
                {
                    _pendingEffect = LevelAreaEffect.Normal;
                    _pendingEffectTimer = 0.01f;
                }
            }
        }

        /// <summary>
        /// Normal is always enabled. Types missing from the list, including ice, count as disabled.
        /// </summary>
        public bool IsAreaEnabled(LevelAreaEffect effectType)
        {
            if (effectType == LevelAreaEffect.Normal)
            {
                return true;
            }
            for (int index = 0; index < _levelMechanicDescriptions.Count; index++)
            {
                if (_levelMechanicDescriptions[index].Type == effectType)
                {
                    return _levelMechanicDescriptions[index].Enabled;
                }
            }
            return false;
        }

        public void SetActedUpon(LevelAreaEffect effectType)
        {
            for (int index = 0; index < _levelMechanicDescriptions.Count; index++)
            {
                if (_levelMechanicDescriptions[index].Type == effectType)
                {
                    _levelMechanicDescriptions[index].ActedOnThisUpdate = true;
                }
            }
        }

        /// <summary>
        /// Normal is never marked as acted upon. An unlisted type reports true, so callers skip it.
        /// </summary>
        public bool GetActedUpon(LevelAreaEffect effectType)
        {
            if (effectType == LevelAreaEffect.Normal)
            {
                return false;
            }
            for (int index = 0; index < _levelMechanicDescriptions.Count; index++)
            {
                if (_levelMechanicDescriptions[index].Type == effectType)
                {
                    return _levelMechanicDescriptions[index].ActedOnThisUpdate;
                }
            }
            return true;
        }

        public void EnterAreaEffect(LevelAreaEffect effectType)
        {
            // Only airflow and water are routed here; ice goes through EnterIcePad and ExitIcePad
            // instead.
            switch (effectType)
            {
                case LevelAreaEffect.VolcanoAirflow: EnterVolcanoAirflow();break;
                case LevelAreaEffect.Water: EnterWaterArea(); break;
            }
        }

        public void ExitAreaEffect(LevelAreaEffect effectType)
        {
            switch (effectType)
            {
                case LevelAreaEffect.VolcanoAirflow: ExitVolcanoAirflow(); break;
                case LevelAreaEffect.Water: ExitWaterArea(); break;
            }
        }

        /// <summary>
        /// Unlisted types get a neutral multiplier of 1.
        /// </summary>
        public float GetLevelMechanicMultiplier(LevelAreaEffect effectType)
        {
            for (int index = 0; index < _levelMechanicDescriptions.Count; index++)
            {
                if (_levelMechanicDescriptions[index].Type == effectType)
                {
                    return _levelMechanicDescriptions[index].EffectMultiplier;
                }
            }

            return 1;
        }

        /// <summary>
        /// Overlapping airflow areas need matching exits because this is a counter. Water and ice
        /// use a flag, so one exit clears them.
        /// </summary>
        public void EnterVolcanoAirflow()
        {
            ++VolcanoAirflow.InArea;
        }

        public void ExitVolcanoAirflow()
        {
            --VolcanoAirflow.InArea;
        }

        public void EnterWaterArea()
        {
            Swimming.InArea = 1;
        }

        public void ExitWaterArea()
        {
            Swimming.InArea = 0;
        }

        public void EnterIcePad()
        {
            IcePad.InArea = 1;
        }

        public void ExitIcePad()
        {
            IcePad.InArea = 0;
        }
    }
}
