// Stand-in for the Unity engine (headless): Component and Behaviour (the parts every component shares).
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject?.transform; } }

        public override string name { get { return m_GameObject?.name; } set { if (m_GameObject != null) m_GameObject.name = value; } }

        /// <summary>
        /// Goes to GameObject.CompareTag, a plain string comparison, so an undefined tag just gives
        /// false here, where Unity logs an error.
        /// </summary>
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }

        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(false); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (this is MonoBehaviour mb)
            {
                if (mb.m_EnabledCalled) mb.DoDisable();
                if (mb.m_Awoken) { mb.m_Awoken = false; mb.Send("OnDestroy"); }
                mb.CancelAll();
            }
            m_Destroyed = true;
            m_GameObject?.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) { mb.AwakeOnce(); mb.DoEnable(); } else if (mb.m_EnabledCalled) mb.DoDisable();
                }
            }
        }

        /// <summary>
        /// Does not check whether OnEnable has run, as Unity's does, so it is already true inside
        /// Awake of an enabled behaviour on an active object.
        /// </summary>
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }
}
