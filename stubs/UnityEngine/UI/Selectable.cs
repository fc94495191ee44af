// Stand-in for Unity's Selectable, Button and Toggle (UnityEngine.UI): own code, written from the game's
// calls. They hold their state and raise their events; the host invokes a Button's onClick when it is tapped.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_interactable = true;
        [SerializeField] Graphic m_targetGraphic;

        public bool interactable { get => m_interactable; set => m_interactable = value; }
        /// <summary>The graphic that shows the state: the one set, else the Graphic on this object.</summary>
        public Graphic targetGraphic
        {
            get => m_targetGraphic != null ? m_targetGraphic : GetComponent<Graphic>();
            set => m_targetGraphic = value;
        }
        public Image image { get => targetGraphic as Image; set => m_targetGraphic = value; }

        /// <summary>Interactable, and no enabled CanvasGroup on it or above it (up to one that ignores its parents) blocks it.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_onClick ?? (m_onClick = new ButtonClickedEvent());
            set => m_onClick = value;
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_isOn;
        [SerializeField] Graphic m_graphic;
        [SerializeField] ToggleEvent m_onValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get => m_onValueChanged ?? (m_onValueChanged = new ToggleEvent());
            set => m_onValueChanged = value;
        }
        /// <summary>The check mark: shown (enabled) while the toggle is on.</summary>
        public Graphic graphic { get => m_graphic; set { m_graphic = value; ShowGraphic(); } }
        /// <summary>Setting it raises onValueChanged when the value changes.</summary>
        public bool isOn
        {
            get => m_isOn;
            set
            {
                if (m_isOn == value) return;
                m_isOn = value;
                ShowGraphic();
                onValueChanged.Invoke(m_isOn);
            }
        }

        void ShowGraphic() { if (m_graphic != null) m_graphic.enabled = m_isOn; }

        protected override void OnEnable() => ShowGraphic();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }
}
