/*
 * Single-button popup: a click plays a button sound and raises m_onButtonFreeClickEvent, and any
 * native ad is hidden as soon as the popup's In animation starts.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using SolneDex.UI.InOut;
using SolneDex.UI;
using SolneDex.Bubble.Audio;
using SolneDex.Advertisement;

namespace SolneDex.Bubble.GameUI
{
    public class UIRatePopup : MonoBehaviour
    {
        [SerializeField]
        private Button m_buttonFree;

        public event System.Action m_onButtonFreeClickEvent;

        private void Awake()
        {
            UIPopup popup = this.GetComponent<UIPopup>();
            // Hooks the start of the In animation, not its end, so the ad is gone before the popup
            // is visible.
            popup.m_mainAnimation.GetAnimationSet(UIAnimationType.In).m_onAnimtionStartEvent.AddListener(OnInStartAnimationComplete);
        }

        private void Start()
        {
            m_buttonFree.onClick.AddListener(OnButtonFreeClick);
        }

        private void OnButtonFreeClick()
        {
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generic_Button_1);

            if(m_onButtonFreeClickEvent != null)
            {
                m_onButtonFreeClickEvent();
            }
        }

        /// <summary>
        /// Subscribers are cleared on disable, so callers must subscribe again each time the popup
        /// is shown.
        /// </summary>
        private void OnDisable()
        {
            m_onButtonFreeClickEvent = null;
        }

        private void OnInStartAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            // There is no null check, so this needs an AdvertisementManager instance to exist.
            AdvertisementManager.Instance.NativeAdHide();
        }
    }
}
