using System;
using System.Collections;
using UnityEngine;

namespace SolneDex.Soldevo.System
{
    /// <summary>
    /// Runs coroutines as tasks on one behaviour of the active scene, with start and finish events.
    /// </summary>
    public class TaskManager : MonoBehaviour
    {
        static TaskManager s_instance;

        static TaskManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GameObject("TaskManager").AddComponent<TaskManager>();
                }
                return s_instance;
            }
        }

        public class TaskState
        {
            IEnumerator m_coroutine;

            /// <summary>Raised when the task starts, before its coroutine's first step.</summary>
            public event Action OnStartEvent;

            /// <summary>Raised when the task ends, with false: it ran to its end (a task is not stopped).</summary>
            public event Action<bool> OnFinishedEvent;

            public bool Running { get; private set; }

            public void SetCoroutine(IEnumerator coroutine)
            {
                m_coroutine = coroutine;
            }

            public void Start()
            {
                Running = true;
                Instance.StartCoroutine(CallWrapper());
            }

            IEnumerator CallWrapper()
            {
                if (OnStartEvent != null)
                {
                    OnStartEvent();
                }
                IEnumerator e = m_coroutine;
                while (e != null && e.MoveNext())
                {
                    yield return e.Current;
                }
                Running = false;
                if (OnFinishedEvent != null)
                {
                    OnFinishedEvent(false);
                }
            }
        }
    }
}
