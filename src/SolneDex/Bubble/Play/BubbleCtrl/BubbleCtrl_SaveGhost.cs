/*
 * Ends the level with a ghost win once a ghost bubble has no alive neighbour left. Every neighbour
 * removal asks BubbleFinder for alive neighbours, whether rendered or not. When none remain,
 * shooting is blocked with the GhostWin reason and in-flight shots are finished. The game mode is
 * then flagged as about to have a result, and the ghost win animation plays.
 */
#region

using SolneDex.Bubble.Play.Logic;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

namespace SolneDex.Bubble.Play.BubbleCtrl
{
    public class BubbleCtrl_SaveGhost : MonoBehaviour
    {
        private BubbleController m_bubbleCtl;

        private void Start()
        {
            m_bubbleCtl = GetComponent<BubbleController>();
            m_bubbleCtl.m_onNeighborBubbleRemovedEvent += OnRemoveNeighborBubble;
        }

        private void OnRemoveNeighborBubble(BubbleEntity bubble, BubbleEntity nbBubble)
        {
            bool hasNeighbor = this.FindObjectOfTypeInCache<BubbleFinder>().HasNeighborItem(bubble, needRender: false,
                needAlive: true);

            // The m_isPendingDestroy check makes the win sequence run at most once per ghost, even
            // if more neighbour removals follow.
            if (!hasNeighbor && !bubble.m_isPendingDestroy)
            {
                // Flagging first keeps a later neighbour-removed call from starting the sequence
                // again.
                bubble.m_isPendingDestroy = true;
                this.FindObjectOfTypeInCache<LogicManager>().m_shootLogic.Block(ShootLogic.BlockReasonType.GhostWin);
                this.FindObjectOfTypeInCache<GameMode>().FinishAllShootingBubble();
                this.FindObjectOfTypeInCache<GameMode>().SetGameAboutToHasGameResult();
                this.FindObjectOfTypeInCache<GhostAnimation>().ShowWinAnim(bubble);
            }
        }
    }
}
