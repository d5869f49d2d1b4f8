/*
 * Gives the owner a hover push and a gravity scale taken from powerup buffs. ApplyBuffs sums the
 * buffs and registers the float distance with PlayerAbilityGround so its ground ray reaches that
 * far. Each Update writes gravity to the owner (zero while dead), then UpdateHeight pushes the
 * owner up when the last ground hit is within the float distance.
 */
using com.syvefen.fra.powerups;
using UnityEngine;

namespace com.syvefen.fra.gamePlay.abilities
{
    public class PlayerAbilityFloat : PlayerAbility
    {
        private float _floatDistance;
        private float _floatStrength;

        private float _gravity = 1f;
        private Vector2 _ownerPos = Vector2.zero;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void Update()
        {
            if (Owner)
            {
                _ownerPos = Owner.transform.position;
            }

            if (Owner.IsDead)
            {
                Owner.Gravity = 0;
            }
            else
            {
                Owner.Gravity = _gravity;
            }

            UpdateHeight();

            base.Update();
        }

        private void UpdateHeight()
        {
            Owner.IsFloating = false;
            if (_floatDistance <= 0 || _floatStrength <= 0)
            {
                return;
            }

            if (Owner.GroundHit.collider)
            {
                Vector3 v = Owner.Velocity;
                Vector2 dist = Owner.GroundHit.point - _ownerPos;
                if (dist.sqrMagnitude <= _floatDistance * _floatDistance)
                {
                    Owner.IsFloating = true;

                    // Upward push is added only while the owner is not already rising faster than
                    // 0.5.
                    if (v.y <= 0.5f)
                    {
                        // Squared distances are used, so the push grows near the ground: float
                        // distance 2 with ground 1 below gives delta 4 - 1 = 3, and strength 3
                        // adds 9 * deltaTime to v.y.
                        float delta = _floatDistance * _floatDistance - dist.sqrMagnitude;
                        v.y += _floatStrength * delta * Time.deltaTime;
                        Owner.Velocity = v;
                    }
                }
            }
        }

        protected override void ResetBuffs()
        {
            _floatDistance = 0;
            _floatStrength = 0;
            _gravity = 1f;
            base.ResetBuffs();
        }

        protected override void ApplyBuffs()
        {
            PowerupModulePlayer[] buffs = GetBuffs();
            // Gravity starts at 1 and adds each modifier, so two buffs of -0.25 give 0.5; the
            // float fields instead add onto their current values, which ResetBuffs zeroes.
            float gravity = 1f;
            for (int i = 0; i < buffs.Length; i++)
            {
                _floatDistance += buffs[i].FloatDistance;
                _floatStrength += buffs[i].FloatStrength;
                gravity += buffs[i].GravityModifier;
            }

            _gravity = gravity;

            PlayerAbilityGround.Register(_floatDistance);

            base.ApplyBuffs();
        }
    }
}
