/*
 * Pushes or pulls players while the module is active. Contacts from OnTriggerEnter2D and
 * OnTriggerStay2D are queued in _updateColliders, then applied and cleared on the next
 * UpdateModule. Owner-targeted effects run every frame when TriggerOnCreate is set, or once at
 * OnDone when TriggerOnDone and Friendly are set. Friendly modules change velocity directly
 * through ApplyPush; otherwise the player is sent OnHitLocal. OnLocalHit and OnRemoteHit apply the
 * magnet or push to a victim and count hits toward deactivating the Powerup.
 */
using UnityEngine;
using com.syvefen.fra.gamePlay;

namespace com.syvefen.fra.powerups
{
    public class PowerupModuleForce : PowerupModule
    {
        public enum EForceType
        {
            NONE,
            MAGNET,
            PUSH_ONCE,
            ROCKET_LAUNCH,

            PUSH_AWAY_DIRECTIONAL,
        }

        public bool ForceAdditive = false;
        public float Force = 0.0f;
        public float ForceY = 0.0f;
        public bool DestroyPowerup = false;

        /// <summary>
        /// Hits left before the Powerup is flagged to deactivate; 0 turns the count off. Both
        /// OnLocalHit and OnRemoteHit count it down.
        /// </summary>
        public int DestroyAfterHits = 0;
        public bool Friendly;
        public float ForceRadius;

        public EForceType Type;

        public Vector2 RocketLaunch = Vector2.zero;

        /// <summary>
        /// Not changed in this class, so UsePush always consults _touched.
        /// </summary>
        bool _checkTouched = true;

        protected override void UpdateModule()
        {
            // Queued contacts are applied first, even when the flags below end the call early.
            UpdateTouches();

            // Owner effects run every active frame only for TriggerOnCreate modules. When
            // TriggerOnDone is also set, they are left to OnDone.
            if (!TriggerOnCreate)
                return;

            if (TriggerOnDone)
                return;

            switch (Type)
            {
                case EForceType.MAGNET:
                    // The magnet acts every frame on every other player, not just on touching
                    // ones.
                    UseMagnet();
                    break;
                case EForceType.PUSH_ONCE:
                case EForceType.PUSH_AWAY_DIRECTIONAL:
                    // With TriggerOnTouch set, pushes come only from queued contacts in
                    // UpdateTouches.
                    if (!TriggerOnTouch)
                    {
                        if (!Friendly)
                        {
                            Debug.LogWarning("Did you mean to make Friendly true like Speed powerup? - otherwise you will get a OnLocalHit message sent");
                        }
                        UsePush(Owner.gameObject, Force, ForceY);
                    }
                    break;
                case EForceType.ROCKET_LAUNCH:
                    UsePush(Owner.gameObject, Force, ForceY);
                    break;
                default:
                    Debug.LogWarning("FORCETYPE NOT SET 1 " + Type);
                    break;
            }

            base.UpdateModule();
        }

        private void UpdateTouches()
        {
            for (int i = 0; i < _updateColliders.Count; ++i)
            {
                // A queued collider destroyed since the physics step is skipped. MAGNET needs no
                // contact, so it ignores the queue.
                if(_updateColliders[i] == null || _updateColliders[i].gameObject == null)
                {
                    Debug.LogWarning("UpdateTouches() : This should not happen");
                    continue;
                }
                switch (Type)
                {
                    case EForceType.MAGNET:
                        break;
                    case EForceType.PUSH_ONCE:
                    case EForceType.PUSH_AWAY_DIRECTIONAL:
                        UsePush(_updateColliders[i].gameObject, Force, ForceY);
                        break;
                    case EForceType.ROCKET_LAUNCH:
                        UsePush(_updateColliders[i].gameObject, Force, ForceY);
                        break;
                    default:
                        Debug.LogWarning("FORCETYPE NOT SET 2 " + Type);
                        break;
                }
            }
            // Cleared every frame, so a player inside the trigger is re-queued by OnTriggerStay2D
            // each physics step, while _touched still limits them to one push.
            _updateColliders.Clear();
        }

        //Detect collider - add to list
        public override void OnTriggerEnter2D(Collider2D c)
        {
            // Base first: a delay-free module becomes ACTIVE within this call, so the first
            // contact is queued.
            base.OnTriggerEnter2D(c);
            if (IsActive == true)
            {
                if (IsOwnerImmune(c.gameObject)) return;

                _updateColliders.Add(c);
            }
        }

        //Detect collider - add to list
        public override void OnTriggerStay2D(Collider2D c)
        {
            base.OnTriggerStay2D(c);
            if (IsActive == true)
            {
                if (IsOwnerImmune(c.gameObject)) return;

                _updateColliders.Add(c);
            }
        }

        public override void OnDone()
        {
            // Perform the desired behaviour
            if (TriggerOnDone && Friendly)
            {
                switch (Type)
                {
                    case EForceType.MAGNET:
                        break;
                    case EForceType.PUSH_ONCE:
                    case EForceType.PUSH_AWAY_DIRECTIONAL:
                        UsePush(Owner.gameObject, Force, ForceY);
                        break;
                    case EForceType.ROCKET_LAUNCH:
                        UsePush(Owner.gameObject, Force, ForceY);
                        break;
                    default:
                        Debug.LogWarning("FORCETYPE NOT SET 2 " + Type);
                        break;
                }
            }
            base.OnDone();
        }

        public override void OnTriggerExit2D(Collider2D c)
        {
            base.OnTriggerExit2D(c);
        }

