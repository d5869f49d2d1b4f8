// Stand-in for the Unity engine (headless): Animator and its controller as state holders; no clip is sampled.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController() { }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        /// The state last asked for, and where in it (normalized time); null when stopped.
        internal string m_State;
        internal float m_NormalizedTime;

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = stateName;
            m_NormalizedTime = normalizedTime;
        }

        public void Stop() { m_State = null; }
    }
}
