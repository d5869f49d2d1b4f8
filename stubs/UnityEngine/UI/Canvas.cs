// Stand-in for the Unity engine (headless): Canvas, CanvasGroup and CanvasRenderer as state holders; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        /// A screen-space canvas covers the whole screen.
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }

    public class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class CanvasRenderer : Component
    {
        Mesh m_Mesh;
        Material m_Material;

        public void Clear() { m_Mesh = null; m_Material = null; }
        public void SetMaterial(Material material, Texture texture) { m_Material = material; }
        public void SetMesh(Mesh mesh) { m_Mesh = mesh; }
    }
}
