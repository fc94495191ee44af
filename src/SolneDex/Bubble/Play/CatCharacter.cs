/*
 * Drives a Spine skeleton for the shooter character on track 0: looping idle, idle-to-shoot into a
 * looping shoot idle, shoot-to-idle back to idle, and idle-to-win into a looping win. One-shot
 * transition clips chain to their next loop through OnAnimationComplete. FixedUpdate overlays a
 * delay-idle clip on track 1 after enough time and returns a lingering win loop to idle after its
 * own delay. The transition methods clear track 1 before changing track 0, so an overlay does not
 * carry into another state.
 */
using SolneDex.Bubble.Play.Event;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace SolneDex.Bubble.Play {
    /// <summary>
    /// spine模式下的CatCharacter
    /// </summary>
    public class CatCharacter : MainCharacter {
        public SkeletonAnimation m_animation;
        [SpineAnimation]
        public string m_idleAnimationName;
        [SpineAnimation]
        public string m_delayIdleAnimationName;
        [SpineAnimation]
        public string m_winAnimationName;
        [SpineAnimation]
        public string m_idleToWinAnimationName;
        [SpineAnimation]
        public string m_shootIdleAnimationName;
        [SpineAnimation]
        public string m_shootToIdleAnimationName;
        [SpineAnimation]
        public string m_idleToShootAnimationName;
        /// <summary>
        /// 进入到不动状态20秒后播放等待动画
        /// </summary>
        [SerializeField]
        private int m_delyPlayIdleSecond = 20;

        /// <summary>
        /// Seconds spent in the win state since the win delay started; it runs only while
        /// _startDelayWinAnim is set.
        /// </summary>
        private float _curTotalTime = 0;
        /// <summary>
        /// Seconds since the last aim press or game start, also reset each time the delay threshold
        /// is reached.
        /// </summary>
        private float _curPressDownTotalTime = 0;
        /// <summary>
        /// 进入Win动画停留7秒没有动后回到等待动画
        /// </summary>
        [SerializeField]
        private int m_delyPlayWinIdleSecond = 7;
        private bool _startDelayWinAnim = false;


        private GameState m_gameState;
        private BubbleShooterManager _bubbleShooterManager;
        private BubbleTurret _bubbleTurret;

        void Start() {
            _startDelayWinAnim = false;
            m_animation.state.SetAnimation(0, m_idleAnimationName, true);
            _bubbleShooterManager = this.FindObjectOfTypeInCache<BubbleShooterManager>();
            _bubbleTurret = (BubbleTurret)_bubbleShooterManager.m_bubbleTurret;
            m_gameState = this.FindObjectOfTypeInCache<GameState>();
            m_gameState.m_resultTypeChangedEvent += this.OnPlayResultChanged;
            GameEvent.m_onComboChangedEvent += OnComboChange;
            CurrentEventManager.SubscribePre<OnGameStartEvent>(OnGameStartEvent);
        }

        void OnDestroy() {
            GameEvent.m_onComboChangedEvent -= OnComboChange;
            if(m_gameState != null) {
                m_gameState.m_resultTypeChangedEvent -= this.OnPlayResultChanged;
            }
            CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStartEvent);
        }

        void OnGameStartEvent(OnGameStartEvent e) {
            _startDelayWinAnim = false;
            _curPressDownTotalTime = 0f;
            if(e.isRestart) {
                PlayIdleAnim();
            }
        }

        void OnComboChange(int oldCombo, int newCombo) {
            // Reacts only when a combo change reports 3 as both the old and new value;
            // PlayExcitedAnim has no effect.
            if(oldCombo == 3 && newCombo == 3) {
                PlayExcitedAnim();
            }
        }

        private void OnPlayResultChanged(GameResultType oldResult, GameResultType newResult) {
            if(newResult == GameResultType.Win) {
                PlayWinAnim();
            }
        }

        private void PlayIdleAnim() {
            m_animation.state.ClearTrack(1);
            m_animation.state.SetAnimation(0, m_idleAnimationName, true);
        }

        /// <summary>
        /// A press (false) plays idle-to-shoot and restarts the idle timer; after a shot (true)
        /// shoot-to-idle plays. Each call attaches its Complete handler to the new track entry.
        /// </summary>
        public override void PlayShooterAnim(bool isShooted) {
            m_animation.state.ClearTrack(1);
            if(!isShooted) {
                _curPressDownTotalTime = 0f;
                m_animation.state.SetAnimation(0, m_idleToShootAnimationName, false).Complete += OnAnimationComplete;
            }
            else {
                m_animation.state.SetAnimation(0, m_shootToIdleAnimationName, false).Complete += OnAnimationComplete;
            }
        }

        public override void PlayFailAnim() {
        }

        public void PlayFail2Anim() {
        }

        public void PlayExcitedAnim() {
        }

        public override void PlayWinAnim() {
            m_animation.state.ClearTrack(1);
            // From idle the win goes through its transition clip; from any other state it jumps
            // straight into the looping win and starts the win delay at once.
            string currentState = m_animation.state.GetCurrent(0).Animation.Name;
            if(currentState == m_idleAnimationName) {
                m_animation.state.SetAnimation(0, m_idleToWinAnimationName, false).Complete += OnAnimationComplete;
            }
            else {
                _startDelayWinAnim = true;
                m_animation.state.SetAnimation(0, m_winAnimationName, true);
            }
        }

        /// <summary>
        /// The finished clip picks the next loop: idle-to-shoot leads to shoot idle, idle-to-win
        /// leads to win and starts the win delay, and any other clip, such as shoot-to-idle,
        /// returns to idle.
        /// </summary>
        void OnAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
            string nextAnimName = m_idleAnimationName;
            bool isLoop = true;
            string animName = state.GetCurrent(trackIndex).Animation.Name;
            if(animName == m_idleToShootAnimationName) {
                nextAnimName = m_shootIdleAnimationName;
            }
            else if(animName == m_idleToWinAnimationName) {
                nextAnimName = m_winAnimationName;
                _startDelayWinAnim = true;
            }
            m_animation.state.ClearTrack(1);
            m_animation.state.SetAnimation(0, nextAnimName, isLoop);
        }

        void FixedUpdate() {
            _curPressDownTotalTime += Time.fixedDeltaTime;

            // When the threshold passes, the timer resets either way, but the overlay plays only
            // if track 0 is idle; otherwise it waits a full interval again. With the default 20,
            // that is a check every 20 s.
            if(_curPressDownTotalTime >= m_delyPlayIdleSecond) {
                _curPressDownTotalTime = 0;
                string currentName = m_animation.state.GetCurrent(0).Animation.Name;
                if(currentName == m_idleAnimationName) {
                    m_animation.state.SetAnimation(1, m_delayIdleAnimationName, false);
                }
            }

            if(!_startDelayWinAnim)
                return;

            _curTotalTime += Time.fixedDeltaTime;
            // After m_delyPlayWinIdleSecond, 7 by default, the character returns to idle only if
            // the win loop is still playing, and the delay stops either way.
            if(_curTotalTime >= m_delyPlayWinIdleSecond) {
                _curTotalTime = 0;
                _startDelayWinAnim = false;
                string currentName = m_animation.state.GetCurrent(0).Animation.Name;
                if(currentName == m_winAnimationName) {
                    PlayIdleAnim();
                }
            }
        }
    }
}
