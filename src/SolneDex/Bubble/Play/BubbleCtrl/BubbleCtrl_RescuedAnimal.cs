/*
 * Handles an animal bubble removed by another bubble. It flags and detaches the bubble, lifts its
 * spine animation out of the graphic, and destroys the bubble. The freed spine then flies to the
 * UI target position. On arrival the spine counts one collected game target, returns to the
 * Default layer and is despawned.
 */
#region

using System;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

namespace SolneDex.Bubble.Play.BubbleCtrl
{
    public class BubbleCtrl_RescuedAnimal : MonoBehaviour
    {
        public float m_moveSpeed = 10;
        private BubbleController m_bubbleCtrl;

        private void Start()
        {
            m_bubbleCtrl = GetComponent<BubbleController>();

            m_bubbleCtrl.m_onRemovedByOtherEvent += OnAnimalRescued;
        }

        private bool OnAnimalRescued(BubbleEntity bubble, BubbleType.Type otherBubbleType, float uiDelay)
        {
            bubble.m_isPendingDestroy = true;

            bubble.DetachFromBoard();

            GamePlayUIManager gameUIManager = this.FindObjectOfTypeInCache<GamePlayUIManager>();
            Vector3 targetPosition = gameUIManager.m_targetPosition;

            SpineEntity spine = bubble.m_bubbleGraphic.m_spineEntity;
            // Clearing the graphic's spine reference and reparenting with world position kept
            // leaves the spine in place, no longer under the bubble's graphic, when DestroyBubble
            // runs.
            bubble.m_bubbleGraphic.m_spineEntity = null;
            spine.m_cachedTr.SetParent(this.FindObjectOfTypeInCache<GameEnv>().m_objectRootTr, true);
            // The UI layer applies only during the flight; OnAnimalMoveComplete sets it back to
            // Default.
            spine.gameObject.SetGameObjectLayer(LayerMask.NameToLayer("UI"));

            bubble.DestroyBubble();

            spine.m_cachedTr.SetLocalZ(-1);
            // With SetSpeedBased, DOTween reads m_moveSpeed as units per second rather than a
            // duration: at speed 10, a 5-unit trip takes 0.5 seconds.
            spine.m_cachedTr.DOMove(targetPosition, m_moveSpeed)
                .SetSpeedBased()
                .OnComplete(() => OnAnimalMoveComplete(null, spine));

            return true;
        }

        private void OnAnimalMoveComplete(BubbleEntity bubble, SpineEntity spine)
        {
            GameMode mode = this.FindObjectOfTypeInCache<GameMode>();
            mode.m_gameTarget.OnCollectTarget();

            spine.gameObject.SetGameObjectLayer(LayerMask.NameToLayer("Default"));

            spine.Despawn();
        }
    }
}
