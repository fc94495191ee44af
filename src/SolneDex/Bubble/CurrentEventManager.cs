/*
 * Wraps one static EventDispatcher, made with the class, so every caller subscribing or publishing
 * through these methods reaches the same dispatcher. Each subscribe call goes through OnEvent<T>()
 * for its message type, and the normal, pre and post variants go to the matching subscription
 * methods. The parameterless Publish sends a newly made T.
 */
using System;

namespace SolneDex.Bubble
{
    /// <summary>
    /// The game's one event dispatcher, shared by the kernel services and the scenes.
    /// </summary>
    public static class CurrentEventManager
    {
        static readonly EventDispatcher s_dispatcher = new EventDispatcher();

        public static EventDispatcher GetInstance()
        {
            return s_dispatcher;
        }

        public static void Subscribe<T>(Action<T> callback)
        {
            s_dispatcher.OnEvent<T>().Subscribe(callback);
        }

        public static void SubscribePre<T>(Action<T> callback)
        {
            s_dispatcher.OnEvent<T>().SubscribePre(callback);
        }

        public static void SubscribePost<T>(Action<T> callback)
        {
            s_dispatcher.OnEvent<T>().SubscribePost(callback);
        }

        public static void Unsubscribe<T>(Action<T> callback)
        {
            s_dispatcher.OnEvent<T>().Unsubscribe(callback);
        }

        public static void Publish<T>(T eventMessage)
        {
            s_dispatcher.Publish(eventMessage);
        }

        public static void Publish<T>() where T : new()
        {
            s_dispatcher.Publish(new T());
        }
    }
}
