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
            UnityHost.CancelInvokes(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return UnityHost.Start(this, routine);
        }

        /// <summary>
        /// Only the overload that takes a Coroutine exists here; Unity can also stop a coroutine by
        /// its IEnumerator or by its method name.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.Stop(); }

        public void StopAllCoroutines() { UnityHost.StopCoroutines(this); }

        /// <summary>
        /// InvokeRepeating, CancelInvoke and IsInvoking are not defined in this stub, though
        /// Unity's MonoBehaviour has them.
        /// </summary>
        public void Invoke(string methodName, float time) { UnityHost.AddInvoke(this, methodName, time); }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
