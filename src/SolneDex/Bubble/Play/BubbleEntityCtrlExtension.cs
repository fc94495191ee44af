/*
 * Gives BubbleEntity a method-style API by forwarding calls to the entity's BubbleController,
 * passing the entity as the first argument. The entity holds the state and the controller holds
 * the behaviour, so the controller assigned by InitWith decides what these calls do. The
 * forwarding methods dereference m_bubbleCtrl and therefore need InitWith to have run first. A few
 * wrappers add their own call order or fixed arguments.
 */
using System;
using SolneDex.Bubble.Play;
using DG.Tweening;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public static class BubbleEntityExtension
    {
        public static void ChangeColor(this BubbleEntity bubble, BubbleColor.Color newColor, bool withAnim)
        {
            bubble.m_bubbleCtrl.ChangeColor(bubble, newColor, withAnim);
        }

        /// <summary>
        /// Per-frame update for one bubble. dt is handed to the controller unchanged.
        /// </summary>
        public static void Tick(this BubbleEntity bubble, float dt)
        {
            bubble.m_bubbleCtrl.Tick(bubble, dt);
        }

        public static void PaintBubble(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.PaintBubble(bubble);
        }

        /// <summary>
        /// Maps to the controller's UpdateBubbleGraphicFromAttr.
        /// </summary>
        public static void UpdateBubbleUIByAttr(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.UpdateBubbleGraphicFromAttr(bubble);
        }

        public static void OnBubbleHang(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.OnBubbleHang(bubble);
        }
        /// <summary>
        /// Maps to the controller's OnAttachPlayerBubbleFinish. The matching start call is
        /// OnAttachPlayerBubbleStart further down.
        /// </summary>
        public static void OnPlayerBubbleAttachFinish(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.OnAttachPlayerBubbleFinish(bubble);
        }

        /// <summary>
        /// Called by BubbleAnimationManager after an effect is spawned, or at once when the bubble
        /// has no graphic.
        /// </summary>
        public static void DestroyBubble(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.DestroyBubble(bubble);
        }

        /// <summary>
        /// Called by the match and absorb paths before the bubble is destroyed.
        /// </summary>
        public static void DetachFromBoard(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.DetachFromBoard(bubble);
        }

        /// <summary>
        /// Returns the controller's result unchanged.
        /// </summary>
        public static bool OnDragToBlackHole(this BubbleEntity bubble, BubbleEntity blackHole)
        {
            return bubble.m_bubbleCtrl.OnDragToBlackHole(bubble, blackHole);
        }

        public static void OnHitByPlayerBubble(this BubbleEntity bubble, BubbleEntity fromBubble)
        {
            bubble.m_bubbleCtrl.HitByPlayerBubble(bubble, fromBubble);
        }

        public static void OnPlayerBubbleAttached(this BubbleEntity bubble, BubbleEntity playerBubble)
        {
            bubble.m_bubbleCtrl.PlayerBubbleAttached(bubble, playerBubble);
        }

        public static void Shoot(this BubbleEntity bubble, Vector2 dir, float magnitude)
        {
            bubble.m_bubbleCtrl.Shoot(bubble, dir, magnitude);
        }

        public static void CancelShoot(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.CancelShoot(bubble);
        }

        public static void OnShootFinish(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.OnShootFinish(bubble);
        }

        public static void OnBubbleLoadToSlot(this BubbleEntity bubble, BubbleSlotName order)
        {
        }

        public static void OnCollisionWithWall(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.OnCollisionWithWall(bubble);
        }

        public static void OnRemoveNeighborBubble(this BubbleEntity bubble, BubbleEntity nbBubble)
        {
            bubble.m_bubbleCtrl.OnRemoveNeighborBubble(bubble, nbBubble);
        }

        public static void PlayIdleAnimation(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.PlayIdleAnimation(bubble);
        }

        public static void StopIdleAnimation(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.StopIdleAnimation(bubble);
        }

        /// <summary>
        /// Creates the graphic first and then starts the idle animation. RemoveBubbleUI runs the
        /// same two steps in reverse order.
        /// </summary>
        public static void CreateBubbleUI(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.CreateBubbleGraphic(bubble);
            bubble.PlayIdleAnimation();
        }

        public static void RemoveBubbleUI(this BubbleEntity bubble)
        {
            // Stops the idle animation before the graphic is removed, mirroring CreateBubbleUI.
            bubble.StopIdleAnimation();
            bubble.m_bubbleCtrl.RemoveBubbleGraphic(bubble);
        }

        public static void OnAttachedAndVisibilityBecameVisible(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.OnAttachedAndVisibilityBecameVisible(bubble);
        }

        public static void OnAttachedAndVisibilityBecameInvisible(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.OnAttachedAndVisibilityBecameInvisible(bubble);
        }

        public static void OnDetachFromBoard(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.OnDetachFromBoard(bubble);
        }

        public static void OnAttachedToBoard(this BubbleEntity bubble, GridSpaceContainer spaceUI)
        {
            bubble.m_bubbleCtrl.OnAttachedToBoard(bubble, spaceUI);
        }

        public static void AddShield(this BubbleEntity bubble, bool withAnim)
        {
            bubble.m_bubbleCtrl.AddShield(bubble, withAnim);
        }

        public static void RemoveShield(this BubbleEntity bubble, bool withAnim)
        {
            bubble.m_bubbleCtrl.RemoveShield(bubble, withAnim);
        }

        public static void Freeze(this BubbleEntity bubble, bool withAnim)
        {
            bubble.m_bubbleCtrl.Freeze(bubble, withAnim);
        }
        
        /// <summary>
        /// Goes through the controller, unlike BubbleEntity.AddAttrFlag, which only sets bits.
        /// </summary>
        public static void AddAttr(this BubbleEntity bubble, BubbleAttrFlagType type)
        {
            bubble.m_bubbleCtrl.AddAttr(bubble, type);
        }

        public static void RemoveAttr(this BubbleEntity bubble, BubbleAttrFlagType type)
        {
            bubble.m_bubbleCtrl.RemoveAttr(bubble, type);
        }

        /// <summary>
        /// Used by the tint, cloud-off and score effects. The tint and cloud-off effects skip when
        /// this returns null.
        /// </summary>
        public static Transform GetRootTransform(this BubbleEntity bubble)
        {
            return bubble.m_bubbleCtrl.GetRootTransform(bubble);
        }

        public static void OnSpawnFromAmmoBubble(this BubbleEntity bubble, BubbleEntity bubbleAmmo)
        {
            bubble.m_bubbleCtrl.OnSpawnFromAmmoBubble(bubble, bubbleAmmo);
        }

        public static void OnAttachPlayerBubbleStart(this BubbleEntity bubble, BubbleEntity bubbleAmmo)
        {
            bubble.m_bubbleCtrl.OnAttachPlayerBubbleStart(bubble, bubbleAmmo);
        }

        /// <summary>
        /// Passes a fixed 0 as the third argument of TriggerBubbleRemoveByOther and returns its
        /// result.
        /// </summary>
        public static bool TriggerRemovedByOther(this BubbleEntity bubble, BubbleType.Type otherBubbleType)
        {
            return bubble.m_bubbleCtrl.TriggerBubbleRemoveByOther(bubble, otherBubbleType, 0f);
        }
    }


    public static class BubbleEntityGeneratorExtensions
    {
        /// <summary>
        /// Advances the generator through the controller. InitWith resets m_generatorState to
        /// State1.
        /// </summary>
        public static void GeneratorGoToNextState(this BubbleEntity bubble)
        {
            bubble.m_bubbleCtrl.GeneratorGoToNextState(bubble);
        }
    }
}
