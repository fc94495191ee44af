/*
 * Flies a collected item from its board position to the GUI target icon and reports the collection
 * when it arrives. Init must run first to supply the target and scene. ShowCollectionAnim moves
 * the object to the UI layer, starts it at double scale and runs a 1.5 s Catmull-Rom path together
 * with a scale tween to the target's default scale. On completion the target is notified and the
 * entity despawns.
 */
using DG.Tweening;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class CollectionEntity : EntityBase
    {
        private GamePlayScene gamePlay;
        private CollectionGameTarget gameTarget;

        internal HexPoint hexPoint { get; set; }

        public void Init(CollectionGameTarget target, GamePlayScene gamePlay)
        {
            this.gameTarget = target;
            this.gamePlay = gamePlay;
            GameUtil.SetGameObjectLayer(gameObject, LayerMask.NameToLayer("Default"));
        }

        public void ShowCollectionAnim()
        {
            GameUtil.SetGameObjectLayer(gameObject, LayerMask.NameToLayer("UI"));
            Vector3 targetPosition = gamePlay.m_guiManager.m_targetPosition;

            var startPos = transform.position;
            // The start takes the target's z, so the whole path stays in the target's plane.
            startPos.z = targetPosition.z;

            float startScale = 2f;

            transform.position = startPos;
            transform.localScale = new Vector3(startScale, startScale, 1f);     //等于2时的效果

            var controlPos = startPos;
            // The control point sits one cell diameter below the start and halfway across, so the
            // path dips before rising; a start x of 0 and target x of 4 give a control x of 2.
            controlPos.y -= gamePlay.m_gameLevel.m_bubbleCellRadius * 2;
            controlPos.x = (targetPosition.x - startPos.x) / 2 + startPos.x;

            float duration = 1.5f;
            Vector3[] path = new Vector3[]{
            startPos,
             controlPos,
            targetPosition
            };
            var animate = transform.DOPath(path, duration, PathType.CatmullRom).SetEase(Ease.OutQuad);

            var scaleToTarget = transform.DOScale(gameTarget.TargetDefaultScale, duration);

            var sequence = DOTween.Sequence().Append(animate).Join(scaleToTarget)
                .OnComplete(OnCollectionAnimComplete);
        }

        private void OnCollectionAnimComplete()
        {
            // The target is credited only when the flight finishes, and then the entity despawns.
            gameTarget.OnCollectTarget();
            this.Despawn();
        }
    }
}
