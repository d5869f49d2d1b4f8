/*
 * Handles per-player overlays: an indicator parented above the main player, a bullseye that marks
 * whichever player the main player's roulette value selects, and a speech bubble that trails its
 * owner. Update refreshes the bullseye after the base update, and LateUpdate moves and turns the
 * bubble inside a rectangle around the main camera. Powerup pickup, powerup use and race-finish
 * callbacks are forwarded to the bubble, which Awake creates hidden.
 */
using com.syvefen.fra.model;
using com.syvefen.fra.spine;
using Spine.Unity;
using UnityEngine;

namespace com.syvefen.fra.gamePlay.abilities
{
    public class PlayerAbilityIndicator : PlayerAbility
    {
        public GameObject IndicatorPrefab;
        private GameObject _indicator;
        public GameObject Bullseye;
        /// <summary>
        /// Static, so it holds the renderer of the most recently created indicator across all
        /// instances.
        /// </summary>
        public static SpriteRenderer IndicatorRenderer;

        public GameObject SpeechBubble;
        private PlayerSpeechBubble _speechBubble;

        public Vector3 offset = Vector3.up;

        bool logErrorOnce = true;
        
        private Vector3 SpeechBubbleOffset = new Vector3(0f, 1f, 0f);
        private float _speechBubbleLerp = 0.5f;
        private float _speedBubbleRotationLerp = 1.0f;
        private float _speedBubbleRotationMinLerp = 0.1f;

        protected override void Awake()
        {
            if (Bullseye)
            {
                Bullseye.SetActive(false);
            }

            if (SpeechBubble)
            {
                // The bubble is a separate unparented instance, so UpdateSpeechBubble has to place
                // it in world space each frame.
                _speechBubble = Instantiate(SpeechBubble).GetComponent<PlayerSpeechBubble>();
                _speechBubble.gameObject.SetActive(false);
            }

            base.Awake();
        }

        protected override void Start()
        {
            // Only the main player's instance creates the indicator; it is placed at offset from
            // the owner and then parented so it moves with it.
            if (IndicatorPrefab && Owner.MainPlayer)
            {
                _indicator = Instantiate(IndicatorPrefab);
                IndicatorRenderer = _indicator.GetComponentInChildren<SpriteRenderer>();
                _indicator.transform.position = Owner.transform.position + offset;
                _indicator.transform.SetParent(Owner.transform);
            }

            base.Start();
        }

        public override void HideIndicator()
        {
            if(_indicator != null)
            {
                _indicator.SetActive(false);
            }
        }

        protected override void Update()
        {
            base.Update();
            UpdateBullseye();
        }

        void LateUpdate()
        {
            // Runs after all Update calls of the frame.
            UpdateSpeechBubble();
        }

        void UpdateBullseye()
        {
            // A ghost owner hides the bullseye and drops the reference, so this instance shows no
            // bullseye afterwards.
            if (Owner.IsGhost)
            {
                if (Bullseye && Bullseye.activeSelf)
                {
                    Bullseye.SetActive(false);
                    Bullseye = null;
                }
                return;
            }

            if (!GameController.MainPlayer || !GameController.MainPlayer.GameStarted)
            {
                if (Bullseye && Bullseye.activeSelf)
                {
                    Bullseye.SetActive(false);
                }
                return;
            }

            if (GameController.GameMode == GameMode.Onboarding)
            {
                if (Bullseye && Bullseye.activeSelf)
                {
                    Bullseye.SetActive(false);
                }
                return;
            }

            if (Owner == null || GameController.MainPlayer == null)
            {
                if (logErrorOnce)
                {
                    logErrorOnce = false;
                }
                return;
            }

            // Roulette picks a player by index modulo the player count: with 3 players a roulette
            // of 7 marks the player whose identity is 1.
            bool showBullseye = Owner.PlayerIdentity == GameController.MainPlayer.Roulette % GameController.Players.Count;

            if (GameController.MainPlayer.Roulette == -1)
            {
                showBullseye = false;
            }

            if (!Owner.Alive)
            {
                showBullseye = false;
            }

            if (Bullseye)
            {
                // A BoneFollower is attached the first time the bullseye is shown, pinning it to
                // the model's head_mid bone without its rotation.
                if (showBullseye && !Bullseye.gameObject.GetComponent<BoneFollower>())
                {
                    BoneFollower follower = Bullseye.gameObject.AddComponent<BoneFollower>();
                    if (follower)
                    {
                        follower.SkeletonRenderer = Owner.PlayerModel.GetComponentInChildren<SkeletonRenderer>();
                        follower.boneName = "head_mid";
                        follower.followBoneRotation = false;
                    }
                }

                // SetActive is called only when the state changes.
                if (Bullseye && Bullseye.activeSelf != showBullseye)
                {
                    Bullseye.SetActive(showBullseye);
                }
            }
        }

