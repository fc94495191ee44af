// Stand-in for the Fabric audio middleware (Fabric): own code, written from the game's calls. Nothing is heard:
// posted events are logged ("fabric: <event> <action>"), reach the components listening for them, and a played
// sound finishes after a placeholder length, when PostEventNotify's callback hears OnFinished. A muted component, or
// one under a muted group or switch, plays unheard: its PlaySound is logged with "(muted)".
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public enum EventAction { PlaySound, StopSound, SetSwitch }

    public enum EventNotificationType { OnFinished }

    public delegate void OnEventNotify(EventNotificationType type, string eventName, object info, GameObject gameObject);

    /// <summary>An audio component, named by its GameObject; groups and switches hold others as children.</summary>
    public class Component : MonoBehaviour
    {
        public const float PlaceholderLength = 1f;
        [SerializeField] bool m_mute;
        public bool Loop;
        float m_playingUntil = -1f;

        public bool Mute { get => m_mute; set => m_mute = value; }
        /// <summary>Muted itself or through a component above it.</summary>
        public bool IsMuted()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<Component>() is Component c && c.m_mute) return true;
            return false;
        }
        /// <summary>Nothing is heard and nothing asks for the volume back, so it is not kept.</summary>
        public void SetVolume(float volume) { }

        /// <summary>Playing for the placeholder length, or until stopped when it loops.</summary>
        public virtual bool IsPlaying() => m_playingUntil >= 0f && (Loop || UnityEngine.Time.time < m_playingUntil);
        public virtual void Play() => m_playingUntil = UnityEngine.Time.time + PlaceholderLength;
        public virtual void Stop() => m_playingUntil = -1f;

        internal virtual void OnEvent(EventAction action, object parameter)
        {
            switch (action)
            {
                case EventAction.PlaySound: Play(); break;
                case EventAction.StopSound: Stop(); break;
            }
        }
    }

    public class GroupComponent : Component { }

    /// <summary>Plays the selected child component; SetSwitch selects a child by name.</summary>
    public class SwitchComponent : Component
    {
        public Component _selectedComponent;

        public override bool IsPlaying() => base.IsPlaying() || (_selectedComponent != null && _selectedComponent.IsPlaying());
        public override void Play()
        {
            base.Play();
            if (_selectedComponent != null) _selectedComponent.Play();
        }
        public override void Stop()
        {
            base.Stop();
            foreach (var c in GetComponentsInChildren<Component>(true)) if (c != this) c.Stop();
        }

        internal override void OnEvent(EventAction action, object parameter)
        {
            if (action != EventAction.SetSwitch) { base.OnEvent(action, parameter); return; }
            bool wasPlaying = IsPlaying();
            foreach (Transform child in transform)
            {
                var c = child.GetComponent<Component>();
                if (c != null && child.name == parameter as string)
                {
                    if (_selectedComponent != null && _selectedComponent != c) _selectedComponent.Stop();
                    _selectedComponent = c;
                    if (wasPlaying) c.Play();
                    return;
                }
            }
            Debug.LogWarning("fabric: switch " + name + " has no component " + parameter);
        }
    }

    /// <summary>Hooks the Fabric component on its GameObject to the named event.</summary>
    public class EventListener : MonoBehaviour
    {
        internal static readonly List<EventListener> s_live = new List<EventListener>();
        public string _eventName = "";


        void OnEnable() => s_live.Add(this);
        void OnDisable() => s_live.Remove(this);
    }

    /// <summary>The root of the audio components; they are found by their GameObject's name under it.</summary>
    public class FabricManager : MonoBehaviour
    {
        static FabricManager s_instance;
        public static FabricManager Instance => s_instance != null ? s_instance : (s_instance = FindObjectOfType<FabricManager>());

        public Component GetComponentByName(string componentName)
        {
            foreach (var c in GetComponentsInChildren<Component>(true))
                if (c.name == componentName) return c;
            return null;
        }
    }

    public static class GetFabricManager
    {
        public static FabricManager Instance() => FabricManager.Instance;
    }

    /// <summary>Posts events: each is logged and handed to the components listening for it.</summary>
    public class EventManager : MonoBehaviour
    {
        static EventManager s_instance;
        public static EventManager Instance => s_instance != null ? s_instance : (s_instance = FindObjectOfType<EventManager>());

        static readonly List<(float at, OnEventNotify callback, string eventName, GameObject source)> s_pending
            = new List<(float, OnEventNotify, string, GameObject)>();

        static EventManager()
        {
            Engine.AddUpdater(RaiseFinished);
        }

        public bool PostEvent(string eventName, GameObject parentGameObject) => PostEvent(eventName, EventAction.PlaySound, null, parentGameObject);
        public bool PostEvent(string eventName, EventAction eventAction, GameObject parentGameObject) => PostEvent(eventName, eventAction, null, parentGameObject);
        public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
        {
            var heard = new List<Component>();
            foreach (var listener in EventListener.s_live.ToArray())
            {
                var component = listener._eventName == eventName ? listener.GetComponent<Component>() : null;
                if (component != null) heard.Add(component);
            }
            bool muted = eventAction == EventAction.PlaySound && heard.Count > 0 && heard.TrueForAll(c => c.IsMuted());
            Debug.Log("fabric: " + eventName + " " + eventAction + (parameter != null ? " " + parameter : "") + (muted ? " (muted)" : ""));
            foreach (var component in heard) component.OnEvent(eventAction, parameter);
            return heard.Count > 0;
        }

        /// <summary>Plays the event; the callback hears OnFinished once the placeholder length has passed.</summary>
        public bool PostEventNotify(string eventName, GameObject parentGameObject, OnEventNotify notifyCallback)
        {
            bool heard = PostEvent(eventName, EventAction.PlaySound, null, parentGameObject);
            if (notifyCallback != null) s_pending.Add((UnityEngine.Time.time + Component.PlaceholderLength, notifyCallback, eventName, parentGameObject));
            return heard;
        }

        static void RaiseFinished()
        {
            for (int i = 0; i < s_pending.Count; i++)
            {
                var p = s_pending[i];
                if (p.at > UnityEngine.Time.time + 1e-5f) continue;
                s_pending.RemoveAt(i--);
                if (p.callback.Target is UnityEngine.Object owner && owner == null) continue;
                try { p.callback(EventNotificationType.OnFinished, p.eventName, null, p.source); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
