/*
 * Shows a score that accumulates while a gadget keeps adding points. PlayAnim and each AddScore
 * reset a countdown to fadeOutDelay; when it runs out without new score, or when OnGadgetExit is
 * called, OnTimeOut raises OnTimeoutEvent, drops its subscribers and despawns the entity.
 */
using SolneDex.Bubble.Audio;
using System;
using System.Collections;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class GadagetScoreEntity : BubbleScoreEntityBase
    {
        [SerializeField] private float targetAlpha;
        [SerializeField] private float fadeOutDelay;
        [SerializeField] private Animator animator;

        public event Action OnTimeoutEvent;
        bool IsTimeOut;

        float TimerLeft;
        bool TimerIsRunning;

        public void OnAnimOver()
        {

        }

        public void OnTimeOut()
        {
            this.IsTimeOut = true;

            // Subscribers are cleared after invocation so a pooled instance does not carry them
            // into its next use.
            OnTimeoutEvent?.Invoke();
            this.OnTimeoutEvent = null;

            this.Despawn();
        }

        public void PlayAnim()
        {
            animator.Play("Main", 0, 0);
            UpdateTimer();
        }

        public void OnGadgetExit()
        {
            Transform parent = this.FindObjectOfTypeInCache<GameEnv>().m_objectRootTr;
            // Reparents to the scene's object root while keeping world position, then times out
            // immediately.
            this.transform.SetParent(parent, true);
            StopCoroutine(Timer());
            this.OnTimeOut();
        }

        public void AddScore(int score)
        {
            // After a timeout further scores are rejected with an error log.
            if (IsTimeOut)
            {
                Debug.LogError($"AddScore, Timeout");
                return;
            }

            this.Score += score;
            UpdateTimer();
        }

        private void UpdateTimer()
        {
            // The countdown restarts rather than extends: with fadeOutDelay 1.5, a score added 1 s
            // in moves the timeout to 2.5 s.
            this.TimerLeft = fadeOutDelay;
            if (!TimerIsRunning)
            {
                StartCoroutine(Timer());
            }
        }

        IEnumerator Timer()
        {
            TimerIsRunning = true;
            while (TimerLeft > 0)
            {
                yield return null;
                TimerLeft -= Time.deltaTime;
            }
            OnTimeOut();
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            // TimerIsRunning is set by the coroutine and cleared only here, so each spawn starts
            // at most one timer coroutine.
            IsTimeOut = false;
            TimerIsRunning = false;
            animator.enabled = true;
        }
    }
}
