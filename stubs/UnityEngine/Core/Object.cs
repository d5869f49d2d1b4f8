// Stand-in for the Unity engine (headless): UnityEngine.Object, the base of engine objects (destroyed-equals-null, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        int m_Id = Interlocked.Increment(ref s_NextId);
        string m_Name;
        internal bool m_Destroyed;

        /// <summary>
        /// Unlike Unity, where touching the name of a destroyed object throws
        /// MissingReferenceException, reading or setting it here still works.
        /// </summary>
        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }

        public override int GetHashCode() { return m_Id; }

        // Instantiate: a GameObject (or a component's GameObject) is copied with its components and children;
        // references inside the copied tree are pointed at the copies, as Unity does.
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, false, default(Vector3), default(Quaternion)); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, false, default(Vector3), default(Quaternion)); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, false, default(Vector3), default(Quaternion)); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, true, position, rotation); }

        static Object Clone(Object original, Transform parent, bool worldStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                // This is a shallow copy, so arrays, lists and other objects held in fields are
                // shared with the original; Unity instead copies serialized fields anew when it
                // instantiates such an object.
                var copy = (Object)original.MemberwiseClone();
                copy.m_Id = Interlocked.Increment(ref s_NextId);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = GameObject.CopyTree(go, map);
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            clone.name = go.name + "(Clone)";
            if (parent != null) clone.transform.SetParentSilently(parent, worldStays);
            if (setPose) { clone.transform.position = position; clone.transform.rotation = rotation; }
            clone.Register(parent != null ? parent.gameObject.m_SceneHandle : SceneManagement.SceneManager.ActiveHandle);
            if (clone.activeInHierarchy) clone.Activate();
            return map[original];
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            Assembly standIns = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool standIn = t.Assembly == standIns;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!standIn && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object c) ? c : o;
            Type t = value.GetType();
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            // Any other reference, such as an instance of a serializable class, is shared between
            // the copy and the original; Unity gives the copy its own instance of such a
            // serialized field.
            return value;
        }

        // Destroy takes effect at the end of the frame, as in Unity.
        public static void Destroy(Object obj) { if (!IsNull(obj)) UnityHost.ScheduleDestroy(obj); }

        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }

        internal virtual void DestroyNow() { m_Destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_SceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindLive(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in FindLive(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in UnityHost.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }
}
