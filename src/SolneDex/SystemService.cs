/*
 * Base for services that receive an event dispatcher through Init and then run PreSetupAsync and
 * SetupAsync, each of which sets its completion flag. OnEvent and Publish pass straight to the
 * dispatcher, so Init must come before either.
 */
using System.Collections;
using UnityEngine;

namespace SolneDex
{
    /// <summary>
    /// A kernel service: started by the GameServiceManager by InitPriority, PreSetup then Setup.
    /// </summary>
    public class SystemService : MonoBehaviour
    {
        [SerializeField]
        int m_initPriority;

        public int InitPriority
        {
            get { return m_initPriority; }
        }

        public EventDispatcher EventDispatcher { get; private set; }
        public bool PreSetupIsComplete { get; private set; }
        public bool SetupIsComplete { get; private set; }

        public void Init(EventDispatcher dispatcher)
        {
            EventDispatcher = dispatcher;
        }

        /// <summary>
        /// An override must call OnFinishPreSetup itself, or PreSetupIsComplete stays false.
        /// </summary>
        public virtual IEnumerator PreSetupAsync()
        {
            OnFinishPreSetup();
            yield break;
        }

        public void OnFinishPreSetup()
        {
            PreSetupIsComplete = true;
        }

        /// <summary>
        /// SetupIsComplete has a private setter, so an override that does not run this base version
        /// cannot mark setup complete.
        /// </summary>
        public virtual IEnumerator SetupAsync()
        {
            SetupIsComplete = true;
            yield break;
        }

        public EventDispatcher.EventCallback<TEvent> OnEvent<TEvent>()
        {
            return EventDispatcher.OnEvent<TEvent>();
        }

        public void Publish<TEvent>(TEvent eventMessage, bool post, bool force)
        {
            EventDispatcher.Publish(eventMessage, post, force);
        }
    }
}
