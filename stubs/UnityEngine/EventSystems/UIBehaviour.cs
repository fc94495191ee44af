// Stand-in for Unity's UIBehaviour and EventSystem (UnityEngine.EventSystems): own code, written from the game's calls.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: the engine calls these messages by name.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    /// <summary>The one event system. Pointer input is fed by the host through ExecuteEvents.</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;

        /// <summary>The active event system; one is made on first use if the scene has none.</summary>
        public static EventSystem current
        {
            get
            {
                if (s_current == null)
                {
                    s_current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_current;
            }
            set => s_current = value;
        }

        protected override void OnEnable()
        {
            if (s_current == null) s_current = this;
        }

        protected override void OnDisable()
        {
            if (ReferenceEquals(s_current, this)) s_current = null;
        }
    }
}