        private void ApplyMagnet(Player owner, Player victim, bool remote)
        {
            if (remote || victim.CanBeHit() == true)
            {
                // Side test with a 0.2 margin. Victims right of the owner, or up to 0.2 to its
                // left, get their x velocity set to Force; others get -Force/2 added. With Force
                // 10, a victim on the right moves at 10, and one on the left at vx 3 ends at -2.
                bool right = victim.transform.position.x + 0.2f > owner.transform.position.x;

                float power = Force;
                if (right)
                {
                    victim.Velocity = new Vector2(power, victim.Velocity.y);
                }
                else
                {
                    power *= -0.5f;
                    victim.Velocity = new Vector2(victim.Velocity.x + power, victim.Velocity.y);
                }
            }
        }

        private void ApplyPush(Player victim, float force, float forceY, bool remote)
        {
            // Remote hits and Friendly modules skip the victim's CanBeHit check.
            if (remote || Friendly || victim.CanBeHit() == true)
            {
                // Base push along +x. ForceAdditive adds the victim's current x velocity, so force
                // 8 with vx 2 gives 10.
                Vector2 newForce = Vector2.right * force;

                if (ForceAdditive)
                {
                    newForce.x += victim.Velocity.x;
                }

                switch (Type)
                {
                    case EForceType.ROCKET_LAUNCH:
                        // Adds RocketLaunch scaled by force to the current velocity; newForce is
                        // not used.
                        victim.Velocity = victim.Velocity + (RocketLaunch * force);
                        break;
                    case EForceType.PUSH_AWAY_DIRECTIONAL:
                        // The direction runs from the Powerup to the victim and is scaled by the
                        // Force field rather than the force argument. The victim is also told of
                        // the directional push.
                        newForce = victim.transform.position - Powerup.transform.position;
                        victim.Velocity = newForce.normalized * Force;
                        victim.OnPowerupForceDirectional(newForce, remote);
                        break;
                    default:
                        // A non-zero forceY replaces both components; otherwise the victim's y
                        // velocity is kept.
                        if (!Mathf.Approximately(forceY, 0.0f))
                        {
                            Vector2 v = new Vector2(newForce.x, forceY);
                            victim.Velocity = v;
                        }
                        else
                        {
                            victim.Velocity = new Vector2(newForce.x, victim.Velocity.y);
                        }
                        break;
                }
            }
        }

        public override void OnLocalHit(Player owner, Player victim)
        {
            // Only MAGNET and the two push types act on a victim here; ROCKET_LAUNCH only logs a
            // warning.
            switch (Type)
            {
                case EForceType.MAGNET:
                    ApplyMagnet(owner, victim, false);
                    break;
                case EForceType.PUSH_ONCE:
                case EForceType.PUSH_AWAY_DIRECTIONAL:
                    ApplyPush(victim, Force, ForceY, false);
                    break;
                default:
                    Debug.LogWarning("OnRemoteHit() FORCETYPE NOT SET");
                    break;
            }

            // The base call snaps the victim and fires the OnHit effects after the velocity
            // change.
            base.OnLocalHit(owner, victim);

            if (DestroyPowerup)
            {
                Powerup.FlagDeactivate = true;
            }

            // Example: with DestroyAfterHits 3, the third hit flags deactivation.
            if (DestroyAfterHits > 0)
            {
                DestroyAfterHits--;
                if (DestroyAfterHits == 0)
                {
                    Powerup.FlagDeactivate = true;
                }
            }
        }

        public override void OnRemoteHit(Player owner, Player victim)
        {
            // Same as OnLocalHit, but with remote set to true, which bypasses the victim's
            // CanBeHit check.
            switch (Type)
            {
                case EForceType.MAGNET:
                    ApplyMagnet(owner, victim, true);
                    break;
                case EForceType.PUSH_ONCE:
                case EForceType.PUSH_AWAY_DIRECTIONAL:
                    ApplyPush(victim, Force, ForceY, true);
                    break;
                default:
                    Debug.LogWarning("OnRemoteHit() FORCETYPE NOT SET");
                    break;
            }

            base.OnRemoteHit(owner, victim);

            if (DestroyPowerup)
            {
                Powerup.FlagDeactivate = true;
            }

            if (DestroyAfterHits > 0)
            {
                DestroyAfterHits--;
                if (DestroyAfterHits == 0)
                {
                    Powerup.FlagDeactivate = true;
                }
            }
        }

        void UseMagnet()
        {
            // OBS IF YOU USE MAGNET, USE COLLIDERS SO YOU GET KICKED OFF ?!
            for (int i = 0; i < GameController.Players.Count; ++i)
            {
                Player player = GameController.Players[i];
                if (player)
                {
                    if (player == Owner)
                        continue;

                    player.OnHitLocal(Powerup, Powerup.HitType, -1);
                }
            }
        }

        private void UsePush(GameObject c, float force, float forceY)
        {
            if (c)
            {
                Player p = c.GetComponent<Player>();
                if (p)
                {
                    // Adds the player to _touched before applying anything, so later calls for the
                    // same player do nothing.
                    if (_checkTouched == false || _touched.Contains(p) == false)
                    {
                        _touched.Add(p);
                        if (Friendly)
                        {
                            ApplyPush(p, force, forceY, false);
                        }
                        else
                        {
                            p.OnHitLocal(Powerup, Powerup.HitType, -1);
                        }
                    }
                }
            }
        }
    }
}
