using System;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// Moves the board up and down (GameEnv's translate object, else the bubbles object) so that its lowest row
    /// sits on the bottom line of the play area, while the roof never comes down past the top of the play area.
    /// At game start the level is shown from its top and then scrolled into place (the welcome scroll).
    /// </summary>
    public class LevelScroll : MonoBehaviour
    {
        public static LevelScroll Instance
        {
            get { return CachedMonoBehavior<LevelScroll>.Instance; }
        }

        public enum State
        {
            Normal,
            WelcomeScroll,
            Scroll,
        }

        /// <summary>The lowest bubble row is kept this part of the play area's height above its bottom.</summary>
        [SerializeField]
        float m_bottomLineRatio = 0.4f;

        /// <summary>World units a second of the scrolls during play.</summary>
        [SerializeField]
        float m_scrollSpeed = 3f;

        public State m_state { get; private set; }

        public bool m_isScrolling
        {
            get { return m_state != State.Normal; }
        }

        /// <summary>True when the welcome scroll starts, false when it ends.</summary>
        public event Action<bool> m_onScrollStateChangeOnWelcome;

        float m_curOffset;
        float m_targetOffset;
        float m_speed;
        Transform m_scrollTr;
        Vector3 m_restPosition;

        /// <summary>World height above which no bubble may sit: above the roof row (the play area's top on a wheel).</summary>
        public float m_roofLimitedHeight
        {
            get
            {
                GameLevel level = GameLevel.Instance;
                GameMode mode = GameMode.Instance;
                if (mode != null && mode.m_modeType == GameModeType.WHEEL)
                {
                    return level.m_playArea.yMax - level.m_bubbleCellRadius;
                }
                return level.RoofBubbleHeightWorld + level.m_bubbleCellRadius * 0.5f;
            }
        }

        Transform ScrollTr
        {
            get
            {
                if (m_scrollTr == null)
                {
                    GameEnv env = this.FindObjectOfTypeInCache<GameEnv>();
                    m_scrollTr = env.m_translateObjectTr != null ? env.m_translateObjectTr : env.bubblesObjectTr;
                    m_restPosition = m_scrollTr.localPosition;
                }
                return m_scrollTr;
            }
        }

        /// <summary>Shows the level from its top, then scrolls it into place over the duration (seconds).</summary>
        public void ScrollLevelOnGameStart(float duration)
        {
            SetOffset(0f);
            m_targetOffset = GetTargetOffset();
            if (m_onScrollStateChangeOnWelcome != null)
            {
                m_onScrollStateChangeOnWelcome(true);
            }
            if (m_targetOffset - m_curOffset <= 0.0001f)
            {
                m_targetOffset = m_curOffset;
                m_state = State.WelcomeScroll;
                EndScroll();
                return;
            }
            m_speed = (m_targetOffset - m_curOffset) / Mathf.Max(duration, 0.01f);
            m_state = State.WelcomeScroll;
        }

        /// <summary>How far the board still has to go up to its place (down when negative).</summary>
        public float GetCurBottomDelta()
        {
            return m_targetOffset - m_curOffset;
        }

        /// <summary>Scrolls the board to the place its rows now ask for.</summary>
        public void StartScroll()
        {
            if (m_state == State.WelcomeScroll)
            {
                return;
            }
            m_targetOffset = GetTargetOffset();
            if (Mathf.Abs(m_targetOffset - m_curOffset) < 0.0001f)
            {
                return;
            }
            m_speed = m_scrollSpeed;
            m_state = State.Scroll;
        }

        void Update()
        {
            if (m_state == State.Normal)
            {
                return;
            }
            SetOffset(Mathf.MoveTowards(m_curOffset, m_targetOffset, m_speed * Time.deltaTime));
            if (Mathf.Abs(m_curOffset - m_targetOffset) < 0.0001f)
            {
                EndScroll();
            }
        }

        void EndScroll()
        {
            bool wasWelcome = m_state == State.WelcomeScroll;
            m_state = State.Normal;
            if (wasWelcome && m_onScrollStateChangeOnWelcome != null)
            {
                m_onScrollStateChangeOnWelcome(false);
            }
        }

        float GetTargetOffset()
        {
            PlaySceneSettings settings = PlaySceneSettings.Instance;
            if (settings != null && !settings.IsLevelCanScroll)
            {
                return m_curOffset;
            }
            GameLevel level = GameLevel.Instance;
            GridList<GridSpaceDef> grid = level.m_levelData.gridList;
            if (grid.RowCount == 0)
            {
                return 0f;
            }
            float lowestRow = level.CubicToBubblesObjectPosition(new HexPoint(0, grid.LastRowHeight)).y;
            Rect area = level.m_playArea;
            float bottomLine = area.yMin + area.height * m_bottomLineRatio;
            return Mathf.Max(0f, bottomLine - lowestRow);
        }

        void SetOffset(float offset)
        {
            m_curOffset = offset;
            ScrollTr.localPosition = m_restPosition + new Vector3(0f, offset, 0f);
        }
    }
}
