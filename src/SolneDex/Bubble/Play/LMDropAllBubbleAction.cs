/*
 * Level action that calls OnBubbleHang on every living bubble in the level's bubble list and then
 * requests a level scroll after half a second.
 */
using System.Collections.Generic;

namespace SolneDex.Bubble.Play
{
    public class LMDropAllBubbleAction : LevelModifyAction
    {
        public override string ActionName => GetType().Name;

        bool doFindHang;

        public override void DoAction()
        {
            LinkedList<BubbleEntity> list = bubbleGame.m_gameLevel.m_bubbleLists;

            var node = list.First;
            while (node != null)
            {
                // The next node is taken before the current one is handled, so the walk goes on
                // even if OnBubbleHang takes the current bubble out of the list.
                var curNode = node;
                node = node.Next;
                var bubbleEntity = curNode.Value;
                if (bubbleEntity.m_isAlive)
                    bubbleEntity.OnBubbleHang();
            }
            levelModifyManager.RequestUpdateLevelScroll(0.5f);
        }

        public static LMDropAllBubbleAction Create()
        {
            return new LMDropAllBubbleAction();
        }
    }
}
