// Stand-in for the Unity engine (headless): Transform (hierarchy and TRS math through the parent chain) and RectTransform (layout state).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform m_Parent;
        readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition = Vector3.zero;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        internal virtual void CopyFrom(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition;
            m_LocalRotation = src.m_LocalRotation;
            m_LocalScale = src.m_LocalScale;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = Normalized(value); } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = Normalized(m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value); }
        }

        // Stored rotations are unit quaternions; a zero one (new Quaternion()) counts as no rotation.
        static Quaternion Normalized(Quaternion q)
        {
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n < 1e-6f ? Quaternion.identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        /// <summary>
        /// Scales are multiplied axis by axis, ignoring every rotation in the parent chain; Unity
        /// derives lossyScale from the world matrix, so the two differ once a rotated parent has a
        /// non-uniform scale.
        /// </summary>
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = FromTo(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = FromTo(Vector3.up, value); } }
        /// <summary>
        /// Setting forward here turns the object by the shortest arc from Vector3.forward, which
        /// can leave it rolled about that axis; Unity sets it with Quaternion.LookRotation, which
        /// keeps the object upright against world up.
        /// </summary>
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = FromTo(Vector3.forward, value); } }

        // The shortest rotation taking direction a onto direction b.
        static Quaternion FromTo(Vector3 a, Vector3 b)
        {
            if (b.sqrMagnitude < 1e-12f) return Quaternion.identity;
            b = b.normalized;
            float dot = a.x * b.x + a.y * b.y + a.z * b.z;
            Vector3 axis = Vector3.Cross(a, b);
            if (dot < -0.999999f)
            {
                axis = Vector3.Cross(a, Vector3.forward);
                if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(a, Vector3.up);
                axis = axis.normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            float s = (float)Math.Sqrt((1f + dot) * 2f);
            return new Quaternion(axis.x / s, axis.y / s, axis.z / s, s * 0.5f);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
            Vector3 q = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(q.x, m_LocalScale.x), Div(q.y, m_LocalScale.y), Div(q.z, m_LocalScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        // Turns the object about its own axes.
        public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }

        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }

        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        // Reparenting can change whether the object is active in the hierarchy: OnEnable/OnDisable follow.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            SetParentSilently(parent, worldPositionStays);
            if (parent != null && go.m_Registered) go.Register(parent.gameObject.m_SceneHandle);
            bool now = go.activeInHierarchy;
            if (was != now) { if (now) go.Activate(); else go.Deactivate(); }
        }

        internal void SetParentSilently(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent) return;
            for (Transform t = parent; t != null; t = t.m_Parent)
                if (t == this) { Debug.LogError("A transform can't be made a child of itself or of its children."); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (m_Parent != null && parent == null) gameObject.m_SceneHandle = root.gameObject.m_SceneHandle;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
            m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        internal void HandOver(Transform next)
        {
            next.CopyFrom(this);
            next.m_Parent = m_Parent;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = next;
            foreach (Transform c in m_Children) c.m_Parent = next;
            next.m_Children.AddRange(m_Children);
            m_Children.Clear();
            m_Parent = null;
        }

        internal void AttachTo(Transform parent)
        {
            m_Parent = parent;
            parent.m_Children.Add(this);
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        // Find: a direct child by name, or a path of names ("Anchor/LoadingBar"); inactive children count.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        List<Transform> Siblings()
        {
            if (m_Parent != null) return m_Parent.m_Children;
            var roots = new List<Transform>();
            foreach (GameObject go in UnityHost.LiveObjects())
                if (go.transform.m_Parent == null) roots.Add(go.transform);
            return roots;
        }

        /// <summary>
        /// For a root object the index is taken among the root objects of every live GameObject, in
        /// creation order; Unity counts only the roots of the object's own scene.
        /// </summary>
        public int GetSiblingIndex() { return Siblings().IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // A root object is left where it is in this stub, unlike Unity, which also reorders
            // root objects within their scene.
            if (m_Parent == null) return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
    }

    // Layout state of a UI element: anchors, pivot and size; its anchored position is kept in step with localPosition.
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100f, 100f);

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r) { m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_Pivot = r.m_Pivot; m_SizeDelta = r.m_SizeDelta; }
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        Rect ParentRect { get { return parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); } }

        Vector2 Size
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * pr.width, m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * pr.height);
            }
        }

        public Rect rect
        {
            get { Vector2 s = Size; return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y); }
        }

        // Where the anchored position is measured from, in the parent's space.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(pr.x + (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x) * pr.width,
                                   pr.y + (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y) * pr.height);
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector2 r = AnchorReference; return new Vector2(localPosition.x - r.x, localPosition.y - r.y); }
            set { Vector2 r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = new Vector2(value.x, value.y); localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }

        public Vector2 offsetMin
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x - m_SizeDelta.x * m_Pivot.x, a.y - m_SizeDelta.y * m_Pivot.y); }
            set
            {
                Vector2 o = offsetMin, a = anchoredPosition;
                float dx = value.x - o.x, dy = value.y - o.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x - dx, m_SizeDelta.y - dy);
                anchoredPosition = new Vector2(a.x + dx * (1f - m_Pivot.x), a.y + dy * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { Vector2 a = anchoredPosition; return new Vector2(a.x + m_SizeDelta.x * (1f - m_Pivot.x), a.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
            set
            {
                Vector2 o = offsetMax, a = anchoredPosition;
                float dx = value.x - o.x, dy = value.y - o.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
                anchoredPosition = new Vector2(a.x + dx * m_Pivot.x, a.y + dy * m_Pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = ParentRect;
            if (axis == Axis.Horizontal) m_SizeDelta = new Vector2(size - (m_AnchorMax.x - m_AnchorMin.x) * pr.width, m_SizeDelta.y);
            else m_SizeDelta = new Vector2(m_SizeDelta.x, size - (m_AnchorMax.y - m_AnchorMin.y) * pr.height);
        }
    }
}
