// What the play scene holds for its game modes and rescue targets: the bubbles that carry animals, the ghost,
// the windmill and the dragon-shield bubble controllers; the windmill handler and animation, the ghost's win
// animation; the rescued-animal, kitten, dragon and dragonfly prefabs with their managers; the cat beside the turret.
// Spine skeletons are not drawn: `show` lists them with the animations they play.
using SolneDex;
using SolneDex.Bubble;
using SolneDex.Bubble.Play;
using SolneDex.Bubble.Play.Anim;
using SolneDex.Bubble.Play.BubbleCtrl;
using SolneDex.Bubble.Play.Handler;
using Spine.Unity;
using UnityEngine;
using static Host.Kit;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// This must run after the controllers, factory, prefab DB and handlers are built, because
        /// it finds each of them by name under the root.
        /// </summary>
        static void BuildGameModeParts(Transform root)
        {
            BuildRescueControllers(root.Find("BubbleControllers"));
            BuildBoardGimmicks(root);

            var factory = root.Find("GameFactory").GetComponent<GameFactory>();
            factory.m_attachedAnimalEntityPrefab = AttachedAnimalPrefab();
            // The array is filled in place and no Set follows, so these slots count only because
            // this is the array BuildPrefabDB stored.
            var prefabs = (EntityBase[])Get(root.Find("PoolablePrefabDB").GetComponent<PoolablePrefabDB>(), "_poolableList");
            prefabs[(int)PrefabName.KittenSpine] = Entity<KittenEntity>("Kitten", PrefabName.KittenSpine, go =>
            {
                var kitten = go.GetComponent<KittenEntity>();
                kitten.m_spineAnimation = go.AddComponent<SkeletonAnimation>();
                kitten.m_saveIdle1AnimationName = "save_idle1";
                kitten.m_saveIdle2AnimationName = "save_idle2";
            });
            prefabs[(int)PrefabName.DragonActor] = Entity<DragonActorEntity>("Dragon", PrefabName.DragonActor, go =>
            {
                var dragon = go.GetComponent<DragonActorEntity>();
                // The strings given to Set must match the component's field names as they stand.
                Set(dragon, "skeletonAnimation", go.AddComponent<SkeletonAnimation>());
                Set(dragon, "idleAnimationName", "idle");
                Set(dragon, "flyAnimationName", "fly");
                Set(dragon, "_flySpeed", 4f);
            });

            BuildGadgets(root);
            BuildCat(root);
        }

        /// <summary>
        /// Bubbles carrying an animal set it free when they pop or fall (it flies to the target icon and a kitten drops
        /// beside the turret), or when a fire shot hits them; an empty bubble frees its animal when any shot hits it.
        /// </summary>
        static void BuildRescueControllers(Transform manager)
        {
            // Each carrier gets both the rescued-animal part and the on-hit part.
            void Carrier(GameObject go)
            {
                var rescued = go.AddComponent<BubbleCtrl_RescuedAttachedAnimal>();
                rescued.m_moveSpeed = 10f;
                Set(rescued, "m_dropSpineAnimalRescured", true);
                go.AddComponent<BubbleCtrl_AnimalOnHit>();
            }
            // Found by name: Controller names its object after the bubble type, so this is the
            // RegularBubble controller made in BuildControllers.
            Carrier(manager.Find("RegularBubble").gameObject);
            Carrier(Controller(manager, BubbleType.Type.EmptyBubble, "Bubble/Empty", BubbleGraphicPrefab()));

            var ghost = Controller(manager, BubbleType.Type.GhostBubble, "Bubble/Ghost", BubbleGraphicPrefab());
            ghost.AddComponent<BubbleCtrl_SaveGhost>();

            // The windmill is the only controller here that records its visible bubbles.
            Controller(manager, BubbleType.Type.WindMillBubble, "Bubble/WindMill", BubbleGraphicPrefab(), recordVisible: true);

            // a coloured bubble: a dragon sitting on it shows a shield of its colour
            var shield = Controller(manager, BubbleType.Type.DragonShieldBubble, null, DragonShieldGraphicPrefab());
            // No sprite was given, so no SimplePaint is added and the shield graphic paints the
            // colour itself.
            shield.AddComponent<BubbleCtrl_RegularBubble>();
            shield.AddComponent<BubbleCtrl_DragonHit>();
        }

        /// <summary>A controller of one bubble type, painted with one sprite (none: it paints itself).</summary>
        static GameObject Controller(Transform manager, BubbleType.Type type, string sprite, BubbleGraphic graphic,
            int hitCount = 1, TailParticle tail = null, bool recordVisible = false)
        {
            // The object takes the type's enum name, such as "GhostBubble", which the name lookups
            // rely on.
            var go = Go(type.ToString(), manager);
            var ctrl = go.AddComponent<BubbleController>();
            Set(ctrl, "_bubbleType", type);
            ctrl.m_bubbleGraphPrefab = graphic;
            ctrl.m_tailParticlePrefab = tail;
            ctrl.m_defaultHitCount = hitCount;
            ctrl.m_recordVisibleBubble = recordVisible;
            // SimplePaint is added only when a sprite is named.
            if (sprite != null) Set(go.AddComponent<BubbleCtrl_SimplePaint>(), "m_sprite", Sprite(sprite));
            return go;
        }

        static BubbleGraphic DragonShieldGraphicPrefab() => Engine.BuildAsset(() =>
        {
            var go = new GameObject("ShieldBubble");
            var sprite = SpriteChild("Sprite", go.transform, null);
            // The cover is a child of the sprite, as in BubbleGraphicPrefab, so it follows the
            // sprite's scale.
            var cover = SpriteChild("Cover", sprite.transform, null);
            var shield = SpriteChild("Shield", go.transform, null);
            // The shield starts hidden.
            shield.enabled = false;
            var collider = Go("Collider", go);
            // This is the same radius as a plain bubble, so a shield bubble fills one cell.
            collider.AddComponent<CircleCollider2D>().radius = CellRadius;
            var graphic = go.AddComponent<BubbleGraphic_DragonShield>();
            graphic.m_colliderGameObject = collider;
            graphic.m_spriteRenderer_1 = sprite;
            graphic.m_spriteRenderer_2 = cover;
            graphic.m_shieldColorRenderer = shield;
            graphic.m_dragonContainerTr = Go("DragonSeat", go).transform;
            graphic.m_shieldSprite_red = Sprite("Bubble/Shield_Red");
            graphic.m_shieldSprite_blue = Sprite("Bubble/Shield_Blue");
            graphic.m_shieldSprite_yellow = Sprite("Bubble/Shield_Yellow");
            graphic.m_shieldSprite_green = Sprite("Bubble/Shield_Green");
            graphic.m_shieldSprite_purple = Sprite("Bubble/Shield_Purple");
            return graphic;
        });

        /// <summary>The windmill handler goes with the per-move gimmicks, last before LastGame; the scene animations beside it.</summary>
        static void BuildBoardGimmicks(Transform root)
        {
            var handlers = root.Find("Handlers");
            var windmill = Go("WindMill", handlers).AddComponent<WindMillHandler>();
            // Taking LastGame's index puts the windmill just before it and moves LastGame down
            // one: with LastGame at 9, the windmill takes 9 and LastGame becomes 10.
            windmill.transform.SetSiblingIndex(handlers.Find("LastGame").GetSiblingIndex());
            Go("WindmillMoveAnimation", root).AddComponent<WindmillMoveAnimation>();
            Go("GhostAnimation", root).AddComponent<GhostAnimation>();
        }

        /// <summary>The animal a bubble carried: it flies to the target icon, or falls into a bucket.</summary>
        static AttachedAnimalEntity AttachedAnimalPrefab() => Engine.BuildAsset(() =>
        {
            var go = new GameObject("RescuedAnimal");
            // Kinematic, so it moves by code and not by gravity or pushes.
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            go.AddComponent<CircleCollider2D>().radius = CellRadius;
            // On the falling-bubble layer, so the collision rules set in BuildGamePlayScene apply
            // to it as they do to falling bubbles.
            go.layer = BubbleLayer.HangLayerIndex;
            var animal = go.AddComponent<AttachedAnimalEntity>();
            animal.m_rootTr = Go("Root", go).transform;
            animal.m_spriteRenderer = SpriteChild("Sprite", animal.m_rootTr, "Play/Kitten");
            animal.m_gotoTargetSpeed = 10f;
            return animal;
        });

        /// <summary>
        /// Dragonflies come on matches and go on misses; they hover over the buckets, where falling bubbles hit them.
        /// Rescued kittens drop beside the turret (the shooter's drop-animal area) and sit.
        /// </summary>
        static void BuildGadgets(Transform root)
        {
            var gadgets = Go("GadgetManager", root);
            var region = Go("Region", gadgets);
            // The region sits 2.4 units down, and at 5.6 units wide it covers most of the
            // 6.075-unit play width.
            region.transform.localPosition = new Vector3(0f, -2.4f, 0f);
            var box = region.AddComponent<BoxCollider2D>();
            // A trigger, so falling bubbles pass through the region rather than bouncing off it.
            box.isTrigger = true;
            box.size = new Vector2(5.6f, 0.8f);
            var dragonflyPool = gadgets.AddComponent<GadgetPool>();
            dragonflyPool.m_prefab = Engine.BuildAsset(() =>
            {
                var go = new GameObject("DragonFly");
                var body = go.AddComponent<Rigidbody2D>();
                body.isKinematic = true;
                go.AddComponent<CircleCollider2D>().radius = 0.3f;
                var fly = go.AddComponent<DragonFlyEntity>();
                Set(fly, "skeletonAnimation", go.AddComponent<SkeletonAnimation>());
                Set(fly, "_rigidBody", body);
                Set(fly, "collisionAnimation", "collision");
                Set(fly, "flyAnimation", "fly");
                Set(fly, "idleAnimation", "idle");
                return fly;
            });
            var manager = gadgets.AddComponent<GadgetManager>();
            // The dragonfly pool and the kitten pool below are separate; each manager takes its
            // own.
            manager.m_pool = dragonflyPool;
            manager.m_colliderBox1 = box;
            // room for a falling bubble to pass between the left wall and a dragonfly
            manager.rightLeftPadding = 0.9f;

            var rescue = Go("RescueEntityManager", root);
            var kittenPool = rescue.AddComponent<GadgetPool>();
            kittenPool.m_prefab = Engine.BuildAsset(() =>
            {
                var go = new GameObject("KittenFly");
                var kitten = go.AddComponent<KittenFlyEntity>();
                Set(kitten, "skeletonAnimation", go.AddComponent<SkeletonAnimation>());
                kitten.m_startDropAnimationName = "drop";
                kitten.m_touchFloorAnimationName = "touch_floor";
                kitten.m_sitdownIdleAnimationName = "sit_idle";
                kitten.m_sitdownRandidleAnimationName = "sit_rand_idle";
                return kitten;
            });
            // The kittens come only from this pool, not from the prefab DB.
            rescue.AddComponent<RescueEntityManager>().m_pool = kittenPool;
        }

        /// <summary>The cat beside the turret: it aims and shoots with the player and cheers at a win.</summary>
        static void BuildCat(Transform root)
        {
            var go = Go("Cat", root);
            go.transform.localPosition = new Vector3(-1.6f, -4.2f, 0f);
            var cat = go.AddComponent<CatCharacter>();
            cat.m_animation = go.AddComponent<SkeletonAnimation>();
            cat.m_idleAnimationName = "idle";
            cat.m_delayIdleAnimationName = "idle_delay";
            cat.m_winAnimationName = "win";
            cat.m_idleToWinAnimationName = "idle_to_win";
            cat.m_shootIdleAnimationName = "shoot_idle";
            cat.m_shootToIdleAnimationName = "shoot_to_idle";
            cat.m_idleToShootAnimationName = "idle_to_shoot";
        }
    }
}
