/*
 * Wraps a pooled particle effect: it finds the first ParticleSystem and renderer among its
 * children, lets callers swap the renderer material and start playback, and despawns itself once
 * the system stops being alive.
 */
using UnityEngine;

namespace SolneDex.Bubble
{
    public class ParticleEntity : RecyclableGameObject
    {
        [field: SerializeField] public ParticleSystem m_particleRoot { get; protected set; }
        [field: SerializeField] public ParticleSystemRenderer m_particleRendererRoot { get; protected set; }

        protected override void Awake()
        {
            m_particleRoot = GetComponentInChildren<ParticleSystem>();
            m_particleRendererRoot = GetComponentInChildren<ParticleSystemRenderer>();
            base.Awake();
        }

        public void SetMainParticleMaterialTexture(Material newMaterial)
        {
            m_particleRendererRoot.material = newMaterial;
        }

        public void Play()
        {
            m_particleRoot.Play();
        }

        private void Update()
        {
            // Checked every frame, including before Play, so a system that is neither emitting nor
            // holding particles at that point is despawned on that Update.
            if (!m_particleRoot.IsAlive())
            {
                this.Despawn();
            }
        }
    }
}
