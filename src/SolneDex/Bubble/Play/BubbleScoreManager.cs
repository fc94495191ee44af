using System;
using SolneDex.Bubble.Play.Event;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// The score of the game being played: popped bubbles, combos, buckets and gadgets add to it.
    /// </summary>
    public class BubbleScoreManager : MonoBehaviour
    {
        /// <summary>What one bubble popped in a colour match scores.</summary>
        [SerializeField]
        int m_scorePerBubble = 10;

        public int m_score { get; private set; }

        public event Action<int> m_onScoreChangedEvent;

        void Start()
        {
            CurrentEventManager.Subscribe<OnGameStartEvent>(OnGameStart);
        }

        void OnDestroy()
        {
            CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
        }

        void OnGameStart(OnGameStartEvent e)
        {
            SetScore(0);
        }

        public void AddScore(int score)
        {
            SetScore(m_score + score);
        }

        /// <summary>A bubble popped in a colour match: its score is added and shown where it was.</summary>
        public void AddScoredBubble(BubbleEntity bubble)
        {
            AddScore(m_scorePerBubble);
            this.FindObjectOfTypeInCache<BubbleAnimationManager>().ShowScoreForMatchedBubble(bubble, m_scorePerBubble);
        }

        void SetScore(int score)
        {
            m_score = score;
            if (m_onScoreChangedEvent != null)
            {
                m_onScoreChangedEvent(score);
            }
        }
    }
}
