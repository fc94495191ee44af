/*
 * Praise banner for large matches. On a non-restart game start it subscribes to the level
 * context's match event. Each match maps the matched bubble count to a praise level and a sound.
 * DoLayout computes left-edge show and hide positions, and the Timer coroutine hides the banner
 * when its delay runs out. m_context is set in OnGameStart and used again in OnGameExit to
 * unsubscribe, so exit must follow a start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using SolneDex.Bubble.Audio;

namespace SolneDex.Bubble.Play
{
    public class UIPraise : BubblePlayingHintEntity
    {
        [SerializeField]
        private Sprite[] m_praiseImg;

        [SerializeField]
        private SpriteRenderer pariseSpriteRender;

        Vector3 m_defaultLocalPosition;
        Vector3 m_hideLocalPosition;
        bool IsShowingPraise;

        [SerializeField]
        float pariseVisibleTime = 1f;

        [SerializeField]
        Transform m_uiRoot;

        //经过上下文环境获得的引用
        GameContext m_context;

        [SerializeField]
        float showSpeed = 3f;

        [SerializeField]
        float hideSpeed = 2f;

        float m_screenWidth;

        float m_delay;

        bool m_isShowing;

        enum PraiseLevel
        {
            good=1,
            great,
            wonderful,
            exciting
        }

        // Use this for initialization
        void Start()
        {
            m_delay = 0f;
            IsShowingPraise = false;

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
            Camera gamePlayCamera = this.FindObjectOfTypeInCache<GamePlayUIManager>().m_gameCamera;
            // The hide x puts the banner centre half its rendered width beyond the camera's left
            // edge. The default x uses half the sprite's own width inside that edge.
            m_screenWidth = gamePlayCamera.orthographicSize * gamePlayCamera.aspect;
            Vector3 rootPos = m_uiRoot.localPosition;
            m_hideLocalPosition = new Vector3(-m_screenWidth - pariseSpriteRender.bounds.size.x / 2.0f, rootPos.y, rootPos.z);
            m_defaultLocalPosition = new Vector3(-m_screenWidth + pariseSpriteRender.sprite.bounds.size.x * 0.5f, rootPos.y, rootPos.z);
            m_uiRoot.localPosition = m_hideLocalPosition;
        }

        void OnGameStart(Bubble.Play.Event.OnGameStartEvent e)
        {
            // A restart returns before subscribing, so the handler is added only on a non-restart
            // start.
            if(e.isRestart)
            {
                return;
            }

            m_context = CachedMonoBehavior<GameLevel>.Instance.m_gameContext;

            m_context.m_onMatchBubbleEvent += OnMatchBubble;
        }

        void OnGameExit(Bubble.Play.Event.OnGameExitEvent e)
        {
            m_context.m_onMatchBubbleEvent -= OnMatchBubble;
        }

        void OnMatchBubble(BubbleEntity startBubble, List<BubbleEntity> effectedBubbleList)
        {
            int matchedCount = effectedBubbleList.Count;
            if(m_isShowing)
            {
                return;
            }
            StartPraise(matchedCount);
        }

        IEnumerator Timer()
        {
            while (m_delay > 0f)
            {
                m_delay -= Time.deltaTime;
                yield return null;
            }
            OnTimeout();
        }

        /// <summary>
        /// Maps the matched count to a level: 6–7 gives 1, 8–9 gives 2, 10–11 gives 3, and 12 or
        /// more gives 4. Fewer than 6 gives 0. Levels 1 to 4 match PraiseLevel; 0 has no name
        /// there.
        /// </summary>
        public static int GetPraiseLevelByMatchedCount(int matchedCount)
        {
            int level = 0;
            if (matchedCount >= 12)
            {
                level = 4; //exciting;
            }
            else if (matchedCount >= 10)
            {
                level = 3; //“wonderful";
            }
            else if (matchedCount >= 8)
            {
                level = 2; //“great";
            }
            else if (matchedCount >= 6)
            {
                level = 1; //“good";
            }
            else
            {
                level = 0;
            }
            return level;
        }

        /// <summary>
        /// Uses the same thresholds as the level mapping. Below 6 it returns SfxSoundType.End, and
        /// StartPraise passes that value to PlaySound.
        /// </summary>
        Audio.SfxSoundType GetPraiseAudioByMatchedCount(int matchedCount)
        {
            SfxSoundType praiseAudio = SfxSoundType.End;
            if (matchedCount >= 12)
            {
                praiseAudio = SfxSoundType.sfx_cheerup_exciting;
            }
            else if (matchedCount >= 10)
            {
                praiseAudio = SfxSoundType.sfx_cheerup_wonderful;
            }
            else if (matchedCount >= 8)
            {
                praiseAudio = SfxSoundType.sfx_cheerup_great;
            }
            else if (matchedCount >= 6)
            {
                praiseAudio = SfxSoundType.sfx_cheerup_good;
            }

            return praiseAudio;
        }

        public void StartPraise(int matchedCount)
        {
            SfxSoundType praiseAudio = GetPraiseAudioByMatchedCount(matchedCount);
            int idx = GetPraiseLevelByMatchedCount(matchedCount);

            ShowPraise(idx,pariseVisibleTime,false);

            Singleton<AudioManager>.Instance.PlaySound(praiseAudio);
        }

        void OnTimeout()
        {
            HidePraise();
        }

        /// <summary>
        /// StartPraise calls this with animWith false, and then only the sprite changes. The level
        /// is clamped to the last image index (level 4 with four images uses index 3), and the
        /// method returns before touching the delay, slide or timer. With animWith true, the delay
        /// is refilled up to pariseVisibleTime. Only a banner that is not already showing then
        /// slides in to a position recomputed from that image's width (45% of it inside the left
        /// edge) and starts Timer.
        /// </summary>
        void ShowPraise(int level,float time,bool animWith=true)
        {
            if (!animWith)
            {
                level = Mathf.Min(level, m_praiseImg.Length-1);
                pariseSpriteRender.sprite = m_praiseImg[level];
                return;
            }

            m_delay += time;
            m_delay = Mathf.Clamp(m_delay, 0f, pariseVisibleTime);

            if (IsShowingPraise)
            {
                return;
            }

            IsShowingPraise = true;
            pariseSpriteRender.sprite = m_praiseImg[level];
            m_uiRoot.gameObject.SetActive(true);
            m_uiRoot.DOKill();
            
            var startLocalPos = m_uiRoot.localPosition;
            m_defaultLocalPosition = new Vector3(-m_screenWidth + m_praiseImg[level].bounds.size.x * 0.45f, startLocalPos.y, startLocalPos.z);
            m_uiRoot.DOLocalMove(m_defaultLocalPosition, showSpeed).SetSpeedBased().SetEase(Ease.OutBack);

            StartCoroutine(Timer());
        }

        void HidePraise()
        {
            if (!IsShowingPraise)
            {
                return;
            }

            IsShowingPraise = false;
            m_uiRoot.DOKill();

            m_uiRoot.DOLocalMove(m_hideLocalPosition, hideSpeed).SetSpeedBased().OnComplete(
            delegate
            {
                m_uiRoot.gameObject.SetActive(false);
            });
        }
    }
}
