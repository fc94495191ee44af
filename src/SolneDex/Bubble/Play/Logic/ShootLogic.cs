/*
 * Tracks why shooting is blocked as a bit mask, so several independent reasons can hold the block
 * at once and each one is lifted separately.
 */
using UnityEngine;

using SolneDex.Bubble.Play;
using SolneDex.Bubble.Play.Event;

namespace SolneDex.Bubble.Play.Logic
{
    public class ShootLogic
    {
        [System.Flags]
        public enum BlockReasonType
        {
            None                = 0,
            Any                 = (1 << 0),

            GameInit            = (1 << 1),
            GameHasResult       = (1 << 2),

            GameRestart         = (1 << 3),
            CheckingLose        = (1 << 4),
            Lose                = (1 << 5),
            Win                 = (1 << 6),
            BubblePunishment    = (1 << 7),
            GhostWin            = (1 << 8),
        }
        
        public BlockReasonType m_blockReason
        {
            get;
            private set;
        }

        public bool HasBlock(BlockReasonType type)
        {
            // True when any of the given bits is set; None always gives false.
            return (m_blockReason & type) != 0;
        }
        
        public BlockReasonType Block(BlockReasonType type)
        {
            m_blockReason |= type;
            return m_blockReason;
        }
        
        public BlockReasonType UnBlock(BlockReasonType type)
        {
            // Clears only the given bits and leaves other reasons in place: blocking Win (64) and
            // Lose (32) gives 96, and unblocking Win leaves 32.
            m_blockReason &= ~type;
            return m_blockReason;
        }
    }
}
