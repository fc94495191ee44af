// Stand-in for Unity's event data (UnityEngine.EventSystems): own code, written from the game's calls.
// The host fills a PointerEventData from its press / drag / release commands.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0 }

        Camera m_enterEventCamera, m_pressEventCamera;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public InputButton button { get; set; } = InputButton.Left;
        /// <summary>Screen position of the pointer (pixels, origin bottom-left).</summary>
        public Vector2 position { get; set; }
        /// <summary>Screen movement since the last event.</summary>
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }

        /// <summary>The camera that saw the object under the pointer; the main camera unless the host says otherwise.</summary>
        public Camera enterEventCamera { get => m_enterEventCamera != null ? m_enterEventCamera : Camera.main; set => m_enterEventCamera = value; }
        public Camera pressEventCamera { get => m_pressEventCamera != null ? m_pressEventCamera : Camera.main; set => m_pressEventCamera = value; }

        public override string ToString() => "pointer " + pointerId + " " + button + " at " + position + (dragging ? " dragging" : "");
    }
}
