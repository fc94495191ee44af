/*
 * Single-button popup that plays a button sound and raises m_onButtonRateClickEvent on click,
 * dropping its subscribers when disabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using SolneDex.UI.InOut;
using SolneDex.Bubble.Audio;

namespace SolneDex.Bubble.GameUI
{
    public class UIRateSupplementPopup : MonoBehaviour
    {
        [SerializeField]
        private Button m_buttonFree;

        public event System.Action m_onButtonRateClickEvent;

        private void Start()
        {
            m_buttonFree.onClick.AddListener(OnButtonFreeClick);
        }

        private void OnButtonFreeClick()
        {
            // The sound plays even when no one is subscribed.
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);

            if(m_onButtonRateClickEvent != null)
            {
                m_onButtonRateClickEvent();
            }
        }

        private void OnDisable()
        {
            m_onButtonRateClickEvent = null;
        }
    }
}
