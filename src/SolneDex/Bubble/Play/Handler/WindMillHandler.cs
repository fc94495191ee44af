/*
 * On each player move, raises a windmill move event for every visible windmill bubble, unless the
 * bubble being processed is not regular or was not shot.
 */
using SolneDex.Bubble.Play.Event;

namespace SolneDex.Bubble.Play.Handler
{
    public class WindMillHandler : GameHandler
    {
        private BubbleController m_windMillController;

        protected override void Start()
        {
            base.Start();
            // Looked up once in Start; Handle relies on it for the visible windmill list.
            m_windMillController = m_bubbleFactory.GetBubbleControllerByBubbleType(BubbleType.Type.WindMillBubble);
        }

        public override void Handle()
        {
            if (!m_gameContext.m_isPlayerMove) return;
            if (m_windMillController.m_visibleBubbleList.Count == 0) return;

            var playerBubble = m_gameContext.m_curProcessingEffectBubble;
            // A null processing bubble does not block the move; the windmills still turn.
            if (playerBubble != null)
            {
                if (playerBubble.m_bubbleType != BubbleType.Type.RegularBubble) return;
                if (playerBubble.m_effectTriggerSourceType != BubbleEffectTriggerSourceType.Shooting) return;
            }

            foreach (var bubble in m_windMillController.m_visibleBubbleList)
            {
                m_gameContext.TriggerOnWindmillMoveEvent(bubble);
            }
        }
    }
}
