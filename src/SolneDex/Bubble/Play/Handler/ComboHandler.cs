/*
 * After a player move, classifies the processed bubble's outcome as a miss, a match or a triggered
 * effect, plays a match sound sized by the match count, advances or resets the combo in
 * ComboTracker, and broadcasts the result through GameEvent. It counts a regular bubble with a
 * non-null m_effectedBubbleList as a match, and a non-empty effect queue as an effect.
 */
using SolneDex.Bubble.Audio;

namespace SolneDex.Bubble.Play.Handler
{
    public class ComboHandler : GameHandler
    {
        private ComboTracker m_comboTracker;

        protected override void Start()
        {
            base.Start();
            m_comboTracker = ComboTracker.Instance;
        }

        /// <summary>
        /// The sound depends on the count: 1 to 4 plays Few, 5 to 7 Medium, 8 or more Large, and 0
        /// or less the fail sound; for example a 6-bubble match plays Medium. End serves as the
        /// no-sound value.
        /// </summary>
        private void PlayMatchSound(int matchCount)
        {
            var sfxType = SfxSoundType.End;
            if(matchCount > 0)
            {
                if(matchCount >= 8)
                {
                    sfxType = SfxSoundType.Sfx_Match_Success_Large;
                }
                else if(matchCount >= 5)
                {
                    sfxType = SfxSoundType.Sfx_Match_Success_Medium;
                }
                else
                {
                    sfxType = SfxSoundType.Sfx_Match_Success_Few;
                }
            }
            else
            {
                sfxType = SfxSoundType.Sfx_Match_Fail;
            }

            if(sfxType != SfxSoundType.End)
            {
                AudioManager.Instance.PlaySound(sfxType);
            }
        }

        public override void Handle()
        {
            if(!m_gameContext.m_isPlayerMove)
            {
                return;
            }

            var comboResult = PlayerBubbleMatchResult.Miss;
            var curHandlingBubble = m_gameContext.m_curProcessingEffectBubble;
            if(curHandlingBubble != null)
            {
                // Any special processed bubble counts as an effect trigger and neither adds to nor
                // resets the combo.
                if(curHandlingBubble.m_bubbleType != BubbleType.Type.RegularBubble)
                {
                    comboResult = PlayerBubbleMatchResult.TriggerEffect;
                }
                else
                {
                    if(curHandlingBubble.m_effectedBubbleList != null)
                    {
                        comboResult = PlayerBubbleMatchResult.Match;
                        PlayMatchSound(curHandlingBubble.m_effectedBubbleList.Count);
                        m_comboTracker.AddCombo();
                    }
                    else if(m_gameContext.m_bubbleEffectQueue.Count > 0)
                    {
                        comboResult = PlayerBubbleMatchResult.TriggerEffect;
                        m_comboTracker.AddCombo();
                    }
                    else
                    {
                        PlayMatchSound(0);
                        m_comboTracker.ResetCombo();
                    }
                }
            }
            else
            {
                // A player move with no processed bubble resets the combo without a sound.
                m_comboTracker.ResetCombo();
            }

            // The event fires for every outcome, with a null bubble when nothing was processed.
            GameEvent.OnPlayerBubbleMatchWithResult(curHandlingBubble, comboResult);
        }
    }
}
