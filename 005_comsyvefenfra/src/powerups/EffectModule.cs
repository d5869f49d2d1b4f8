/*
 * Plays a powerup's configured effects once an event of the chosen trigger type arrives: sounds, a
 * sprite swap, Animator or Spine clips, a particle system, a pooled powerup animation, and Spine
 * attachments on a skeleton or on players. Callers send events through RequestTrigger, which
 * either calls Activate at once or leaves a countdown for Update to finish. Activate runs each
 * effect whose field is set. Attachments added to players are remembered so that deactivation or
 * destruction can take them off again. The Powerup property is read by most effects, so it must be
 * set before any trigger.
 */
using UnityEngine;

using System.Collections.Generic;

using com.syvefen.fra.gamePlay.objects;
using com.syvefen.fra.gamePlay;


using com.syvefen.fra.powerups;

namespace com.syvefen.fra.powerups
{
    public class EffectModule : MonoBehaviour
    {
        /// <summary>
        /// Chooses the player PlaySound passes to GameplaySound: User takes the powerup owner,
        /// Victim takes the Player on the triggering object, and None plays nothing through
        /// PlaySound.
        /// </summary>
        public enum ESoundOwner
        {
            None,
            User,
            Victim
        }

        /// <summary>
        /// RequestTrigger matches these only by equality with TriggerOn, except that
        /// PowerupDeactivate also clears attachments whatever TriggerOn is.
        /// </summary>
        public enum TriggerType
        {
            PowerupActivate = 0,
            Idle,
            OnTriggerEnter,
            Delay,
            BuffHit,
            PowerupDeactivate,
            OnHit,
            OnKill,
            OnActivate,
            OnDone,
            BuffDeflect,
            OnCollision,
            OnSticky,
            OnSuicide,
            BuffReplace,
            OnInfected
        }

        /// <summary>
        /// Sets where ParticleActivate parents its spawned copy. With an Animator, Camera also
        /// makes LateUpdate pin the powerup to the screen and raises its sprite sorting.
        /// </summary>
        public enum EParentingType
        {
            None,
            Player,
            Powerup,
            Camera
        }

        public TriggerType TriggerOn;
        /// <summary>
        /// Seconds counted down in place by Update, so once a delayed activation has fired the
        /// value stays at or below zero and later triggers activate at once.
        /// </summary>
        public float TriggerDelay;
        /// <summary>
        /// True while a delayed activation is waiting for the countdown.
        /// </summary>
        bool _triggered;

        //Sound Effects
        [Header("Sound")]
        public GameObject Sound;
        [Header("Secondary Sound Options")]
        public AudioClip SoundClip;
        public ESoundOwner SoundOwner;

        //Animation
        [Header("Animation")]
        public Spine.Unity.SkeletonAnimation SpineAnimation;
        public int SpineTrack;
        public Animator Animator;
        public com.syvefen.fra.powerups.animation.IPowerupAnimation PowerupAnimation;
        [Header("Want Looping? Add same animation to Additionals")]
        public List<string> StringAdditional = new List<string>();
        public string StringParameter;

        public ParticleSystem ParticleSystem;
        private ParticleSystem _particleSystem;
        public EParentingType ParentingType;

        public bool IgnoreOwner;

        public Powerup Powerup { get; set; }
        public static com.syvefen.fra.powerups.animation.PowerupAnimationPoolManager AnimationPoolManager { get; set; }
        
        public Sprite VisualSwapSprite;
        public int VisualSwapSpriteLevel;

        //Attachments
        [Header("Attachments")]
        public bool AttachmetIncrement;
        int _attachmentTriggeredCount;
        /// <summary>
        /// Entry 0 is the Spine slot name and the later entries are attachment names for that slot,
        /// so at least two entries are needed to attach anything.
        /// </summary>
        public List<string> Attachments = new List<string>();
        public Spine.Unity.SkeletonAnimation AttachmentsSpine;
        private Spine.Skeleton _attachmenSkeleton;
        /// <summary>
        /// Removed players are set to null rather than taken out of the list, and a player is added
        /// again on each attach.
        /// </summary>
        private List<Player> _attachedToPlayers = new List<Player>();
        private GameObject _delayedTriggeredObject;

        void Awake()
        {

        }

        void Start()
        {
        }

        void OnDestroy()
        {
            // Unity's object test treats a destroyed copy as false, so a copy already destroyed
            // with its parent is skipped.
            if (_particleSystem)
            {
                Destroy(_particleSystem.gameObject);
            }

            //remove attachments
            ApplyAttachments(null, false);
        }

        void OnPowerupDeactivate()
        {
            //remove attachments
            ApplyAttachments(null, false);
        }

        void Update()
        {
            if (_triggered)
            {
                if (TriggerDelay > 0f)
                {
                    // Example: a delay of 0.5 with frames of 0.2 leaves 0.3, then 0.1, then -0.1,
                    // so activation happens on the third frame.
                    TriggerDelay -= Time.deltaTime;

                    if (TriggerDelay <= 0f)
                    {
                        _triggered = false;
                        Activate(_delayedTriggeredObject);
                    }
                }
            }
        }

