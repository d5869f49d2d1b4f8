/*
 * Registers the most recently awakened kill line in a static Instance so any code can call
 * IsBelow. IsBelow compares a game object's world y with the line's y, and returns false while no
 * line exists.
 */
using UnityEngine;

namespace com.syvefen.fra.gamePlay
{
    public class KillLine : MonoBehaviour
    {
        public static KillLine Instance;

        void Awake ()
        {
            Instance = this;
        }

        // Use this for initialization
        void Start ()
        {
	
        }

        void OnDestroy()
        {
            // Only the registered line clears the reference, so destroying an older line leaves a
            // newer one in place.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        // Update is called once per frame
        void Update ()
        {
	
        }

        public static bool IsBelow(GameObject go)
        {
            if (Instance)
            {
                return go.transform.position.y < Instance.transform.position.y;
            }

            return false;
        }

        void OnDrawGizmos()
        {

        }
    }
}
