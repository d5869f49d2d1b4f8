// Stand-in for the Unity engine (headless): sprites, materials, shaders, meshes and renderers as state holders; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        protected Sprite() { }
        /// The sprite's extent in world units; a blank placeholder sprite has none.
        public Bounds bounds { get; internal set; }
    }

    public class Shader : Object
    {
        Shader(string name) { this.name = name; }
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// The shader of that name, the same one each time.
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                // Any name yields a shader, made on first request and kept for later calls;
                // Unity's Shader.Find gives null for a shader it does not have.
                if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader(name);
                return s;
            }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        /// An unset property reads as 0.
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var p in mat.m_Floats) m_Floats[p.Key] = p.Value;
            mainTexture = mat.mainTexture;
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        Material m_Material;
        MaterialPropertyBlock m_Block;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
        /// The renderer's own material; made on first use when it has none, as Unity instantiates one.
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material(Shader.Find("Sprites/Default"))); }
            set { m_Material = value; }
        }

        /// Whether some enabled camera has the renderer's position in its view.
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.isActiveAndEnabled) continue;
                    // Only the renderer's position is tested against each camera's viewport, with
                    // z ignored; Unity judges by the renderer's bounds, so a sprite partly on
                    // screen but with its position off screen counts as not visible here.
                    Vector3 v = c.WorldToViewportPoint(transform.position);
                    if (v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1) return true;
                }
                return false;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = properties; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        Color m_StartColor = Color.white, m_EndColor = Color.white;
        float m_StartWidth = 1f, m_EndWidth = 1f;

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count) { Array.Resize(ref m_Positions, Math.Max(0, count)); }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }

        public void SetPositions(Vector3[] positions) { Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length)); }
        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    /// Editor drawing aids; there is no editor view headless.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class GUI
    {
        /// Set by immediate-mode GUI controls when their input changes; no such GUI runs headless.
        public static bool changed { get; set; }
    }

    public class GUIStyle { }
}
