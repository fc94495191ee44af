/*
 * Shows a finger hint that fades in, starts its animation half a second later, and on the first
 * mouse press or touch fades out and completes the tutorial.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SolneDex.Bubble.Play
{
    public class FirstStartTutorial : BaseTutorial
    {
        [SerializeField]
        private Image _fingerImage;
        [SerializeField]
        private Animation _fingerAnimation;
        [SerializeField]
        private CanvasGroup _canvasGroup;

        public override TutorialType Type
        {
            get { return TutorialType.FirstStart; }
        }

        public override void ShowTutorial()
        {
            base.ShowTutorial();
            PlayFingerAnim();
        }

        private void PlayFingerAnim()
        {
            AnimationState state = _fingerAnimation["MoveFinger"];
            state.speed = 0.5f;
            // Starts the MoveFinger state halfway through at half speed, and the sample below puts
            // the finger in the clip's midpoint pose before the delayed Play.
            state.normalizedTime = 0.5f;
            _fingerAnimation.clip.SampleAnimation(_fingerAnimation.gameObject, _fingerAnimation.clip.length / 2);
            _canvasGroup.alpha = 0;
            _canvasGroup.DOFade(1, 0.3f);
            StartCoroutine(DelayFingerAnim());
        }

        private System.Collections.IEnumerator DelayFingerAnim()
        {
            yield return new WaitForSeconds(0.5f);
            _fingerAnimation.Play();
        }

        private void Update()
        {
            if (!_canvasGroup.interactable)
                return;
            if (Input.GetMouseButton(0) || Input.touchCount > 0)
            {
                OnPointerClick();
            }
        }

        private void OnPointerClick()
        {
            // Clearing interactable first stops Update from restarting the fade on later frames
            // while the button or touch is still held; StopTutorial runs after the 0.3 s fade-out.
            _canvasGroup.interactable = false;
            _canvasGroup.DOFade(0, 0.3f).OnComplete(() => { StopTutorial(); });
        }
    }
}
