/*
 * Combo banner that slides in from the right edge of the play camera when a combo reaches 3. It
 * shows the count as text, digit sprites or both, and slides back out when a visibility timer runs
 * out. OnComboChange also awards a score bonus for every nonzero combo below 100. DoLayout sets
 * the shown and hidden positions and must run before the banner is shown. m_delay, IsShowingCombo
 * and the Timer coroutine together control how long the banner stays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using SolneDex.Bubble.Audio;

namespace SolneDex.Bubble.Play
{
    public class UICombo : BubblePlayingHintEntity
    {
        [SerializeField]
        private TextMeshPro comboLabel;

        [SerializeField]
        private SpriteRenderer[] comboNumSpriteRenders;

        [SerializeField]
        private Sprite[] m_numSprites;

        [SerializeField]
        private SpriteRenderer comboSpriteRender;

        Vector3 m_defaultLocalPosition;
        Vector3 m_hideLocalPosition;
        bool IsShowingCombo;
        [SerializeField]
        float ComboVisibleTime = 1f;

        [SerializeField] Animation _animation;

        [SerializeField]
        Transform m_uiRoot;

        [SerializeField]
        float showSpeed = 3f;

        [SerializeField]
        float hideSpeed = 2f;

        // Use this for initialization
        void Start()
        {
            m_delay = 0f;
            IsShowingCombo = false;

            if (m_uiRoot == null)
            {
                m_uiRoot = transform.GetChild(0);
            }
        }

        private void OnDestroy()
        {
        }

        void OnSceneLayoutFinish(SolneDex.Bubble.Play.Event.OnSceneLayoutFinishEvent e)
        {
            DoLayout();
        }

        void DoLayout()
        {
            // Half the visible width in world units is orthographicSize times aspect; for example,
            // size 5 and aspect 0.5625 give 2.8125. The hidden x places the sprite centre half a
            // sprite width beyond that edge, and the shown x places it half a width inside.
            Camera gamePlayCamera = this.FindObjectOfTypeInCache<GamePlayUIManager>().m_gameCamera;
            float screenWidth = gamePlayCamera.orthographicSize * gamePlayCamera.aspect;
            Vector3 rootPos = m_uiRoot.localPosition;
            m_hideLocalPosition = new Vector3(screenWidth + comboSpriteRender.sprite.bounds.size.x / 2.0f, rootPos.y, rootPos.z);
            m_defaultLocalPosition = new Vector3(screenWidth - comboSpriteRender.sprite.bounds.size.x / 2.0f, rootPos.y, rootPos.z);
            m_uiRoot.localPosition = m_hideLocalPosition;
        }

        public void OnComboChange(int oldCombo, int newCombo)
        {
            if (newCombo == 0 || newCombo >= 100)
            {
                m_delay = 0f;
                HideCombo();
            }
            else
            {
                // The bonus doubles with each combo step and stops at the fifth step. Combo 1
                // gives 100, 2 gives 200, 3 gives 400, and 5 or more gives 1600. A combo of 0, or
                // 100 and up, instead clears the delay and hides the banner at once.
                int comboId = Mathf.Clamp(newCombo, 1, 5) - 1;

                int score = (int)Mathf.Pow(2, comboId) * 100;

                this.FindObjectOfTypeInCache<BubbleScoreManager>().AddScore(score);

                if (newCombo >= 3)
                {
                    ShowCombo(ComboVisibleTime);
                }
            }
        }

        float m_delay = 0f;

        IEnumerator Timer()
        {
            while (m_delay > 0f)
            {
                m_delay -= Time.deltaTime;
                yield return null;
            }
            OnTimeout();
        }

        void OnTimeout()
        {
            HideCombo();
        }

        /// <summary>
        /// Digit sprites are indexed by digit value, so m_numSprites needs entries 0 to 9. For 23,
        /// the left renderer shows 2 and the right renderer shows 3. The right renderer's x is set
        /// to the left renderer's x plus half of each sprite's width, which places the digits edge
        /// to edge. Counts outside 1–99 leave both renderers hidden.
        /// </summary>
        void UpdateComboNumSprite(int comboCount)
        {
            comboNumSpriteRenders[0].gameObject.SetActive(false);
            comboNumSpriteRenders[1].gameObject.SetActive(false);

            if (comboCount > 0 && comboCount < 10)
            {
                comboNumSpriteRenders[0].sprite = m_numSprites[comboCount];
                comboNumSpriteRenders[0].gameObject.SetActive(true);
            }
            else if (comboCount >= 10 && comboCount < 100)
            {
                int ones = comboCount % 10;
                int tens = comboCount / 10;
                comboNumSpriteRenders[1].sprite = m_numSprites[ones];
                comboNumSpriteRenders[0].sprite = m_numSprites[tens];

                var leftLocalPos = comboNumSpriteRenders[0].transform.localPosition;
                var rightLocalPos = comboNumSpriteRenders[1].transform.localPosition;

                float offsetLeft = comboNumSpriteRenders[0].bounds.size.x / 2;
                float offsetRight = comboNumSpriteRenders[1].bounds.size.x / 2;
                float newPositionX = leftLocalPos.x + (offsetLeft + offsetRight);

                Vector3 newPosition = new Vector3(newPositionX, rightLocalPos.y, rightLocalPos.z);
                comboNumSpriteRenders[1].transform.localPosition = newPosition;

                comboNumSpriteRenders[0].gameObject.SetActive(true);
                comboNumSpriteRenders[1].gameObject.SetActive(true);
            }

        }

        public void UpdateComboUi(int combo)
        {
            if (comboNumSpriteRenders.Length > 0)
            {
                UpdateComboNumSprite(combo);
            }
        }

        /// <summary>
        /// The delay grows but is capped at ComboVisibleTime, so a new combo while the banner is
        /// showing refills the remaining time to one full period instead of stacking it. Only the
        /// call that starts showing runs the slide and starts Timer. Later calls only update the
        /// number and replay the animation.
        /// </summary>
        void ShowCombo(float time)
        {
            m_delay += time;
            m_delay = Mathf.Clamp(m_delay, 0f, ComboVisibleTime);

            int comboCount = this.FindObjectOfTypeInCache<ComboTracker>().m_comboCount;
            if (comboLabel != null)
            {
                comboLabel.text = comboCount.ToString();
            }

            if (comboNumSpriteRenders.Length > 0)
            {
                UpdateComboNumSprite(comboCount);
            }

            if (_animation != null)
            {
                _animation.Play();
            }

            if (IsShowingCombo)
            {
                return;
            }

            IsShowingCombo = true;

            m_uiRoot.gameObject.SetActive(true);
            m_uiRoot.DOKill();
            m_uiRoot.DOLocalMove(m_defaultLocalPosition, showSpeed).SetSpeedBased().SetEase(Ease.OutBack);

            StartCoroutine(Timer());
        }

        void HideCombo()
        {
            if (!IsShowingCombo)
            {
                return;
            }

            IsShowingCombo = false;
            m_uiRoot.DOKill();
            m_uiRoot.DOLocalMove(m_hideLocalPosition, hideSpeed).SetSpeedBased().OnComplete(
            delegate
            {
                m_uiRoot.gameObject.SetActive(false);
            });
        }
    }
}
