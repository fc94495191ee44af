/*
 * Releases three balloons from one point when TriggerEffect runs. Blue, green and yellow balloons
 * are created under m_parent and positioned at m_spawnPosition. Each is released and given a unit
 * impulse to the up-left, straight up or up-right. Completion is reported immediately, and this
 * controller despawns after 0.5 s while the balloons float off and despawn themselves.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SolneDex.Bubble.Play
{
    public class BalloonVisualEffect : BubbleVisualEffect
    {
        [HideInInspector]
        public Vector2 m_spawnPosition;
        [HideInInspector]
        public Transform m_parent;

        public override void OnDespawn()
        {
            base.OnDespawn();
            // Clearing the parent reference keeps a later spawn from reusing a stale transform.
            m_parent = null;
        }

        public override void TriggerEffect()
        {
            StartCoroutine(Do());
        }

        private IEnumerator Do()
        {
            GameFactory entityFactory = CachedMonoBehavior<GameFactory>.Instance;
            BalloonEntity balloonBlue = entityFactory.CreateEntity<BalloonEntity>(PrefabName.Balloon);
            balloonBlue.SetColor(BalloonEntity.Color.Blue);
            balloonBlue.transform.SetParent(m_parent, false);
            // The world position is set after parenting, so the balloon lands exactly on the spawn
            // point whatever the parent's transform is.
            balloonBlue.transform.position = m_spawnPosition;
            BalloonEntity balloonGreen = entityFactory.CreateEntity<BalloonEntity>(PrefabName.Balloon);
            balloonGreen.SetColor(BalloonEntity.Color.Green);
            balloonGreen.transform.SetParent(m_parent, false);
            balloonGreen.transform.position = m_spawnPosition;
            BalloonEntity balloonYellow = entityFactory.CreateEntity<BalloonEntity>(PrefabName.Balloon);
            balloonYellow.SetColor(BalloonEntity.Color.Yellow);
            balloonYellow.transform.SetParent(m_parent, false);
            balloonYellow.transform.position = m_spawnPosition;
            
            // Release comes before the impulses because a kinematic body would ignore them.
            balloonBlue.ReleaseBalloon();
            balloonGreen.ReleaseBalloon();
            balloonYellow.ReleaseBalloon();
            // The normalised directions (-2,1), (0,1) and (2,1) at magnitude 1 fan the balloons
            // out left, up and right.
            balloonBlue.m_rigidBody2d.AddRelativeForce(new Vector2(-2, 1).normalized * 1,ForceMode2D.Impulse);
            balloonGreen.m_rigidBody2d.AddRelativeForce(new Vector2(0, 1).normalized * 1,ForceMode2D.Impulse);
            balloonYellow.m_rigidBody2d.AddRelativeForce(new Vector2(2, 1).normalized * 1,ForceMode2D.Impulse);

            OnComplete();

            yield return new WaitForSeconds(0.5f);
            
            this.Despawn();
        }
    }
}
