/*
 * Screen overlay animation that shows one particle system per entry in SpillLocations. Awake
 * instantiates them inactive; each Play stops all of them, places each at its viewport location
 * with random jitter, moves them under the overlay canvas, then starts them.
 */
using com.syvefen.core.log;
using com.syvefen.fra.gamePlay;
using UnityEngine;

namespace com.syvefen.fra.powerups.animation
{
    public class ParticleSpillAnimation : IPowerupAnimation
    {
        public GameObject SpillPrefab;

        public Vector2[] SpillLocations;

        public float RandomizeLocationThreshold;

        ParticleSystem[] _spillObjects;

        void Awake()
        {
            // One spill per location, with matching indices; SpillPrefab must carry a
            // ParticleSystem on its root.
            _spillObjects = new ParticleSystem[SpillLocations.Length];
            for (int i = 0; i < SpillLocations.Length; i++)
            {
                GameObject go = GameObject.Instantiate(SpillPrefab);
                _spillObjects[i] = go.GetComponent<ParticleSystem>();
                _spillObjects[i].gameObject.SetActive(false);
            }
        }

        void Start()
        {

        }

        void Update()
        {

        }

        void PlaceSpills()
        {
            GameObject overlayCanvas = GameObject.Find("Canvas/Anchor/ScreenEffects");

            for (int i = 0; i < _spillObjects.Length; i++)
            {
                ParticleSystem spill = _spillObjects[i];
                // Each axis is jittered by up to RandomizeLocationThreshold in viewport units:
                // (0.5, 0.5) with threshold 0.1 lands between 0.4 and 0.6 on both axes.
                spill.transform.position = Camera.main.ViewportToWorldPoint(SpillLocations[i] + new Vector2(Random.Range(-RandomizeLocationThreshold, RandomizeLocationThreshold), Random.Range(-RandomizeLocationThreshold, RandomizeLocationThreshold)));
                // SetParent keeps the world transform by default, so the local z and scale are
                // reset afterward to sit flat on the canvas at unit scale.
                spill.transform.SetParent(overlayCanvas.transform);

                Vector3 localPosition = spill.transform.localPosition;
                localPosition.z = 0.0f;
                spill.transform.localPosition = localPosition;

                spill.transform.localScale = Vector3.one;
            }
        }

        void StartParticles()
        {
            foreach (ParticleSystem spill in _spillObjects)
            {
                spill.gameObject.SetActive(true);
                if (!spill.isPlaying)
                {
                    spill.Play();
                }
            }
        }

        public override void Play(string animationName, GameObject go, Powerup powerup)
        {
            // Stopping first lets a repeated Play restart every spill from its new position.
            StopParticles();
            PlaceSpills();
            StartParticles();

            base.Play(animationName, go, powerup);
        }

        void StopParticles()
        {
            foreach (ParticleSystem spill in _spillObjects)
            {
                if (spill.isPlaying)
                {
                    spill.Stop();
                }
                spill.gameObject.SetActive(false);
            }
        }

        public override void Hide()
        {

            // Only returns the component to its pool; the spills keep their state until the next
            // StopParticles.
            Return();
        }
    }
}
