/*
 * After a player shot that matched nothing and left no queued effects, recolors every visible
 * chameleon bubble with a random color from those the shooter can currently offer; the shared game
 * context says whether this was a player move and what was processed.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class ChameleonHandler : GameHandler
    {
        public override void Handle()
        {
            if(!m_gameContext.m_isPlayerMove || m_gameContext.m_bubbleEffectQueue.Count != 0)
                return;

            // A special processed bubble, or a regular one with a match list, means the shot had
            // an effect, so the chameleons keep their colors.
            if(m_gameContext.m_curProcessingEffectBubble != null)
            {
                if(m_gameContext.m_curProcessingEffectBubble.m_bubbleType != BubbleType.Type.RegularBubble)
                    return;

                if(m_gameContext.m_curProcessingEffectBubble.m_effectedBubbleList != null)
                    return;
            }

            var controller = m_bubbleFactory.GetBubbleControllerByBubbleType(BubbleType.Type.ChameleonBubble);
            var bubbleList = controller.m_visibleBubbleList;
            if(bubbleList == null || bubbleList.Count == 0)
                return;

            var colorList = ListPool<BubbleColor.Color>.Get();
            this.FindObjectOfTypeInCache<BubbleShooterManager>().GetPossibleColor(colorList);
            if(colorList.Count != 0)
            {
                // Each bubble draws its own color independently, so neighbours may end up alike or
                // different; an empty color list changes nothing.
                foreach(var bubble in bubbleList)
                {
                    var color = colorList[Random.Range(0, colorList.Count)];
                    bubble.ChangeColor(color, true);
                }
            }

            colorList.Clear();
            ListPool<BubbleColor.Color>.Release(colorList);
        }
    }

}
