/*
 * Base class for gameplay visual effects. A subclass overrides TriggerEffect to play its effect
 * and calls OnComplete to notify OnCompleteEvent subscribers. On each spawn, the state is reset to
 * None and the previous subscribers are dropped.
 */
using UnityEngine;
using System;

namespace SolneDex.Bubble.Play
{
    public abstract class BubbleVisualEffect : EntityBase
    {
        public enum State
        {
            None,
            Playing,
        }
        
        public event Action OnCompleteEvent;
        public virtual State CurState { get; protected set; }

        public override void OnSpawn()
        {
            base.OnSpawn();
            CurState = State.None;
            OnCompleteEvent = null;
        }

        public bool IsPlaying
        {
            get { return CurState == State.Playing; }
        }

        protected virtual void OnComplete()
        {
            if (OnCompleteEvent != null)
            {
                OnCompleteEvent();
            }
        }

        public virtual void TriggerEffect()
        {
        }
    }
}
