// Stand-in for the Unity engine (headless): the things a coroutine can yield (Coroutine, WaitForSeconds, AsyncOperation, ...).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_Frame, m_Pass;
        internal bool m_Done;

        internal void Stop() { m_Done = true; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public sealed class WaitForFixedUpdate { }

    // Yielded as an IEnumerator: it keeps the coroutine waiting a frame at a time while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // A background operation (a scene load): done when its owner says so; a coroutine yielding it waits for that.
    public class AsyncOperation
    {
        bool m_Done;

        public bool isDone { get { return m_Done; } }

        internal void Complete() { m_Done = true; }
    }
}
