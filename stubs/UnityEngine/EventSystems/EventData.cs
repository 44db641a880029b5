// Stand-in for the Unity engine API (UnityEngine.EventSystems: EventSystem, PointerEventData, pointer handler interfaces): not Unity, only what the game's scripts call; the host or a test raises pointer events by calling the handlers.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}
