/*
 * MonoBehaviour exposing a count Num (default 1) and a Delay (default 0.5) as editable fields.
 */
using UnityEngine;

namespace com.syvefen.fra.powerups
{
    public class PowerupRepeat : MonoBehaviour
    {
        public int Num = 1;
        public float Delay = 0.5f;
        
        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Update()
        {
        }
    }
}
