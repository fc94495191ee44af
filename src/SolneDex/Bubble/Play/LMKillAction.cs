/*
 * Level action that, while its magic bubble's entity is still attached and visible, requests a
 * hang update and a level scroll after one second, and otherwise does nothing.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class LMKillAction : LevelModifyAction
    {
        public override string ActionName => GetType().Name;

        BubbleGraphic magicBubble;

        bool doFindHang;

        public override void DoAction()
        {
            if (!magicBubble.m_bubbleEntity.IsAttachedAndVisible)
                return;

            levelModifyManager.RequestUpdateHangBubble(1f);
            levelModifyManager.RequestUpdateLevelScroll(1f);
        }

        /// <summary>
        /// DoAction reads the entity through this graphic, so the graphic passed here must be
        /// non-null.
        /// </summary>
        public static LMKillAction Create(BubbleGraphic magicBubble)
        {
            return new LMKillAction()
            {
                magicBubble = magicBubble
            };
        }
    }
}
