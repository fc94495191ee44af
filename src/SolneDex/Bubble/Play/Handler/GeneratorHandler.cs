/*
 * After a player shot that matched nothing and left no queued effects, advances every visible
 * generator bubble by one state. Each generator that lands in State3 adds to a spawn count, and
 * then regular bubbles in random colors are spawned into randomly chosen empty grid cells. Empty
 * cells come from BubbleFinder, colors from the shooter's possible colors, and spawning goes
 * through BubbleManager.
 */
using System;
using Dest.Math;
using SolneDex.Bubble.Audio;
using UnityEngine;

namespace SolneDex.Bubble.Play.Handler
{
    public class GeneratorHandler : GameHandler
    {
        private BubbleFinder m_bubbleFinder;
        private BubbleManager m_bubbleManager;

        protected override void Start()
        {
            base.Start();
            m_bubbleFinder = BubbleFinder.Instance;
            m_bubbleManager = BubbleManager.Instance;
        }

        private void GenerateRegularBubbleInEmptyGrid(int count)
        {
            var foundList = ListPool<HexPoint>.Get();
            var colorList = ListPool<BubbleColor.Color>.Get();

            // Each ready generator allows three spawns, and the search asks for twice that many
            // cells; for example 2 ready generators allow 6 bubbles and search with a count of 12.
            var maxSpawnCount = count * 3;
            var searchCount = maxSpawnCount * 2;
            //搜索空余格子
            m_bubbleFinder.FindEmptyGrid(searchCount, true, foundList);

            // With no empty cell found, nothing spawns and no sound plays.
            if(foundList.Count == 0)
            {
                //找不到合法格子
            }
            else
            {
                var shooter  = CachedMonoBehavior<BubbleShooterManager>.Instance;
                shooter.GetPossibleColor(colorList);
                // With no possible colors nothing spawns, since no color index could be drawn.
                if(colorList.Count != 0)
                {
                    //随机
                    Util.Shuffle(foundList);

                    // Shuffling and taking the first entries gives a random subset of cells; the
                    // clamp keeps the loop in range when fewer cells were found, so 6 wanted with
                    // 4 found spawns 4.
                    maxSpawnCount = Mathf.Clamp(maxSpawnCount, 0, foundList.Count);
                    for(int i = 0; i < maxSpawnCount; ++i)
                    {
                        var point = foundList[i];
                        m_bubbleManager.SpawnVisibleBubbleAtGrid(
                                                    point,
                                                    BubbleType.Type.RegularBubble,
                                                    colorList[UnityEngine.Random.Range(0, colorList.Count)]);
                    }

                    // The sound plays once per batch, not once per bubble.
                    AudioManager.Instance.PlaySound(SfxSoundType.Sfx_Generate_Bubble, this.gameObject);
                }
            }

            foundList.Clear();
            ListPool<HexPoint>.Release(foundList);
            colorList.Clear();
            ListPool<BubbleColor.Color>.Release(colorList);
        }

        public override void Handle()
        {
            if(!m_gameContext.m_isPlayerMove || m_gameContext.m_bubbleEffectQueue.Count != 0)
            {
                return;
            }

            // Same gate as the other post-shot handlers: a special processed bubble, or a regular
            // one that matched, means no generator advances this step.
            if(m_gameContext.m_curProcessingEffectBubble != null)
            {
                if(m_gameContext.m_curProcessingEffectBubble.m_bubbleType != BubbleType.Type.RegularBubble)
                    return;

                if(m_gameContext.m_curProcessingEffectBubble.m_effectedBubbleList != null)
                    return;
            }

            var generatorController = m_bubbleFactory.GetBubbleControllerByBubbleType(BubbleType.Type.GeneratorBubble);
            var generatorList = generatorController.m_visibleBubbleList;
            if(generatorList == null || generatorList.Count == 0)
            {
                return;
            }

            int bubbleSpawnCount = 0;
            foreach(var generator in generatorList)
            {
                // Every generator advances even when none of them spawns; only those reaching
                // State3 on this call add to the count.
                generator.GeneratorGoToNextState();
                if(generator.m_generatorState == BubbleEntity.GeneratorState.State3)
                {
                    bubbleSpawnCount++;
                }
            }
            if(bubbleSpawnCount > 0)
            {
                GenerateRegularBubbleInEmptyGrid(bubbleSpawnCount);
            }

        }
    }
}
