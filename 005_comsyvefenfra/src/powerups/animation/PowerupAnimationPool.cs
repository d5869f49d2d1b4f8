using System.Collections.Generic;
using UnityEngine;
using com.syvefen.core.log;

namespace com.syvefen.fra.powerups.animation
{
    /// <summary>
    /// Fixed-size ring of preinstantiated animations of one type; lending rotates through slots
    /// instead of searching for a free one.
    /// </summary>
    public class PowerupAnimationPool : MonoBehaviour
    {
        List<IPowerupAnimation> _powerupAnimationPool;
        public int MaxObjectsInPool;
        int _currentIndex;
        public IPowerupAnimation.EPowerupAnimationType EntryType;

        //Initializes and fills this pool with an instance of animationPrefab
        public void Init(GameObject animationPrefab)
        {
            //Ge the number of pooled objects from the instance
            GameObject tmp = GameObject.Instantiate(animationPrefab);
            IPowerupAnimation animation = tmp.GetComponent<IPowerupAnimation>();
            int num = animation.NumberOfObjectsToPool;

            //Destroy the tmp instance
            Destroy(tmp);

            //init pool variables
            MaxObjectsInPool = num;
            _powerupAnimationPool = new List<IPowerupAnimation>();

            for (int i = 0; i < MaxObjectsInPool; i++)
            {
                GameObject anim = GameObject.Instantiate(animationPrefab);
                IPowerupAnimation ani = anim.GetComponent<IPowerupAnimation>();

                //save the type 
                if (EntryType == IPowerupAnimation.EPowerupAnimationType.INVALID)
                {
                    EntryType = ani.PType;
                    Loggers.Animation.Trace("PooledAnimation: Created pools type is: {0}", EntryType.ToString());
                }

                if (ani != null)
                {
                    ani.Init(this);
                    _powerupAnimationPool.Add(ani);
                }
                else
                {
                    Loggers.Animation.Error("PooledAnimation: Trying to add PowerupAnimationObject to PowerupAnimationPool but no PowerupAnimation Component is attached" + anim);
                    // Failed entries are not added, yet MaxObjectsInPool still counts them.
                    Destroy(anim);
                }
            }
        }

        //returns an instance the animation we need if one is available in our pool. 
        public IPowerupAnimation GetAnimation()
        {
            // Takes the next slot in round-robin order even if it is still playing, unless
            // OnlyIfAvailable forbids that.
            IPowerupAnimation anim = _powerupAnimationPool[_currentIndex];

            if (anim == null)
            {
                return null;
            }

            //don't allow animations to be played that need to be exclusive use 
            if(anim.OnlyIfAvailable && anim.gameObject.activeSelf)
            {
                Loggers.Animation.Debug("PooledAnimation: Could not get {0} animation from pool. None Available.", EntryType.ToString());
                return null;
            }

            //Activate new GO and init new animation
            anim.gameObject.SetActive(true);

            //increase current index
            _currentIndex++;
            // Wraps so the index stays within the number of slots.
            if (_currentIndex >= MaxObjectsInPool)
                _currentIndex = 0;

            Loggers.Animation.Debug("PooledAnimation: Lending out Animation:{0}. State:{1}", anim.ToString(), anim.gameObject.activeSelf);

            return anim;
        }

        //returns an instance the animation we need if one is available in our pool. 
        public IPowerupAnimation GetAnimationIgnoreOnlyIfAvailable()
        {
            // Unlike GetAnimation, this hands out the slot even while it is in use.
            IPowerupAnimation anim = _powerupAnimationPool[_currentIndex];

            //Activate new GO and init new animation
            anim.gameObject.SetActive(true);

            //increase current index
            _currentIndex++;
            if (_currentIndex >= MaxObjectsInPool)
                _currentIndex = 0;

            return anim;
        }
    }
}
