/*
 * Scene-wide factory for bubbles and pooled effects. Awake creates the bubble entity pool, finds
 * the GamePlayResource and fills a table of BubbleControllers indexed by bubble type, taken from
 * the children of the BubbleControllerManager. CreateDefaultPoolFromLevel then pre-warms object
 * pools sized by what the BubbleTracker counted in the level and by the game mode and target type.
 * Afterwards CreateBubbleEntity takes an entity from the pool and lets the type's controller
 * configure it, while CreateEntity spawns prefabs registered by name.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace SolneDex.Bubble.Play
{
    public class GameFactory : MonoBehaviour
    {
        /// <summary>
        /// Static access goes through CachedMonoBehavior, so callers need no reference to this
        /// component.
        /// </summary>
        public static GameFactory Instance { get { return CachedMonoBehavior<GameFactory>.Instance; } }
        public GamePlayResource m_resource;
        BubbleController[] m_bubbleControllers;

        public ObjectPool<BubbleEntity> m_regularBubblePool;

        public AttachedAnimalEntity m_attachedAnimalEntityPrefab;
        public ParticleEntity m_particleLighteningEnergyPrefab;
        public PointForceEntity m_pointForcePrefab;

        public ParticleEntity m_particleBubbleMatchPrefab;
        public ParticleEntity m_particleLighteningExplodePrefab;
        public ParticleEntity m_particleThunderPrefab;
        public ParticleEntity m_particleCloudOffPrefab;

        public ParticleEntity m_particleExplosionPrefab;
        public ParticleEntity m_particleTintPrefab;
        public TailParticle m_particleFirePrefab;
        public ParticleEntity m_particleWoodBrustPrefab;
        public ParticleEntity m_particleWoodBreakPrefab;
        void Awake()
        {
            // The pool exists from Awake on, so callers that run in Start can already create
            // entities.
            m_regularBubblePool = new ObjectPool<BubbleEntity>();
            
            // Need to initialize at Awake(), because Awake will call before Game.Start() which will work for initializing BubbleGraphic
            if (m_resource == null)
                m_resource = this.FindObjectOfTypeInCache<GamePlayResource>();

            // This reads the BubbleControllerManager's children during Awake, so that manager must
            // already be in the scene.
            SetupBubbleController();
        }

        /// <summary>
        /// Pool sizes depend on the bubble counts, so this must run after SetupBubbleController and
        /// after the BubbleTracker has counted the level. Pools for optional content are created
        /// only when the level uses it; for example, the owl spine pool appears only if at least
        /// one Grid7AnimalBubble is counted.
        /// </summary>
        public void CreateDefaultPoolFromLevel()
        {
            // Regular bubble graphics and the alpha plane are pooled for every level, whatever the
            // level contains.
            PoolExtensions.CreatePool(GetBubbleControllerByBubbleType(BubbleType.Type.RegularBubble).m_bubbleGraphPrefab, 100, 10);
            PoolExtensions.CreatePool(PoolablePrefabDB.GetPrefabByName(PrefabName.AlphaPlane), 2);

            var tracker = CachedMonoBehavior<BubbleTracker>.Instance;
            if(tracker.GetCount(BubbleType.Type.Award3Bubble) > 0)
            {
                PoolExtensions.CreatePool(PoolablePrefabDB.GetPrefabByName(PrefabName.VisualEffect_Award), 2);
                PoolExtensions.CreatePool(PoolablePrefabDB.GetPrefabByName(PrefabName.AwardEffect), 6);
            }

            if(tracker.GetCount(BubbleType.Type.Grid1AnimalBubble) > 0)
            {
                PoolExtensions.CreatePool(PoolablePrefabDB.GetPrefabByName(PrefabName.SpineMouse), 5);
            }
            if(tracker.GetCount(BubbleType.Type.Grid3AnimalBubble) > 0)
            {
                PoolExtensions.CreatePool(GetBubbleControllerByBubbleType(BubbleType.Type.Grid3AnimalBubble).m_bubbleGraphPrefab, 5);
                PoolExtensions.CreatePool(PoolablePrefabDB.GetPrefabByName(PrefabName.SpineRabbit), 5);
            }
            if (tracker.GetCount(BubbleType.Type.Grid7AnimalBubble) > 0)
            {
                PoolExtensions.CreatePool(GetBubbleControllerByBubbleType(BubbleType.Type.Grid7AnimalBubble).m_bubbleGraphPrefab, 5);
                PoolExtensions.CreatePool(PoolablePrefabDB.GetPrefabByName(PrefabName.SpineOwl), 5);
            }
            if(tracker.GetCount(BubbleType.Type.BlackHoleBubble) > 0)
            {
                PoolExtensions.CreatePool(GetBubbleControllerByBubbleType(BubbleType.Type.BlackHoleBubble).m_bubbleGraphPrefab, 5);
            }

            // Ghost bubble graphics are pooled only in WHEEL mode.
            GameModeType gameMode = this.FindObjectOfTypeInCache<GameMode>().m_modeType;
            if(gameMode == GameModeType.WHEEL)
            {
                PoolExtensions.CreatePool(GetBubbleControllerByBubbleType(BubbleType.Type.GhostBubble).m_bubbleGraphPrefab, 1);    
            }

            // Attached animal entities are pooled only when the level target is SaveAnimal.
            if(this.FindObjectOfTypeInCache<BaseGameTarget>().m_type == TargetType.SaveAnimal)
            {
                PoolExtensions.CreatePool(m_attachedAnimalEntityPrefab, 5, 5);
            }

            PoolExtensions.CreatePool(m_particleBubbleMatchPrefab, 20, 20);
            PoolExtensions.CreatePool(m_particleWoodBreakPrefab, 10, 10);
            
            // These effect pools are sized to the exact count of the bubbles that trigger them.
            // For example, a level with 4 LightBubbles pre-creates 4 of each of the three
            // lightning and thunder effects.
            int count = tracker.GetCount(BubbleType.Type.GoldenStoneBubble);
            if(count > 0)
            {
                PoolExtensions.CreatePool(m_particleWoodBrustPrefab, count);
            }

            count = tracker.GetCount(BubbleType.Type.LightBubble);
            if(count > 0)
            {
                PoolExtensions.CreatePool(m_particleLighteningEnergyPrefab, count);
                PoolExtensions.CreatePool(m_particleLighteningExplodePrefab, count);
                PoolExtensions.CreatePool(m_particleThunderPrefab, count);
            }

            // The tint, cloud-off and fire prefabs are optional and are pooled only when assigned.
            if(m_particleTintPrefab != null)
                PoolExtensions.CreatePool(m_particleTintPrefab, 5, 5);
            if(m_particleCloudOffPrefab != null)
                PoolExtensions.CreatePool(m_particleCloudOffPrefab, 5, 5);

            PoolExtensions.CreatePool(m_pointForcePrefab, 2, 2);

            if(m_particleFirePrefab != null)
                PoolExtensions.CreatePool(m_particleFirePrefab, 1, 2);
        }

        public BubbleGraphic CreateBubbleGraphic(BubbleEntity entity)
        {
            // Spawns from the pool of the graphic prefab held by the entity's controller, so
            // m_bubbleCtrl must already be set on the entity.
            return PoolExtensions.SpawnEntity(entity.m_bubbleCtrl.m_bubbleGraphPrefab);
        }

        /// <summary>
        /// Logs and returns null when no controller is registered for the type. Otherwise the
        /// controller configures a pooled BubbleEntity with the given color and flags.
        /// </summary>
        public BubbleEntity CreateBubbleEntity(BubbleType.Type bubbleType, BubbleColor.Color color, BubbleAttrFlagType flagType)
        {
            var controller = GetBubbleControllerByBubbleType(bubbleType);
            if(controller == null)
            {
                Debug.LogErrorFormat("Cannot get bubble controller for bubbleType {0}", bubbleType);
                return null;
            }

            // One pool serves every bubble type; the controller decides what the entity becomes.
            BubbleEntity entity = m_regularBubblePool.Get();
            return controller.CreateBubbleEntity(entity, color, flagType);
        }

        /// <summary>
        /// Builds the entity as CreateBubbleEntity does, then creates its UI.
        /// </summary>
        public BubbleEntity CreateBubbleAmmo(BubbleType.Type bubbleType, BubbleColor.Color color, BubbleAttrFlagType flagType)
        {
            var bubbleEntity = CreateBubbleEntity(bubbleType, color, flagType);
            bubbleEntity.CreateBubbleUI();
            return bubbleEntity;
        }

        /// <summary>
        /// Looks up the prefab by name, spawns a pooled copy and returns its component of type T.
        /// When the name has no prefab, it logs and returns null.
        /// </summary>
        internal T CreateEntity<T>(PrefabName entityType) where T : EntityBase
        {
            EntityBase prefab = PoolablePrefabDB.GetPrefabByName(entityType);
            if(prefab == null)
            {
                Debug.LogError("Cannot get prefab for " + entityType);
                return null;
            }

            EntityBase newEntity = PoolExtensions.SpawnEntity(prefab);
            return newEntity.GetComponent<T>();
        }

        internal EntityBase CreateEntity(PrefabName entityType)
        {
            return CreateEntity<EntityBase>(entityType);
        }

        /// <summary>
        /// Indexes the array directly by the enum's integer value. A type with no controller in the
        /// scene gives null, which CreateBubbleEntity checks for.
        /// </summary>
        public BubbleController GetBubbleControllerByBubbleType(BubbleType.Type type)
        {
            return m_bubbleControllers[(int)type];
        }

        void SetupBubbleController()
        {
            // Sized by the End member, so every enum value below End has a slot. For example, a
            // controller whose m_bubbleType casts to 5 lands in slot 5.
            m_bubbleControllers = new BubbleController[(int)BubbleType.Type.End];

            var controllerList = CachedMonoBehavior<BubbleControllerManager>.Instance.GetComponentsInChildren<BubbleController>();
            foreach (BubbleController controller in controllerList)
            {
                // If two controllers share a bubble type, the one found later replaces the earlier
                // one.
                m_bubbleControllers[(int)controller.m_bubbleType] = controller;
            }
        }
    }
}
