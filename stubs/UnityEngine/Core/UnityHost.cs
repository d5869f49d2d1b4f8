// Stand-in for the Unity engine (headless): the frame loop a host drives (UnityHost.RunFrame) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    // What Unity's player loop does, one call per frame: Start, FixedUpdate, Update, coroutines and invokes,
    // LateUpdate, end-of-frame coroutines, then the destroys that were asked for.
    public static class UnityHost
    {
        enum Phase { Fixed, Update, EndOfFrame }

        sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
            public bool Cancelled;
        }

        static readonly List<GameObject> s_Live = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_Destroys = new List<Object>();
        static bool s_InFrame, s_QuitPending;
        static int s_Pass;
        internal static bool InFixedStep;

        // Set by Application.Quit: the host stops calling RunFrame.
        public static bool QuitRequested { get; private set; }

        public static void RunFrame()
        {
            if (s_InFrame) throw new InvalidOperationException("RunFrame called from inside a frame");
            s_InFrame = true;
            try
            {
                Time.BeginFrame();
                SceneManagement.SceneManager.ProcessPending();
                RunStarts();
                while (Time.timeScale > 0f && Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    InFixedStep = true;
                    try
                    {
                        CallAll("FixedUpdate");
                        RunCoroutines(Phase.Fixed);
                    }
                    finally { InFixedStep = false; }
                }
                CallAll("Update");
                RunCoroutines(Phase.Update);
                RunInvokes();
                CallAll("LateUpdate");
                RunCoroutines(Phase.EndOfFrame);
                RunDestroys();
            }
            finally { s_InFrame = false; }
            if (s_QuitPending) DoQuit();
        }

        // OnApplicationPause(paused) to every awake behaviour, as when the app goes to (or comes back from) the background.
        public static void SendApplicationPause(bool paused)
        {
            if (paused) PlayerPrefs.Save();
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Awoken && !mb.m_Destroyed) mb.Send("OnApplicationPause", paused);
        }

        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            if (s_InFrame) s_QuitPending = true; else DoQuit();
        }

        static void DoQuit()
        {
            s_QuitPending = false;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Awoken && !mb.m_Destroyed) mb.Send("OnApplicationQuit");
            PlayerPrefs.Save();
            foreach (GameObject go in s_Live.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null) go.DestroyNow();
        }

        internal static void AddLive(GameObject go) { s_Live.Add(go); }
        internal static void RemoveLive(GameObject go) { s_Live.Remove(go); }
        internal static GameObject[] LiveObjects() { return s_Live.ToArray(); }
        internal static void AddBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

        static void RunStarts()
        {
            for (int round = 0; round < 10; round++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (!mb.m_Destroyed && mb.m_EnabledCalled && !mb.m_Started)
                    {
                        mb.m_Started = true;
                        any = true;
                        mb.Send("Start");
                    }
                if (!any) return;
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_EnabledCalled && mb.m_Started) mb.Send(message);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator (also a WWW) runs nested.
        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
                IEnumerator e = c.m_Stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { c.m_Done = true; Debug.LogException(ex, c.m_Owner); return; }
                if (!more) { c.m_Stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                c.m_Frame = Time.frameCount;
                c.m_Pass = s_Pass;
                if (y is WaitForSeconds w) c.m_ResumeAt = Time.time + w.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame && c.m_Pass != s_Pass;
            if (w is WaitForFixedUpdate) return phase == Phase.Fixed && c.m_Pass != s_Pass;
            if (phase != Phase.Update || Time.frameCount <= c.m_Frame) return false;
            if (w is WaitForSeconds) return Time.time >= c.m_ResumeAt;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        static void RunCoroutines(Phase phase)
        {
            s_Pass++;
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Owner.m_Destroyed) c.m_Done = true;
                if (!c.m_Done && Ready(c, phase)) Step(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == (object)owner) c.m_Done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = Time.time + time });
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (e.Owner == (object)owner) e.Cancelled = true;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Cancelled || e.Owner.m_Destroyed) { e.Cancelled = true; continue; }
                if (Time.time < e.At) continue;
                e.Cancelled = true;
                MethodInfo m = MonoBehaviour.FindMethod(e.Owner.GetType(), e.Method);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                    continue;
                }
                try { m.Invoke(e.Owner, null); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, e.Owner); }
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        internal static void ScheduleDestroy(Object obj) { s_Destroys.Add(obj); }

        static void RunDestroys()
        {
            foreach (Object obj in s_Destroys.ToArray())
            {
                s_Destroys.Remove(obj);
                if (obj) obj.DestroyNow();
            }
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }
    }

    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastReal;
        internal static float s_Time, s_FixedTime;
        static float s_DeltaTime;

        public static float time { get { return UnityHost.InFixedStep ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return UnityHost.InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        // Advances the clocks by the real time since the last frame (a long pause counts as maximumDeltaTime, as in Unity).
        internal static void BeginFrame()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            float real = (float)(now - s_LastReal);
            s_LastReal = now;
            s_DeltaTime = Math.Min(real, maximumDeltaTime) * timeScale;
            s_Time += s_DeltaTime;
            frameCount++;
        }
    }
}
