/*
 * Spawns and places the visual effects of bubble play: match, collected, absorb, explosion, wood,
 * tint, fire and cloud-off particles, plus score, combo and praise popups. Start caches the
 * factory, the particle root and the score manager, and every spawn method reads at least the
 * cached factory, so they all rely on Start having run. The coroutine methods mark or detach the
 * entity first, optionally wait, spawn a particle, and then destroy or despawn the entity one
 * frame later. The point-based methods parent their particle to the cached particle root and force
 * a fixed z, so the z of the input position is ignored.
 */
using DG.Tweening;
using SolneDex.Bubble.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace SolneDex.Bubble.Play
{
    public class BubbleAnimationManager : MonoBehaviour
    {
        /// <summary>
        /// Cached in Start. Supplies every particle prefab and popup entity spawned by this class.
        /// </summary>
        private GameFactory m_bubbleFactory;
        private BubbleScoreManager m_scoreManager;
        /// <summary>
        /// Read from GameEnv once in Start. Parent for the point-based, tint and cloud-off
        /// particles.
        /// </summary>
        private Transform m_particleRootTr;

        /// <summary>
        /// All three lookups happen only here, so the GameFactory, GameEnv and BubbleScoreManager
        /// instances must already exist when this component starts.
        /// </summary>
        private void Start()
        {
            m_bubbleFactory = this.FindObjectOfTypeInCache<GameFactory>();
            m_particleRootTr = this.FindObjectOfTypeInCache<GameEnv>().m_particleRootTr;
            m_scoreManager = this.FindObjectOfTypeInCache<BubbleScoreManager>();
        }

        /// <summary>
        /// Returns at once. The coroutine destroys the bubble one frame after its particle spawns,
        /// or immediately if the bubble has no graphic.
        /// </summary>
        public void ShowMatchAnimation(BubbleEntity bubble, float delay = 0f)
        {
            StartCoroutine(MatchAnimationCoroutine(bubble, delay));
        }

        private IEnumerator MatchAnimationCoroutine(BubbleEntity bubble, float delay)
        {
            // Set before any wait, so m_isAlive and m_isBusy already treat the bubble as gone
            // during the delay.
            bubble.m_isPendingDestroy = true;
            BubbleGraphic bubbleUI = bubble.m_bubbleGraphic;
            // With no graphic there is nothing to animate, so the entity is destroyed at once and
            // gets no particle and no score.
            if (!bubbleUI)
            {
                bubble.DestroyBubble();
                yield break;
            }
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            // Detaching comes after the delay. With a delay of 0.2 the bubble stays on the board,
            // already pending, for 0.2 seconds.
            bubble.DetachFromBoard();
            // Only Color matches feed the score manager. Other match types still get the particle
            // but add no scored bubble.
            if (bubble.m_matchType == BubbleMatchType.Color)
            {
                m_scoreManager.AddScoredBubble(bubble);
            }
            // The graphic's world position is read here, before the bubble is destroyed on the
            // next frame.
            ShowMatchAnimationAtPoint(bubbleUI.m_cachedTr.position, bubble);
            yield return null;
            bubble.DestroyBubble();
        }

        /// <summary>
        /// Retextures the match particle with the bubble's colour material. A null bubble, a bubble
        /// without a graphic, or any type other than RegularBubble and EmptyBubble leaves the
        /// particle's material unchanged.
        /// </summary>
        public void ChangeNormalBubbleMatchAnimationTexture(BubbleEntity bubble, ParticleEntity particleEntity)
        {
            if (bubble == null || !bubble.m_bubbleGraphic)
            {
                return;
            }
            var bubbleType = bubble.m_bubbleType;
            if (bubbleType != BubbleType.Type.RegularBubble
                && bubbleType != BubbleType.Type.EmptyBubble)
            {
                return;
            }
            // EmptyBubble keeps None and so gets whatever material GamePlayResource returns for
            // None.
            BubbleColor.Color color = BubbleColor.Color.None;
            if (bubbleType != BubbleType.Type.EmptyBubble)//其他类型的气泡，背景色一定保留
            {
                color = bubble.m_bubbleColor;
            }
            GamePlayResource gamePlayResource = this.FindObjectOfTypeInCache<GamePlayResource>();
            var material = gamePlayResource.GetColorMaterial(color);
            particleEntity.SetMainParticleMaterialTexture(material);
        }

        /// <summary>
        /// The bubble defaults to null, in which case the retexture step returns early and the
        /// prefab keeps its own material. Only the x and y of pos are used, and z is forced to -1.
        /// </summary>
        public GameObject ShowMatchAnimationAtPoint(Vector3 pos, BubbleEntity bubble = null)
        {
            ParticleEntity particle = m_bubbleFactory.m_particleBubbleMatchPrefab.SpawnEntity<ParticleEntity>();
            ChangeNormalBubbleMatchAnimationTexture(bubble, particle);
            // The parent is set with worldPositionStays false and the world position is then
            // assigned, so the final placement depends only on pos and not on the parent.
            particle.transform.SetParent(m_particleRootTr, false);
            particle.transform.position = new Vector3(pos.x, pos.y, -1f);
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Bubble_Hit, particle.gameObject);
            return particle.gameObject;
        }

        /// <summary>
        /// Same placement as the match effect at z -1, but with no retexturing and no sound.
        /// </summary>
        public GameObject ShowWoodBreakAnimationAtPoint(Vector3 pos)
        {
            ParticleEntity particle = m_bubbleFactory.m_particleWoodBreakPrefab.SpawnEntity<ParticleEntity>();
            particle.transform.SetParent(m_particleRootTr, false);
            particle.transform.position = new Vector3(pos.x, pos.y, -1f);
            return particle.gameObject;
        }

        public GameObject ShowWoodExplosionAnimationAtPoint(Vector3 pos)
        {
            ParticleEntity particle = m_bubbleFactory.m_particleWoodBrustPrefab.SpawnEntity<ParticleEntity>();
            particle.transform.SetParent(m_particleRootTr, false);
            particle.transform.position = new Vector3(pos.x, pos.y, -1f);
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Wood_Break, particle.transform.gameObject);
            return particle.gameObject;
        }

        /// <summary>
        /// Uses a fixed z of -2 instead of the -1 used by the other point-based effects.
        /// </summary>
        public GameObject ShowExplosionAnimationAtPoint(Vector3 pos)
        {
            ParticleEntity particle = m_bubbleFactory.m_particleExplosionPrefab.SpawnEntity<ParticleEntity>();
            particle.transform.SetParent(m_particleRootTr, false);
            particle.transform.position = new Vector3(pos.x, pos.y, -2f);
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Explosion, particle.gameObject);
            return particle.gameObject;
        }

        public void ShowCollectedAnimation(BubbleEntity bubble, float delay = 0f)
        {
            StartCoroutine(CollectedAnimationCoroutine(bubble, delay));
        }

        /// <summary>
        /// Precondition: the bubble has already left the grid. A still-attached bubble is logged as
        /// an error and destroyed without an effect.
        /// </summary>
        private IEnumerator CollectedAnimationCoroutine(BubbleEntity bubble, float delay)
        {
            bubble.m_isPendingDestroy = true;
            BubbleGraphic bubbleUI = bubble.m_bubbleGraphic;
            if (!bubbleUI)
            {
                bubble.DestroyBubble();
                yield break;
            }
            if (bubble.m_isAttachedToGrid)
            {
                Debug.LogError("play collected animation for invalid bubble");
                bubble.DestroyBubble();
                yield break;
            }
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            // The particle shares the graphic's parent and copies its local position with z
            // lowered by 1. For example, a local position of (2, 3, 0) gives (2, 3, -1).
            var particle = m_bubbleFactory.m_particleBubbleMatchPrefab.SpawnEntity<ParticleEntity>();
            particle.transform.SetParent(bubbleUI.m_cachedTr.parent, false);
            ChangeNormalBubbleMatchAnimationTexture(bubble, particle);
            Vector3 localPosition = bubbleUI.transform.localPosition;
            particle.transform.localPosition = new Vector3(localPosition.x, localPosition.y, localPosition.z - 1f);
            // The destroy waits one frame, after the particle has been placed from the graphic's
            // transform.
            yield return null;
            bubble.DestroyBubble();
        }


        public void ShowAttachedAnimalCollectedAnimation(AttachedAnimalEntity animal, float delay)
        {
            StartCoroutine(AttachedAnimalCollectedAnimationCoroutine(animal, delay));
        }


        /// <summary>
        /// Unlike the bubble coroutines, this sets no pending flag and makes no null check, so the
        /// animal's cached transform must still be usable after the delay.
        /// </summary>
        private IEnumerator AttachedAnimalCollectedAnimationCoroutine(AttachedAnimalEntity animal, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            var particle = m_bubbleFactory.m_particleBubbleMatchPrefab.SpawnEntity<ParticleEntity>();
            particle.transform.SetParent(animal.m_cachedTr.parent, false);
            Vector3 localPosition = animal.m_cachedTr.localPosition;
            particle.transform.localPosition = new Vector3(localPosition.x, localPosition.y, localPosition.z - 1f);
            yield return null;
            animal.Despawn();
        }

        public void ShowAbsorbBubbleAnimation(BubbleEntity bubble, BubbleEntity targetBubble)
        {
            StartCoroutine(AbsorbBubbleCoroutine(bubble, targetBubble));
        }

        /// <summary>
        /// Pulls targetBubble along a curve into bubble's grid cell while shrinking it, then
        /// destroys it. Past the checks there is no yield, so all of this runs inside the
        /// StartCoroutine call, and the motion itself is driven by DOTween.
        /// </summary>
        private IEnumerator AbsorbBubbleCoroutine(BubbleEntity bubble, BubbleEntity targetBubble)
        {
            BubbleGraphic bubbleUI = bubble.m_bubbleGraphic;
            BubbleGraphic tgBubbleUI = targetBubble.m_bubbleGraphic;
            // Unless the absorbing bubble is on the grid and both graphics exist, nothing happens
            // and the target is left untouched.
            if (!bubble.m_isAttachedToGrid
                || !bubbleUI
                || !tgBubbleUI)
            {
                yield break;
            }
            // The target is detached and marked pending before the tween starts, so it already
            // reads as not alive during the 1.5 second motion.
            targetBubble.DetachFromBoard();
            targetBubble.m_isPendingDestroy = true;

            float rad = CachedMonoBehavior<GameLevel>.Instance.m_bubbleCellRadius;
            Vector2 pos = tgBubbleUI.m_cachedTr.localPosition;
            // tgPos is the absorbing cell's world position converted into the target graphic's
            // parent space, so pos and tgPos share one coordinate space for DOLocalPath.
            Vector2 tgPos = tgBubbleUI.m_cachedTr.parent.InverseTransformPoint(bubble.m_gridSpaceUI.m_cachedTr.position);
            Vector2 dir = (pos - tgPos).normalized;
            // Each waypoint is tgPos plus Mathfx.Cross of the previous direction, scaled by the
            // cell radius times 0.9, then 0.7, 0.5 and 0.3. With a radius of 1 those scale factors
            // fall from 0.9 to 0.3 before the path ends exactly at tgPos.
            Vector2 pos1 = Mathfx.Cross(1f, ref dir) * rad * 0.9f + tgPos;
            Vector2 dir1 = (pos1 - tgPos).normalized;
            Vector2 pos2 = Mathfx.Cross(1f, ref dir1) * rad * 0.7f + tgPos;
            Vector2 dir2 = (pos2 - tgPos).normalized;
            Vector2 pos3 = Mathfx.Cross(1f, ref dir2) * rad * 0.5f + tgPos;
            Vector2 dir3 = (pos3 - tgPos).normalized;
            Vector2 pos4 = Mathfx.Cross(1f, ref dir3) * rad * 0.3f + tgPos;
            float time = 1.5f;
            // The six Vector2 points convert to Vector3 with z 0, and CatmullRom curves through
            // them over 1.5 seconds.
            var leading = tgBubbleUI.m_cachedTr.DOLocalPath(new Vector3[] { pos, pos1, pos2, pos3, pos4, tgPos }, time, PathType.CatmullRom, PathMode.Full3D);
            var scale = tgBubbleUI.m_cachedTr.DOScale(0.1f, time);
            // Join runs the scale-down to 0.1 at the same time as the path, not after it. OutSine
            // applies to the whole sequence, and the target is destroyed only when both tweens
            // finish.
            DOTween.Sequence()
                .Append(leading)
                .Join(scale)
                .OnComplete(() =>
                    {
                        targetBubble.DestroyBubble();
                    })
                .SetEase(Ease.OutSine);
            AudioManager.Instance.PlaySound(SfxSoundType.Sfx_BlackHole_Absorb, null);

            //final effect
            var forceParticle = m_bubbleFactory.m_pointForcePrefab.SpawnEntity<PointForceEntity>();
            // Unparented, so the position below is plain world space. It is offset from the
            // absorbing cell by a random 0.05 to 0.1 on x and on y.
            forceParticle.transform.SetParent(null, false);
            forceParticle.transform.position = bubble.m_gridSpaceUI.m_cachedTr.position
                + new Vector3(UnityEngine.Random.Range(0.05f, 0.1f), UnityEngine.Random.Range(0.05f, 0.1f), 0f);
            forceParticle.SetRadius(1.5f);
            forceParticle.ApplyForce(-20f, 0.2f);
        }

        /**
         * @brief 特效：弹出分数
         */
        public void ShowScoreForMatchedBubble(BubbleEntity bubble, int score)
        {
            // The popup goes under GameEnv's bubbles object and sits one unit lower in z than the
            // bubble's root transform. For example, a root at z 0 gives a popup at z -1.
            Transform bubblesObjectTr = CachedMonoBehavior<GameEnv>.Instance.bubblesObjectTr;
            BubbleScoreEntity particle = m_bubbleFactory.CreateEntity<BubbleScoreEntity>(PrefabName.BubbleScore);
            Vector3 pos = bubble.GetRootTransform().position;
            particle.transform.SetParent(bubblesObjectTr, false);
            particle.transform.position = new Vector3(pos.x, pos.y, pos.z - 1f);
            particle.Score = score;
        }

        /**
         * @brief 特效：弹出连击次数
         */
        public void ShowComboEffect(Vector3 pos, int comboCount)
        {
            Transform bubblesObjectTr = CachedMonoBehavior<GameEnv>.Instance.bubblesObjectTr;
            UICombo uiComb = m_bubbleFactory.CreateEntity<UICombo>(PrefabName.BubbleCombo);
            // If the factory yields no combo entity, no popup is shown.
            if (uiComb == null)
            {
                return;
            }
            uiComb.transform.SetParent(bubblesObjectTr, false);
            uiComb.transform.position = new Vector3(pos.x, pos.y, -4f);
            uiComb.UpdateComboUi(comboCount);
        }

        /**
         * @brief 特效：弹出连续消除提示UI
         */
        public void ShowPlayingParseEffect(Vector3 pos, int matchedCount)
        {
            // Praise appears only in super mode and only when the matched count maps to a non-zero
            // praise level. Failing either check returns before anything is created.
            bool isInSuperMode = this.FindObjectOfTypeInCache<ComboTracker>().m_isSuperMode;
            int praiseLevel = UIPraise.GetPraiseLevelByMatchedCount(matchedCount);
            if (praiseLevel == 0 || isInSuperMode == false)
            {
                return;
            }
            Transform bubblesObjectTr = CachedMonoBehavior<GameEnv>.Instance.bubblesObjectTr;
            UIPraise ui = m_bubbleFactory.CreateEntity<UIPraise>(PrefabName.BubbleParse);
            ui.transform.SetParent(bubblesObjectTr, false);
            ui.transform.position = new Vector3(pos.x, pos.y, -4f);
            ui.StartPraise(matchedCount);
        }

        public void ShowTintAnimation(BubbleEntity bubble)
        {
            // A bubble with no root transform gets no tint effect.
            Transform rootTr = bubble.GetRootTransform();

            if (rootTr == null)
                return;

            ParticleEntity particle = m_bubbleFactory.m_particleTintPrefab.SpawnEntity<ParticleEntity>();
            particle.transform.SetParent(m_particleRootTr, false);

            // Copies the bubble root's local position into the particle root's local space, with z
            // lowered by 1.
            Vector3 bubbleLocalPos = rootTr.localPosition;
            particle.transform.localPosition = new Vector3(bubbleLocalPos.x, bubbleLocalPos.y, bubbleLocalPos.z - 1f);
        }

        /// <summary>
        /// The fire trail is parented to the graphic at local zero, so it moves with the graphic. A
        /// missing graphic skips the effect.
        /// </summary>
        public void ShowBubbleFireAnimation(BubbleEntity bubble)
        {
            var bubbleUI = bubble.m_bubbleGraphic;
            if (bubbleUI == null)
            {
                return;
            }
            TailParticle particle = m_bubbleFactory.m_particleFirePrefab.SpawnEntity<TailParticle>();
            particle.transform.SetParent(bubbleUI.m_cachedTr, false);
            particle.transform.localPosition = Vector3.zero;
            particle.Play();
            particle.gameObject.SetActive(true);
        }

        /// <summary>
        /// Same null check and placement rule as ShowTintAnimation, using the cloud-off prefab.
        /// </summary>
        public void ShowCloudOffAnimation(BubbleEntity bubble)
        {
            Transform rootTr = bubble.GetRootTransform();

            if (rootTr == null)
                return;

            ParticleEntity particle = m_bubbleFactory.m_particleCloudOffPrefab.SpawnEntity<ParticleEntity>();
            particle.transform.SetParent(m_particleRootTr, false);

            Vector3 bubbleLocalPos = rootTr.localPosition;
            particle.transform.localPosition = new Vector3(bubbleLocalPos.x, bubbleLocalPos.y, bubbleLocalPos.z - 1f);
        }
    }
}
