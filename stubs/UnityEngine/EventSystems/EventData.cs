// Stand-in for Unity's event data (UnityEngine.EventSystems): own code, written from the game's calls.
// The host fills a PointerEventData from its press / drag / release commands.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        readonly EventSystem m_eventSystem;
        bool m_used;

        public BaseEventData(EventSystem eventSystem) { m_eventSystem = eventSystem; }

        public bool used => m_used;
        public void Use() { m_used = true; }
        public void Reset() { m_used = false; }

        public GameObject selectedObject
        {
            get => m_eventSystem == null ? null : m_eventSystem.currentSelectedGameObject;
            set { if (m_eventSystem != null) m_eventSystem.SetSelectedGameObject(value, this); }
        }
    }

    /// <summary>What a raycast under the pointer hit.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public Vector3 worldPosition;
        public Vector2 screenPosition;

        public bool isValid => gameObject != null;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        Camera m_enterEventCamera, m_pressEventCamera;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public InputButton button { get; set; } = InputButton.Left;
        /// <summary>Screen position of the pointer (pixels, origin bottom-left).</summary>
        public Vector2 position { get; set; }
        /// <summary>Screen movement since the last event.</summary>
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }

        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }

        /// <summary>The camera that saw the object under the pointer; the main camera unless the host says otherwise.</summary>
        public Camera enterEventCamera { get => m_enterEventCamera != null ? m_enterEventCamera : Camera.main; set => m_enterEventCamera = value; }
        public Camera pressEventCamera { get => m_pressEventCamera != null ? m_pressEventCamera : Camera.main; set => m_pressEventCamera = value; }

        public override string ToString() => "pointer " + pointerId + " " + button + " at " + position + (dragging ? " dragging" : "");
    }
}
