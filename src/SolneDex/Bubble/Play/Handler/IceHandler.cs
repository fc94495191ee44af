/*
 * After a player shot that matched nothing and left no queued effects, spreads ice. It collects
 * ice-tracked bubbles that are settled on the grid and carry the Ice attribute, visits them in
 * random order gathering neighbouring regular bubbles that may be frozen, and freezes one
 * candidate picked at random. Gathering stops once twelve or more candidates are found.
 */
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class IceHandler : GameHandler
    {
        private BubbleFinder m_bubbleFinder;

        protected override void Start()
        {
            base.Start();
            m_bubbleFinder = BubbleFinder.Instance;
        }

        /// <summary>
        /// A bubble qualifies only if it is a RegularBubble, attached and visible, has no attribute
        /// flags at all, and is not this step's player bubble.
        /// </summary>
        private bool IsBubbleCanBeIce(BubbleEntity bubbleLogic)
        {
            var type = bubbleLogic.m_bubbleType;
            switch (type)
            {
                case BubbleType.Type.RegularBubble:
                    break;
                default:
                    return false;
            }

            return bubbleLogic.IsAttachedAndVisible 
                && bubbleLogic.m_attr == 0 // contain no flag.
                && bubbleLogic != m_gameContext.m_curPlayerBubble
                ;
        }

        public override void Handle()
        {
            if(!m_gameContext.m_isPlayerMove || m_gameContext.m_bubbleEffectQueue.Count != 0)
                return;

            if(m_gameContext.m_curProcessingEffectBubble != null)
            {
                if(m_gameContext.m_curProcessingEffectBubble.m_bubbleType != BubbleType.Type.RegularBubble)
                    return;

                if(m_gameContext.m_curProcessingEffectBubble.m_effectedBubbleList != null)
                    return;
            }

            var iceBubbleList = CachedMonoBehavior<BubbleTracker>.Instance.m_iceBubbleList;
            if(iceBubbleList == null || iceBubbleList.Count == 0)
            {
                return;
            }

            // 아이스에 3개 이상 붙는 일이 발생하지 않는게 더 좋다. 그래서 아이스좌표에 근접한 블럭에만 디파짓을 해본다.
            var frozenBubbleList = ListPool<BubbleEntity>.Get();
            foreach(var ice in iceBubbleList)
            {
                if(!ice.m_bubbleGraphic)
                    continue;

                // Busy or detached bubbles are skipped, so ice spreads only from frozen bubbles
                // that have settled.
                if(ice.m_isBusy || !ice.m_isAttachedToGrid)
                    continue;

                if(ice.HasAttr(BubbleAttrFlagType.Ice))
                {
                    frozenBubbleList.Add(ice);
                }
            }

            var nearCandidate       = ListPool<BubbleEntity>.Get();
            var neighborTmpStorage  = ListPool<BubbleEntity>.Get();
            // The try/finally returns all three pooled lists, including on the early return when
            // no candidate was found.
            try
            {
                var rand = Dest.Math.Rand.Instance;
                while(frozenBubbleList.Count > 0)
                {
                    // Picking and removing at random visits the frozen bubbles without repeats;
                    // with 3 frozen bubbles the picks are drawn from 3, then 2, then 1.
                    int pickIndex = rand.NextInt(frozenBubbleList.Count);
                    var pick = frozenBubbleList[pickIndex];
                    frozenBubbleList.RemoveAt(pickIndex);

                    neighborTmpStorage.Clear();
                    m_bubbleFinder.GetNeighborItem(pick, neighborTmpStorage, false);
                    // A neighbour of two frozen bubbles is added once for each, which raises its
                    // chance of being chosen.
                    foreach(var b in neighborTmpStorage)
                    {
                        if(IsBubbleCanBeIce(b))
                        {
                            nearCandidate.Add(b);
                        }
                    }

                    // The loop ends early at 12 candidates; otherwise every frozen bubble is
                    // visited.
                    if(nearCandidate.Count >= 12)
                    {
                        break;
                    }
                }
                
                if(nearCandidate.Count == 0)
                    return;

                var final = nearCandidate[rand.NextInt(nearCandidate.Count)];
                // One bubble is frozen per call, however many ice bubbles exist.
                final.Freeze(true);
            }
            finally
            {
                neighborTmpStorage.Clear();
                ListPool<BubbleEntity>.Release(neighborTmpStorage);

                nearCandidate.Clear();
                ListPool<BubbleEntity>.Release(nearCandidate);

                frozenBubbleList.Clear();
                ListPool<BubbleEntity>.Release(frozenBubbleList);
            }
        }
    }

}
