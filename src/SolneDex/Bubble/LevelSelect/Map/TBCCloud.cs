/*
 * Shows or hides a cloud object whenever its range trigger reports a visibility change; it
 * subscribes in Start only if a trigger is assigned.
 */
using SolneDex.RangeTrigger;
using UnityEngine;

namespace SolneDex.Bubble.LevelSelect.Map {
    public class TBCCloud : MonoBehaviour {
        public RangeTriggerClient m_trigger;
        public GameObject m_cloudGameObject;

        // Use this for initialization
        void Start() {
            if (m_trigger != null) {
                m_trigger.m_onRangeVisibilityEvent += OnVisibleChanged;
            }
        }

        private void OnVisibleChanged(RangeTriggerClient trigger) {
            m_cloudGameObject.SetActive(trigger.m_isVisible);
        }

    }
}
