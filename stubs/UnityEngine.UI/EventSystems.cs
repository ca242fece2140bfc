// Stand-in for the Unity engine (UnityEngine.EventSystems): the UI behaviour base, the event
// data handed to pointer handlers and the handler interfaces. No input is read here: a host or
// test builds a PointerEventData and calls the handler, as Unity's event system would.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    /// <summary>The base of every UI component.</summary>
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
    }

    /// <summary>The scene's event system; only kept so event data can name the one it came from.</summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem currentSystem;

        /// <summary>The event system in use; the last one set, or null.</summary>
        public static EventSystem current
        {
            get { return currentSystem; }
            set { currentSystem = value; }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Where the pointer is, in screen pixels.</summary>
        public Vector2 position { get; set; }
        /// <summary>Where the pointer went down, in screen pixels.</summary>
        public Vector2 pressPosition { get; set; }
        /// <summary>How far the pointer moved since the last event.</summary>
        public Vector2 delta { get; set; }
        public int pointerId { get; set; }
        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
}
