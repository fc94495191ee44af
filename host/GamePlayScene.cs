// The play scene: the board (GameEnv), the play managers, the handlers in pipeline order, the logics, the
// shooter with its turret and ammo slots, the buckets, the walls and the HUD, and the prefabs the game spawns or pools.
// World units: the game camera shows 6.075 x 10.8 (5.4 half height), one unit is 118.5 pixels of the 720 x 1280 screen.
using System;
using System.Collections.Generic;
using SolneDex;
using SolneDex.Bubble;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Play;
using SolneDex.Bubble.Play.BubbleCtrl;
using SolneDex.Bubble.Play.Handler;
using SolneDex.Bubble.Play.Logic;
using SolneDex.Bubble.Widget;
using SolneDex.UI;
using SolneDex.UI.InOut;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The colours of the game, in BubbleColor order (Red = 1).</summary>
        static readonly string[] s_colorNames = { "Red", "Blue", "Yellow", "Green", "Purple", "Orange", "Pink" };
        /// <summary>
        /// Matched by index to s_colorNames; the colour map pairs them entry for entry.
        /// </summary>
        static readonly Color[] s_realColors =
        {
            new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.95f), new Color(1f, 0.85f, 0.2f), new Color(0.3f, 0.8f, 0.3f),
            new Color(0.6f, 0.3f, 0.8f), new Color(1f, 0.55f, 0.1f), new Color(1f, 0.5f, 0.75f),
        };

        /// <summary>
        /// 0.2761 × 2 × 11 ≈ 6.075, the width the camera shows.
        /// </summary>
        const float CellRadius = 0.2761f; // 6.075 / 22: a long row of 11 bubbles fills the play area

        static void BuildGamePlayScene()
        {
            // the project's layer collision matrix: falling bubbles (9) meet walls, buckets and each other only
            foreach (int layer in new[] { 5, BubbleLayer.AmmoLayerIndex, BubbleLayer.AttachedLayerIndex1, BubbleLayer.AttachedLayerIndex2 })
                Physics2D.IgnoreLayerCollision(BubbleLayer.HangLayerIndex, layer);

            var root = Go("GamePlayScene");
            var scene = root.AddComponent<GamePlayScene>();
            // The half height of 5.4 gives the 10.8 visible height; on a 720 × 1280 screen, 1280 /
            // 10.8 ≈ 118.5 pixels a unit.
            var camera = Kit.Camera("MainCamera", root.transform, 5.4f, true);

            var settings = Go("PlaySceneSettings", root).AddComponent<PlaySceneSettings>();
            var colorMap = new List<BubbleColorMap>();
            for (int i = 0; i < s_colorNames.Length; i++)
                colorMap.Add(new BubbleColorMap { bubbleColor = (BubbleColor.Color)(i + 1), realColor = s_realColors[i] });
            Set(settings, "bubbleColorMap", colorMap);
            // An empty background list; the background here is built by BuildBackground instead.
            Set(settings, "BackgroundList", new List<PlaySceneSettings.BackgroundDefinition>());

            // GameEnv is made with no parent, at the top of the hierarchy rather than under
            // GamePlayScene.
            BuildGameEnv();
            Go("GameLevel", root).AddComponent<GameLevel>();
            Go("BubbleManager", root).AddComponent<BubbleManager>();
            Go("GridSpaceVisibility", root).AddComponent<GridSpaceVisibilityManager>();
            var scroll = Go("LevelScroll", root).AddComponent<LevelScroll>();
            Go("GameState", root).AddComponent<GameState>();
            var tracker = Go("BubbleTracker", root).AddComponent<BubbleTracker>();
            var finder = Go("BubbleFinder", root).AddComponent<BubbleFinder>();
            var combo = Go("ComboTracker", root).AddComponent<ComboTracker>();
            combo.m_showComboEffect = true;
            var score = Go("BubbleScoreManager", root).AddComponent<BubbleScoreManager>();
            Go("BubbleAnimationManager", root).AddComponent<BubbleAnimationManager>();
            var fountain = Go("BubbleFountain", root).AddComponent<BubbleFountain>();

            // The steps run in order because later ones depend on earlier ones. The factory takes
            // this resource. BuildGameModeParts finds BubbleControllers, GameFactory,
            // PoolablePrefabDB and Handlers by name. BuildBoosters needs PoolablePrefabDB and the
            // canvas's BottomInventory, so it comes after BuildHud.
            var resource = BuildResource(root.transform);
            BuildControllers(root.transform);
            BuildFactory(root.transform, resource);
            BuildPrefabDB(root.transform);
            BuildLogics(root.transform);
            BuildHandlers(root.transform);
            BuildGameModeParts(root.transform);

            var shooter = BuildShooter(root.transform);
            BuildBuckets(root.transform);
            var envCollider = BuildWalls(root.transform);
            var background = BuildBackground(root.transform);
            var canvas = BuildHud(root.transform);
            BuildBoosters(root, canvas);

            // The scene's references are filled only after everything they point to exists.
            Set(scene, "_bubbleFinder", finder);
            Set(scene, "_levelScroll", scroll);
            Set(scene, "_envCollider", envCollider);
            Set(scene, "_bubbleShooter", shooter);
            Set(scene, "_mainCamera", camera);
            Set(scene, "_bubbleTracker", tracker);
            Set(scene, "_bubbleFountain", fountain);
            Set(scene, "_comboTracker", combo);
            Set(scene, "_scoreManager", score);
            Set(scene, "_canvasRoot", canvas.gameObject);
            Set(scene, "_background", background);
            // Tutorials come last and are given the root and the HUD canvas.
            BuildTutorials(root, canvas);
        }

        // ---- the board ----

        /// <summary>A rotation object (kinematic body) holding a translate object (scrolled) that holds the bubbles and the target.</summary>
        static void BuildGameEnv()
        {
            var go = Go("GameEnv");
            var env = go.AddComponent<GameEnv>();
            var rotation = Go("Rotation", go);
            // A kinematic body is moved only by code, not by forces or collisions, so the board
            // turns as the game sets it.
            var body = rotation.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            var translate = Go("Translate", rotation);
            Set(env, "_rotationlRigidBody", body);
            Set(env, "_rotationObjectTr", rotation.transform);
            Set(env, "_translateObject", translate.transform);
            Set(env, "_bubblesObjectTr", Go("Bubbles", translate).transform);
            Set(env, "_targetObject", Go("Target", translate).transform);
            // Falling bubbles sit under GameEnv, outside Rotation and Translate, so turning or
            // scrolling the board does not move them.
            Set(env, "_hangRoot", Go("Falling", go).transform);
            Set(env, "_effectRoot", Go("Effects", go).transform);
            Set(env, "_particleRoot", Go("Particles", go).transform);
            Set(env, "_objectRootTr", Go("Objects", go).transform);
        }

        static GamePlayResource BuildResource(Transform parent)
        {
            var res = Go("GamePlayResource", parent).AddComponent<GamePlayResource>();
            // One sprite for each colour, in s_colorNames order. The material list gets the same
            // seven plus Match_Empty at the end, eight in all.
            res.m_colorSpriteList = new List<Sprite>();
            res.m_colorMaterialList = new List<Material>();
            foreach (var name in s_colorNames)
            {
                res.m_colorSpriteList.Add(Sprite("Bubble/" + name));
                // Resources.Load gives null for a missing asset, and that null is stored in the
                // list as is.
                res.m_colorMaterialList.Add(Resources.Load<Material>("Bubble/Match_" + name));
            }
            res.m_colorMaterialList.Add(Resources.Load<Material>("Bubble/Match_Empty"));
            res.m_shieldSprite = Sprite("Bubble/Shield");
            res.m_tintSprite = Sprite("Bubble/Tint");
            res.m_iceBubbleSprite = Sprite("Bubble/Ice");
            res.m_coverBubbleSprite = Sprite("Bubble/Cloud");
            res.m_punishmentSprite = Sprite("Bubble/Punishment");
            return res;
        }

        /// <summary>One controller a bubble type, with its BubbleCtrl_* parts; the plain colour bubble here.</summary>
        static void BuildControllers(Transform parent)
        {
            var manager = Go("BubbleControllers", parent);
            manager.AddComponent<BubbleControllerManager>();
            // One graphic prefab and one tail prefab are shared by the regular controller and the
            // special controllers.
            var graphic = BubbleGraphicPrefab();
            var tail = TailPrefab("Tail");

            // No sprite is given, so the regular bubble gets no SimplePaint; its colour comes from
            // the parts added below.
            var regular = Controller(manager.transform, BubbleType.Type.RegularBubble, null, graphic, tail: tail);
            regular.AddComponent<BubbleCtrl_RegularBubble>();
            regular.AddComponent<BubbleCtrl_TintColor>();
            BuildSpecialControllers(manager, graphic, tail);
        }

        static void BuildFactory(Transform parent, GamePlayResource resource)
        {
            var factory = Go("GameFactory", parent).AddComponent<GameFactory>();
            factory.m_resource = resource;
            factory.m_pointForcePrefab = Engine.BuildAsset(() => new GameObject("PointForce").AddComponent<PointForceEntity>());
            factory.m_particleBubbleMatchPrefab = ParticlePrefab("MatchBurst");
            factory.m_particleWoodBreakPrefab = ParticlePrefab("WoodBreak");
            factory.m_particleWoodBrustPrefab = ParticlePrefab("WoodBurst");
            factory.m_particleExplosionPrefab = ParticlePrefab("Explosion");
            factory.m_particleTintPrefab = ParticlePrefab("TintBurst");
            factory.m_particleCloudOffPrefab = ParticlePrefab("CloudOff");
            factory.m_particleLighteningEnergyPrefab = ParticlePrefab("LightningEnergy");
            factory.m_particleLighteningExplodePrefab = ParticlePrefab("LightningBurst");
            factory.m_particleThunderPrefab = ParticlePrefab("Thunder");
            // The fire effect is a looping tail particle, not a ParticleEntity like the bursts
            // above.
            factory.m_particleFirePrefab = TailPrefab("FireTail");
        }

        /// <summary>The poolable prefabs, indexed by PrefabName; those of special bubbles come with them.</summary>
        static void BuildPrefabDB(Transform parent)
        {
            // One slot for each PrefabName value. Entries not filled here stay null, and other
            // builders fill more slots later.
            var list = new EntityBase[Enum.GetValues(typeof(PrefabName)).Length];
            list[(int)PrefabName.AlphaPlane] = AlphaPlanePrefab();
            list[(int)PrefabName.VisualEffect_Lightning] = Entity<LightningVisualEffect>("Lightning", PrefabName.VisualEffect_Lightning, go => { });
            list[(int)PrefabName.BubbleScore] = Entity<BubbleScoreEntity>("BubbleScore", PrefabName.BubbleScore, go =>
            {
                Set(go.GetComponent<BubbleScoreEntity>(), "textMesh", WorldText("Text", go.transform, "0"));
                Set(go.GetComponent<BubbleScoreEntity>(), "yDelta", 0.4f);
                Set(go.GetComponent<BubbleScoreEntity>(), "duration", 0.4f);
                // The score popup's clip plays when it spawns and calls OnAnimOver at 0.6 s.
                PopupAnimation(go);
            });
            list[(int)PrefabName.BubbleCombo] = Entity<UICombo>("Combo", PrefabName.BubbleCombo, go =>
            {
                var combo = go.GetComponent<UICombo>();
                var body = Go("Root", go);
                Set(combo, "comboSpriteRender", SpriteChild("Label", body.transform, "Play/Combo"));
                // Two digit renderers show a combo number, with sprites 0 to 9 indexed by digit.
                var digits = new[] { SpriteChild("Digit1", body.transform, null), SpriteChild("Digit2", body.transform, null) };
                var numbers = new Sprite[10];
                for (int i = 0; i < 10; i++) numbers[i] = Sprite("Play/ComboNumber_" + i);
                Set(combo, "comboNumSpriteRenders", digits);
                Set(combo, "m_numSprites", numbers);
                Set(combo, "m_uiRoot", body.transform);
                Set(combo, "rootGroup", SpriteGroupOf(go));
                Set(combo, "_animation", PopupAnimation(go));
            });
            list[(int)PrefabName.BubbleParse] = Entity<UIPraise>("Praise", PrefabName.BubbleParse, go =>
            {
                var praise = go.GetComponent<UIPraise>();
                var body = Go("Root", go);
                Set(praise, "pariseSpriteRender", SpriteChild("Label", body.transform, null));
                // Index 0 is null, so praise levels 1 to 4 index the array directly.
                Set(praise, "m_praiseImg", new[] { null, Sprite("Play/Praise_Good"), Sprite("Play/Praise_Great"), Sprite("Play/Praise_Wonderful"), Sprite("Play/Praise_Exciting") });
                Set(praise, "m_uiRoot", body.transform);
                Set(praise, "rootGroup", SpriteGroupOf(go));
                PopupAnimation(go);
            });
            list[(int)PrefabName.CollectionDiamond] = Entity<CollectionEntity>("Diamond", PrefabName.CollectionDiamond,
                go => go.AddComponent<SpriteRenderer>().sprite = Sprite("Play/Diamond"));
            list[(int)PrefabName.SfxSound] = Entity<SfxSoundEntity>("Sound", PrefabName.SfxSound, go => { });
            SpecialBubblePrefabs(list);
            // The array is handed over after filling. BuildAward10Prefab and BuildGameModeParts
            // later read the same array back by reflection and fill more slots.
            Set(Go("PoolablePrefabDB", parent).AddComponent<PoolablePrefabDB>(), "_poolableList", list);
        }

        static void BuildLogics(Transform parent)
        {
            var logic = Go("LogicManager", parent);
            Go("GameLogicStart", logic).AddComponent<GameLogicStart>();
            Go("GameLogicWin", logic).AddComponent<GameLogicWin>();
            Go("GameLogicLose", logic).AddComponent<GameLogicLose>();
            // LogicManager is added after its three logic children exist.
            logic.AddComponent<LogicManager>();
        }

        /// <summary>The handlers in pipeline order; the special bubbles' effect handlers go between Matcher and Combo.</summary>
        static void BuildHandlers(Transform parent)
        {
            var handlers = Go("Handlers", parent);
            // The Handlers tag marks this object.
            handlers.tag = "Handlers";
            // Sibling order is the pipeline order. BuildBoardGimmicks later places the windmill
            // handler just before LastGame by sibling index, so LastGame must stay a child here.
            Go("PlayerBubbleAttached", handlers).AddComponent<PlayerBubbleAttachedHandler>();
            Go("Dispatch", handlers).AddComponent<DispatchHandler>();
            Go("Matcher", handlers).AddComponent<MatcherHandler>();
            BuildEffectHandlers(handlers);
            Go("Combo", handlers).AddComponent<ComboHandler>();
            Go("Hang", handlers).AddComponent<HangHandler>();
            Go("BoardScroll", handlers).AddComponent<BoardScrollHandler>();
            Go("LastGame", handlers).AddComponent<LastGameHandler>();
        }

        // ---- the shooter ----

        /// <summary>
        /// The turret (drag on it to aim, release to shoot, tap it to swap), the two ammo slots, the aim line and
        /// the shot counter. It is laid out above the buckets when the scene is laid out.
        /// </summary>
        static BubbleShooterManager BuildShooter(Transform parent)
        {
            var go = Go("Shooter", parent);
            // This 6 × 1.2 trigger becomes the manager's drop-animal area.
            var dropBounds = go.AddComponent<BoxCollider2D>();
            dropBounds.isTrigger = true;
            dropBounds.size = new Vector2(6f, 1.2f);
            // Layer 5 is one of the layers falling bubbles ignore, so they pass through the
            // shooter.
            go.layer = 5;

            var turretGo = Go("Turret", go);
            turretGo.layer = 5;
            var turret = turretGo.AddComponent<BubbleTurret>();
            var baseSprite = SpriteChild("Base", turretGo.transform, "Play/TurretBase");
            baseSprite.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            var rotater = Go("Cannon", turretGo);
            // The barrel sits 0.4 up inside the rotating Cannon, so turning the Cannon swings the
            // barrel around the turret's centre.
            SpriteChild("Barrel", rotater.transform, "Play/TurretCannon").transform.localPosition = new Vector3(0f, 0.4f, 0f);
            var swapArea = Go("SwapArea", turretGo);
            swapArea.layer = 5;
            var swapBounds = swapArea.AddComponent<BoxCollider2D>();
            // The 0.8 × 0.8 box on the turret is its swap area; a second box of the same size sits
            // 1.8 units to the right for more shots.
            swapBounds.size = new Vector2(0.8f, 0.8f);
            var moreArea = Go("MoreShotsArea", turretGo);
            moreArea.layer = 5;
            moreArea.transform.localPosition = new Vector3(1.8f, 0f, 0f);
            var moreBounds = moreArea.AddComponent<BoxCollider2D>();
            moreBounds.size = new Vector2(0.8f, 0.8f);
            var shootAnim = turretGo.AddComponent<Animation>();
            shootAnim.playAutomatically = false;
            // The clip has no curves, only a 0.3 s length, and it plays only when asked since
            // playAutomatically is off.
            shootAnim.AddClip(new AnimationClip { name = "Shoot", length = 0.3f }, "Shoot");
            shootAnim.clip = shootAnim.GetClip("Shoot");
            var swapEffect = Go("SwapEffect", turretGo);
            // Kept inactive; it becomes the turret's swap particle system.
            swapEffect.SetActive(false);
            Set(turret, "_rotater", rotater);
            Set(turret, "_boundsCollider", swapBounds);
            Set(turret, "_boundsSupplementMovesCollider", moreBounds);
            Set(turret, "m_shootAnim", shootAnim);
            Set(turret, "m_turrentSpriteRenderer", baseSprite);
            Set(turret, "m_swapBubbleEffect", swapEffect.AddComponent<ParticleSystem>());

            var first = Go("FirstSlot", go).AddComponent<BaseAmmoSlot>();
            first.m_order = BubbleSlotName.First;
            var second = Go("SecondSlot", go).AddComponent<BaseAmmoSlot>();
            second.m_order = BubbleSlotName.Second;
            // The second slot sits down and to the left of the first, which stays at the shooter's
            // origin.
            second.transform.localPosition = new Vector3(-1.1f, -0.3f, 0f);

            var indicatorGo = Go("AimLine", go);
            var indicator = indicatorGo.AddComponent<ShooterIndicator>();
            // The aim line's dots are drawn 0.25 units apart.
            indicator.gap = 0.25f;
            var dot = Engine.BuildAsset(() =>
            {
                var d = new GameObject("AimDot");
                d.AddComponent<SpriteRenderer>().sprite = Sprite("Play/AimDot");
                return d.AddComponent<ShooterDot>();
            });
            Set(indicatorGo.AddComponent<ShooterDotIndicatorDrawer>(), "m_dotPrefab", dot);

            var counter = Go("ShotCounter", go);
            counter.transform.localPosition = new Vector3(0f, -0.75f, 0f);
            var countText = WorldText("ShotsLeft", counter.transform, "0");
            var shotsLeft = countText.gameObject.AddComponent<UIBubbleQueueCount>();
            Set(shotsLeft, "_queueCountText", countText);
            Set(shotsLeft, "_animation", countText.gameObject.AddComponent<Animation>());
            // The shot counter starts hidden.
            countText.gameObject.SetActive(false);

            var more = Go("MoreShots", go);
            // The More Shots icon is put on the same spot as the MoreShotsArea collider, 1.8 units
            // right of the turret.
            more.transform.localPosition = moreArea.transform.localPosition;
            SpriteChild("Icon", more.transform, "Play/MoreShots");
            var supplement = more.AddComponent<SupplementMoves>();
            // Starts inactive until it is shown.
            more.SetActive(false);

            var manager = go.AddComponent<BubbleShooterManager>();
            Set(manager, "m_shooterIndicator", indicator);
            Set(manager, "_boundsDropAnimalCollider", dropBounds);
            // Aiming is limited to 80° from straight up on either side.
            Set(manager, "angleClamp", 80f);
            Set(manager, "_ammoSwitchDuration", 0.2f);
            Set(manager, "_uiQueueCount", shotsLeft);
            Set(manager, "_supplementMoves", supplement);
            Set(manager, "_bubbleTurret", turret);
            return manager;
        }

        /// <summary>Five buckets along the bottom: the outer ones score most. Falling bubbles are caught by their triggers.</summary>
        static void BuildBuckets(Transform parent)
        {
            var go = Go("Buckets", parent);
            int[] scores = { 50, 20, 10, 20, 50 };
            // 6.075 / 5 = 1.215 units a bucket, so five buckets span the play area.
            float width = 6.075f / scores.Length;
            for (int i = 0; i < scores.Length; i++)
            {
                // Bucket centres start half a width in from the left edge at -3.0375: -2.43,
                // -1.215, 0, 1.215, 2.43.
                float x = -3.0375f + width * (i + 0.5f);
                var bucket = Go("Bucket" + (i + 1), go);
                bucket.transform.localPosition = new Vector3(x, 0f, 0f);
                var box = bucket.AddComponent<BoxCollider2D>();
                box.isTrigger = true;
                box.size = new Vector2(width, 0.5f);
                SpriteChild("Sprite", bucket.transform, "Play/Bucket");
                var spawn = Go("ScoreSpawn", bucket);
                spawn.transform.localPosition = new Vector3(0f, 0.5f, 0f);
                var indicator = WorldText("BucketScore", bucket.transform, scores[i].ToString());
                var collector = bucket.AddComponent<BubbleCollector>();
                Set(collector, "_scoreSpawnPoint", spawn);
                Set(collector, "_baseScore", scores[i]);
                Set(collector, "_multiply", 1);
                Set(collector, "_indicatorScore", indicator);
                Set(collector, "_bounceSoundType", SfxSoundType.Sfx_Bubble_Hit);
                Set(collector, "_plopSoundType", SfxSoundType.Sfx_Bubble_Hit);
                // Every bucket but the first gets a wall on its left edge, four dividers between
                // five buckets, from 0.25 below to 0.35 above the bucket's centre.
                if (i > 0)
                {
                    var divider = Go("Divider", bucket);
                    var edge = divider.AddComponent<EdgeCollider2D>();
                    edge.points = new[] { new Vector2(-width / 2f, -0.25f), new Vector2(-width / 2f, 0.35f) };
                }
            }
            var manager = go.AddComponent<BucketCollectorManager>();
            // PrefabName.Invalid because this entity is held by the bucket manager, not indexed in
            // PoolablePrefabDB.
            Set(manager, "_scoreEntityPrefab", Entity<BucketScoreEntity>("BucketScore", PrefabName.Invalid, e =>
            {
                var entity = e.GetComponent<BucketScoreEntity>();
                Set(entity, "textMesh", WorldText("Text", e.transform, "0"));
                Set(entity, "fadeOutDuration", 0.3f);
                Set(entity, "yDelta", 0.4f);
                Set(entity, "moveInDuration", 0.2f);
                Set(entity, "scaleAnimation", e.AddComponent<Animation>());
            }));
            Set(manager, "_particleCollectPrefab", ParticlePrefab("BucketSplash"));
        }

        /// <summary>The walls, fixed in the world and placed by EnvColliderManager once the level is loaded.</summary>
        static EnvColliderManager BuildWalls(Transform parent)
        {
            var go = Go("EnvColliders", parent);
            // The kinematic body on the parent carries all the wall and trigger edge colliders
            // below, which stay fixed unless moved by code.
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            var manager = go.AddComponent<EnvColliderManager>();
            WallEntity Wall(string name, EntityType.WallType type, bool bounce)
            {
                var w = Go(name, go);
                // Each wall is tagged Wall and put on the wall layer.
                w.tag = "Wall";
                w.layer = BubbleLayer.WallLayerIndex;
                w.AddComponent<EdgeCollider2D>();
                var wall = w.AddComponent<WallEntity>();
                wall.m_wallType = type;
                wall.m_canBounce = bounce;
                wall.bounceSoundType = SfxSoundType.Sfx_Bubble_Hit;
                return wall;
            }
            EdgeCollider2D Trigger(string name, string tag = null)
            {
                var t = Go(name, go);
                if (tag != null) t.tag = tag;
                var edge = t.AddComponent<EdgeCollider2D>();
                edge.isTrigger = true;
                return edge;
            }
            manager.leftWall = Wall("LeftWall", EntityType.WallType.Left, true);
            manager.rightWall = Wall("RightWall", EntityType.WallType.Right, true);
            // Only the side walls bounce; the roof does not.
            manager.topWall = Wall("Roof", EntityType.WallType.Roof, false);
            manager.leftTrigger = Trigger("LeftTrigger");
            manager.rightTrigger = Trigger("RightTrigger");
            manager.topTrigger = Trigger("TopTrigger");
            manager.bottomTrigger = Trigger("BottomTrigger");
            // Only this trigger gets a tag, levelBottom; the other four are untagged.
            manager.levelBottomTrigger = Trigger("LevelBottom", "levelBottom");
            return manager;
        }

        static GamePlayBackground BuildBackground(Transform parent)
        {
            var go = Go("Background", parent);
            // z = 10 puts the background behind the board at z = 0.
            go.transform.localPosition = new Vector3(0f, 0f, 10f);
            go.AddComponent<SpriteRenderer>();
            Set(go.AddComponent<FX_Fire>(), "m_fireEffect", SpriteChild("Fire", go.transform, "Play/Fire").gameObject);
            var background = go.AddComponent<GamePlayBackground>();
            // Two episode background file names.
            Set(background, "m_episodeFileName", new[] { "Day.jpg", "Night.jpg" });
            Set(background, "_leftTransRender", SpriteChild("LeftEdge", go.transform, "Play/EdgeLeft"));
            Set(background, "_rightTransRender", SpriteChild("RightEdge", go.transform, "Play/EdgeRight"));
            return background;
        }

        // ---- the HUD ----

        /// <summary>The top bar (score, target count, shots left, star bar, level, pause), the booster bar's place and the task hint.</summary>
        static Canvas BuildHud(Transform parent)
        {
            var ui = Go("PlayUI", parent);
            var manager = ui.AddComponent<GamePlayUIManager>();
            // The canvas uses the UIManager singleton's UI camera, so UIManager must exist before
            // the play scene is built.
            var canvas = Canvas("PlayCanvas", ui.transform, Singleton<UIManager>.Instance.m_UICamera, 1);

            // Centred at y = 590 with height 100, the bar spans 540 to 640, the top edge of the
            // 1280-high screen.
            var bar = Ui("TopBar", canvas.transform, 0, 590, 720, 100);
            var topBar = bar.gameObject.AddComponent<UIInGameTopBar>();

            var scoreText = Text<TextMeshProUGUI>("ScoreText", bar, "0", -250, 0);
            var uiScore = scoreText.gameObject.AddComponent<UIScore>();
            Set(uiScore, "scoreText", scoreText);
            Set(uiScore, "_animation", scoreText.gameObject.AddComponent<Animation>());
            topBar.m_labelScore = uiScore;

            var target = Ui("Target", bar, -40, 0, 160, 80).gameObject.AddComponent<UIGameTarget>();
            var targetIcon = Image("TargetIcon", target.transform, "Play/TargetDiamond", -50, 0, 60, 60);
            Set(target, "_gameTypeIcon", targetIcon);
            Set(target, "_text", Text<TextMeshProUGUI>("TargetText", target.transform, "0/0", 30, 0));
            Set(target, "_animation", target.gameObject.AddComponent<Animation>());
            // One target icon for each game type: diamonds, animals, dragon and ghost.
            target.gameTypeSpriteClassic = Sprite("Play/TargetDiamond");
            target.gameTypeSpriteSave = Sprite("Play/TargetAnimal");
            target.gameTypeSpriteHit = Sprite("Play/TargetDragon");
            target.gameTypeSpriteWheel = Sprite("Play/TargetGhost");
            topBar.m_UItarget = target;

            var shots = Ui("Shots", bar, 130, 0, 120, 80);
            var shotsText = Text<TextMeshProUGUI>("ShotsText", shots, "0", 0, 0);
            var queueCount = shotsText.gameObject.AddComponent<UIBubbleQueueCount>();
            // This counter writes to a UGUI text field, while the shooter's counter uses the world
            // text field.
            Set(queueCount, "_queueCountTextUGUI", shotsText);
            topBar.m_uiQueueCount = queueCount;

            topBar.m_levelName = Text<TextMeshProUGUI>("LevelName", bar, "", 0, -70);
            topBar.m_pauseButton = Button("PauseButton", bar, "Play/Pause", 300, 0);
            topBar.m_progressBar = BuildStarBar(canvas.transform);
            Set(manager, "_topBar", topBar);
            Set(manager, "_canvas", canvas);

            // Centred at y = -560 with height 120, it spans -620 to -500 near the bottom edge;
            // BuildBoosters later finds it by the name BottomInventory.
            var bottom = Ui("BottomInventory", canvas.transform, 0, -560, 720, 120).gameObject;
            // The inventory slides in and out across the bottom screen edge.
            manager.m_bottomInventoryAnimation = InOut(bottom, MoveType.BottomScreenEdge);

            BuildTaskHint(canvas.transform);
            BuildResultPopups(canvas.transform);
            return canvas;
        }

        /// <summary>The star bar under the top bar: three stars, lit while the shots left keep them.</summary>
        static UIProgressBar BuildStarBar(Transform parent)
        {
            var rt = Ui("StarBar", parent, 0, 500, 240, 40);
            var background = Image("Background", rt, "Play/StarBar", 0, 0, 240, 40);
            var maskImage = Image("Fill", rt, "Play/StarBarFill", 0, 0, 240, 40);
            var mask = maskImage.gameObject.AddComponent<StarProgressBarMask>();
            Set(mask, "_maskImage", maskImage);
            var stars = new List<StarProgressBarStar>();
            for (int i = 0; i < 3; i++)
            {
                // Stars at x = -80, 0 and 80 along the 240-wide bar.
                var starImage = Image("Star" + (i + 1), rt, "Play/StarOff", -80 + 80 * i, 0, 40, 40);
                var on = Image("On", starImage.transform, "Play/StarOn", 0, 0, 40, 40);
                var toggle = starImage.gameObject.AddComponent<Toggle>();
                // The toggle shows the On image only while it is on.
                toggle.graphic = on;
                var star = starImage.gameObject.AddComponent<StarProgressBarStar>();
                // Star indices run 0 to 2.
                Set(star, "_index", i);
                Set(star, "imageToggle", toggle);
                Set(star, "_starGameObject", on.gameObject);
                stars.Add(star);
            }
            var bar = rt.gameObject.AddComponent<UIProgressBar>();
            Set(bar, "_backgroundImage", background);
            Set(bar, "_starsList", stars);
            Set(bar, "_mask", mask);
            return bar;
        }

        /// <summary>The first game's task hint: tap it away.</summary>
        static void BuildTaskHint(Transform parent)
        {
            var popup = Ui("TaskHintPopup", parent, 0, 0, 720, 1280).gameObject;
            InOut(popup, MoveType.MiddleCenter);
            popup.AddComponent<UIPopup>().m_popupName = UIPopupNameType.TaskHint;
            var background = Button("TaskHintBackground", popup.transform, "Play/TaskHint", 0, 0);
            ((RectTransform)background.transform).sizeDelta = new Vector2(720, 1280);
            Text<Text>("Task", popup.transform, "Clear the top row to collect all the diamonds!", 0, 100);
            Set(popup.AddComponent<UITaskHintPopup>(), "m_buttonBg", background);
        }

        // ---- prefabs ----

        /// <summary>A bubble: child 0 is the scaled sprite (with its cover sprite), and a collider of the cell's radius.</summary>
        static BubbleGraphic BubbleGraphicPrefab() => Engine.BuildAsset(() =>
        {
            var go = new GameObject("Bubble");
            // Sprite is created first and so becomes child 0; Collider follows it.
            var sprite = SpriteChild("Sprite", go.transform, null);
            var cover = SpriteChild("Cover", sprite.transform, null);
            var collider = Go("Collider", go);
            collider.AddComponent<CircleCollider2D>().radius = CellRadius;
            var graphic = go.AddComponent<RegularBubbleGraph>();
            graphic.m_colliderGameObject = collider;
            graphic.m_spriteRenderer_1 = sprite;
            graphic.m_spriteRenderer_2 = cover;
            graphic.m_animator = sprite.gameObject.AddComponent<Animator>();
            // Every bubble built from this prefab also gets a CollectableBubble component.
            go.AddComponent<CollectableBubble>();
            return graphic;
        });

        static ParticleEntity ParticlePrefab(string name) => Engine.BuildAsset(() =>
        {
            var go = new GameObject(name);
            go.AddComponent<ParticleSystem>();
            go.AddComponent<ParticleSystemRenderer>();
            return go.AddComponent<ParticleEntity>();
        });

        static TailParticle TailPrefab(string name) => Engine.BuildAsset(() =>
        {
            var go = new GameObject(name);
            var particle = go.AddComponent<ParticleSystem>();
            var main = particle.main;
            // The main module is a struct, but its setters write through to the particle system,
            // so the tail loops.
            main.loop = true;
            return go.AddComponent<TailParticle>();
        });

        static AlphaPlane AlphaPlanePrefab() => Entity<AlphaPlane>("Dim", PrefabName.AlphaPlane, go =>
        {
            var sprite = go.AddComponent<SpriteRenderer>();
            sprite.sprite = Sprite("Play/Dim");
            // The dim sprite starts hidden.
            sprite.enabled = false;
            Set(go.GetComponent<AlphaPlane>(), "m_spriteRender", sprite);
        });

        /// <summary>A poolable entity prefab: the component is added first, then the builder fills the object in.</summary>
        static T Entity<T>(string name, PrefabName prefabName, Action<GameObject> build) where T : EntityBase => Engine.BuildAsset(() =>
        {
            var go = new GameObject(name);
            // The component is added before the builder runs, so the builder can fetch it with
            // GetComponent<T>.
            var entity = go.AddComponent<T>();
            Set(entity, "_prefabName", prefabName);
            build(go);
            return entity;
        });

        /// <summary>The popup's clip: it plays when the popup is spawned and calls OnAnimOver at its end.</summary>
        static Animation PopupAnimation(GameObject go)
        {
            var clip = new AnimationClip { name = "Popup", length = 0.6f };
            // The event sits at the clip's end, 0.6 s, so OnAnimOver fires once the popup
            // animation has played.
            clip.AddEvent(new AnimationEvent { time = 0.6f, functionName = "OnAnimOver" });
            var anim = go.AddComponent<Animation>();
            anim.clip = clip;
            anim.AddClip(clip, clip.name);
            // With the clip set and playAutomatically on, the clip plays whenever the object is
            // enabled, which is how spawned popups start.
            anim.playAutomatically = true;
            return anim;
        }

        static SpriteRenderer SpriteChild(string name, Transform parent, string sprite)
        {
            var renderer = Go(name, parent).AddComponent<SpriteRenderer>();
            // A null sprite leaves the renderer empty for game code to fill in.
            if (sprite != null) renderer.sprite = Sprite(sprite);
            return renderer;
        }

        static TextMeshPro WorldText(string name, Transform parent, string text)
        {
            var tmp = Go(name, parent).AddComponent<TextMeshPro>();
            tmp.text = text;
            return tmp;
        }
    }
}
