// Stand-in for the Unity engine (headless): MonoBehaviour (messages found by reflection, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnabledCalled;

        static readonly ConcurrentDictionary<(Type, string), MethodInfo> s_Messages = new ConcurrentDictionary<(Type, string), MethodInfo>();

        // A message method of this name, public or private, declared on the class or a base class below MonoBehaviour;
        // one without parameters first, else one with a single parameter.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            return s_Messages.GetOrAdd((type, name), key =>
            {
                MethodInfo withArg = null;
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != key.Item2 || m.IsGenericMethodDefinition) continue;
                        int n = m.GetParameters().Length;
                        if (n == 0) return m;
                        if (n == 1 && withArg == null) withArg = m;
                    }
                return withArg;
            });
        }

        // Calls a message; an exception is logged and the frame goes on, as in Unity. A Start returning IEnumerator runs as a coroutine.
        internal void Send(string message, object arg = null)
        {
            MethodInfo m = FindMethod(GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine && !m_Destroyed) StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); }
        }

        internal void AwakeOnce()
        {
            if (m_Awoken) return;
            m_Awoken = true;
            Send("Awake");
        }

        internal void DoEnable()
        {
            if (m_EnabledCalled) return;
            m_EnabledCalled = true;
            Send("OnEnable");
        }

        internal void DoDisable()
        {
            if (!m_EnabledCalled) return;
            m_EnabledCalled = false;
            Send("OnDisable");
        }

        internal void CancelAll()
        {
            StopAllCoroutines();
            CancelInvoke();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return UnityHost.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMethod(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            if (gameObject == null || !gameObject.activeInHierarchy) return StartCoroutine(routine);
            return UnityHost.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.Stop(); }

        public void StopCoroutine(IEnumerator routine) { UnityHost.StopCoroutines(this, c => c.m_Root == routine); }

        public void StopCoroutine(string methodName) { UnityHost.StopCoroutines(this, c => c.m_MethodName == methodName); }

        public void StopAllCoroutines() { UnityHost.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { UnityHost.AddInvoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            UnityHost.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() { UnityHost.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { UnityHost.CancelInvokes(this, methodName); }

        public bool IsInvoking() { return UnityHost.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return UnityHost.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
