/*
 * Keeps a pool of ship objects built from a resource prefab, lends one out per network id and
 * takes it back on release. Init must run first: it loads the prefab, creates the id map and both
 * lists, and spawns eight inactive copies. If the prefab does not load, Init only logs an error
 * and leaves the collections uncreated. getReadyObject moves an object from the ready list into
 * the taken list and the id map, and releaseObject reverses those steps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.syvefen.core.network.gameserver
{
    public class PooledNetworkedObjects
    {
        /// <summary>
        /// Only sets how many copies Init makes up front. getReadyObject instantiates extras once
        /// the ready list is empty, and released extras join the ready list, so the pool can grow
        /// past eight.
        /// </summary>
        private const int _numberOfNetworkedObjects = 8;

        /// <summary>
        /// getReadyObject reloads the prefab only if this is null; Init always assigns it.
        /// </summary>
        public GameObject _prefabToUse;

        private List<NetworkedObject> _readyObjects;
        private List<NetworkedObject> _takenObjects;
        /// <summary>
        /// Through these methods, an object is in this map exactly while it is in _takenObjects.
        /// </summary>
        private Dictionary<int, NetworkedObject> _idMap;
        
        /// <summary>
        /// Returns null for an unmapped id. The warning flag lets callers that only probe stay
        /// quiet.
        /// </summary>
        public NetworkedObject getActiveObject(int id, bool logWarningIfNoPlayerFound)
        {
            NetworkedObject player = null;
            _idMap.TryGetValue(id, out player);
            if (player == null && logWarningIfNoPlayerFound) Debug.LogWarning("Could not find object " + id + " among " + _idMap.Count + " objects in map");
            return player;
        }
        
        private bool alreadyContainsId(int id)
        {
            return _idMap.ContainsKey(id);
        }

        /// <summary>
        /// A duplicate id returns the object already mapped and takes nothing from the pool. Ready
        /// objects are taken from the front while releases append at the back, so reuse is
        /// first-in-first-out. For example, after Init there are 8 ready objects and the first call
        /// leaves 7.
        /// </summary>
        public NetworkedObject getReadyObject(int id)
        {
            if (alreadyContainsId(id))
            {
                Debug.LogWarning("Trying to add already existing object " + id);
                return _idMap[id];
            }

            if (_readyObjects.Count > 0)
            {
                NetworkedObject pooledObject = _readyObjects[0];
                pooledObject.gameObject.SetActive(true);
                _readyObjects.RemoveAt(0);
				_takenObjects.Add(pooledObject);
                _idMap.Add(id, pooledObject);
                Debug.Log("Using pooled object, remaining: " + _readyObjects.Count + " now in id map " + _idMap.Count);
                return pooledObject;
            }
            // The pool is empty. The new instance is placed at y = -1000 like the pooled ones, but
            // it goes straight into the taken list and reaches the ready list only when released.
            Debug.Log("Possible leak, creating new resource");
            if (_prefabToUse == null)
                _prefabToUse = Resources.Load<GameObject>("Prefabs/Ingame/Actors/Networked Ship");
            GameObject instantiated = (GameObject)GameObject.Instantiate(_prefabToUse, new Vector3(0, -1000, 0), new Quaternion());
            NetworkedObject networkedObjectInstantiated = instantiated.GetComponent<NetworkedObject>();
            networkedObjectInstantiated.gameObject.SetActive(true);
            _takenObjects.Add (networkedObjectInstantiated);
            _idMap.Add(id, networkedObjectInstantiated);
            return networkedObjectInstantiated;
        }

        /// <summary>
        /// An unknown id logs a warning and changes nothing. The released object is deactivated so
        /// it stays hidden until reused.
        /// </summary>
        public void releaseObject(int id)
        {
            var networkedObject = getActiveObject(id, true);
            if (networkedObject != null)
            {
				_takenObjects.Remove(networkedObject);
                _readyObjects.Add(networkedObject);
                _idMap.Remove(id);
                networkedObject.gameObject.SetActive(false);
            }
        }

        public void EnemyDamageEnemy(int id1, int id2)
        {
        }

        public void EnemyKilled(Vector3 position)
        {

        }

        public void EnemyDisconnected(int id)
        {

        }

        public void EnemySpawn(Vector3 position)
        {
            
        }

        public void Init()
        {
            _prefabToUse = Resources.Load<GameObject>("Prefabs/Ingame/Actors/Networked Ship");
            if (_prefabToUse != null)
            {
                _idMap = new Dictionary<int, NetworkedObject>();
                _readyObjects = new List<NetworkedObject>();
				_takenObjects = new List<NetworkedObject>();
                
                for( int i = 0; i < _numberOfNetworkedObjects; i++)
                {           
                    // Parked at y = -1000 and then deactivated, so pooled ships are not visible.
                    GameObject instantiated = (GameObject) GameObject.Instantiate(_prefabToUse, new Vector3(0, -1000, 0), new Quaternion());
                    NetworkedObject networkedObjectInstantiated = instantiated.GetComponent<NetworkedObject>();
                    instantiated.SetActive(false);
                    _readyObjects.Add(networkedObjectInstantiated);
                }
            }
            else
            {
                Debug.LogError("Pooled networkded objects prefab is null");
            }
        }
    }
}
