/*
 * Routes events by their C# type. OnEvent lazily creates one callback set per event type.
 * Subscribers join the pre, normal or post list of that set, and Publish calls the three lists in
 * that order. Dump logs the subscriber count of each type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex
{
    /// <summary>
    /// Typed publish and subscribe: pre subscribers hear an event first, then the others, then post subscribers.
    /// </summary>
    public class EventDispatcher
    {
        public class EventCallback<TEvent>
        {
            readonly List<Action<TEvent>> m_pre = new List<Action<TEvent>>();
            readonly List<Action<TEvent>> m_normal = new List<Action<TEvent>>();
            readonly List<Action<TEvent>> m_post = new List<Action<TEvent>>();

            internal int Count
            {
                get { return m_pre.Count + m_normal.Count + m_post.Count; }
            }

            public void Subscribe(Action<TEvent> callback)
            {
                m_normal.Add(callback);
            }

            public void SubscribePre(Action<TEvent> callback)
            {
                m_pre.Add(callback);
            }

            public void SubscribePost(Action<TEvent> callback)
            {
                m_post.Add(callback);
            }

            public void Unsubscribe(Action<TEvent> callback)
            {
                // List.Remove drops only the first match, so a callback added twice to one list
                // needs two Unsubscribe calls.
                m_pre.Remove(callback);
                m_normal.Remove(callback);
                m_post.Remove(callback);
            }

            internal void Invoke(TEvent e)
            {
                foreach (var list in new[] { m_pre, m_normal, m_post })
                {
                    // Each list is copied when its turn comes, so callbacks may subscribe or
                    // unsubscribe during a publish. A callback added to a later list by an earlier
                    // one still hears this event.
                    foreach (var callback in list.ToArray())
                    {
                        callback(e);
                    }
                }
            }
        }

        /// <summary>
        /// Each value is the EventCallback&lt;T&gt; whose T is its key type, stored as object so
        /// one map holds all event types.
        /// </summary>
        readonly Dictionary<Type, object> m_callbacks = new Dictionary<Type, object>();

        public EventCallback<TEvent> OnEvent<TEvent>()
        {
            object callback;
            if (!m_callbacks.TryGetValue(typeof(TEvent), out callback))
            {
                callback = new EventCallback<TEvent>();
                m_callbacks[typeof(TEvent)] = callback;
            }
            return (EventCallback<TEvent>)callback;
        }

        public void Publish<TEvent>(TEvent eventMessage, bool post = false, bool force = false)
        {
            // Publishing an event type with no subscribers still creates its empty entry.
            OnEvent<TEvent>().Invoke(eventMessage);
        }

        public void Dump()
        {
            foreach (var pair in m_callbacks)
            {
                // Count is internal and the generic type is not known here, so it is read by
                // reflection with NonPublic binding.
                int count = (int)pair.Value.GetType().GetProperty("Count", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(pair.Value);
                Debug.Log("event " + pair.Key.Name + ": " + count + " subscribers");
            }
        }
    }
}
