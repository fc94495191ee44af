/*
 * Level action that asks the bubble finder for bubbles, starting from an attached bubble, and
 * raises OnPreMatchEvent so listeners can read matchList. If any bubbles were found, it requests a
 * hang update and a level scroll, each after one second. The match list is borrowed from ListPool
 * in DoAction and returned in OnComplete, which the manager calls after DoAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolneDex.Bubble.Play
{
    class LMIceAction : LevelModifyAction
    {
        public override string ActionName => GetType().Name;

        public event Action OnPreMatchEvent;

        BubbleEntity m_bubbleLogic;

        public int MatchRequiredNum;

        private LMIceAction()
        {
            MatchRequiredNum = 3;
        }

        public List<BubbleEntity> matchList;

        public override void DoAction()
        {
            matchList = ListPool<BubbleEntity>.Get();
            // The finder gets the start bubble and MatchRequiredNum, which is 3 by default or the
            // count passed to Create.
            bubbleGame.m_bubbleFinder.FindBubbleCanbeLava(m_bubbleLogic, null, matchList, MatchRequiredNum, true);

            // Raised while the list is still filled, so handlers see its contents before
            // OnComplete releases it.
            OnPreMatchEvent?.Invoke();

            if (matchList.Count > 0)
            {
                float timeDelay = 0.1f;
                foreach (var entity in matchList)
                {
                    timeDelay += 0.1f;
                }
                levelModifyManager.RequestUpdateHangBubble(1f);
                levelModifyManager.RequestUpdateLevelScroll(1f);
            }
        }

        /// <summary>
        /// Returns the pooled list and clears the reference, so a second call does nothing.
        /// </summary>
        public override void OnComplete()
        {
            base.OnComplete();

            if (matchList != null)
            {
                matchList.Clear();
                ListPool<BubbleEntity>.Release(matchList);
                matchList = null;
            }
        }

        /// <summary>
        /// The constructor is private, so Create is the only way to build one.
        /// </summary>
        public static LMIceAction Create(BubbleEntity bubbleAttached, int maxBubbleCount)
        {
            return new LMIceAction()
            {
                m_bubbleLogic = bubbleAttached,
                MatchRequiredNum = maxBubbleCount
            };
        }
    }
}
