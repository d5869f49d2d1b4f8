// Stand-in for the Unity engine (headless): UnityEvent and UnityAction; Invoke really calls the listeners in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { if (call != null) m_Calls.Add(call); }
        public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
        public void RemoveAllListeners() { m_Calls.Clear(); }
        // Over a copy, so that a listener may add or remove listeners while the event runs.
        public void Invoke() { foreach (UnityAction call in m_Calls.ToArray()) call(); }
    }
}
