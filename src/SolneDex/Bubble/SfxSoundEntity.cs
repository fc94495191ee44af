/*
 * Plays one sound effect type through the Fabric event manager as a pooled entity, and despawns
 * itself when the event reports OnFinished, with DespawnWithDelay(2) also requested at play time.
 */
using DG.Tweening;
using Fabric;

namespace SolneDex.Bubble
{
    public class SfxSoundEntity : EntityBase
    {
        public void SetPositionToAudioListener()
        {
            this.transform.position = MainAudioListener.Instance.transform.position;
        }

        public void Play(Audio.SfxSoundType type, UnityEngine.GameObject fromObject = null)
        {
            string eventName = Audio.AudioManager.SfxSoundTypeToEventName(type);
            // The sound is posted on fromObject when one is given, otherwise on this entity, which
            // SetPositionToAudioListener can place at the listener first.
            EventManager.Instance.PostEventNotify(eventName, fromObject != null ? fromObject : this.gameObject, OnEventNotify);

            DespawnWithDelay(2);
        }

        private void OnEventNotify(
            EventNotificationType type,
            string eventName,
            object info,
            UnityEngine.GameObject gameObject)
        {
            // Other notification types are ignored.
            if (type == EventNotificationType.OnFinished)
            {
                this.Despawn();
            }
        }
    }
}
