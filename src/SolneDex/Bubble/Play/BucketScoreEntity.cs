/*
 * A score label that stays on screen while scores keep arriving and fades out once they stop.
 * PlayAnim moves the text in on the first call, replays the scale animation on later calls and
 * restarts a countdown. One CountDownToDespawn coroutine at a time counts m_curCountDown down by
 * frame time and then calls FadeOut, which fades the text, raises m_onScoreDespawnEvent and
 * despawns. A SetCountDown during the fade kills the fade, so the label stays. OnSpawn clears the
 * tween handles, the countdown flag and the event subscribers so a pooled label starts fresh.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using TMPro;
using System;

namespace SolneDex.Bubble.Play
{
    public class BucketScoreEntity : BubbleScoreEntityBase
    {
        [SerializeField]
        private float fadeOutDuration;

        [SerializeField]
        private float delay;

        [SerializeField]
        private float fadeOutTargetAlpha;

        [SerializeField]
        private float yDelta;

        [SerializeField]
        private float moveInDuration;

        [SerializeField]
        private float scaleDuration;

        private Tweener m_tweenIn;

        private Tweener m_tweenFadeOut;

        [SerializeField]
        private Animation scaleAnimation;

        [SerializeField]
        private float despawnDelay = 2f;

        private float m_curCountDown;


        public event Action m_onScoreDespawnEvent;


        public override void OnSpawn()
        {
            base.OnSpawn();

            m_tweenIn = null;
            m_tweenFadeOut = null;
            m_isInCountDown = false;
            // Clearing the event drops subscribers from the previous use of this pooled object.
            m_onScoreDespawnEvent = null;
        }

        public void FadeOut()
        {
            if (m_tweenFadeOut != null)
            {
                m_tweenFadeOut = null;
            }

            m_tweenFadeOut = DOVirtual.Float(1, fadeOutTargetAlpha, fadeOutDuration, (value) =>
            {
                var color = textMesh.color;
                textMesh.color = new Color(color.r, color.g, color.b, value);
            }).OnComplete(() =>
            {
                if (m_onScoreDespawnEvent != null)
                {
                    m_onScoreDespawnEvent();
                }
                this.Despawn();
            });
        }

        public bool IsInFadeOut()
        {
            // Stays true after the fade has finished, until SetCountDown, PlayAnim or the next
            // OnSpawn clears the handle.
            return m_tweenFadeOut != null;
        }

        public void ResetCountDown()
        {
            SetCountDown(despawnDelay);
        }

        public void SetCountDown(float countdown)
        {
            // If a countdown is already running, this only changes the value its loop reads each
            // frame, so it lengthens or shortens that countdown without starting another.
            m_curCountDown = countdown;

            if (m_tweenFadeOut != null)
            {
                m_tweenFadeOut.Kill();
                m_tweenFadeOut = null;
            }

            // StartCoroutine runs the coroutine up to its first yield at once, so m_isInCountDown
            // is already true when this call returns and a second call cannot start a second loop.
            if (!m_isInCountDown)
            {
                StartCoroutine(CountDownToDespawn());
            }
        }

        bool m_isInCountDown = false;
        IEnumerator CountDownToDespawn()
        {
            m_isInCountDown = true;
            // Example: despawnDelay 2 at 60 frames per second runs about 120 frames before
            // FadeOut.
            while (m_curCountDown > 0)
            {
                m_curCountDown -= Time.deltaTime;
                yield return null;
            }

            FadeOut();

            // Cleared after FadeOut has started, so a SetCountDown during the fade kills it and
            // starts a new countdown.
            m_isInCountDown = false;

            yield break;
        }

        private void PlayScale()
        {
            scaleAnimation.Play();
        }

        public void PlayAnim()
        {
            if (m_tweenIn == null)
            {
                // First call: DOLocalMoveY takes an absolute target, so the text moves to local y
                // = yDelta, and the scale animation plays when it arrives.
                m_tweenIn = textMesh.transform.DOLocalMoveY(yDelta, moveInDuration, false)
                    .OnComplete(() =>
                    {
                        PlayScale();
                    });
            }
            else
            {
                // A call while the move-in still runs returns at once and does not restart the
                // countdown.
                if (m_tweenIn.IsPlaying())
                {
                    return;
                }
                else
                {

                    if (m_tweenFadeOut != null && m_tweenFadeOut.IsPlaying())
                    {
                        // Complete(false) skips the OnComplete callback, so the label is not
                        // despawned; Rewind then puts the alpha back to its start value 1.
                        m_tweenFadeOut.Complete(false);
                        m_tweenFadeOut.Rewind(true);
                        m_tweenFadeOut = null;
                    }

                    PlayScale();
                }
            }

            // Every path that gets here restarts the countdown at despawnDelay, which also kills
            // any fade still held in m_tweenFadeOut.
            ResetCountDown();
        }

    }
}
