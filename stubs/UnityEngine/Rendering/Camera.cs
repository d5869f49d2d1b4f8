// Stand-in for the Unity engine (headless): Camera with real orthographic projection maths; Render draws no scene
// objects (nothing is drawn headless), it clears the target texture to the background colour.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; }
        public Vector3 direction { get; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public class Camera : Behaviour
    {
        /// The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// The game is 2D: its cameras are orthographic.
        public bool orthographic => true;
        public float orthographicSize { get; set; } = 5f;
        const float NearClipPlane = 0.3f;
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize, w = h * aspect;
            var local = new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z);
            return transform.position + transform.rotation * local;
        }

        internal Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = orthographicSize, w = h * aspect;
            return new Vector3(local.x / (2f * w) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Ray ScreenPointToRay(Vector3 p) =>
            new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, NearClipPlane)), transform.rotation * Vector3.forward);

        public void Render()
        {
            if (targetTexture != null) targetTexture.Fill(backgroundColor);
        }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// Where the ray through a screen point meets the rectangle's plane, in the rectangle's own space;
        /// false when the ray runs along the plane. Without a camera the screen point is taken as world space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(screenPoint, Vector3.forward);
            Vector3 normal = rect.rotation * -Vector3.forward;
            float denom = Vector3.Dot(normal, ray.direction);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(normal, rect.position - ray.origin) / denom;
            localPoint = rect.InverseTransformPoint(ray.origin + ray.direction * t);
            return true;
        }
    }
}
