/*
 * Keeps a static registry of every live killing object: each one adds itself in Awake and removes
 * itself in OnDestroy. On Start, the object at the head of the list sorts the whole list by
 * position and gives out 1-based Ids, so Ids depend only on layout and not on load order. A
 * trigger hit on the local player sends this object's Id and ObjectType to the Player.
 * OnPlayerKilledBy later plays the matching hit or block sound on the object that
 * GetKillingLevelObject finds by Id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.syvefen.fra;
using com.syvefen.fra.network;
using com.syvefen.fra.network.gameserver;
using UnityEngine.Assertions;

namespace com.syvefen.fra.gamePlay.objects
{
    public class KillingLevelObject : MonoBehaviour
    {
        public DeathAnimation AvatarKillAnimation;
        /// <summary>
        /// Shared by all instances. Entries leave it only through OnDestroy or
        /// ClearKillingLevelObjectList.
        /// </summary>
        private static List<KillingLevelObject> _killingLevelObjects = new List<KillingLevelObject>();
        public int Id { get; set; }
        public KillingObjectType ObjectType;
        public float Repawntime;
        /// <summary>
        /// Threshold for IsKillingLevelObject: any value below it, including zero and negatives,
        /// counts as a level kill object.
        /// </summary>
        public const int LEVELKILLOBJECTHIGHESTID = 10000;

        internal void Awake()
        {
            _killingLevelObjects.Add(this);
        }

        internal void Start()
        {
            // Unity runs Awake on scene objects before any Start, so the list is complete here and
            // only its first entry does the numbering. For example, three objects get Ids 1, 2 and
            // 3 in sorted order.
            if (this == _killingLevelObjects[0])
            {
                SortKillingObjects();

                for (int index = 0; index < _killingLevelObjects.Count; index++)
                {
                    _killingLevelObjects[index].Id = index + 1;
                }
            }
        }

        public static bool IsKillingLevelObject(int powerupType)
        {
            return powerupType < LEVELKILLOBJECTHIGHESTID;
        }

        internal void OnDestroy()
        {
            _killingLevelObjects.Remove(this);
        }

        private void SortKillingObjects()
        {
            _killingLevelObjects.Sort(new Comparison<KillingLevelObject>((a, b) =>
                {
                    // X values equal within float.Epsilon fall back to y order. For example, (2,5)
                    // sorts before (2,7), and both sort after (1,9).
                    if (Math.Abs(a.transform.position.x - b.transform.position.x) < float.Epsilon)
                    {
                        return a.transform.position.y.CompareTo(b.transform.position.y);
                    }
                    return a.transform.position.x.CompareTo(b.transform.position.x);
                }));
        }

        /// <summary>
        /// Linear search by Id. It returns null when nothing matches, including before Start has
        /// numbered the objects, while every Id is still 0.
        /// </summary>
        public static KillingLevelObject GetKillingLevelObject(int id)
        {
            for (int index = 0; index < _killingLevelObjects.Count; index++)
            {
                if (_killingLevelObjects[index].Id == id)
                {
                    return _killingLevelObjects[index];
                }
            }
            return null;
        }

        public static void ClearKillingLevelObjectList()
        {
            _killingLevelObjects.Clear();
        }

        public AudioClip hitClip;
        public AudioClip blockedClip;
        public AudioSource soundSource;

        /// <summary>
        /// Does nothing when the source or the clip is missing. The clip is assigned even to a
        /// disabled source, but it plays only when the source is enabled.
        /// </summary>
        private void PlaySound(AudioClip clip)
        {
            if (soundSource && clip)
            {
                soundSource.clip = clip;
                if (soundSource.enabled)
                {
                    soundSource.Play();
                }
            }
        }

        /// <summary>
        /// LETHAL picks hitClip and BLOCK picks blockedClip. Any other hit type leaves clip null,
        /// so no sound plays.
        /// </summary>
        public void OnPlayerKilledBy(PlayerHitMessage.HitType hitType)
        {
            AudioClip clip = null;
            if (hitType == PlayerHitMessage.HitType.LETHAL)
            {
                clip = hitClip;
            }
            else if (hitType == PlayerHitMessage.HitType.BLOCK)
            {
                clip = blockedClip;
            }

            PlaySound(clip);
        }

        void OnTriggerEnter2D(Collider2D c)
        {
            // Only colliders on the LocalPlayer layer with a Player component get reported.
            if (c.gameObject.layer == LayerMask.NameToLayer("LocalPlayer"))
            {
                Player player = c.gameObject.GetComponent<Player>();
                if (player)
                {
                    player.HitByKillingLevelObject(Id, ObjectType);
                }
            }
        }
    }
}
