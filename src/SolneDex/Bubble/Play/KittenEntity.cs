/*
 * Drives a kitten's Spine idle loop. Spawning starts the first save idle on track 0, and
 * FixedUpdate then waits a random interval and may swap to the other idle, repeating while the
 * save flag is on. Despawning resets the timers and disables the Spine component.
 */
using Dest.Math;
using Spine.Unity;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    public class KittenEntity : SpineEntity
    {
        #region 自定义动画

        [SpineAnimation]
        public string m_saveIdle1AnimationName;

        [SpineAnimation]
        public string m_saveIdle2AnimationName;

        #endregion

        #region 动画数据

        [SerializeField]
        private int m_delyPlaySaveIdleSecond = 10;

        #endregion

        #region 动画状态数据

        /// <summary>
        /// 是否在播放存储动画
        /// </summary>
        private bool _isSaveAnim;

        /// <summary>
        /// 当前存储动画次序
        /// </summary>
        private int _curSaveIdleIndex = 1;

        /// <summary>
        /// 下次眨眼时间
        /// </summary>
        private float _nextBlinkTime;

        /// <summary>
        /// 最后一次眨眼时间
        /// </summary>
        private float _lastBlinkTime;

        #endregion

        /// <summary>
        /// 动画几率
        /// </summary>
        [SerializeField]
        private float m_animationThreshold = 100f;

        public override void OnSpawn()
        {
            base.OnSpawn();
            _curSaveIdleIndex = 1;
            _lastBlinkTime = 0;
            _nextBlinkTime = 0;
            _isSaveAnim = true;
            // When the animation state is null, no idle is set here.
            if (m_spineAnimation != null && m_spineAnimation.state != null)
            {
                m_spineAnimation.enabled = true;
                m_spineAnimation.state.SetAnimation(0, m_saveIdle1AnimationName, true);
            }
        }

        public override void OnDespawn()
        {
            _curSaveIdleIndex = 1;
            _lastBlinkTime = 0;
            _nextBlinkTime = 0;
            _isSaveAnim = false;
            m_spineAnimation.enabled = false;
            base.OnDespawn();
        }

        /// <summary>
        /// 第几个存储动画
        /// </summary>
        /// <param name="order"></param>
        private void PlaySaveIdleAnimByOrder(int order)
        {
            var name = order == 2 ? m_saveIdle2AnimationName : m_saveIdle1AnimationName;
            m_spineAnimation.state.SetAnimation(0, name, true);
        }

        /// <summary>
        /// 交换动画，第一个交换的动画次序，为2
        /// </summary>
        private void PlaySwapSaveIdleAnim()
        {
            // Toggles between the two idles; after spawn the index is 1, so the first swap plays
            // idle 2.
            _curSaveIdleIndex = _curSaveIdleIndex == 1 ? 2 : 1;
            PlaySaveIdleAnimByOrder(_curSaveIdleIndex);
        }

        private bool IsRandomStartSaveAnim()
        {
            // A roll below m_animationThreshold allows the swap, so a higher threshold means more
            // swaps.
            return Rand.Instance.NextFloat() < m_animationThreshold;
        }

        private void FixedUpdate()
        {
            if (!_isSaveAnim) return;

            // The timer only advances while track 1 is empty, so an animation there holds the idle
            // swap back.
            if (m_spineAnimation.state.GetCurrent(1) == null)
            {
                // _lastBlinkTime is time waited so far, not a timestamp; both start at 0, so the
                // first physics step after spawn rolls at once. Inside FixedUpdate, Time.deltaTime
                // is the fixed step.
                if (_lastBlinkTime >= _nextBlinkTime)
                {
                    if (IsRandomStartSaveAnim())
                    {
                        PlaySwapSaveIdleAnim();
                    }
                    _lastBlinkTime = 0;
                    // The next wait is NextFloat() * 5 seconds; a roll of 0.4 waits 2 seconds.
                    _nextBlinkTime = Rand.Instance.NextFloat() * 5;
                }
                else
                {
                    _lastBlinkTime += Time.deltaTime;
                }
            }
        }
    }
}
