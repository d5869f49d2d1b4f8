using UnityEngine;
using com.syvefen.core.log;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.gamePlay.objects;

namespace com.syvefen.fra.powerups.animation
{
    /// <summary>
    /// Base for pooled screen animations; instances live under their pool and go back there through
    /// Return.
    /// </summary>
    public abstract class IPowerupAnimation : MonoBehaviour
    {
        public enum EPowerupAnimationType
        {
            INVALID = 0,
            DARKCLOUDS = 1,
            LIGHTNINGBOLT = 2,
            SHRINKRAY = 3,
            SNOWSTORM = 4,
            SHRINKRAYCLOUDS = 5
        }

        public EPowerupAnimationType PType;
        public Powerup Powerup { get; set; }

        [Header("PoolInfo")]
        public bool OnlyIfAvailable; // if pooled animation should only be provided if there is one available aka not used by another powerup
        public int NumberOfObjectsToPool;

        private PowerupAnimationPool poolRef;
        public GameplaySound.ESound PlaySound = GameplaySound.ESound.SEE_LIST_HERE;

        public virtual void Play(string animationName, GameObject go, Powerup powerup)
        {
            //Play a sound if one is set and a gameobject was provided
            if((int)PlaySound > -1 && go != null)
            {
                Player player = go.GetComponent<Player>();
                if(player != null)
                {
                    GameplaySound.PlaySound(player, PlaySound, go.transform);
                }
            }
        }

        public abstract void Hide();

        /// <summary>
        /// Deactivation is the pool's "free" marker, checked by OnlyIfAvailable.
        /// </summary>
        void Inactive()
        {
            gameObject.SetActive(false);
        }

        //Returns this instance of the animation to its parent pool (PowerupAnimationPool)
        public void Return()
        {
            if (poolRef != null)
            {
                Loggers.Animation.Debug("PooledAnimation: Return animation to pool. Type {0}", poolRef.EntryType);
                transform.SetParent(poolRef.transform);
                Inactive();
            }
        }

        void OnDisable()
        {
            gameObject.SetActive(false);
        }

        public virtual void Init(PowerupAnimationPool poolRef)
        {
            // Init immediately returns the instance, so fresh pool entries start parented and
            // inactive.
            this.poolRef = poolRef;
            
            Return();
        }
    }
}
