// Stand-in for the Unity engine (headless): input. There is no touch screen, mouse or keyboard: no touches, no
// buttons held, the pointer at the origin. The on-screen keyboard keeps its text and open state.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public TouchPhase phase { get; }
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
    }

    public static class Input
    {
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
    }

    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard s_Current;
        bool m_Active = true, m_Canceled;

        TouchScreenKeyboard(string text) { this.text = text; }

        public static TouchScreenKeyboard Open(string text) { return s_Current = new TouchScreenKeyboard(text ?? ""); }

        /// Whether an opened keyboard is showing.
        public static bool visible => s_Current != null && s_Current.m_Active;

        public string text { get; set; }
        /// Hiding the keyboard from code cancels it.
        public bool active { get { return m_Active; } set { if (m_Active && !value) m_Canceled = true; m_Active = value; } }
        public bool wasCanceled => m_Canceled;
        /// Only a typist can press Done; headless the keyboard is closed by code (canceled) or stays open.
        public bool done => !m_Active && !m_Canceled;
    }
}
