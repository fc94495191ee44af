/*
 * Handles the triggers and collisions of one collector object. When a hang-layer collider enters
 * its trigger, it finds that collider's ICollectable and spawns an optional pooled particle at the
 * score spawn point. It then passes the collectable to the manager it found among its parents in
 * Awake, and plays a plop sound. A solid collision plays a bounce sound. Each of the two sounds
 * plays at most once per frame.
 */
using SolneDex.Bubble.Audio;
using TMPro;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class BubbleCollector : MonoBehaviour
    {
        public BaseBubbleCollectorManager m_collectorManager { get; private set; }

        [SerializeField]
        GameObject _scoreSpawnPoint;

        [SerializeField]
        int _baseScore;
        public GameObject m_scoreSpawnPoint => _scoreSpawnPoint;

        /// <summary>
        /// The serialized base score is scaled by the multiplier. For example, base 10 with
        /// multiply 3 gives 30, and a multiplier left at 0 gives 0.
        /// </summary>
        public int m_baseScore => _baseScore * _multiply;

        [SerializeField]
        SfxSoundType _bounceSoundType;

        [SerializeField]
        SfxSoundType _plopSoundType;

        /// <summary>
        /// Frame numbers of the last plop and last bounce. They are compared with Time.frameCount
        /// so that several hits in one frame produce only one sound of each kind.
        /// </summary>
        int m_lastPlayPlopFrameCount;
        int m_lastPlayBounceFrameCount;

        [SerializeField]
        int _multiply;

        [SerializeField] TextMeshPro _indicatorScore;

        void Awake()
        {
            // Resolved once here and used by OnTriggerEnter2D, so a collector has to sit under a
            // BaseBubbleCollectorManager in the hierarchy.
            m_collectorManager = GetComponentInParent<BaseBubbleCollectorManager>();
        }

        void Start()
        {
            m_lastPlayPlopFrameCount = 0;
            m_lastPlayBounceFrameCount = 0;
        }

        public BucketScoreEntity m_scoreEntity { get; set; }
        public ParticleEntity m_particleCollectPrefab { get; set; }

        void ShowCollectionEffect()
        {
            if (m_particleCollectPrefab == null)
                return;

            var particle = PoolExtensions.SpawnEntity(m_particleCollectPrefab);
            if (particle == null)
                return;

            // The particle is parented with worldPositionStays false and its local position is
            // zeroed, so it appears exactly at the spawn point.
            particle.transform.SetParent(_scoreSpawnPoint.transform, false);
            particle.transform.localPosition = new Vector3(0, 0, 0);
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Only hang-layer colliders count as collections; every other trigger is ignored.
            if (other.gameObject.layer != BubbleLayer.HangLayerIndex)
                return;

            var collectable = other.GetComponentInParent<ICollectable>();
            if(collectable == null)
            {
                Debug.LogError("Collision with hang layer, but it has no EntityBase");
                return;
            }

            ShowCollectionEffect();

            m_collectorManager.OnCollect(this, collectable);

            // The effect and OnCollect run for every collectable, but only the first collectable
            // in a frame plays the plop.
            if (m_lastPlayPlopFrameCount != Time.frameCount)
            {
                m_lastPlayPlopFrameCount = Time.frameCount;
                Singleton<AudioManager>.Instance.PlaySound(_plopSoundType, gameObject);
            }
        }

        void OnCollisionEnter2D(Collision2D coll)
        {
            if (m_lastPlayBounceFrameCount != Time.frameCount)
            {
                m_lastPlayBounceFrameCount = Time.frameCount;
                Singleton<AudioManager>.Instance.PlaySound(_bounceSoundType, gameObject);
            }
        }

        public TextMeshPro IndicatorScore => _indicatorScore;
    }
}
