/*
 * Spawns and removes pooled GadgetEntity objects at spawn points sampled inside rectangles. Each
 * OnSetupGadageRegionEvent adds the bounds of the shooter manager's drop collider as a rectangle
 * and resamples the spawn points with Poisson disk sampling. A spawn takes a random free point,
 * moves it out of the free list, reassigns the z order of all entities by y, and lets the gadget
 * animate in. A despawn picks a random live entity, returns its point to the free list and sends
 * it toward the edge of the camera's view. The rescue-entity events in GameEvent drive these
 * calls, and a game restart despawns every entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dest.Math;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using SolneDex.Bubble.DB;
using SolneDex.Bubble.Data;
using SolneDex.Bubble.Play.Event;

namespace SolneDex.Bubble.Play
{
    public class RescueEntityManager : MonoBehaviour
    {
        private List<Rect> m_regionList = null;
        /// <summary>
        /// Passed to CreatePool and used as the initial capacity of m_entityList.
        /// </summary>
        private const int m_maxGadgetCount = 50;
        public int m_gadgetCount
        {
            get { return m_entityList.Count; }
        }

        public GadgetPool m_pool = null;
        List<Vector2> m_spawnPositionList = null;
        List<Vector2> m_usedPositionList = new List<Vector2>();
        [SerializeField]
        float outerSize = 0.3f;
        [SerializeField]
        private float baseZOrder = -5f;
        [SerializeField]
        public float rightLeftPadding = 0.2f;


        private GameFactory m_bubbleFactory = null;
        private BubbleShooterManager m_bubbleShooterManager = null;
        private GamePlayUIManager m_guiManager = null;

        /// <summary>
        /// Holds the live entities; its count is m_gadgetCount, and it is also the list that
        /// DespawnRandom picks from.
        /// </summary>
        List<GadgetEntity> m_entityList = new List<GadgetEntity>(m_maxGadgetCount);

        private bool isStarted = false;
        private bool isAwake = false;
        private bool isDestroyed = false;



        void Awake()
        {
            // Falls back to the GadgetPool on this same GameObject when none is assigned in the
            // inspector.
            if (m_pool == null)
            {
                m_pool = this.GetComponent<GadgetPool>();
            }
            m_pool.CreatePool(m_maxGadgetCount);
            m_regionList = new List<Rect>();
        }

        /// <summary>
        /// Rebuilds the free spawn list from scratch by sampling every region gathered so far, with
        /// outerSize passed as the sampler's spacing. Because m_regionList only grows, each call
        /// resamples all earlier regions as well.
        /// </summary>
        void CreateSpawnPoint()
        {

            if (m_spawnPositionList == null)
            {
                m_spawnPositionList = new List<Vector2>();
            }
            else
            {
                m_spawnPositionList.Clear();
            }

            foreach (var inputRect in m_regionList)
            {
                PoissonDiskSampler sampler = new PoissonDiskSampler(Rand.Instance, inputRect.min, inputRect.max, outerSize);
                List<Vector2> result = sampler.Sample();
                
                m_spawnPositionList.AddRange(result);

            }




        }


        void Start()
        {
            m_bubbleFactory = CachedMonoBehavior<GameFactory>.Instance;

            m_bubbleShooterManager = CachedMonoBehavior<BubbleShooterManager>.Instance;

            m_guiManager = CachedMonoBehavior<GamePlayUIManager>.Instance;

            // Subscriptions start in Start and end in OnDestroy; the static GameEvent handlers
            // must be removed there, or the destroyed manager would keep receiving calls.
            CurrentEventManager.Subscribe<OnGameStartEvent>(OnGameStart);
            CurrentEventManager.Subscribe<OnSetupGadageRegionEvent>(UpdateRegion);

            GameEvent.m_despawnRescueEntityEvent += OnDespawnGadget;
            GameEvent.m_spawnRescueEntityEvent += OnSpawnRescueEntity;
        }


        void OnDestroy()
        {

            CurrentEventManager.Unsubscribe<OnGameStartEvent>(OnGameStart);
            CurrentEventManager.Unsubscribe<OnSetupGadageRegionEvent>(UpdateRegion);


            GameEvent.m_despawnRescueEntityEvent -= OnDespawnGadget;
            GameEvent.m_spawnRescueEntityEvent -= OnSpawnRescueEntity;
        }

        void OnDespawnGadget()
        {
            DespawnRandom(-1);
        }

        /// <summary>
        /// The event payload is not read. The rectangle takes x and y from the collider's
        /// world-space bounds, so an unchanged collider adds the same rectangle again.
        /// </summary>
        void UpdateRegion(OnSetupGadageRegionEvent e)
        {
            var colliderRange = m_bubbleShooterManager.m_boundsDropAnimalCollider.bounds;

            Rect region = new Rect();
            region.position = colliderRange.min;
            region.size = colliderRange.size;
            m_regionList.Add(region);

            CreateSpawnPoint();
        }

        /// <summary>
        /// On restart, despawns one entity per iteration with speed 0. Each DespawnRandom call
        /// removes one entry from m_entityList, so the loop ends once the list is empty.
        /// </summary>
        void OnGameStart(OnGameStartEvent e)
        {

            if (e.isRestart)
            {
                while (m_gadgetCount > 0)
                {
                    DespawnRandom(0);
                }
            }

            m_curBounceTypeIndex = 0;
            m_lastBounceSoundTime = 0f;

        }

        //npc出现在同一直线前进就容易遮挡 , 把所有的 位置更新 ,然后重新排序z
        Vector3 ReorderZAxisByPos(Vector3 newPos)
        {
            // Gathers the new position and each live entity's local position, sorts them by y
            // descending, and assigns the i-th one z = baseZOrder - i. With baseZOrder -5 and y
            // values 2 (new), 1 and 3, the order is 3, 2, 1 and the z values are -5, -6, -7, so -6
            // is returned for the new position. The new gadget is not yet in m_entityList, which
            // is why it is added separately first.
            Vector3 spawnEntityPos=new Vector3(newPos.x, newPos.y, newPos.z);
            List<Vector3> entityPosList = new List<Vector3>();

            //先把新的位置加进来
            entityPosList.Add(newPos);

            //接着再把原来的位置先保存
            foreach (var entity in m_entityList)
            {
                var position = entity.transform.localPosition;
                entityPosList.Add(position);
            }

            //按照y 轴排序
            var sortedEntityPosList = entityPosList.OrderByDescending(u => u.y).ToList();

            //重新排序entityZ
            for (int i = 0; i < sortedEntityPosList.Count; i++)
            {
                Vector3 pos = sortedEntityPosList[i];
                var newZOrder = baseZOrder - i;

                //首先判断pos是不是spawnEntity
                if (spawnEntityPos.x == pos.x && spawnEntityPos.y == pos.y)
                {
                    //C#是传值而不是传地址
                    spawnEntityPos =new Vector3(spawnEntityPos.x, spawnEntityPos.y, newZOrder);
                }
                else {
                    //修改List 里面的值
                    sortedEntityPosList[i] = new Vector3(pos.x,pos.y,newZOrder);
                }


            }

            //遍历所有的实体
            foreach (var entity in m_entityList)
            {
                var oldPos = entity.transform.localPosition;
                //修改他们的位置和z值
                foreach (var sortedPos in sortedEntityPosList)
                {

                    // Exact float equality matches here because both sides are copies of the same
                    // localPosition values, with no arithmetic in between. Entities that share an
                    // x,y pair all take the z of the last matching entry.
                    if (sortedPos.x == oldPos.x && sortedPos.y == oldPos.y)
                    {
                        entity.transform.localPosition = new Vector3(sortedPos.x, sortedPos.y, sortedPos.z);
                    }
                }
            }

            return spawnEntityPos;
        }


        /// <summary>
        /// Requires UpdateRegion to have run at least once, because m_spawnPositionList is created
        /// there. If no free point remains, it logs an error and returns null before taking
        /// anything from the pool.
        /// </summary>
        GadgetEntity SpawnGadget(Vector2 fromWorldPosition)
        {
            if (m_spawnPositionList.Count == 0)
            {
                Debug.LogError("no spawn point");
                return null;
            }
            Vector3 fromLocalPos = this.transform.InverseTransformPoint(fromWorldPosition);
            GadgetEntity gadget = m_pool.Get();

            gadget.gameObject.SetActive(true);  //显示
            gadget.InitGadget();                //初始化

            int randomSpawnIndex = Rand.Instance.NextInt(m_spawnPositionList.Count);
            Vector2 spawnPos = m_spawnPositionList[randomSpawnIndex];

            //魔法阵的位置从这个pool里移除,并且添加到m_usedPositionList中
            m_spawnPositionList.RemoveAt(randomSpawnIndex);
            m_usedPositionList.Add(spawnPos);

            Vector3 spawnLocalPos = this.transform.InverseTransformPoint(spawnPos);
            // The stored point is in world space. It is converted to local space and given
            // baseZOrder as its z before the reorder replaces that z.
            spawnLocalPos=new Vector3(spawnLocalPos.x,spawnLocalPos.y, baseZOrder);

            //只要是实体，那么就更改z值
            spawnLocalPos=ReorderZAxisByPos(spawnLocalPos);

            gadget.transform.SetParent(this.transform, false);
            // The gadget is added only after the reorder, so the reorder saw it only through its
            // position.
            m_entityList.Add(gadget);

            gadget.GadgetEnter(fromLocalPos, spawnLocalPos);

            return gadget;
        }

        public void SpawnRandomFrom(Vector2 fromWorldPos, bool fromRandomPosition = false)
        {
            if (fromRandomPosition)
            {
                fromWorldPos = GetRandomPosition();
            }

            SpawnGadget(fromWorldPos);
        }

        /// <summary>
        /// The entity is removed from m_entityList at once, so m_gadgetCount drops before its exit
        /// animation runs. The speed value is passed unchanged to GadgetExit.
        /// </summary>
        public void DespawnRandom(float speed = -1)
        {
            if (m_gadgetCount == 0)
            {
                return;
            }
            int randomIndex = Rand.Instance.NextInt(m_entityList.Count);
            var gadget = m_entityList[randomIndex];
            m_entityList.RemoveAt(randomIndex);

            Vector2 exitWorldPosition = GetRandomPosition();
            Vector3 spawnPos=this.transform.TransformPoint(gadget.m_spawnLocalPosition);

            //将魔法阵的位置重新加进去
            m_spawnPositionList.Add(spawnPos);

            Vector2 exitLocalPosition = this.transform.InverseTransformPoint(exitWorldPosition);
            gadget.GadgetExit(exitLocalPosition, speed);
        }

        void OnDrawGizmos()
        {
            // OnDrawGizmos also runs in the editor when Awake has not run, and there m_regionList
            // is still null.
            if (m_regionList == null)
            {
                return;
            }
            Gizmos.color = UnityEngine.Color.red;
            foreach (var region in m_regionList)
            {
                GameUtil.DrawGizmosRect(region);
            }
        }


        void OnSpawnRescueEntity(UnityEngine.Vector3 fromPos, bool fromRandomPos)
        {
            SpawnRandomFrom(fromPos, fromRandomPos);
        }


        //生成动物屏幕外的位置
        Vector2 GetRandomPosition()
        {
            // horzExtent is half the visible width of the orthographic game camera; size 5 with
            // aspect 0.5625 gives 2.8125. It is measured from the world origin, not from the
            // camera's position. Objects left of the parent's origin exit on the left, the others
            // on the right, with y drawn between -1 and 1.
            float horzExtent = m_guiManager.m_gameCamera.orthographicSize * m_guiManager.m_gameCamera.aspect;
            float vertExtent = 1f;
            float randomY = Rand.Instance.NextFloat(-vertExtent, vertExtent);

            bool fromLeft = (this.transform.localPosition.x < 0);
            Vector2 position = fromLeft ? new Vector3(-horzExtent, randomY, 0) : new Vector3(horzExtent, randomY, 0);

            return position;
        }

        int m_curBounceTypeIndex = 0;
        float m_lastBounceSoundTime = 0f;
        [SerializeField]
        private float _bounceTimeInterval = 1f;
    }

}
