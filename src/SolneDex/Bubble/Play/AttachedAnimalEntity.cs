/*
 * A recyclable animal sprite that leaves play in one of two ways: DropToBucket lets physics drop
 * it, and OnCollected later finishes it; GotoTargetAndCollect flies it to the UI target position
 * and despawns it when the flight ends. Both ways raise the game target's on-going count first.
 * OnCollected lowers that count, shows the match animation at the animal's position, records the
 * collection and despawns.
 */
using UnityEngine;
using DG.Tweening;

namespace SolneDex.Bubble.Play
{
    public class AttachedAnimalEntity : RecyclableGameObject, ICollectable
    {
        public Rigidbody2D m_rigidBody { get; protected set; }

        public Transform m_rootTr;
        public SpriteRenderer m_spriteRenderer;
        public float m_gotoTargetSpeed = 1f;


        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();
            m_rigidBody = GetComponent<Rigidbody2D>();
        }
        #endregion

        public void DropToBucket()
        {
            m_rigidBody.isKinematic = false;
            // Counts this animal as in progress on the game target until OnCollected lowers the
            // count again.
            this.FindObjectOfTypeInCache<GameMode>().m_gameTarget.IncreaseTargetIsOnGoing();
        }

        public void OnCollected()
        {
            this.FindObjectOfTypeInCache<GameMode>().m_gameTarget.DecreaseTargetIsOnGoing();

            this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowMatchAnimationAtPoint(m_cachedTr.position);

            this.FindObjectOfTypeInCache<GameMode>().m_gameTarget.OnCollectTarget();
            this.Despawn();
        }

        public void GotoTargetAndCollect()
        {
            // Kinematic so physics no longer moves the body while the tween does.
            m_rigidBody.isKinematic = true;
            this.FindObjectOfTypeInCache<GameMode>().m_gameTarget.IncreaseTargetIsOnGoing();
            GamePlayUIManager gui = this.FindObjectOfTypeInCache<GamePlayUIManager>();
            Vector3 targetPos = gui.m_targetPosition;
            // The z value is kept, so the tween moves the animal only in x and y.
            targetPos.z = m_cachedTr.position.z;
            // While it flies, the sprite goes to the UI layer, is drawn at sorting order 1 and is
            // doubled in size.
            m_spriteRenderer.gameObject.layer = LayerMask.NameToLayer("UI");
            m_spriteRenderer.sortingOrder = 1;
            m_spriteRenderer.transform.localScale = new Vector3(2, 2, 2);
            // SetSpeedBased makes m_gotoTargetSpeed a speed in units per second instead of a
            // duration, so a longer distance gives a longer flight.
            m_cachedTr.DOMove(targetPos, m_gotoTargetSpeed, false)
                .SetSpeedBased().OnComplete(OnGotoTargetComplete);
        }

        private void OnGotoTargetComplete()
        {
            this.Despawn();
        }
    }
}
