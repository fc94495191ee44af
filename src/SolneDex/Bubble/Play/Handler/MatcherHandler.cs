/*
 * Matches the player's own shot when it is a regular or rainbow bubble. A regular bubble asks
 * BubbleFinder for its color group, while a rainbow tries each color the shooter can offer and
 * merges every group it touches. If the group reaches the limit, each member is marked for
 * destruction with a shared sequence id, the list is stored on the shot and the match event is
 * raised on the context; otherwise the pooled list is returned.
 */
using System;
using System.Collections.Generic;
using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class MatcherHandler : GameHandler
    {
        private BubbleFinder m_bubbleFinder;
        /// <summary>
        /// Stamped on every bubble of one match and then increased, so each successful match gets
        /// its own id, starting at 1.
        /// </summary>
        private int m_matchSequenceId;

        protected override void Start()
        {
            base.Start();
            m_bubbleFinder = BubbleFinder.Instance;
            m_matchSequenceId = 1;
        }

        public override void Handle()
        {
            if(m_gameContext.m_curProcessingEffectBubble == null || m_gameContext.m_isHandled)
                return;

            // only player bubble can match itself 
            if(m_gameContext.m_curProcessingEffectBubble != m_gameContext.m_curPlayerBubble)
                return;

            var bubbleToHandle = m_gameContext.m_curProcessingEffectBubble;
            if(!CanHandle(bubbleToHandle))
                return;
            
            Handle(bubbleToHandle);
            m_gameContext.m_isHandled = true;
        }

        public bool CanHandle(BubbleEntity bubbleEntity)
        {
            switch(bubbleEntity.m_bubbleType)
            {
                case BubbleType.Type.RegularBubble:
                case BubbleType.Type.RainbowBubble:
                    return true;
                default:
                    return false;
            }
        }

        private void MatchRainbow(BubbleEntity rainbow, List<BubbleEntity> matchList)
        {
            var colorList = ListPool<BubbleColor.Color>.Get();
            this.FindObjectOfTypeInCache<BubbleShooterManager>().GetPossibleColor(colorList);

            // The rainbow is recolored to each candidate color in turn so that FindMatchBubble can
            // search from it; with two possible colors, for example, it collects both groups.
            for(int iColor = 0; iColor < colorList.Count; ++iColor)
            {
                var color = colorList[iColor];
                rainbow.ChangeColor(color, false);
                var colorFoundList = ListPool<BubbleEntity>.Get();
                m_bubbleFinder.FindMatchBubble(rainbow, colorFoundList);
                for(int iMatch = 0; iMatch < colorFoundList.Count; ++iMatch)
                {
                    var bubble = colorFoundList[iMatch];
                    // The rainbow can turn up in each color's result, so it is left out here and
                    // added once at the end, after its color is reset to None.
                    if(bubble == rainbow)
                    {
                        continue;
                    }
                    bubble.m_isPendingDestroy = true;
                    matchList.Add(bubble);
                }
                colorFoundList.Clear();
                ListPool<BubbleEntity>.Release(colorFoundList);
            }
            rainbow.ChangeColor(BubbleColor.Color.None, false);
            // Because the rainbow is added unconditionally, the limit of 1 below is met even when
            // no color group touched it.
            matchList.Add(rainbow);
            ListPool<BubbleColor.Color>.Release(colorList);

        }

        public void Handle(BubbleEntity bubble)
        {
            var foundList = ListPool<BubbleEntity>.Get();

            if(bubble.m_bubbleType == BubbleType.Type.RegularBubble)
            {
                m_bubbleFinder.FindMatchBubble(bubble, foundList);
            }
            else
            {
                MatchRainbow(bubble, foundList);
            }

            // A regular shot needs three bubbles in foundList; for example 2 found means no match,
            // and the list is released below.
            int matchCountLimit;
            if(bubble.m_bubbleType == BubbleType.Type.RainbowBubble)
            {
                matchCountLimit = 1;
            }
            else
            {
                matchCountLimit = 3;
            }

            // The attach is finished before the outcome is known, whether the shot matches or not.
            if(bubble.m_isAttachingPlayerBubble)
            {
                bubble.OnPlayerBubbleAttachFinish();
            }

            if(foundList.Count >= matchCountLimit)
            {
                foreach(var match in foundList)
                {
                    match.m_isPendingDestroy = true;
                    match.m_matchType = BubbleMatchType.Color;
                    match.m_matchSequenceId = m_matchSequenceId;
                }
                m_matchSequenceId++;
                
                bubble.m_effectedBubbleList = foundList;
                // Ownership of the pooled list moves to m_effectedBubbleList; nulling the local
                // keeps the cleanup below from releasing a list that is still in use.
                foundList = null;

                m_gameContext.TriggerOnMatchBubbles(bubble, bubble.m_effectedBubbleList);
            }

            if(foundList != null)
            {
                foundList.Clear();
                ListPool<BubbleEntity>.Release(foundList);
            }
        }
    }
}
