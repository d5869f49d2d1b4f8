// Stand-in for the Unity engine (headless): EventSystems (UI base behaviour, pointer data, handler interfaces).
// There is no pointer input headless, so nothing is ever under the pointer.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        // Unity's UI components start up here; the stand-in's have nothing to set up.
        protected virtual void Awake() { }
        protected virtual void Start() { }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : UIBehaviour
    {
        /// The first enabled event system.
        public static EventSystem current
        {
            get
            {
                foreach (EventSystem s in FindObjectsOfType<EventSystem>()) if (s.isActiveAndEnabled) return s;
                return null;
            }
        }
    }

    public class EventTrigger : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
}
