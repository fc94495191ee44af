/*
 * Shows the task hint popup. A tap on its background hides it through UIManager and records in the
 * player that the first task hint has been shown. The dialog sound plays when the In animation
 * starts and again when the Out animation starts.
 */
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Data;
using SolneDex.UI;
using SolneDex.UI.InOut;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.GameUI
{
    public class UITaskHintPopup : MonoBehaviour
    {
        [SerializeField]private Button m_buttonBg;

        private void Awake() {
            m_buttonBg.onClick.AddListener(OnBgButtonClick);
            UIPopup popup = GetComponent<UI.UIPopup>();
            popup.m_mainAnimation.GetAnimationSet(UIAnimationType.In).m_onAnimtionStartEvent.AddListener(OnInAnimationInStart);
            // The Out animation's start event also plays the dialog sound, so closing sounds like
            // opening.
            popup.m_mainAnimation.GetAnimationSet(UIAnimationType.Out).m_onAnimtionStartEvent.AddListener(OnOutStartAnimationComplete);
        }

        public void OnBgButtonClick() {
            UIManager.Instance.HidePopup(UIPopupNameType.TaskHint);
            Player.Instance.MarkFirstShowTask();
        }

        private void OnInAnimationInStart(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            PlayDialogAudioEffect();
        }

        private void OnOutStartAnimationComplete(UIInOutAnimation.InOutAnimationSetInfo animSet, bool instant)
        {
            PlayDialogAudioEffect();
        }

        private void PlayDialogAudioEffect()
        {
            // FindObjectOfType searches the scene on each call to reach the AudioManager.
            FindObjectOfType<AudioManager>().PlaySound(SfxSoundType.Sfx_Show_Dialog);
        }
    }
}
