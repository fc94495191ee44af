namespace SolneDex.Bubble.Play.Handler
{
    /// <summary>
    /// A dragon shield that a shot of its colour broke (BubbleCtrl_DragonHit queued it): it pops, the dragons' target
    /// counts one down, and once it is off the board a new dragon flies to the next shield (or away when none is left).
    /// </summary>
    public class DragonShieldHandler : GameHandler
    {
        public override void Handle()
        {
            if(m_gameContext.m_curProcessingEffectBubble == null || m_gameContext.m_isHandled)
                return;
            var shieldBubble = m_gameContext.m_curProcessingEffectBubble;
            if(shieldBubble.m_bubbleType != BubbleType.Type.DragonShieldBubble)
                return;
            this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowMatchAnimation(shieldBubble);
            var gameMode = this.FindObjectOfTypeInCache<GameMode>();
            gameMode.m_gameTarget.OnCollectTarget();
            ((HitGameMode)gameMode).m_dragonController.SpawnDragon();
            m_gameContext.m_isHandled = true;
        }
    }
}
