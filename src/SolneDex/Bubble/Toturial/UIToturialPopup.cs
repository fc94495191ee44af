using UnityEngine;
using SolneDex.UI;
using SolneDex.UI.InOut;

namespace SolneDex.Bubble.Toturial
{
    public class UIToturialPopup : MonoBehaviour
    {
        void Start()
        {
            UIPopup mPopup = this.GetComponent<UIPopup>();
            mPopup.m_mainAnimation.GetAnimationSet(UIAnimationType.In).m_onAnimtionCompleteEvent.AddListener(OnInAnimationComplete);
        }

        void OnEnable()
        {
            Animator pointer = this.GetComponentInChildren<Animator>();
            pointer.enabled = false;
        }

        public void OnTouchPanelCLK()
        {
            UIPopup mPopup = this.GetComponent<UIPopup>();
            mPopup.Hide();
        }

        private void OnInAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            Animator pointer = this.GetComponentInChildren<Animator>();
            pointer.enabled = true;
        }
    }
}
