// Stand-in for the Unity engine: UnityEngine.EventSystems pointer events and RectTransformUtility.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public Vector2 position;
        public Vector2 pressPosition;
        public InputButton button;
        public int clickCount = 1;
        public Camera pressEventCamera;

        public PointerEventData(EventSystem eventSystem = null) : base(eventSystem) { }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Flat 2D: the screen point less the rect's world position (rotation and scale ignored).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true here, unlike Unity, which
            // projects the point through the camera onto the rect's plane and returns false when
            // it cannot.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
