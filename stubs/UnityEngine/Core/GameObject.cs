// Stand-in for the Unity engine (headless): GameObject (active state, tags, layers, components, Find by name and path).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Asset;
        internal bool m_Registered;
        internal int m_SceneHandle;
        Transform m_Transform;

        /// <summary>
        /// Any string is taken here; Unity throws for a tag that is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// No range check in this stub; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_Transform = (Transform)CreateComponent(rect ? typeof(RectTransform) : typeof(Transform));
            Register(SceneManagement.SceneManager.ActiveHandle);
            if (components != null)
                foreach (Type t in components)
                    if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        // An asset (a prefab or a placeholder from Resources): in no scene, never awake, found by no Find.
        internal GameObject(string name, bool asset, Type transformType)
        {
            this.name = name;
            m_Asset = asset;
            m_Transform = (Transform)CreateComponent(transformType);
        }

        internal void Register(int sceneHandle)
        {
            for (int i = 0; i < m_Transform.childCount; i++) m_Transform.GetChild(i).gameObject.Register(sceneHandle);
            m_SceneHandle = sceneHandle;
            if (m_Registered) return;
            m_Registered = true;
            UnityHost.AddLive(this);
        }

        internal static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false, src.m_Transform.GetType()) { tag = src.tag, layer = src.layer, m_ActiveSelf = src.m_ActiveSelf };
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            go.m_Transform.CopyFrom(src.m_Transform);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = go.CreateComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            for (int i = 0; i < src.m_Transform.childCount; i++)
            {
                GameObject child = CopyTree(src.m_Transform.GetChild(i).gameObject, map);
                child.m_Transform.AttachTo(go.m_Transform);
            }
            return go;
        }

        Component CreateComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) UnityHost.AddBehaviour(mb);
            return c;
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public SceneManagement.Scene scene
        {
            get
            {
                Transform t = m_Transform;
                while (t.parent != null) t = t.parent;
                return new SceneManagement.Scene(t.gameObject.m_SceneHandle);
            }
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_Asset || !m_ActiveSelf) return false;
                Transform p = m_Transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) Activate(); else Deactivate();
        }

        // Awake and OnEnable on the behaviours of this object and its active children (preorder).
        internal void Activate()
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (!activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    mb.AwakeOnce();
                    if (mb.enabled && activeInHierarchy) mb.DoEnable();
                }
            }
            for (int i = 0; i < m_Transform.childCount; i++)
            {
                GameObject child = m_Transform.GetChild(i).gameObject;
                if (child.m_ActiveSelf) child.Activate();
            }
        }

        internal void Deactivate()
        {
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    if (mb.m_EnabledCalled) mb.DoDisable();
                    mb.StopAllCoroutines();
                }
            for (int i = 0; i < m_Transform.childCount; i++)
            {
                GameObject child = m_Transform.GetChild(i).gameObject;
                if (child.m_ActiveSelf) child.Deactivate();
            }
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) Deactivate();
            SendDestroy();
            m_Transform.SetParentSilently(null, false);
            MarkDestroyed();
        }

        void SendDestroy()
        {
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) { mb.m_Awoken = false; mb.Send("OnDestroy"); }
            for (int i = 0; i < m_Transform.childCount; i++) m_Transform.GetChild(i).gameObject.SendDestroy();
        }

        void MarkDestroyed()
        {
            for (int i = 0; i < m_Transform.childCount; i++) m_Transform.GetChild(i).gameObject.MarkDestroyed();
            m_Destroyed = true;
            foreach (Component c in m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) mb.CancelAll();
            }
            UnityHost.RemoveLive(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                // A RectTransform takes the place of the plain Transform, as in Unity.
                if (componentType.IsInstanceOfType(m_Transform)) return null;
                var rect = (Transform)CreateComponent(componentType);
                m_Components.Remove(rect);
                m_Components[m_Components.IndexOf(m_Transform)] = rect;
                m_Transform.HandOver(rect);
                m_Transform.m_Destroyed = true;
                m_Transform = rect;
                return rect;
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = CreateComponent(componentType);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.AwakeOnce();
                if (mb.enabled && activeInHierarchy && !mb.m_Destroyed) mb.DoEnable();
            }
            return c;
        }

        internal void RemoveComponent(Component c) { m_Components.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(list, false, true);
            return list.ToArray();
        }

        // The object itself is always searched; its children only while active, unless includeInactive.
        void Collect<T>(List<T> list, bool children, bool includeInactive)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) list.Add(t);
            if (!children) return;
            for (int i = 0; i < m_Transform.childCount; i++)
            {
                GameObject child = m_Transform.GetChild(i).gameObject;
                if (includeInactive || child.activeInHierarchy) child.Collect(list, true, includeInactive);
            }
        }

        public T GetComponentInChildren<T>()
        {
            var list = new List<T>();
            Collect(list, true, false);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, true, includeInactive);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            T[] all = GetComponentsInParent<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) t.gameObject.Collect(list, false, includeInactive);
            return list.ToArray();
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        // Find: an active object by name, or by path ("Canvas/Anchor/LoadingBar"; a leading '/' means from a root).
        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string path = fromRoot ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in UnityHost.LiveObjects())
            {
                if (go.name != first || !go.activeInHierarchy || (fromRoot && go.m_Transform.parent != null)) continue;
                if (slash < 0) return go;
                Transform t = go.m_Transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// An unknown tag simply gives an empty array here; Unity throws when the tag is not
        /// defined in the project.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in UnityHost.LiveObjects())
                if (go.activeInHierarchy && go.tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}
