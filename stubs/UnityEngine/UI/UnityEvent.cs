// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events): own code, written from the game's calls.
// Listeners run in the order they were added; one added during Invoke takes effect from the next Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized (nor copied by Instantiate), as in Unity.
        [NonSerialized] List<Delegate> m_listeners;

        List<Delegate> Listeners => m_listeners ?? (m_listeners = new List<Delegate>());

        protected void AddCall(Delegate call) { if (call != null) Listeners.Add(call); }
        protected Delegate[] Calls() => m_listeners == null ? Array.Empty<Delegate>() : m_listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void Invoke() { foreach (UnityAction call in Calls()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls()) call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in Calls()) call(arg0, arg1); }
    }
}