        void LateUpdate()
        {
            UpdateAnimatorPosition();
        }

        void UpdateAnimatorPosition()
        {
            if (Animator && ParentingType == EffectModule.EParentingType.Camera)
            {
                // Half the orthographic size becomes the scale, so a size of 10 gives a scale of
                // 5. Viewport (1,0) is the bottom-right screen corner, moved one unit forward on
                // z.
                float zoom = Camera.main.orthographicSize * 0.5f;
                Powerup.Visual.transform.localScale = new Vector3( zoom, zoom, 1);
                Powerup.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, 0)) + Vector3.forward;
            }
        }


        public void RequestTrigger(TriggerType type, GameObject go)
        {
            // Handled before the TriggerOn filter so attachments are cleared even for modules that
            // listen for another event. When TriggerOn is also PowerupDeactivate, the call goes on
            // to activate.
            if (type == TriggerType.PowerupDeactivate)
            {
                OnPowerupDeactivate();
                
            }

            if (type != TriggerOn)
            {
                return;
            }

            // The first trigger with a delay starts the countdown; one arriving while it runs only
            // replaces the target object. Update activates once when the countdown crosses zero,
            // so the latest object wins.
            if (_triggered || TriggerDelay > 0f)
            {
                _delayedTriggeredObject = go;
                _triggered = true;
                return;
            }

            // No delay is pending, so the effects run now against go.
            Activate(go);
        }

        void PlaySound(GameObject go)
        {
            if (SoundOwner == ESoundOwner.User)
            {
                GameplaySound.PlaySound(Powerup.Owner, GameplaySound.ESound.PUSOUND, SoundClip, null);
            }
            else if (SoundOwner == ESoundOwner.Victim)
            {
                GameplaySound.PlaySound(go.GetComponent<Player>(), GameplaySound.ESound.PUSOUND, SoundClip, null);
            }

        }

        private void SwapSprite()
        {
            // The Powerup's SwapSpriteLevel works as a priority shared by its modules. A module
            // swaps only at an equal or higher level and then raises it, so after level 2 a level
            // 1 swap is skipped, and with equal levels the later swap wins.
            if (VisualSwapSpriteLevel >= Powerup.SwapSpriteLevel)
            {
                Powerup.SwapSpriteLevel = VisualSwapSpriteLevel;
                SpriteRenderer sr = Powerup.Visual.GetComponentInChildren<SpriteRenderer>();
                if (sr)
                {
                    sr.sprite = VisualSwapSprite;
                }
                else
                {
                    Debug.LogError("No SpriteRenderer found in Powerup Visual for EffectModule Sprite Swap");
                }
            }
        }


        void ApplyAttachments(GameObject attachee, bool attach)
        {
            int indexTo = 1; //Assume index starts from one 

            // With 4 entries (slot plus 3 names) successive attaches use indexes 1, 2, 3, then
            // 1+3=4 reaches the count and wraps to 1 with the counter reset, giving 1, 2, 3, 1, 2,
            // 3.
            if (attach && AttachmetIncrement)
            {
                indexTo = indexTo + _attachmentTriggeredCount;
                if (indexTo >= Attachments.Count)
                {
                    indexTo = 1; //index starts from one as first is reset index
                    _attachmentTriggeredCount = 0;
                }

                _attachmentTriggeredCount++;
            }

            if (attach)
            {
                // A fixed AttachmentsSpine takes priority over the target. Its skeleton is kept so
                // that removal can clear the slot later.
                if ( AttachmentsSpine != null)
                {
                    _attachmenSkeleton = AttachmentsSpine.skeleton;
                    _attachmenSkeleton.SetAttachment(Attachments[0], Attachments[indexTo]); //Assume index starts from one
                }
                else if (attachee)
                {
                    Player player = attachee.GetComponent<Player>();
                    Spine.Skeleton playerSkeleton = null;

                    if (player)
                    {
                        playerSkeleton = player.Spine.GetSkeleton();
                    }

                    if (playerSkeleton != null)
                    {
                        // A player is recorded only when it has a Spine skeleton, so removal calls
                        // only reach players that could take an attachment.
                        _attachedToPlayers.Add(player);
                        player.AddAttachment(Attachments[0], Attachments[indexTo], Powerup);
                    }
                }
            }
            else
            {
                // Each player still alive is asked to drop this powerup's attachment from the
                // slot.
                for (int i =0;i<_attachedToPlayers.Count;i++)
                {
                    if (_attachedToPlayers[i])
                    {
                        _attachedToPlayers[i].RemoveAttachment(Attachments[0], Powerup) ;
                        _attachedToPlayers[i] = null;
                    }
                }

                if (_attachmenSkeleton != null)
                {
                    // A null attachment name empties the slot on the fixed skeleton.
                    _attachmenSkeleton.SetAttachment(Attachments[0], null);
                    _attachmenSkeleton = null;
                }
            }
        }

        public void Activate(GameObject go)
        {
            // Attachments and both sounds come before the IgnoreOwner return, so they still happen
            // when the visual effects are skipped.
            if (Attachments.Count > 0)
            {
                ApplyAttachments(go, true);
            }

            // The Sound object's own AudioSource plays only while this module's object is active.
            // SoundClip instead goes through GameplaySound and depends on the triggering object
            // being active.
            if (Sound != null && this.gameObject.activeSelf)
            {
                AudioSource aSource = Sound.GetComponent<AudioSource>();

                if (aSource.enabled && aSource.isActiveAndEnabled)
                {
                    aSource.Play();
                }
            }

            if (SoundClip != null && go.activeSelf)
            {
                PlaySound(go);
            }

            // When the owner is the main player, the sprite swap, animations, particles and pooled
            // animation are skipped.
            if (IgnoreOwner && Powerup.Owner.MainPlayer)
            {
                return;
            }

            if (VisualSwapSprite)
            {
                SwapSprite();
            }

            //activate effects
            if (Animator != null)
                AnimatorActivate();

            if (SpineAnimation != null)
                SpineActivate();

            if (ParticleSystem != null)
                ParticleActivate();

            // if it was a swap sprite powerup, there may not be a powerup animation
            if (PowerupAnimation)
            {
                PlayPooledPowerupAnimation(
                    PowerupAnimation,
                    PowerupAnimation.PType,
                    go,
                    StringParameter,
                    Powerup);
            }
        }

        void ParticleActivate()
        {
            // Only a source with no parent is copied. The copy starts at the owner's position and
            // is stored for OnDestroy, and each activation spawns a new copy.
            if (!ParticleSystem.transform.parent)
            {
                _particleSystem = Instantiate(ParticleSystem) as ParticleSystem;
                _particleSystem.transform.position = Powerup.Owner.transform.position;
                switch (ParentingType)
                {
                    case EParentingType.None:
                        _particleSystem.transform.SetParent(null);
                        break;
                    case EParentingType.Player:
                        _particleSystem.transform.SetParent(Powerup.Owner.transform);
                        break;
                    case EParentingType.Powerup:
                        // Powerup parenting starts the copy at the visual's position instead of
                        // the owner's.
                        _particleSystem.transform.position = Powerup.Visual.transform.position;
                        _particleSystem.transform.SetParent(Powerup.transform);
                        break;
                    case EParentingType.Camera:
                        _particleSystem.transform.SetParent(Camera.main.transform);
                        break;
                    default:
                        break;
                }
            }
            ParticleSystem.Play();

        }

        void SpineActivate()
        {
            // SetAnimation replaces the track with StringParameter played once. Each additional
            // name is then queued after it, looping, with no delay.
            SpineAnimation.state.SetAnimation(SpineTrack, StringParameter, false);

            for (int i = 0; i < StringAdditional.Count; i++)
            {
                SpineAnimation.state.AddAnimation(SpineTrack, StringAdditional[i], true, 0);
            }
        }

        void AnimatorActivate()
        {
            UpdateAnimatorPosition();
            // The upper bound is exclusive, so 3 entries give 0 to 2. With none the result is 0,
            // but the count check runs first, so the list is not indexed.
            int randIndex = Random.Range(0, StringAdditional.Count);
            if (StringAdditional.Count > 0 && !string.IsNullOrEmpty(StringAdditional[randIndex]))
            {
                // Layer -1 and normalized time 0 restart the state from its beginning even if it
                // is already playing.
                Animator.Play(StringAdditional[randIndex], -1, 0f);
            }
            else if (!string.IsNullOrEmpty(StringParameter))
            {
                Animator.Play(StringParameter, -1, 0f);
            }
            else
            {
                Debug.LogWarning("String parameter missing to play animation");
            }

            if (ParentingType == EParentingType.Camera)
            {
                SpriteRenderer sr = Animator.gameObject.GetComponent<SpriteRenderer>();
                // The order is offset per player, for example 101 for PlayerIdentity 2, so each
                // player's camera overlay sorts separately.
                sr.sortingOrder = 99 + Powerup.Owner.PlayerIdentity;
            }
        }

        /// <summary>
        /// The pooledAnimation argument is only tested for null. The instance that plays comes from
        /// the static AnimationPoolManager by type with the powerup's transform, so the manager
        /// must be assigned before any call.
        /// </summary>
        public static void PlayPooledPowerupAnimation(
            com.syvefen.fra.powerups.animation.IPowerupAnimation pooledAnimation,
            com.syvefen.fra.powerups.animation.IPowerupAnimation.EPowerupAnimationType pooledAnimationType,
            GameObject go,
            string animationName,
            Powerup powerup)
        {
            if (pooledAnimation != null)
            {
                com.syvefen.fra.powerups.animation.IPowerupAnimation powerupAnimation = 
                    AnimationPoolManager.GetPowerupAnimation(pooledAnimationType, powerup.transform);

                if (powerupAnimation)
                {
                    powerupAnimation.Play(animationName, go, powerup);
                }
            }
        }
    }
}
