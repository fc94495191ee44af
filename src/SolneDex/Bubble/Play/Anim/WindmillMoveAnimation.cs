/*
 * Animates a windmill bubble when the game context raises its move event. The windmill spins, and
 * the bubbles in the ring of valid cells around it shift one slot along the ring. A move that
 * arrives while the windmill is already moving only increments m_windmillMoveCount. The running
 * neighbour coroutine then performs one extra 0.6 s step for each queued move. After each step the
 * level data itself is rotated, the level is marked dirty, and m_windmillMovingCount tracks how
 * many windmills are still animating.
 */
namespace SolneDex.Bubble.Play.Anim
{
    using System.Collections;
    using System.Collections.Generic;
    using Dest.Math;
    using UnityEngine;

    public class WindmillMoveAnimation : MonoBehaviour
    {
        private GameLevel m_gameLevel;
        private GridSpaceVisibilityManager m_gridSpaceUIVisibilityManager;

        private void Start()
        {
            this.m_gameLevel = CachedMonoBehavior<GameLevel>.Instance;
            this.m_gridSpaceUIVisibilityManager = CachedMonoBehavior<GridSpaceVisibilityManager>.Instance;
            this.m_gameLevel.m_gameContext.m_onWindmillMoveEvent += this.OnWindmillMove;
        }
        
        private void OnWindmillMove(BubbleEntity windmill)
        {
            // A second move event during an animation is queued rather than starting another pair
            // of coroutines.
            if (windmill.m_isWindmillMoving)
            {
                ++windmill.m_windmillMoveCount;
                return;
            }
            windmill.m_isWindmillMoving = true;
            windmill.m_windmillMoveCount = 1;
            windmill.m_chainPoint.Clear(); // the ring of board cells around the windmill, counter-clockwise
            // Only neighbours that pass IsValidPoint join the ring, so a windmill at the board
            // edge has a shorter ring.
            foreach (var dir in HexPoint.MainDirections)
                if (CachedMonoBehavior<BubbleFinder>.Instance.IsValidPoint(windmill.m_gridSpace.m_hexPoint + dir))
                    windmill.m_chainPoint.Add(windmill.m_gridSpace.m_hexPoint + dir);
            StartCoroutine(RotateWindmillCoroutine(windmill));
            StartCoroutine(RotateWindmillNeighborCoroutine(windmill));
        }

        private void RotationWindMill(BubbleEntity windmill, float angle)
        {
            var gridSpaceUI = windmill.m_gridSpaceUI;
            // A windmill without a UI object has nothing to rotate.
            if (gridSpaceUI == null)
            {
                return;
            }
            var tr = gridSpaceUI.m_cachedTr;
            tr.localRotation = Quaternion.Euler(0, 0, angle);
        }
        
        private IEnumerator RotateWindmillCoroutine(BubbleEntity windmill)
        {
            float maxSpeed = 5f;
            float minSpeed = 1f;
            float curSpeed = minSpeed;
            float curAngle = 0;
            float rotationTime = 0;
            while (true)
            {
                // The spin stops at once if the bubble has left the grid, is about to be destroyed
                // or is falling.
                if (windmill.m_gridSpace == null || windmill.m_isPendingDestroy || windmill.m_isDropping)
                {
                    yield break;
                }
                rotationTime += Time.deltaTime;
                // The speed ramps from 1 to 5 turns per second over the first 0.2 s, because
                // rotationTime * 5 reaches 1 at 0.2 s and Lerp clamps beyond that.
                curSpeed = Mathf.Lerp(minSpeed, maxSpeed, rotationTime * 5);
                if (!windmill.m_isWindmillMoving)
                {
                    // When moving ends, the angle snaps to 0. That upright rotation is applied
                    // below, and then the check after it ends the coroutine in the same frame.
                    curAngle = 0f;
                }
                else
                {
                    curAngle += 360f * curSpeed * Time.deltaTime;
                }
                // Every cell in the windmill's group body turns by the same angle as the windmill
                // itself.
                foreach (GridSpaceDef gridSpace in windmill.m_gridSpace.m_groupBody)
                {
                     RotationWindMill(gridSpace.m_gridSpaceUI.m_bubbleEntity, curAngle);
                }
                RotationWindMill(windmill.m_gridSpaceUI.m_bubbleEntity, curAngle);
                if (!windmill.m_isWindmillMoving && curAngle == 0f)
                {
                    yield break;
                }
                yield return null;
            }
        }

