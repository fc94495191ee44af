/*
 * Score label that counts toward the latest score instead of jumping to it. An animated SetScore
 * stores the target and starts one coroutine that steps the shown number each frame. Calls made
 * during playback only raise the speed. A non-animated call sets the label straight to the value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace SolneDex.Bubble.Play
{
    public class UIScore:MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI scoreText;

        [SerializeField]
        Animation _animation;

        public int Score 
        {
            get { return _score; }
        }

        int _score;
        public void SetScore(int score,bool anim=true)
        {
            _score = score;
            if(anim)
            {
                _animation.Play();
                PlayScoreAnim();
            }
            else
            {
                _curDisplayScore = _score;
                scoreText.text = _curDisplayScore.ToString();
            }
        }
        int _curDisplayScore;
        int _curSpeed;

        // Use this for initialization
        void Start()
        {
            isPlaying = false;
            SetScore(0, false);
        }

        void PlayScoreAnim()
        {
            //播放动画的过程中，可能加速
            UpdateSpeed();

            //分数动画再播放，只修改速度，并不触发重复播放
            if (isPlaying)
            {
                return;
            }

            isPlaying = true;
            StartCoroutine(ShowScoreAnim());
        }

        /// <summary>
        /// Speed is in points per second and equals the remaining gap, so a run takes about one
        /// second. The gap is floored at 100 points per second. For example, shown 500 and target
        /// 1250 give a speed of 750. During playback a larger gap raises the speed, but a smaller
        /// one never lowers it.
        /// </summary>
        void UpdateSpeed()
        {
            int scoreDiff = _score - _curDisplayScore;

            //当前分差
            int currentScoreDiff = Mathf.Abs(scoreDiff);

            //由于采用固定时间，最低设置分差数据（防止速度过快错乱）
            currentScoreDiff = Mathf.Max(currentScoreDiff, 100);

            if (isPlaying)
            {
                //当本次数据大于速度，更新速度
                if (currentScoreDiff > _curSpeed)
                {
                    _curSpeed = currentScoreDiff;
                }
            }
            else
            {
                _curSpeed = currentScoreDiff;
            }
        }

        bool isPlaying;
        IEnumerator ShowScoreAnim()
        {
            isPlaying = true;

            while (_curDisplayScore != _score)
            {
                // While timeScale is 0 the loop waits without stepping, so the count stays frozen
                // during a pause.
                if(Time.timeScale == 0f)
                {
                    yield return null;
                    continue;
                }

                int scoreDiff = _score - _curDisplayScore;

                //当前速度的偏移
                int offset = (int)(_curSpeed * Time.deltaTime * Mathf.Sign(scoreDiff));
                
                //接近目标的时候使用目标
                if (Mathf.Abs(scoreDiff) <= Mathf.Abs(offset) || offset == 0)
                {
                    offset = scoreDiff;
                }

                _curDisplayScore += offset;
                scoreText.text = _curDisplayScore.ToString();
                yield return null;
            }

            isPlaying = false;
        }
    }
}
