/*
 * Builds one animation pool per assigned prefab and hands out pooled animations by type. Awake
 * registers this manager in EffectModule.AnimationPoolManager and fills the pools.
 * GetPowerupAnimation finds the pool whose EntryType matches, borrows an instance and reparents it
 * to the caller's transform.
 */
using System.Collections.Generic;
using UnityEngine;
using com.syvefen.core.log;
using com.syvefen.fra.gamePlay;

namespace com.syvefen.fra.powerups.animation
{
    public class PowerupAnimationPoolManager : MonoBehaviour
    {
        private List<PowerupAnimationPool> _poolList;

        public GameObject lightningBoltPrefab;
        public GameObject darkCloudsPrefab;
        public GameObject shrinkrayPrefab;
        public GameObject snowstormPrefab;
        public GameObject shrinkrayCloudsPrefab;

        void Awake()
        {
            _poolList = new List<PowerupAnimationPool>();
            EffectModule.AnimationPoolManager = this;
            Init(null);
        }

        public void Init(List<Player> players)
        {
            // A second call does nothing once pools exist, so the call in Awake is the one that
            // builds them.
            if (_poolList.Count > 0)
            {
                return;
            }
            _poolList.Add(CreatePool(lightningBoltPrefab));
            _poolList.Add(CreatePool(darkCloudsPrefab));
            _poolList.Add(CreatePool(shrinkrayPrefab));
            _poolList.Add(CreatePool(snowstormPrefab));
            _poolList.Add(CreatePool(shrinkrayCloudsPrefab));
        }

        PowerupAnimationPool CreatePool(GameObject prefab)
        {
            // Each pool lives on its own child object; pool.Init reads the pool size from the
            // prefab and takes EntryType from its first instance.
            GameObject poolGameObject = new GameObject("PowerupAnimationPool(Code)");
            poolGameObject.transform.parent = this.transform;

            PowerupAnimationPool pool = poolGameObject.AddComponent<PowerupAnimationPool>();
            pool.Init(prefab);

            return pool;
        }

        public IPowerupAnimation GetPowerupAnimation(IPowerupAnimation.EPowerupAnimationType type, Transform parent)
        {
            foreach (PowerupAnimationPool pool in _poolList)
            {
                // Only the first pool with a matching type is asked. If it returns null because an
                // exclusive animation is still in use, the search stops there.
                if (pool.EntryType == type)
                {
                    IPowerupAnimation ret = pool.GetAnimation(); // try to grab an animation form the pool

                    if (ret == null)
                    {
                        return null;
                    }

                    ret.transform.SetParent(parent); // child to player so it moves as well

                    return ret;
                }
            }

            // Reached only when no pool has this type, for example when the type is INVALID or a
            // prefab slot was empty.
            Loggers.Animation.Warn("PooledAnimation: Did not find animation pool for object of type: {0}", type.ToString());
            return null;
        }
    }
}
