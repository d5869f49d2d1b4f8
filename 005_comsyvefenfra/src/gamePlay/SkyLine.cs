/*
 * Stores the most recently awakened sky line in a static Instance. IsAbove compares a game
 * object's world y with the line's y, and returns false while no instance exists.
 */
using UnityEngine;

namespace com.syvefen.fra.gamePlay
{
    public class SkyLine : MonoBehaviour
    {
        public static SkyLine Instance;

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
            Instance = null;
        }

        // Update is called once per frame
        void Update ()
        {
	
        }

        public static bool IsAbove(GameObject go)
        {
            if (Instance)
            {
                // This is a strict comparison, so an object exactly at the line's height does not
                // count as above.
                return go.transform.position.y > Instance.transform.position.y;
            }

            return false;
        }

        void OnDrawGizmos()
        {

        }
    }
}
