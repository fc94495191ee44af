/*
 * A pooled particle trail. Play starts emitting; DespawnOnParticleEnd stops emitting and returns
 * the object to its pool only after the last emitted particle has died.
 */
using System.Collections;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The trail behind a flying ammo bubble; pooled.
    /// </summary>
    public class TailParticle : RecyclableGameObject
    {
        ParticleSystem m_particle;

        protected override void Awake()
        {
            base.Awake();
            m_particle = GetComponentInChildren<ParticleSystem>();
        }

        public void Play()
        {
            if (m_particle != null)
            {
                m_particle.Play();
            }
        }

        /// <summary>Stops emitting and despawns once the emitted particles are gone.</summary>
        public void DespawnOnParticleEnd()
        {
            // A coroutine cannot start on an inactive object, so without a particle system or
            // while inactive the trail is despawned at once.
            if (m_particle == null || !gameObject.activeInHierarchy)
            {
                Despawn();
                return;
            }
            m_particle.Stop();
            StartCoroutine(DespawnOnEndCoroutine());
        }

        IEnumerator DespawnOnEndCoroutine()
        {
            // Polled once per frame until no particle is left alive.
            while (m_particle.IsAlive())
            {
                yield return null;
            }
            Despawn();
        }
    }
}