        private void MoveNeighborBubble(BubbleEntity bubble, Vector2 pos, float t)
        {
            var tr = bubble.m_gridSpaceUI.m_cachedTr;
            if(bubble.m_gridSpace.m_groupType != BubbleGroupType.Single)
                Debug.LogError("bug");
            // The world position is converted into the parent's local space. A bubble with a
            // graphic is driven through its visual position and anchor target, and other bubbles
            // have their transform set directly.
            pos = tr.parent.InverseTransformPoint(pos);
            if (bubble.m_bubbleGraphic != null)
            {
                bubble.m_gridSpaceUI.m_visualPosition = pos;
                bubble.m_gridSpaceUI.m_bubbleAnchor.m_targetPosition = pos;
            }
            else
            {
                tr.localPosition = pos;
            }
        }

        private IEnumerator RotateWindmillNeighborCoroutine(BubbleEntity windmill)
        {
            // The ring is copied once, so queued steps reuse the same cells even if the windmill's
            // m_chainPoint is rebuilt.
            List<HexPoint> chainPoint = new List<HexPoint>();
            chainPoint.AddRange(windmill.m_chainPoint);
            
            m_gameLevel.m_gameContext.m_windmillMovingCount++;
            float duration = 0.6f;
            //检测移动队列逻辑
            while (windmill.m_windmillMoveCount > 0)
            {
                float curTime = 0;
                bool swapPos = false;
                while (true)
                {
                    // Clamping keeps t at or below 1. The frame in which curTime has passed 0.6
                    // therefore draws every bubble exactly on its next cell.
                    curTime = Mathf.Clamp(curTime, 0, duration);
                    float t = curTime / duration;
                    
                    for (int i = 0; i < chainPoint.Count; i++)
                    {
                        HexPoint curpoint = chainPoint[i];
                        BubbleEntity bubble = m_gameLevel.m_levelData.GetItem(curpoint).GetBubbleEntity();
                        if (bubble == null)
                        {
                            continue;
                        }
                        HexPoint nextPoint;
                        // The last cell wraps to the first, so the bubbles travel in a closed
                        // loop.
                        if (i + 1 < chainPoint.Count)
                        {
                            nextPoint = chainPoint[i + 1];
                        }
                        else
                        {
                            nextPoint = chainPoint[0];
                        }
                        
                        Vector2 curPos = m_gameLevel.CubicToWorldPosition(curpoint);
                        Vector2 nextPos = m_gameLevel.CubicToWorldPosition(nextPoint);
                        Vector2 pos = Vector2.Lerp(curPos, nextPos, t);
                        MoveNeighborBubble(bubble, pos, t);
                    }
                    if (curTime >= duration && !swapPos)
                    {
                        swapPos = true;
                        //Roll出来后替换新的BubbleEntity
                        GridSpaceDef tmpSpace = m_gameLevel.m_levelData.GetItem(chainPoint[chainPoint.Count - 1]);
                        for (int i = 0; i < chainPoint.Count; i++)
                        {
                            HexPoint curpoint = chainPoint[i];
                            var oldSpace = m_gameLevel.m_levelData.GetItem(curpoint);

                            // When both the outgoing and incoming slots are empty, there is
                            // nothing to move.
                            if (oldSpace == null && tmpSpace == null)
                            {
                                continue;
                            }
                            if (!m_gameLevel.m_levelData.ReplaceItem(curpoint, tmpSpace))
                            {
                                Debug.LogError("Swap fail");
                            }
                            if (tmpSpace != null)
                            {
                                tmpSpace.m_hexPoint = curpoint;
                                tmpSpace.m_gridSpaceUI.UpdatePosition();
                                // The anchor target is set to the new visual position, so the
                                // anchor does not pull the bubble back toward its old cell.
                                tmpSpace.m_gridSpaceUI.m_bubbleAnchor.m_targetPosition =
                                    tmpSpace.m_gridSpaceUI.m_visualPosition;
                                m_gridSpaceUIVisibilityManager.UpdateGridSpaceUIVisibility(tmpSpace.m_gridSpaceUI);
                                var pos = tmpSpace.m_gridSpaceUI.m_cachedTr.localPosition;
                                var simPos = (Vector3)tmpSpace.m_gridSpaceUI.m_visualPosition;
                                // The transform snaps to the new cell's position but keeps its
                                // current z, which preserves the draw order.
                                simPos.z = pos.z;
                                tmpSpace.m_gridSpaceUI.m_cachedTr.localPosition = simPos;
                            }
                            tmpSpace = oldSpace;
                        }
                    }
                    if (curTime >= duration)
                    {
                        break;
                    }
                    curTime += Time.deltaTime;
                    yield return null;
                }
                // After waiting one frame, a step is taken off the queue. Moves that arrived
                // during this step keep the outer loop running.
                yield return null;
                --windmill.m_windmillMoveCount;
                m_gameLevel.m_gameContext.m_levelIsDirty = true;
            }
            // The moving flag is cleared only after every queued step is done, so new move events
            // from then on start a fresh animation.
            windmill.m_isWindmillMoving = false;
            m_gameLevel.m_gameContext.m_windmillMovingCount--;
        }
    }
}
