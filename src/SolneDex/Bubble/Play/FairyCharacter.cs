/*
 * Animates the player's fairy character with Spine in response to game events. Start plays the
 * idle loop and subscribes to result changes, combo changes and game start. One-shot animations
 * such as shoot, lose and happy hook their completion to OnAnimationComplete, which returns to
 * idle, except that the lose animation is followed by the looping second lose animation. A win
 * result switches to the looping win animation, and a restart returns to idle.
 */
using UnityEngine;
using Spine.Unity;
namespace SolneDex.Bubble.Play
{
    public class FairyCharacter : MainCharacter
    {

        public SkeletonAnimation m_animation;

        [SpineAnimation]
        public string m_idleAnimationName;

        [SpineAnimation]
        public string m_winAnimationName;

        [SpineAnimation]
        public string m_LoseAnimationName;

        [SpineAnimation]
        public string m_Lose2AnimationName;

        [SpineAnimation]
        public string m_happyAnimationName;

        [SpineAnimation]
        public string m_shootAnimationName;

        GameState m_gameState;

        void Start()
        {
            this.m_animation.state.SetAnimation(0, this.m_idleAnimationName, true);

            this.m_gameState = this.FindObjectOfTypeInCache<GameState>();
            this.m_gameState.m_resultTypeChangedEvent += this.OnPlayResultChanged;

            GameEvent.m_onComboChangedEvent += OnComboChange;
            CurrentEventManager.SubscribePre<Play.Event.OnGameStartEvent>(OnGameStartEvent);
        }

        void OnDestroy()
        {
            GameEvent.m_onComboChangedEvent -= OnComboChange;
            CurrentEventManager.Unsubscribe<Play.Event.OnGameStartEvent>(OnGameStartEvent);
        }

        void OnGameStartEvent(Play.Event.OnGameStartEvent e)
        {
            if (e.isRestart)
            {
                PlayIdleAnim();
            }
        }

        void OnComboChange(int oldCombo, int newCombo)
        {
            // Only a combo that was 3 and stays 3 triggers the happy animation; a change from 2 to
            // 3 does not.
            if (oldCombo == 3 && newCombo == 3)
            {
                this.PlayExcitedAnim();
            }
        }

        private void OnPlayResultChanged(GameResultType oldResult, GameResultType newResult)
        {
            if (newResult == GameResultType.Win)
            {
                this.PlayWinAnim();
            }
            
            Debug.Log("oldResult = " + oldResult + " newResult =" + newResult);
        }

        void PlayIdleAnim()
        {
            this.m_animation.state.SetAnimation(0, this.m_idleAnimationName, true);
        }

        public override void PlayShooterAnim(bool isShooted)
        {
            // isShooted is not read; every call restarts the shoot animation on track 0, replacing
            // whatever was playing.
            this.m_animation.state.SetAnimation(0, this.m_shootAnimationName, false).Complete += OnAnimationComplete;
        }

        public override void PlayFailAnim()
        {
            this.m_animation.state.SetAnimation(0, this.m_LoseAnimationName, false).Complete += OnAnimationComplete;
        }

        public void PlayFail2Anim()
        {
            // Called directly, Lose2 plays once and its completion returns to idle.
            this.m_animation.state.SetAnimation(0, this.m_Lose2AnimationName, false).Complete += OnAnimationComplete;
        }

        public void PlayExcitedAnim()
        {
            this.m_animation.state.SetAnimation(0, this.m_happyAnimationName, false).Complete += OnAnimationComplete;
        }

        public override void PlayWinAnim()
        {
            // Looping with no completion handler, so the win animation plays until another
            // animation replaces it.
            this.m_animation.state.SetAnimation(0, this.m_winAnimationName, true);
        }

        void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
        {
            string animationName = this.m_idleAnimationName;
            bool loop = true;

            // The completed animation is still the current entry on its track, so its name picks
            // the follow-up; the Lose2 loop set here gets no handler, so it keeps looping.
            if (state.GetCurrent(trackIndex).Animation.Name == m_LoseAnimationName)
            {
                animationName = this.m_Lose2AnimationName;
            }

            this.m_animation.state.SetAnimation(0, animationName, loop);
        }
    }
}
