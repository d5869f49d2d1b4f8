/*
 * Keeps a persistent list of game objects that ShutdownRestart can recreate: objects register
 * through LoadForShutdownRestart, and a restart replaces each one with a fresh copy and destroys
 * the original.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.syvefen.fra.globals
{
    public class Singularity : MonoBehaviour
    {
        private static Singularity _instance = null;
        public static Singularity Instance
        {
            get {
                // Created on first use; it is marked to survive scene loads only once its Start
                // runs.
                if(!_instance)
                    _instance = new GameObject() {name = "_SINGULARITY"}.AddComponent<Singularity>();
                return _instance;
            }
        }

        private List<GameObject> universe = new List<GameObject>();

        private void Start()
        {
            DontDestroyOnLoad(this);
        }

        public static void LoadForShutdownRestart(GameObject obj)
        {
            if (!Instance.universe.Contains(obj))
                Instance.universe.Add(obj);
        }

        public static void ShutdownRestart()
        {
            List<GameObject> newUniverse = new List<GameObject>();
            var i = -1;
            // The count is taken before the loop, so objects that register again from their own
            // Awake during Instantiate do not extend it, and those entries are dropped when the
            // list is cleared.
            var maxI = Instance.universe.Count;
            while (++i < maxI)
            {
                var clone = Instantiate(Singularity.Instance.universe[i]);
                // Keeps the original name instead of the one Instantiate assigns.
                clone.name = Instance.universe[i].name;
                newUniverse.Add(clone);
                Destroy(Instance.universe[i]);
            }
            Instance.universe.Clear();
            Instance.universe = newUniverse;
        }

        private void Update()
        {

        }
    }
}
