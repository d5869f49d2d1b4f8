/*
 * Maintains the owner's ground raycast: abilities Register the distance they need, and the
 * longest, kept in a static shared by all instances, sets the ray's length. A REQUEST_GROUND
 * request refreshes Owner.GroundHit at most once per Time.time value, and every request then
 * passes to the base.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.gamePlay.abilities
{
    public class PlayerAbilityGround : PlayerAbility
    {
        private float _lastGroundCheck;
        private static float _maxRegisteredDistance = 0f;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        public override int Request(Player.EAbilityRequest abilityRequest, float speed = 0)
        {
            if (abilityRequest == Player.EAbilityRequest.REQUEST_GROUND)
            {
                GroundRequest();
            }

            return base.Request(abilityRequest, speed);
        }

        private void GroundRequest()
        {
            UpdateGround();
        }

        public static void Register(float dist)
        {
            // Register only raises the shared maximum, never lowers it.
            _maxRegisteredDistance = Mathf.Max(dist, _maxRegisteredDistance);
        }

        private void UpdateGround()
        {
            // _lastGroundCheck holds the Time.time of the last cast, so repeated requests within
            // one frame reuse that result.
            if (_lastGroundCheck >= Time.time)
            {
                return;
            }

            if (!IsRaytraceNecessary())
            {
                return;
            }


            if (_maxRegisteredDistance > 0)
            {
                // The ray starts 0.49 times the owner's vertical scale below its position and
                // points along -Slope.
                Owner.GroundHit = Physics2D.Raycast(Owner.transform.position - Vector3.up * 0.49f * Owner.transform.localScale.y, -Owner.Slope, _maxRegisteredDistance, GROUND_LAYERMASK);
                _lastGroundCheck = Time.time;

                if (_maxRegisteredDistance > 5)
                {
                    Debug.LogWarning("PERFORMANCE WARNING : > 5.0 is a bit much and performance will suffer");
                }
            }
        }

        void OnDrawGizmos()
        {
            // Editor gizmo of the ray direction, drawn one unit long and without the scale the
            // real cast applies.
            Gizmos.DrawLine(Owner.transform.position - Vector3.up * 0.49f,
                Owner.transform.position - (Vector3.up * 0.49f + Owner.Slope.normalized));
        }

        protected override void Update()
        {
            base.Update();
        }
    }
}