        void UpdateSpeechBubble()
        {
            // The rotation blend falls from 1.0 to its 0.1 floor over 0.9 seconds and then holds,
            // so the bubble turns fast at first and smoothly afterwards.
            if (_speedBubbleRotationLerp > _speedBubbleRotationMinLerp)
            {
                _speedBubbleRotationLerp -= Time.deltaTime;
                if (_speedBubbleRotationLerp <= _speedBubbleRotationMinLerp)
                {
                    _speedBubbleRotationLerp = _speedBubbleRotationMinLerp;
                }
            }

            if (_speechBubble)
            {
                // The bubble's right axis is turned toward the direction from the owner to the
                // bubble.
                _speechBubble.SetRight(Vector3.Slerp(_speechBubble.transform.right, -(Owner.transform.position - _speechBubble.transform.position), _speedBubbleRotationLerp));

                Vector3 targetPosition = Owner.transform.position + SpeechBubbleOffset;
                float offset = 0.5f;
                // The target is kept in a rectangle around the camera: half the viewport width
                // each side less a 0.5 margin, and from a quarter of the height below to
                // height/2.5 above; with camera x 0 and width 20, x stays within -9.5 to 9.5.
                float maxX = Camera.main.transform.position.x + GamePlayCamera.ViewportWorldWidth/2 - offset;
                float minX = Camera.main.transform.position.x - GamePlayCamera.ViewportWorldWidth/2 + offset;

                float maxY = Camera.main.transform.position.y + GamePlayCamera.ViewportWorldHeight / 2.5f - offset;
                float minY = Camera.main.transform.position.y - GamePlayCamera.ViewportWorldHeight / 4.0f + offset;
                // When the target falls outside, the follow factor rises toward 1.0 (horizontal)
                // or 0.9 (vertical) so the bubble catches up faster; inside, it decays back to
                // 0.5.
                if (targetPosition.x > maxX || targetPosition.x < minX)
                {
                    _speechBubbleLerp = Mathf.Clamp(_speechBubbleLerp + Time.deltaTime, 0.5f, 1.0f);
                }
                else if (targetPosition.y > maxY || targetPosition.y < minY)
                {
                    _speechBubbleLerp = Mathf.Clamp(_speechBubbleLerp + Time.deltaTime, 0.5f, 0.9f);
                }
                else
                {
                    _speechBubbleLerp = Mathf.Clamp(_speechBubbleLerp - Time.deltaTime, 0.5f, 0.9f);
                }

                targetPosition.x = Mathf.Clamp(targetPosition.x, minX, maxX);
                targetPosition.y = Mathf.Clamp(targetPosition.y, minY, maxY);
                _speechBubble.transform.position = Vector3.Slerp(_speechBubble.transform.position, targetPosition, _speechBubbleLerp);
            }
        }
        public override void OnPickupPowerupMessage(int senderId, int powerupId)
        {
            // Only pickup messages sent by this ability's owner reach the bubble.
            if (senderId == Owner.PlayerIdentity)
            {
                if(_speechBubble)
                {
                    _speechBubble.OnPickupPowerupMessage(powerupId, Owner);
                }
            }
        }

        public override void UsePowerup(int powerUpId, int identifier, bool repeat = false, System.Collections.Generic.List<int> targets = null)
        {
            // Every use is forwarded whatever the identifier; the base method is not called.
            if(_speechBubble)
            {
                _speechBubble.OnUsePowerup(powerUpId, identifier, Owner);
            }
        }

        public override void OnRaceFinished()
        {
            base.OnRaceFinished();

            if(_speechBubble)
            {
                _speechBubble.gameObject.SetActive(false);
            }
        }
    }
}
