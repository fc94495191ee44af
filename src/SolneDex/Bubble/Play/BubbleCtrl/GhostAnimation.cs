using DG.Tweening;
using UnityEngine;

namespace SolneDex.Bubble.Play.BubbleCtrl
{
    /// <summary>
    /// Scene object. A ghost that lost its last linked neighbour is saved: it leaves the board,
    /// grows, flies to the target icon and is collected there (SaveGhost target -> win).
    /// </summary>
    public class GhostAnimation : MonoBehaviour
    {
        [SerializeField] private float m_growScale = 1.5f;
        [SerializeField] private float m_growDuration = 0.4f;
        [SerializeField] private float m_moveSpeed = 8f;

        public void ShowWinAnim(BubbleEntity bubble)
        {
            bubble.DetachFromBoard();

            var graphic = bubble.m_bubbleGraphic;
            if (graphic == null)
            {
                OnGhostSaved(bubble);
                return;
            }

            Transform tr = graphic.m_cachedTr;
            tr.SetParent(this.FindObjectOfTypeInCache<GameEnv>().m_objectRootTr, true);
            GameUtil.SetLocalZ(tr, -1f);

            Vector3 targetPosition = this.FindObjectOfTypeInCache<GamePlayUIManager>().m_targetPosition;
            targetPosition.z = tr.position.z;
            float moveDuration = Vector3.Distance(tr.position, targetPosition) / m_moveSpeed;

            DOTween.Sequence()
                .Append(tr.DOScale(tr.localScale * m_growScale, m_growDuration))
                .Append(tr.DOMove(targetPosition, moveDuration))
                .OnComplete(() => OnGhostSaved(bubble));
        }

        private void OnGhostSaved(BubbleEntity bubble)
        {
            this.FindObjectOfTypeInCache<GameMode>().m_gameTarget.OnCollectTarget();
            bubble.DestroyBubble();
        }
    }
}
