using UnityEngine;

namespace com.syvefen.fra.utils
{
    /// <summary>
    /// Empty hooks kept so UI events can still point at StopPlayer and ResumePlayer.
    /// </summary>
    public class DebugButton : MonoBehaviour
    {
        public void Awake()
        {
        }

        // Use this for initialization
        public void Start()
        {
        }

        // Update is called once per frame
        public void Update()
        {
        }

        public void StopPlayer()
        {
        }

        public void ResumePlayer()
        {
        }
    }
}
