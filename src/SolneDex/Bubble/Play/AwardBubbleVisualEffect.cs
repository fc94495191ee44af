/*
 * Scatters m_awardCount award entities at random points in a circle around m_spawnPosition. Each
 * one flies along a curved path through a shared midpoint to m_destinationPosition. When an award
 * arrives, it either goes to m_onAwardReachEvent subscribers or, if there are none, makes the
 * shooter drop an award bubble; it is then removed from the list and despawned. Do waits until the
 * list is empty, reports completion, and despawns the effect 0.1 s later.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using Dest.Math;

namespace SolneDex.Bubble.Play
{
    /// <summary>
    /// 消除气泡，获得奖励
    /// </summary>
    public class AwardBubbleVisualEffect : BubbleVisualEffect
    {
        public event Action<AwardEffectEntity> m_onAwardReachEvent;
        public Vector2 m_destinationPosition;
        public Vector2 m_spawnPosition;
        public float m_spawnRadius;
        public int m_awardCount;
        [SerializeField]
        private float _speed;
        [SerializeField]
        private float _speedVariant;
        public bool m_enableDim;
        
        protected GamePlayScene _playScene;
        
        private List<AwardEffectEntity> _awardEntityList = new List<AwardEffectEntity>();
        
        public override void TriggerEffect()
        {
            StartCoroutine(Do());
        }

        public override void OnSpawn()
        {
            base.OnSpawn();
            _playScene = GamePlayScene.Instance;
            // Handlers and the dim flag are reset on every spawn, so a previous use cannot leak
            // subscribers or settings into this one.
            m_onAwardReachEvent = null;
            m_enableDim = true;
        }

        protected virtual void OnAwardReachPos(AwardEffectEntity entity)
        {
            // With no subscriber, the default reward is applied: the shooter drops an award
            // bubble.
            if (m_onAwardReachEvent == null)
            {
                _playScene.bubbleShooter.OnDropAwardBubble();
            }
            else
            {
                m_onAwardReachEvent(entity);
            }
           
            _awardEntityList.Remove(entity);
            entity.Despawn();
        }

        private void PlayPathAnim(AwardEffectEntity entity, Vector3[] paths)
        {
            // SetSpeedBased makes the second argument a speed rather than a duration. Each award's
            // speed is randomised within ±_speedVariant, so their arrivals spread out.
            entity.transform.DOPath(paths, _speed + Rand.Instance.NextFloat(-_speedVariant, _speedVariant), PathType.CatmullRom).SetSpeedBased(
               true).OnComplete(() =>
               {
                     OnAwardReachPos(entity);
               }).SetEase(Ease.InSine);
        }

        protected virtual IEnumerator Do()
        {
            var playScene = GamePlayScene.Instance;
            var root = this.FindObjectOfTypeInCache<GameEnv>().m_objectRootTr;
            
            //画一个全屏阴影
            if (m_enableDim)
            {
                AlphaPlane mask1 = playScene.m_prefabFactory.CreateEntity<AlphaPlane>(PrefabName.AlphaPlane);
                mask1.transform.SetParent(root, true);
                mask1.Init(this.FindObjectOfTypeInCache<GamePlayUIManager>().m_gameCamera);
                mask1.PlayAnim();
            }
            //气泡的z轴
            float z = -3.1f;
            //道具的半径
            float awardRadius = 0.3f;
            //当前弧线长度
            float curLength = 0;
            
            for (int i = 0; i < m_awardCount; i++)
            {
                var awardEntity = _playScene.m_prefabFactory.CreateEntity<AwardEffectEntity>(PrefabName.AwardEffect);
                awardEntity.transform.SetParent(root, false);
                // Each award gets a splineLength 0.6 lower than the one before (two radii), giving
                // 0, -0.6, -1.2 and so on.
                awardEntity.splineLength = curLength;
                curLength -= awardRadius * 2f;
                awardEntity.gameObject.SetActive(true);
                
                Vector2 spawnPoint = Rand.Instance.InCircle(m_spawnRadius) + m_spawnPosition;
                awardEntity.transform.position = new Vector3(spawnPoint.x, spawnPoint.y, z);
				
                _awardEntityList.Add(awardEntity);
            }
            
            //第二个点 在目的地下方
            float secondPointY = m_destinationPosition.y + (m_spawnPosition.y - m_destinationPosition.y) / 3;
            Vector3 secondPoint;
            // When the spawn is within 1.5 units of the destination horizontally, the midpoint is
            // pushed to x ±1.5 on the spawn's side, which gives the path a visible curve.
            // Mathf.Sign gives +1 for x = 0.
            if (Mathf.Abs(m_spawnPosition.x - m_destinationPosition.x) < 1.5f)
            {
                //强制向左或右二分
                float pX = Mathf.Sign(m_spawnPosition.x) * 1.5f;
                secondPoint = new Vector3(pX, secondPointY, z);
            }
            else
            {
                secondPoint = new Vector3(m_spawnPosition.x, secondPointY, z);
            }
            
            for (int i = 0; i < _awardEntityList.Count; i++)
            {
                var entity = _awardEntityList[i];
                var firstPoint = entity.transform.position;
                Vector3[] paths = new Vector3[] {firstPoint, secondPoint, m_destinationPosition};
                PlayPathAnim(entity, paths);
            }
            
            // When m_awardCount is 0 the list is already empty, so completion follows without any
            // wait.
            while (_awardEntityList.Count > 0)
            {
                yield return null;
            }
            OnComplete();

            yield return new WaitForSeconds(0.1f);
            
            this.Despawn();
        }
    }
}
