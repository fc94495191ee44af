/*
 * Base for a scene service with a serialized init priority and a completion flag. Init clears
 * SetupIsComplete; the default SetupAsync sets it at once through OnFinishSetup, so an override
 * that never calls OnFinishSetup leaves the flag false.
 */
using System.Collections;
using UnityEngine;

namespace SolneDex.Bubble
{
    /// <summary>
    /// A scene's service: set up by the scene's loader by InitPriority.
    /// </summary>
    public class BaseGameService : MonoBehaviour
    {
        [SerializeField]
        int m_initPriority;

        public int InitPriority
        {
            get { return m_initPriority; }
        }

        public bool SetupIsComplete { get; private set; }

        public void Init(EventDispatcher dispatcher)
        {
            SetupIsComplete = false;
        }

        public virtual IEnumerator SetupAsync()
        {
            OnFinishSetup();
            yield break;
        }

        public virtual void OnFinishSetup()
        {
            SetupIsComplete = true;
        }
    }
}
