/*
 * Positions, orients and scales a powerup's transform and its Visual object relative to the owning
 * player while the module is active. Update calls UpdatePosition, which picks one follow mode
 * (Spine head bone, slope-adjusted absolute offset, or a rubber band computed in FixedUpdate from
 * the owner's velocity), then runs the follow offset, drop, orientation and scale steps in that
 * order. With FollowFirst, OnInitialized stores a target in Powerup.KillTargetIndex, which later
 * drives the follow snap and the drop. Between PowerupActivate and OnPowerupDeactivate, a
 * LineRenderer can draw from the owner's hand to the powerup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.powerups
{
    public class PowerupModuleVisual : PowerupModule
    {
        public bool FollowAbsolute = false;
        public bool FollowHead = false;
        public float FollowStrength = 0.0f;
        public float FollowDrag = 0.0f;
        public Vector3 FollowOffset = Vector3.zero;
        /// <summary>
        /// Speed threshold for velocity-based orientation in UpdateUp; zero or below leaves the up
        /// vector to GetWantedUp instead.
        /// </summary>
        public float VelocityUpDampening = -1.0f;
        public bool FollowFirst = false;
        public bool ScaleWithOwner = false;

        private Vector3 _wantedUp = Vector3.up;
        private Vector3 _lastValidVel = Vector3.zero;
        private float _wantedMag = 0.0f;
        private float _currentMag = 0.0f;

        public bool DrawLine = false;
        public Material DrawLineMaterial = null;
        private LineRenderer _lines = null;
        private bool _activeLines = false;
        public List<Vector3> _points = new List<Vector3>();
        private Vector3 _rubberBand = Vector3.zero;

        /// <summary>
        /// Seconds of homing above the target before the free fall starts; UpdateDrop counts it
        /// down each frame, and any value above float.Epsilon starts the drop.
        /// </summary>
        public float Drop = 0.0f;
        /// <summary>
        /// Used twice: as hover height per remaining second of Drop, and as fall speed in units per
        /// second once Drop runs out.
        /// </summary>
        public float DropSpeed = 10.0f;
        public float DropX = 0.0f;
        public bool DropXRandomized = false;
        private Vector3 _originalScale = Vector3.one;
        public ParticleSystem DropTracer = null;
        private bool _dropping = false;

        private Vector3 _lerp = Vector3.zero;
        private Vector3 _dropTarget = Vector3.zero;

        private Vector3 _followOffset = Vector3.zero;
        /// <summary>
        /// Factor from 0.1 to 1 that scales FollowOffset; only DrawLine lets it move away from 1.
        /// </summary>
        private float _followOffsetLerp = 1.0f;
        private bool _useWantedUp = false;

        protected override void Start()
        {
            if(DropXRandomized)
            {
                // Float overload of Random.Range, so a DropX of 4 becomes any value from 0 to 4,
                // fixed once for this module's life.
                DropX = UnityEngine.Random.Range(0, DropX);
            }
            base.Start();
            if(Powerup && !Powerup.Visual)
            {
                Debug.LogWarning("Powerup module has no visual attached");
            }
        }

        public static void SetSpriteWorldSize(SpriteRenderer sr, Vector2 worldSize)
        {
            // Sprite bounds are in unscaled local units, so a 2x1 sprite given worldSize (4, 4)
            // gets localScale x 2 and y 4; z is left unchanged.
            Vector2 imageSize = sr.sprite.bounds.size;
            Vector3 newScale = sr.gameObject.transform.localScale;

            newScale.x = worldSize.x / imageSize.x;
            newScale.y = worldSize.y / imageSize.y;

            sr.gameObject.transform.localScale = newScale;
        }

        /// <summary>
        /// Walks race positions from 1 upward, skipping finished players and the owner. Example:
        /// position 1 finished, position 2 is the owner, position 3 still racing, so position 3's
        /// identity is returned.
        /// </summary>
        private int GetFollowFirstIdentity()
        {
            int first = 1;
            Player player = null; 
            for (int i = 0; i < GameController.Players.Count; i ++)
            {
                if (first <= GameController.Players.Count)
                {
                    player = GameController.GetPlayerAtPosition(first);
                    if (player.IsFinished)
                    {
                        first++;
                    }
                    else
                    {
                        if (player.PlayerIdentity == Owner.PlayerIdentity)
                        {
                            first ++;
                            continue;
                        }
                        break;
                    }
                }
            }
            // If the loop never fetches anyone, the main player is used.
            if (!player)
            {
                return GameController.MainPlayer.PlayerIdentity;
            }
            return player.PlayerIdentity;
        }
        
        public override void OnInitialized()
        {
            if (FollowFirst)
            {
                // Only the local owner picks a target, and only if none is set yet; a non-negative
                // first RemoteTargets entry then overrides that pick.
                if(Owner.IsLocalPlayer && Powerup.KillTargetIndex < 0)
                {
                    // The value stored is a PlayerIdentity, while UpdatePosition and UpdateDrop
                    // use KillTargetIndex directly as an index into GameController.Players.
                    Powerup.KillTargetIndex = this.GetFollowFirstIdentity();
                }
                if (Powerup.RemoteTargets != null && Powerup.RemoteTargets.Count > 0)
                {
                    if (Powerup.RemoteTargets[0] >= 0)
                    {
                        Powerup.KillTargetIndex = Powerup.RemoteTargets[0];
                    }
                    else
                    {
                        Debug.LogWarning("Invalid RemoteTargets");
                    }
                }
            }
            base.OnInitialized();
        }
        
        protected override void Awake()
        {
            base.Awake();
        }
        
        protected override void UpdateModule()
        {
            base.UpdateModule();
            UpdateLines();
        }
        
        protected override void FixedUpdate()
        {
            if (this.State == EPowerupModuleState.ACTIVE)
            {
                UpdateRubberBand();
            }
        }

        private void UpdateLines()
        {
            if (!DrawLine || !_activeLines)
            {
                return;
            }
            if (!_lines)
            {
                // Created on first use only, parented to the owner so the line moves with the
                // player.
                _lines = gameObject.AddComponent<LineRenderer>();
                _lines.sortingLayerName = "FrontOfPlayer";
                _lines.useWorldSpace = true;
                _lines.transform.position = Owner.transform.position;
                _lines.transform.SetParent(Owner.transform);
                // Copied so that changes to this line's material leave the shared DrawLineMaterial
                // untouched.
                _lines.material = new Material(DrawLineMaterial);
                _lines.SetWidth(0.02f, 0.02f);
            }
            // Empty on the first draw and again after OnPowerupDeactivate clears it, so three
            // points and the vertex count are rebuilt each activation.
            if (_points.Count == 0)
            {
                for(int i = 0, num = 3; i < num; i ++)
                {
                    _points.Add(new Vector3());
                }
                _lines.SetVertexCount(_points.Count);
            }
            Vector3 handPos = GetHandPosition();
            for(int i = 0; i < _points.Count; i ++)
            {
                if (i == 0)
                {
                    _points[i] = handPos;
                }
                else if (i == _points.Count - 1)
                {
                    _points[i] = Powerup.transform.position;
                }
                else
                {
                    Vector3 dis = Powerup.transform.position - handPos;
                    // Interior points step from the hand toward the powerup in increments of dis /
                    // (count - 1), offset by (i - 1) steps.
                    _points[i] = handPos + (dis / (_points.Count - 1)) * (i - 1);
                }
            }
            _lines.SetPositions(_points.ToArray());
        }
        
        public override void OnTriggerEnter2D(Collider2D collider)
        {
            base.OnTriggerEnter2D(collider);
        }

        public override void PlayerKilled()
        {
            base.PlayerKilled();
            this.Powerup.Visual.SetActive(false);
        }
        
        public override void PowerupActivate()
        {
            base.PowerupActivate();
            _activeLines = true;
            // Seeding both magnitudes with the threshold makes the first UpdateUp ratio 1, so
            // orientation follows velocity fully from the start.
            _wantedMag = VelocityUpDampening;
            _currentMag = VelocityUpDampening;
            // Saved because UpdateScale may overwrite the scale with the owner's;
            // OnPowerupFinished restores it.
            _originalScale = Powerup.transform.localScale;
        }
        
        public override void OnPowerupFinished()
        {
            Powerup.transform.localScale = _originalScale;
        }

        public override void OnPowerupDeactivate()
        {
            base.OnPowerupDeactivate();
            if(_lines)
            {
                // Clearing the points lets UpdateLines rebuild them; zero vertices hides the line
                // while the renderer is kept.
                _points.Clear();
                _lines.SetVertexCount(0);
            }
            _activeLines = false;
        }

        private void UpdateRubberBand()
        {
            if (!Owner)
            {
                return;
            }
            // The result is rebuilt each step, not accumulated. Example: fixed step 0.02, _lerp
            // (-5, 0), FollowStrength 10 and FollowDrag 2 give x = -1 - 0.2 = -1.2, trailing
            // behind the motion.
            _lerp = Vector3.Lerp(_lerp, -Owner.Velocity, Time.deltaTime);
            _rubberBand = _lerp * Time.deltaTime * FollowStrength;
            _rubberBand.x += FollowDrag * _lerp.x * Time.deltaTime;
            _rubberBand.y += FollowDrag * _lerp.y * Time.deltaTime * 2.0f;
        }
        
        private Vector3 GetSlopeAdjustedPosition()
        {
            // On flat ground, where Slope equals up, this is the owner's position. With Slope
            // (0.6, 0.8) and VisualOffset.y 1, it shifts by (0.6, -0.2).
            return Owner.transform.position - (Vector3.up - Owner.Slope) * Powerup.VisualOffset.y;
        }
        
        protected override void OnActivate()
        {
            base.OnActivate();
        }
        
        protected override void Update()
        {
            base.Update();
            UpdatePosition();
        }

        private Vector3 GetHandPosition()
        {
            if (Owner.IsSwimming)
            {
                return Owner.transform.position;
            }
            return Owner.Spine.GetBonePosition("handheld");
        }

        private void UpdateDrop()
        {
            if(!_dropping)
            {
                return;
            }
            CoolMoments.Get().CurrentDrop(Drop, Powerup.KillTargetIndex);
            // Drop is seconds left; once it reaches zero, the else branch takes over and the
            // visual falls.
            Drop -= Time.deltaTime;
            bool drop = false;
            if(Powerup.KillTargetIndex >= 0 && Drop > 0.0f)
            { 
                // Hovers above the target, converging onto it as Drop shrinks. Example: Drop 1.5,
                // DropSpeed 10, DropX 2 gives 15 units up and 3 to the side.
                _dropTarget = GameController.Players[Powerup.KillTargetIndex].transform.position;
                _dropTarget.y += Drop * DropSpeed;
                _dropTarget.x += Drop * DropX;
                if (DropTracer && !DropTracer.isPlaying)
                {
                    DropTracer.Play();
                }
            }
            else
            {
                drop = true;
                if (DropTracer && DropTracer.isPlaying)
                {
                    DropTracer.Stop();
                }
            }
            float delta = Time.deltaTime * DropSpeed;
            if(drop)
            {
                // Falls straight down at DropSpeed per second from the last hover point.
                _dropTarget.y -= delta;
                // Collision check
                RaycastHit2D hit = Physics2D.Raycast(_dropTarget, Vector2.down, delta * 2.0f, Player.TERRAIN_MASK);
                // The ray spans twice this frame's fall step. On a hit, the visual sticks to the
                // surface along its normal and _dropping ends; Drop is no longer above epsilon, so
                // the drop never restarts.
                if(hit.collider)
                {
                    _dropping = false;
                    Powerup.Visual.transform.position = hit.point;
                    Powerup.Visual.transform.up = hit.normal;
                    Powerup.OnStuck();
                }
                else
                {
                    Powerup.Visual.transform.position = _dropTarget;
                }
            }
            else
            {
                Powerup.Visual.transform.position = _dropTarget;
                // Points the visual's up away from the target player, so its bottom faces the
                // target.
                Powerup.Visual.transform.up = (_dropTarget - GameController.Players[Powerup.KillTargetIndex].transform.position);
            }
        }
        
        private void SetWantedUp(Vector3 up)
        {
            _useWantedUp = true;
            _wantedUp = up;
            Powerup.transform.up = _wantedUp;
        }
        
        private Vector3 GetWantedUp()
        {
            // Returns the current up until SetWantedUp has run, so UpdateUp then leaves the
            // rotation as it is.
            return _useWantedUp ? _wantedUp : Powerup.transform.up;
        }
        
        private void UpdatePosition()
        {
            if (!IsActive)
            {
                return;
            }
            if(FollowFirst && Powerup.KillTargetIndex >= 0)
            {
                // Snaps onto the target each frame; the rubber-band branch below writes
                // Powerup.transform.position again and wins in the same frame.
                Powerup.transform.position = GameController.Players[Powerup.KillTargetIndex].transform.position;
            }
            if (FollowHead)
            {
                // The component check makes this run once; the BoneFollower then tracks the
                // owner's head_mid bone position without its rotation.
                if (!Powerup.gameObject.GetComponent<Spine.Unity.BoneFollower>())
                {
                    Spine.Unity.BoneFollower bf = Powerup.gameObject.AddComponent<Spine.Unity.BoneFollower>();
                    if (bf)
                    {
                        bf.SkeletonRenderer = Owner.PlayerModel.GetComponentInChildren<Spine.Unity.SkeletonRenderer>();
                        bf.boneName = "head_mid";
                        bf.followBoneRotation = false;
                    }
                }
            }
            else if (FollowAbsolute)
            {
                // Moves the Visual object rather than the powerup transform, at a fixed
                // VisualOffset from the slope-adjusted point.
                Powerup.Visual.transform.position = GetSlopeAdjustedPosition() + Powerup.VisualOffset;
            }
            else if (Mathf.Abs(FollowStrength) > 0 || Mathf.Abs(FollowDrag) > 0)
            { 
                Vector3 pos = GetSlopeAdjustedPosition();
                pos = pos + _followOffset + _rubberBand;
                if (Powerup)
                {
                    Powerup.transform.position = pos;
                }
            }
            // Starts the drop only once; UpdateDrop clears _dropping when terrain is hit.
            if(!_dropping && Drop > float.Epsilon)
            {
                _dropping = true;
            }
            // Order matters: the follow offset is updated after this frame's position, so it takes
            // effect on the next frame.
            UpdateFollowOffset();
            UpdateDrop();
            UpdateUp();
            UpdateScale();
        }
        
        private void UpdateScale()
        {
            if(!ScaleWithOwner)
            {
                return;
            }
            // Copies the owner's scale each frame it differs; OnPowerupFinished puts the saved
            // scale back.
            if(Owner.transform.localScale != Powerup.transform.localScale)
            {
                Powerup.transform.localScale = Owner.transform.localScale;
            }
        }

        private void UpdateFollowOffset()
        {
            if(DrawLine)
            {
                if (Owner.IsSwimming)
                {
                    // Shrinks 20% per frame while swimming: 1 becomes 0.512 after three frames and
                    // reaches the 0.1 floor on the eleventh. Out of water, it grows back by 20%
                    // per frame up to 1.
                    _followOffsetLerp = Mathf.Clamp(_followOffsetLerp * 0.8f, 0.1f, 1.0f);
                }
                else
                {
                    _followOffsetLerp = Mathf.Clamp(_followOffsetLerp * 1.2f, 0.1f, 1.0f);
                }
            }
            else
            {
                _followOffsetLerp = 1.0f;
            }
            _followOffset = Vector3.Lerp(Vector3.zero, FollowOffset, _followOffsetLerp);
        }

        private void UpdateUp()
        {
            if (VelocityUpDampening > 0)
            {
                Vector3 velocity = Owner.Velocity; 
                _wantedMag = velocity.magnitude;
                // Below half the threshold, the last faster velocity keeps the direction, so it
                // stays steady when the owner nearly stops.
                if (_wantedMag > VelocityUpDampening / 2.0f)
                {
                    _lastValidVel = Owner.Velocity;
                }
                else
                {
                    velocity = _lastValidVel;
                }
                // _currentMag eases toward the current speed at a rate set by the frame time,
                // smoothing the blend below.
                _currentMag = _currentMag + (_wantedMag - _currentMag) * Time.deltaTime;
                Vector3 up;
                // Moving right gives Cross((1, 0, 0), (0, 0, -1)) = (0, 1, 0), which is world up.
                // With threshold 4 and a settled speed of 1, the blend factor is 0.25, mostly
                // toward Vector3.right.
                up = Vector3.Lerp(Vector3.right, Vector3.Cross(velocity.normalized, new Vector3(0, 0, -1)), Mathf.Clamp(_currentMag / VelocityUpDampening, 0.0f, 1.0f));
                Powerup.transform.up = up;
            }
            else
            {
                Powerup.transform.up = GetWantedUp();
            }

        }
		
		public override void PlayerRespawn()
		{
			base.PlayerRespawn();
			this.Powerup.Visual.SetActive(true);
		}
    }
}
