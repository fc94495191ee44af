/*
 * Lays out the buckets and scores what they catch. Start gathers the child BubbleCollectors once,
 * hands each the collect particle prefab and hides their indicators. LayoutCollector moves this
 * object so the union of the child colliders' bounds rests on the bottom of the game frame and
 * caches those bounds. OnCollect collects the caught item and, for a bucket with a positive base
 * score, adds that score and builds it up on the bucket's one score label. ShowScoreIndicator
 * shows every bucket's base score, then one coroutine hides them all.
 */
using System.Collections;
using UnityEngine;

namespace SolneDex.Bubble.Play.Logic
{
    /// <summary>
    /// The row of buckets under the board. Each child BubbleCollector catches falling bubbles and
    /// animals: the caught one is collected, the bucket's score is added and shown above the bucket.
    /// </summary>
    public class BucketCollectorManager : BaseBubbleCollectorManager
    {
        [SerializeField] private BucketScoreEntity _scoreEntityPrefab;
        [SerializeField] private ParticleEntity _particleCollectPrefab;

        private BubbleCollector[] m_collectors;
        private Bounds m_cachedBounds;
        private bool m_hasCachedBounds;
        private Coroutine m_hideIndicatorCoroutine;

        private void Start()
        {
            // Collectors added later are not seen, and before Start ShowScoreIndicator does
            // nothing because the array is still null.
            m_collectors = GetComponentsInChildren<BubbleCollector>();
            foreach (var collector in m_collectors)
            {
                collector.m_particleCollectPrefab = _particleCollectPrefab;
                SetIndicatorVisible(collector, false);
            }
        }

        public override Bounds GetBoundsInWorld(bool includeFront = true)
        {
            var colliders = GetComponentsInChildren<Collider2D>();
            if (colliders.Length == 0)
            {
                // With no colliders the base class supplies the bounds.
                return base.GetBoundsInWorld(includeFront);
            }
            // The box starts from the first collider, not a default Bounds, because encapsulating
            // a zero box would stretch it to the world origin.
            Bounds bounds = colliders[0].bounds;
            for (int i = 1; i < colliders.Length; i++)
            {
                bounds.Encapsulate(colliders[i].bounds);
            }
            return bounds;
        }

        public override Bounds GetCachedBoundsInWorld()
        {
            // Until LayoutCollector has run, the bounds are measured afresh on each call.
            return m_hasCachedBounds ? m_cachedBounds : GetBoundsInWorld();
        }

        // Sits the buckets on the bottom edge of the game frame.
        public override void LayoutCollector()
        {
            float bottom = this.FindObjectOfTypeInCache<GamePlayUIManager>().m_gameFrame.yMin;
            Bounds bounds = GetBoundsInWorld();
            // Frame bottom -5 and bounds bottom -4.2 give a delta of -0.8, moving the buckets 0.8
            // down.
            Vector3 delta = new Vector3(0f, bottom - bounds.min.y, 0f);
            transform.position += delta;
            // The measured bounds are shifted by the same delta, so the cache matches the new
            // position without measuring again.
            bounds.center += delta;
            m_cachedBounds = bounds;
            m_hasCachedBounds = true;
        }

        public override void OnCollect(BubbleCollector collector, ICollectable collectable)
        {
            // The item is collected even by a bucket that scores nothing.
            collectable.OnCollected();

            int score = collector.m_baseScore;
            // A base score of zero or less adds no score and shows no label.
            if (score <= 0)
            {
                return;
            }
            this.FindObjectOfTypeInCache<BubbleScoreManager>().AddScore(score);
            ShowCollectorScore(collector, score);
        }

        // One score label per bucket; catches while it shows add up on it.
        private void ShowCollectorScore(BubbleCollector collector, int score)
        {
            var entity = collector.m_scoreEntity;
            // A new label is spawned when the bucket has none or its label is fading out; two
            // catches of 50 while a label shows make it read 100, and a catch during the fade
            // starts a fresh label from 0.
            if (entity == null || entity.IsInFadeOut())
            {
                if (_scoreEntityPrefab == null)
                {
                    return;
                }
                entity = _scoreEntityPrefab.SpawnEntity<BucketScoreEntity>();
                entity.transform.SetParent(collector.m_scoreSpawnPoint.transform, false);
                entity.transform.localPosition = Vector3.zero;
                entity.Score = 0;
                // The despawn handler clears the bucket's label only if it is still this one, so
                // an old label's despawn cannot drop a newer label.
                var spawned = entity;
                entity.m_onScoreDespawnEvent += () =>
                {
                    if (collector.m_scoreEntity == spawned)
                    {
                        collector.m_scoreEntity = null;
                    }
                };
                collector.m_scoreEntity = entity;
            }
            entity.Score += score;
            entity.PlayAnim();
        }

        /// <summary>
        /// Shows each bucket's score on its indicator for the given seconds (faded in unless immediately).
        /// </summary>
        public void ShowScoreIndicator(int seconds, bool immediately)
        {
            if (m_collectors == null)
            {
                return;
            }
            foreach (var collector in m_collectors)
            {
                var indicator = collector.IndicatorScore;
                if (indicator == null)
                {
                    continue;
                }
                // The indicator shows the bucket's base score, not what it has caught so far.
                indicator.text = collector.m_baseScore.ToString();
                SetIndicatorVisible(collector, true);
                if (!immediately)
                {
                    var color = indicator.color;
                    // Fades alpha from 0 to 1 over 0.3 s, keeping the RGB the indicator had when
                    // the call was made.
                    DG.Tweening.DOVirtual.Float(0f, 1f, 0.3f, a => indicator.color = new Color(color.r, color.g, color.b, a));
                }
            }

            if (m_hideIndicatorCoroutine != null)
            {
                // Any earlier hide is cancelled so the last call's delay counts: showing for 3 s
                // and again for 2 s one second later hides at 3 s.
                StopCoroutine(m_hideIndicatorCoroutine);
            }
            m_hideIndicatorCoroutine = StartCoroutine(HideIndicatorCoroutine(seconds));
        }

        private IEnumerator HideIndicatorCoroutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            m_hideIndicatorCoroutine = null;
            // Every indicator is hidden together, including those shown by earlier calls.
            foreach (var collector in m_collectors)
            {
                SetIndicatorVisible(collector, false);
            }
        }

        private static void SetIndicatorVisible(BubbleCollector collector, bool visible)
        {
            // A bucket without a score indicator is skipped.
            if (collector.IndicatorScore != null)
            {
                collector.IndicatorScore.gameObject.SetActive(visible);
            }
        }
    }
}
