/*
 * Confirmation popup that reports both of its buttons through one event, passing true for OK and
 * false for cancel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using SolneDex.UI.InOut;

namespace SolneDex.Bubble.GameUI
{
    public class UIQuitPlayPopup : MonoBehaviour
    {
        [SerializeField]
        private UIButton m_okButton;
        [SerializeField]
        private UIButton m_cancelButton;

        /// <summary>
        /// The argument is true for OK and false for cancel; with no subscribers, clicks are
        /// ignored.
        /// </summary>
        public event System.Action<bool> m_onButtonClickEvent;

        private void Start()
        {
            m_okButton.m_onClickEvent.AddListener(() => 
            {
                if(m_onButtonClickEvent != null)
                {
                    m_onButtonClickEvent(true);
                }
            });

            m_cancelButton.m_onClickEvent.AddListener(() =>
            {
                if(m_onButtonClickEvent != null)
                {
                    m_onButtonClickEvent(false);
                }
            });
        }
    }
}
