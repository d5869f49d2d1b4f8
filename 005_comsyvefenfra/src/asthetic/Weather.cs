/*
 * Spawns one weather particle system per background layer and varies a WindZone and the particle
 * emission rates over time. Awake gathers the sibling objects under the parent Background. Start
 * pairs them index by index with the LayeredSystems prefabs and then sets up the wind. Update
 * counts down a random interval, after which the wind strength and the emission rates are
 * re-rolled together.
 */
using System.Collections.Generic;
using com.syvefen.fra.scenes;
using UnityEngine;

namespace com.syvefen.fra.asthetic
{
    public class Weather : MonoBehaviour
    {
        public List<ParticleSystem> LayeredSystems = new List<ParticleSystem>();

        private Background _backgroundController;
        /// <summary>
        /// Children of the Background transform other than this object, in hierarchy order; index i
        /// is paired with LayeredSystems[i].
        /// </summary>
        private List<GameObject> _foundLayers = new List<GameObject>();
        private WindZone wind;
        private List<ParticleSystem> _systems = new List<ParticleSystem>();
        /// <summary>
        /// Amount added to every spawned system's emission rate by the previous roll. The next roll
        /// subtracts it, so rates stay relative to the authored value.
        /// </summary>
        private float _lastEmissionVariation;
        public float MaxWind = 0.3f;
        public int EmissionVariation = 20;
        public float VariationTime = 20f;
        private float _windChangeTimer;
        private bool _firstCycle = true;
        public float NoEmissionFirstCyclePerc = 0.5f;
        private bool _loaded = false;

        private void Awake()
        {
            _backgroundController = GetComponentInParent<Background>();
            if (_backgroundController)
            {
                for (int i = 0; i < _backgroundController.transform.childCount; i++)
                {
                    var child = _backgroundController.transform.GetChild(i).gameObject;
                    if (child != gameObject)
                    {
                        _foundLayers.Add(child);
                    }
                }
            }
        }

        private void ApplyVariation()
        {
            // Because EmissionVariation is an int, the integer overload is used, so the default
            // gives whole numbers from -20 to 19. Example: an authored rate of 50 and a roll of 7
            // give 57; a later roll of -3 gives 57 - 7 - 3 = 47.
            float variation = Random.Range(-EmissionVariation, EmissionVariation);
            bool noEmissionFirstCycle = Random.Range(0f, 1f) < NoEmissionFirstCyclePerc;
            for (int i = 0; i < _systems.Count; i++)
            {
                var system = _systems[i];
                if (!system)
                {
                    continue;
                }

                // On the first roll, with probability NoEmissionFirstCyclePerc, the rate is
                // lowered by the full EmissionVariation and existing particles are removed, so the
                // scene can start with lighter weather.
                if (_firstCycle && noEmissionFirstCycle)
                {
                    variation = -EmissionVariation;
                    system.Clear();
                }

                system.emissionRate -= _lastEmissionVariation;
                system.emissionRate += variation;
            }

            _firstCycle = false;
            _lastEmissionVariation = variation;
        }

        private void LoadWind()
        {
            wind = GetComponent<WindZone>();
            wind.radius = 100f;
            ChangeWind();
            ApplyVariation();
        }

        private void ChangeWind()
        {
            // The next re-roll comes after VariationTime to twice VariationTime seconds, which is
            // 20 to 40 with the defaults. windMain takes a random signed strength within MaxWind.
            _windChangeTimer = Random.Range(VariationTime, VariationTime + VariationTime);
            wind.windMain = Random.Range(-MaxWind, MaxWind);
        }

        private void UpdateWind()
        {
            // A timer at or below zero stops the cycle. ChangeWind keeps the timer positive as
            // long as VariationTime is positive.
            if (_windChangeTimer <= 0f) return;

            _windChangeTimer -= Time.deltaTime;
            if (_windChangeTimer <= 0f)
            {
                ChangeWind();
                ApplyVariation();
            }
        }

        private Vector3 ApplyTopOfScreen(Vector3 pos)
        {
            pos.y = transform.position.y;
            return pos;
        }

        private void Load()
        {
            if (_loaded) return;
            _loaded = true;
            if (_foundLayers.Count == 0)
            {
                Debug.LogWarning("weather background layers not found!");
                return;
            }

            for (int i = 0; i < _foundLayers.Count; i++)
            {
                // Pairing stops at the shorter of the two lists. A null prefab skips its layer
                // without shifting the later pairs.
                if (i >= LayeredSystems.Count)
                {
                    break;
                }

                if (!LayeredSystems[i])
                {
                    continue;
                }

                var system = Instantiate(LayeredSystems[i]);
                // Keeps the layer's x and z but uses this object's height, so every system emits
                // from the same line.
                system.transform.position = ApplyTopOfScreen(_foundLayers[i].transform.position);
                system.transform.SetParent(_foundLayers[i].transform);
                _systems.Add(system);
            }
        }

        private void Start()
        {
            // Load must run before LoadWind, because ApplyVariation only touches systems already
            // in _systems.
            Load();
            LoadWind();
        }


        private void Update()
        {
            UpdateWind();
        }

        private void OnDrawGizmos()
        {
        }
    }
}
