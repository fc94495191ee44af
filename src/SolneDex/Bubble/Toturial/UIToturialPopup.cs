/*
 * Keeps the tutorial pointer Animator paused while the popup's in animation plays, enabling it
 * once that animation completes; OnTouchPanelCLK hides the popup.
 */
using UnityEngine;
using SolneDex.UI;
using SolneDex.UI.InOut;

namespace SolneDex.Bubble.Toturial
{
    public class UIToturialPopup : MonoBehaviour
    {
        void Start()
        {
            UIPopup popup = this.GetComponent<UIPopup>();
            popup.m_mainAnimation.GetAnimationSet(UIAnimationType.In).m_onAnimtionCompleteEvent.AddListener(OnInAnimationComplete);
        }

        void OnEnable()
        {
            // Disabled on every enable, so each showing waits for the in animation again; the
            // first Animator found on this object or its children is the pointer.
            Animator pointer = this.GetComponentInChildren<Animator>();
            pointer.enabled = false;
        }

        public void OnTouchPanelCLK()
        {
            UIPopup popup = this.GetComponent<UIPopup>();
            popup.Hide();
        }

        private void OnInAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            Animator pointer = this.GetComponentInChildren<Animator>();
            pointer.enabled = true;
        }
    }
}
