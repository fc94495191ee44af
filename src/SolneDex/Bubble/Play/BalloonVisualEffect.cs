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
            m_parent = null;
        }

        public override void TriggerEffect()
        {
            StartCoroutine(Do());
        }

        private IEnumerator Do()
        {
            GameFactory entityFactory = CachedMonoBehavior<GameFactory>.Instance;
            BalloonEntity ballonBlue = entityFactory.CreateEntity<BalloonEntity>(PrefabName.Balloon);
            ballonBlue.SetColor(BalloonEntity.Color.Blue);
            ballonBlue.transform.SetParent(m_parent, false);
            ballonBlue.transform.position = m_spawnPosition;
            BalloonEntity ballonGreen = entityFactory.CreateEntity<BalloonEntity>(PrefabName.Balloon);
            ballonGreen.SetColor(BalloonEntity.Color.Green);
            ballonGreen.transform.SetParent(m_parent, false);
            ballonGreen.transform.position = m_spawnPosition;
            BalloonEntity ballonYellow = entityFactory.CreateEntity<BalloonEntity>(PrefabName.Balloon);
            ballonYellow.SetColor(BalloonEntity.Color.Yellow);
            ballonYellow.transform.SetParent(m_parent, false);
            ballonYellow.transform.position = m_spawnPosition;
            
            ballonBlue.ReleaseBalloon();
            ballonGreen.ReleaseBalloon();
            ballonYellow.ReleaseBalloon();
            ballonBlue.m_rigidBody2d.AddRelativeForce(new Vector2(-2, 1).normalized * 1,ForceMode2D.Impulse);
            ballonGreen.m_rigidBody2d.AddRelativeForce(new Vector2(0, 1).normalized * 1,ForceMode2D.Impulse);
            ballonYellow.m_rigidBody2d.AddRelativeForce(new Vector2(2, 1).normalized * 1,ForceMode2D.Impulse);

            OnComplete();

            yield return new WaitForSeconds(0.5f);
            
            this.Despawn();
        }
    }
}
