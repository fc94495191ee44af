/*
 * Base for actions that LevelModifyManager runs. The manager injects the scene and itself and
 * checks Condition. It then calls OnStart and DoAction, then OnSuccess or OnFail depending on
 * IsSuccess, and finally OnComplete. The three events let outside code react to those last steps.
 */
using System;

namespace SolneDex.Bubble.Play
{
    public abstract class LevelModifyAction
    {
        public event Action onEventComplete;
        public event Action onEventFail;
        public event Action onEventSuccess;

        public abstract string ActionName { get; }
        /// <summary>
        /// Both are set by LevelModifyManager just before Condition, so they are null when the
        /// action is created and usable from Condition on.
        /// </summary>
        public GamePlayScene bubbleGame { get; set; }
        public LevelModifyManager levelModifyManager { get; set; }

        protected LevelModifyAction()
        {
        }

        public virtual bool Condition()
        {
            return true;
        }
        
        /// <summary>
        /// Marks the action as successful by default; setting IsSuccess to false in DoAction sends
        /// the manager to OnFail. Overrides must call base or set IsSuccess themselves.
        /// </summary>
        public virtual void OnStart()
        {
            IsSuccess = true;
        }
        
        public virtual void DoAction()
        {
        }
        
        public virtual void OnComplete()
        {
            if(onEventComplete != null)
            {
                onEventComplete.Invoke();
            }
        }

        public virtual void OnFail()
        {
            if(onEventFail != null)
            {
                onEventFail.Invoke();
            }
        }

        public virtual void OnSuccess()
        {
            if(onEventSuccess != null)
            {
                onEventSuccess.Invoke();
            }
        }

        public virtual bool IsSuccess { get; set; }
    }
}
