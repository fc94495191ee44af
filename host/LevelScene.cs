// The level scene: the world map or, under --level-select grid, the paged grid, with the popups the
// level select opens (start game, item unlocked), built as the Unity scene held them.
using System.Collections.Generic;
using SolneDex.Bubble;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Level;
using SolneDex.Bubble.LevelSelect;
using SolneDex.Bubble.LevelSelect.Map;
using SolneDex.RangeTrigger;
using SolneDex.UI;
using SolneDex.UI.InOut;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static partial class Scenes
    {
        // prefabs: built once, outside every scene
        static GameObject s_levelIconPrefab, s_levelPagePrefab;

        // the map is 512 pixels (5.12 units) wide; each episode takes this much of its height
        const float EpisodeHeight = 10f;
        /// <summary>
        /// Horizontal slots for the levels of an episode, taken in turn: the level at index i
        /// within its episode gets s_levelX[i % 6]. The path zigzags left, centre, right and back,
        /// and the seventh level (i = 6) starts again at -1.2.
        /// </summary>
        static readonly float[] s_levelX = { -1.2f, 0f, 1.2f, 0.6f, -0.6f, -1.2f };

        /// <summary>
        /// Each branch builds its own canvas under root. The free-coin buttons go on the first
        /// Canvas found under root, so they have to be built after the branch has run.
        /// </summary>
        static void BuildLevelScene()
        {
            var root = Go("LevelScene");
            // LevelScene and LevelGame both sit on the root object, and LevelScene reaches
            // LevelGame through levelGame.
            root.AddComponent<LevelScene>().levelGame = root.AddComponent<LevelGame>();
            // Options.Parse only lets "grid" or "map" through. Any value but "grid" builds the
            // world map, which is also the default.
            if (s_options.LevelSelect == "grid") BuildLevelGrid(root);
            else BuildWorldMap(root);
            BuildFreeCoins(root.GetComponentInChildren<Canvas>().transform);
        }

        // ---- world map ----

        static void BuildWorldMap(GameObject root)
        {
            // The header's episode list drives the whole map: its length sets the map height, and
            // each entry becomes one episode.
            var header = Resources.Load<LevelHeaderScriptableObject>("LevelData/LevelHeader");
            // Each episode adds 10 units, so a header with 12 episodes makes a map 120 units tall.
            float mapHeight = header.m_episodes.Length * EpisodeHeight;

            var mapGo = Go("Map", root);
            var map = mapGo.AddComponent<MapManager>();
            var camera = Kit.Camera("MapCamera", root.transform, 5f, true);
            var scroller = Go("MapScroller", mapGo).AddComponent<MapScroller>();
            var contentGo = Go("MapContent", scroller.transform);
            var content = contentGo.AddComponent<MapContent>();
            content.m_mapHeight = mapHeight;
            content.m_topOffset = 1f;
            content.m_bottomOffset = 1f;
            // the map's bottom at the bottom of the view
            contentGo.transform.localPosition = new Vector3(0, -content.m_mapWidth / (Kit.ScreenWidth / Kit.ScreenHeight) / 2f, 0);
            // The scroller and MapManager share this one MapContent, and MapTriggerManager gets
            // the same scroller, so all three work on the same content.
            Set(scroller, "m_mapContent", content);
            map.m_mapContent = content;
            map.m_worldCamera = camera;
            map.m_mapScroller = scroller;
            Set(mapGo.AddComponent<MapTriggerManager>(), "m_mapScroller", scroller);

            var episodes = new List<MapEpisode>();
            // Episode e covers heights e * 10 to e * 10 + 10 in content space, counted up from the
            // map's bottom; the third episode (e = 2) spans 20 to 30.
            for (int e = 0; e < header.m_episodes.Length; e++)
            {
                EpisodeDefinition def = header.m_episodes[e];
                float bottom = e * EpisodeHeight;
                var episodeGo = Go("Episode_" + (e + 1), contentGo);
                var trigger = episodeGo.AddComponent<RangeTriggerClient>();
                // Both bands span the episode's height, but the invisible one adds a margin of 1
                // on each side. For e = 2 the visible band runs 20 to 30 and the invisible one 19
                // to 31.
                trigger.m_visibleRangeBounds = MapRange(content, bottom, bottom + EpisodeHeight, 0f);
                trigger.m_invisibleRangeBounds = MapRange(content, bottom, bottom + EpisodeHeight, 1f);
                var episode = episodeGo.AddComponent<MapEpisode>();
                // Episode names are 1-based, the same number as in the object name and the
                // "LevelScene/Episode_n" sprite.
                episode.m_episodeName = e + 1;
                // These bounds are in content space, centred on x = 0 across the full map width.
                // MapRange instead centres on half the width, because the two use different
                // frames.
                episode.m_bounds = new Bounds(new Vector3(0, bottom + EpisodeHeight / 2f), new Vector3(content.m_mapWidth, EpisodeHeight));
                var ground = Go("Ground", episodeGo);
                // The episode art sits at depth 1. Level items are at 0, the cloud at -0.5, the
                // character at -2 and the background at 20.
                ground.transform.localPosition = new Vector3(0, bottom + EpisodeHeight / 2f, 1f);
                ground.AddComponent<SpriteRenderer>().sprite = Sprite("LevelScene/Episode_" + (e + 1));
                // m_container holds the ground sprite object, not the episode object the level
                // items hang from.
                episode.m_container = ground;
                episode.m_levelItems = new List<MapLevelItem>();
                // Level names run from m_levelNameStart up to, but not including, m_levelNameEnd;
                // equal values leave the episode with no items.
                for (int level = def.m_levelNameStart; level < def.m_levelNameEnd; level++)
                {
                    // i counts from 0 within the episode and sets the height as y = bottom + 1.5 *
                    // (i + 1). For e = 1 and i = 3 the item lands at x = 0.6, y = 10 + 6 = 16.
                    int i = level - def.m_levelNameStart;
                    var item = Go("MapLevel_" + level, episodeGo).AddComponent<MapLevelItem>();
                    item.transform.localPosition = new Vector3(s_levelX[i % s_levelX.Length], bottom + 1.5f * (i + 1), 0);
                    item.m_levelName = level;
                    item.m_showGizmos = false;
                    episode.m_levelItems.Add(item);
                }
                episodes.Add(episode);
            }

            // "to be continued": a cloud over the top of the map
            var tbc = Go("TBCCloud", contentGo);
            // The cloud's trigger covers only the top 2 units of the map, widened by 1 on each
            // side for the invisible band. For a 120-tall map that gives 118 to 120 and 117 to
            // 121.
            var tbcTrigger = tbc.AddComponent<RangeTriggerClient>();
            tbcTrigger.m_visibleRangeBounds = MapRange(content, mapHeight - 2f, mapHeight, 0f);
            tbcTrigger.m_invisibleRangeBounds = MapRange(content, mapHeight - 2f, mapHeight, 1f);
            var cloud = Go("Cloud", tbc);
            // The cloud is centred in that top band at mapHeight - 1 and starts inactive. TBCCloud
            // holds both the trigger and the cloud object.
            cloud.transform.localPosition = new Vector3(0, mapHeight - 1f, -0.5f);
            cloud.AddComponent<SpriteRenderer>().sprite = Sprite("LevelScene/Cloud");
            cloud.SetActive(false);
            var tbcCloud = tbc.AddComponent<TBCCloud>();
            tbcCloud.m_trigger = tbcTrigger;
            tbcCloud.m_cloudGameObject = cloud;

            var episodeManager = mapGo.AddComponent<MapEpisodeManager>();
            // The episode list goes to MapEpisodeManager in map order, bottom episode first.
            episodeManager.m_mapEpisodes = episodes;
            // The ?? builds the icon prefab with Engine.BuildAsset only the first time; every
            // later build of the map reuses the static prefab. Changes to BuildMapLevelIcon
            // therefore take effect only if made before that first build.
            episodeManager.m_levelIconPrefab = (s_levelIconPrefab ?? (s_levelIconPrefab = Engine.BuildAsset(BuildMapLevelIcon))).GetComponent<UIMapLevelItem>();

            // The character hangs under MapContent, so it moves with the scrolled map. Its visible
            // part is a child at depth -2 that starts inactive.
            var character = Go("MapCharacter", contentGo).AddComponent<MapCharacter>();
            var characterUi = Go("Character", character.transform).AddComponent<UIMapCharacter>();
            characterUi.transform.localPosition = new Vector3(0, 0, -2f);
            characterUi.m_renderer = characterUi.gameObject.AddComponent<SpriteRenderer>();
            characterUi.m_renderer.sprite = Sprite("LevelScene/Character");
            characterUi.m_animator = characterUi.gameObject.AddComponent<Animator>();
            characterUi.gameObject.SetActive(false);
            character.m_uiCharacter = characterUi;

            // the UI over the map; the manager moves it under the UIManager
            var world = Go("LevelWorldUIManager", root).AddComponent<LevelWorldUIManager>();
            // The canvas is given UIManager.Instance's UI camera, so the UIManager must exist
            // before this scene is built.
            var ui = Canvas("LevelUI", root.transform, UIManager.Instance.m_UICamera);
            // Back calls world.GoToMenuScene directly, unlike the grid's back button, which is
            // handed over with no listener.
            Button("BackButton", ui.transform, "UI/Back", -270, -580, world.GoToMenuScene);
            // The slider and popups are added to the canvas before InputLock, which makes
            // InputLock the last child and puts it over them when shown.
            var slider = BuildSideSlider(ui.transform);
            BuildStartGamePopup(ui.transform);
            BuildUnlockItemPopup(ui.transform);
            // InputLock is a full-screen element with its own Canvas, kept inactive; the world
            // manager gets it as m_canvasLockGameobject.
            var inputLock = Ui("InputLock", ui.transform, 0, 0, 720, 1280).gameObject;
            inputLock.AddComponent<Canvas>();
            inputLock.SetActive(false);
            // Only the background object and an empty SpriteRenderer are made here; no sprite is
            // set, and the renderer goes to the world manager.
            var background = Go("Background", root);
            background.transform.localPosition = new Vector3(0, 0, 20f);

            world.m_uiRootTransform = (RectTransform)ui.transform;
            Set(world, "m_backgroundSpriteRenderer", background.AddComponent<SpriteRenderer>());
            Set(world, "m_canvasLockGameobject", inputLock);
            // The GameObjectEnabler lives on the world manager's own object.
            Set(world, "m_inputEnabler", world.gameObject.AddComponent<GameObjectEnabler>());
            Set(world, "m_sliderBarCtrl", slider);
        }

        /// <summary>A band of the map's height, in the frame of MapContent.m_visibleBounds (the map's bottom-left corner at 0).</summary>
        static Bounds MapRange(MapContent content, float bottom, float top, float margin)
        {
            // x is centred at half the map width, so the band spans 0 to the width; the height is
            // top - bottom plus both margins. For example, MapRange(content, 20, 30, 1) gives
            // centre y 25 and height 12.
            return new Bounds(new Vector3(content.m_mapWidth / 2f, (bottom + top) / 2f), new Vector3(content.m_mapWidth, top - bottom + 2f * margin));
        }

        /// <summary>A level's icon on the map (pooled by MapEpisodeManager): clicked through its collider.</summary>
        static GameObject BuildMapLevelIcon()
        {
            var go = Go("MapLevelIcon");
            var icon = go.AddComponent<UIMapLevelItem>();
            // A circle collider of radius 0.4 units takes the clicks, so the icon needs no UI
            // canvas.
            icon.m_collider = go.AddComponent<CircleCollider2D>();
            icon.m_collider.radius = 0.4f;
            icon.m_spriteRenderer = go.AddComponent<SpriteRenderer>();
            icon.m_spriteLocked = Sprite("LevelScene/LevelLocked");
            icon.m_spriteUnlock = Sprite("LevelScene/LevelUnlocked");
            icon.m_spriteStar = Sprite("LevelScene/Star");
            var number = Go("Number", go);
            // The number and the stars sit at depth -0.1, against the icon sprite's 0; the stars
            // go 0.45 below its centre.
            number.transform.localPosition = new Vector3(0, 0, -0.1f);
            icon.m_levelNameRenderer = number.AddComponent<TextMeshPro>();
            icon.m_starContainer = Go("Stars", go);
            icon.m_starContainer.transform.localPosition = new Vector3(0, -0.45f, -0.1f);
            // MapStar reads m_starContainer and m_spriteStar, so both must be set before these
            // three calls, and all three stars start with the same sprite.
            icon.m_starRendererLeft = MapStar("StarLeft", icon);
            icon.m_starRendererMiddle = MapStar("StarMiddle", icon);
            icon.m_starRendererRight = MapStar("StarRight", icon);
            return go;
        }

        static SpriteRenderer MapStar(string name, UIMapLevelItem icon)
        {
            var star = Go(name, icon.m_starContainer).AddComponent<SpriteRenderer>();
            star.sprite = icon.m_spriteStar;
            return star;
        }

        // ---- paged grid ----

        static void BuildLevelGrid(GameObject root)
        {
            // The grid has its own camera at size 6.4, against 5 for the map camera, and no map
            // content. The background again sits at depth 20 with an empty renderer.
            Kit.Camera("MainCamera", root.transform, 6.4f, true);
            var background = Go("Background", root);
            background.transform.localPosition = new Vector3(0, 0, 20f);
            var grid = Go("LevelGridUIManager", root).AddComponent<LevelGridUIManager>();
            var canvas = Canvas("LevelSelectCanvas", root.transform, UIManager.Instance.m_UICamera);

            // The page view is 720 by 1000, and its PageScroll is 900 tall and shifted 40 up. Its
            // Content matches the 720 by 900 page prefab, so one page fills the scroll area.
            var viewGo = Ui("LevelItemView", canvas.transform, 0, 0, 720, 1000).gameObject;
            var view = viewGo.AddComponent<LevelItemViewCtrl>();
            var scroll = Ui("PageScroll", viewGo.transform, 0, 40, 720, 900).gameObject.AddComponent<PageScrollRect>();
            scroll.content = Ui("Content", scroll.transform, 0, 0, 720, 900);
            var pagination = Ui("Pagination", canvas.transform, 0, -420, 300, 40);
            // One fixed row of 40 by 40 cells lays the page dots side by side; only one Dot is
            // built here.
            var dots = pagination.gameObject.AddComponent<GridLayoutGroup>();
            dots.cellSize = new Vector2(40, 40);
            dots.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            dots.constraintCount = 1;
            var dot = Image("Dot", pagination, "LevelSelect/PageDot", 0, 0, 40, 40);
            var toggle = dot.gameObject.AddComponent<Toggle>();
            toggle.graphic = Image("On", dot.transform, "LevelSelect/PageDotOn", 0, 0, 40, 40);
            // The Dot's Toggle shows the On image as its checked graphic and is not interactable,
            // so the dots take no taps.
            toggle.interactable = false;
            Set(view, "m_pageScroll", scroll);
            // This is the same lazy build as the map icon: the page prefab is made on the first
            // grid build and reused after that.
            Set(view, "m_levelPagePrefab", (s_levelPagePrefab ?? (s_levelPagePrefab = Engine.BuildAsset(BuildLevelItemPage))).GetComponent<UILevelItemPage>());
            Set(view, "m_canvasGroup", viewGo.AddComponent<CanvasGroup>());
            Set(view, "m_paginationRectTransform", pagination);

            grid.m_UICanvas = canvas;
            grid.m_backgroundSpriteRenderer = background.AddComponent<SpriteRenderer>();
            grid.m_levelItemViewCtrl = view;
            // The back button gets no listener here; LevelGridUIManager receives it as
            // m_buttonBack.
            grid.m_buttonBack = Button("BackButton", canvas.transform, "UI/Back", -270, -580);
            grid.m_sliderBarCtrl = BuildSideSlider(canvas.transform);
            // The grid builds the same start-game and unlock popups as the map, under its own
            // canvas.
            BuildStartGamePopup(canvas.transform);
            BuildUnlockItemPopup(canvas.transform);
        }

        /// <summary>A page of 2 x 2 level slots; a slot's button sits in its unlocked part, so a locked level takes no tap.</summary>
        static GameObject BuildLevelItemPage()
        {
            // A null parent makes the page a root object of its own, the prefab that
            // LevelItemViewCtrl gets as m_levelPagePrefab.
            var page = Ui("LevelPage", null, 0, 0, 720, 900).gameObject;
            page.AddComponent<PageViewItem>();
            var ui = page.AddComponent<UILevelItemPage>();
            // Rows and columns are set before the loop, which reads them: 2 x 2 gives Slot1 to
            // Slot4.
            ui.m_rowCount = 2;
            ui.m_columnCount = 2;
            ui.m_groupLayout = page.AddComponent<GridLayoutGroup>();
            ui.m_groupLayout.cellSize = new Vector2(300, 300);
            // The padding and cells fill the page exactly, with no spacing: 60 + 300 + 300 + 60 =
            // 720 wide and 150 + 300 + 300 + 150 = 900 tall.
            ui.m_groupLayout.padding = new RectOffset(60, 60, 150, 150);
            for (int i = 1; i <= ui.m_rowCount * ui.m_columnCount; i++)
            {
                var slot = Ui("Slot" + i, page.transform, 0, 0, 300, 300).gameObject.AddComponent<UILevelItem>();
                slot.m_rootRectTransform = Ui("Root", slot.transform, 0, 0, 300, 300);
                // The Locked and Unlocked images overlap at the same 240 by 240 spot under Root.
                // The level number and stars are children of Unlocked, so they are hidden along
                // with it.
                slot.m_lockGameobject = Image("Locked", slot.m_rootRectTransform, "LevelSelect/LevelLocked", 0, 0, 240, 240).gameObject;
                var unlocked = Image("Unlocked", slot.m_rootRectTransform, "LevelSelect/Level", 0, 0, 240, 240);
                slot.m_unlockGameobject = unlocked.gameObject;
                slot.m_button = unlocked.gameObject.AddComponent<Button>();
                slot.m_button.targetGraphic = unlocked;
                slot.m_levelName = Text<TextMeshProUGUI>("Number", unlocked.transform, "", 0, 20);
                var stars = Ui("Stars", unlocked.transform, 0, -80, 200, 60).gameObject;
                slot.m_starCtrl = stars.AddComponent<UILevelItemStarCtrl>();
                var images = new Image[3];
                // The three stars sit at x -60, 0 and 60, are 50 wide and all start on the off
                // sprite; the controller gets both the off and on sprites.
                for (int s = 0; s < 3; s++) images[s] = Image("Star" + (s + 1), stars.transform, "LevelSelect/StarOff", -60 + 60 * s, 0, 50, 50);
                Set(slot.m_starCtrl, "m_images", images);
                Set(slot.m_starCtrl, "m_starOffSprite", Sprite("LevelSelect/StarOff"));
                Set(slot.m_starCtrl, "m_starOnSprite", Sprite("LevelSelect/StarOn"));
            }
            return page;
        }

        /// <summary>The side slider: a tab opens it, the overlay or the back key closes it.</summary>
        static UISliderBarCtrl BuildSideSlider(Transform parent)
        {
            // The root covers the 720 by 1280 screen and carries a CanvasGroup; the overlay is a
            // full-screen Button with no listener added here.
            var root = Ui("SideSlider", parent, 0, 0, 720, 1280).gameObject;
            var slider = root.AddComponent<UISliderBarCtrl>();
            root.AddComponent<CanvasGroup>();
            var overlay = Image("Overlay", root.transform, "UI/Overlay", 0, 0, 720, 1280);
            overlay.gameObject.AddComponent<Button>();
            // The Mover is 500 wide and placed 620 left of centre. The tab sits 290 right of the
            // mover's centre, 40 past its 250 half-width, so it sticks out past the mover's right
            // edge.
            var mover = Ui("Mover", root.transform, -620, 0, 500, 1280);
            var content = Go("Content", mover, ui: true);
            var page = Image("SliderPage", content.transform, "LevelSelect/SliderPage", 0, 0, 500, 1280);
            var tab = Button("SliderTab", mover, "LevelSelect/SliderTab", 290, 300);
            var selected = Image("Selected", tab.transform, "LevelSelect/SliderTabSelected", 0, 0, 80, 80);
            // The slider has a single item: the tab, with its selected image and the page it
            // opens.
            slider.m_sliderItems = new[] { new UISliderBarCtrl.SliderItem { m_button = tab, m_selectedImage = selected, m_contentTr = page.transform } };
            Set(slider, "m_moverTransform", mover);
            Set(slider, "m_overlayGameObject", overlay.gameObject);
            Set(slider, "m_contentRootGameObject", content);
            return slider;
        }

        // ---- popups ----

        static UIPopup Popup(string name, Transform parent, UIPopupNameType type)
        {
            // Every popup root covers the full 720 by 1280 screen and moves in and out by the
            // BottomScreenEdge move type.
            var go = Ui(name, parent, 0, 0, 720, 1280).gameObject;
            InOut(go, MoveType.BottomScreenEdge);
            var popup = go.AddComponent<UIPopup>();
            // m_popupName carries the UIPopupNameType that the close buttons pass to
            // UIManager.HidePopup for this popup.
            popup.m_popupName = type;
            // The 620 by 860 panel is the popup's first child, so every element added later draws
            // over it.
            Image("Panel", go.transform, "UI/PopupPanel", 0, 0, 620, 860);
            return popup;
        }

        /// <summary>The start-game popup: the level's booster slots, the gift box, the explain panel, Play.</summary>
        public static UIStartGamePopup BuildStartGamePopup(Transform parent)
        {
            var go = Popup("StartGamePopup", parent, UIPopupNameType.StartGame).gameObject;
            var popup = go.AddComponent<UIStartGamePopup>();
            popup.m_levelNameText = Text<TextMeshProUGUI>("LevelName", go.transform, "", 0, 360);
            // The close button is bound to the popup's own OnCloseBtnClicked, so the popup
            // component has to exist before this button is built.
            Button("CloseButton", go.transform, "UI/Close", 260, 380, popup.OnCloseBtnClicked);

            var items = new UIStartGame_Item[3];
            var explains = new UIStartGame_ExplainPropItem[3];
            var explainPanel = Ui("ExplainPanel", go.transform, 0, -150, 600, 360).gameObject;
            // There are three sale slots, at x -190, 0 and 190. Each also gets an explain row in
            // the shared panel, at y 120, 10 and -100, so slot i and explain row i share an index.
            for (int i = 0; i < 3; i++)
            {
                var slot = Ui("BoosterSlot" + (i + 1), go.transform, -190 + 190 * i, 150, 170, 260);
                var item = Go("Booster" + (i + 1), slot, ui: true).AddComponent<UIStartGame_Item>();
                item.m_propType = UIStartGame_Item.PropType.SaleProp;
                item.m_rectTransform = (RectTransform)item.transform;
                item.m_image = Image("Icon", item.transform, null, 0, 40, 120, 120);
                item.m_coinCountText = Text<TextMeshProUGUI>("Price", item.transform, "", 0, -50);
                item.m_getButton = Button("Get", item.transform, "UI/Get", 0, -100);
                item.m_selectedImg = Image("Selected", item.transform, "UI/Selected", 50, 90, 50, 50);
                items[i] = item;

                var explain = Ui("Explain" + (i + 1), explainPanel.transform, 0, 120 - 110 * i, 560, 100).gameObject.AddComponent<UIStartGame_ExplainPropItem>();
                Set(explain, "m_propImg", Image("Icon", explain.transform, null, -220, 0, 80, 80));
                Set(explain, "m_propTitleText", Text<TextMeshProUGUI>("Title", explain.transform, "", 0, 25));
                Set(explain, "m_propDescText", Text<TextMeshProUGUI>("Desc", explain.transform, "", 0, -25));
                explains[i] = explain;
            }
            // ExplainCloseButton calls OnExplainCloseBtnClicked and ExplainButton calls
            // OnExplainBtnClicked. The explain panel starts inactive and has the same place and
            // size as the gift panel.
            Button("ExplainCloseButton", explainPanel.transform, "UI/Close", 270, 170, popup.OnExplainCloseBtnClicked);
            explainPanel.SetActive(false);

            var giftPanel = Ui("GiftboxPanel", go.transform, 0, -150, 600, 360).gameObject;
            var giftbox = Ui("Giftbox", giftPanel.transform, 0, 0, 200, 200).gameObject;
            // The SkeletonGraphic must be added before GetComponent fetches it for m_animation.
            // The five names must match animations in the skeleton data, which is not assigned
            // here.
            giftbox.AddComponent<SkeletonGraphic>();
            var giftboxCtrl = giftbox.AddComponent<UIGiftboxAnimControler>();
            giftboxCtrl.m_animation = giftbox.GetComponent<SkeletonGraphic>();
            giftboxCtrl.m_idleAnimationName = "idle";
            giftboxCtrl.m_luckedAnimationName = "locked";
            giftboxCtrl.m_entryLuckAnimationName = "entry_locked";
            giftboxCtrl.m_startUnLuckAnimationName = "unlock";
            giftboxCtrl.m_startOpenAnimationName = "open";
            Set(giftboxCtrl, "m_giftboxBtn", giftbox.AddComponent<Button>());
            // NoAds starts hidden under the gift box.
            var noAds = Image("NoAds", giftPanel.transform, "UI/NoAds", 0, -120, 160, 40).gameObject;
            noAds.SetActive(false);
            Set(giftboxCtrl, "m_noAds", noAds);

            // The award holds two AwardProp items, both placed at the centre. Each one's button is
            // on its icon image, so the whole icon takes the tap.
            var award = Ui("AwardProp", giftPanel.transform, 0, 0, 400, 200).gameObject.AddComponent<UIStartGame_AwardProp>();
            award.m_propItems = new UIStartGame_Item[2];
            for (int i = 0; i < 2; i++)
            {
                var prop = Ui("Prop" + (i + 1), award.transform, 0, 0, 120, 120).gameObject.AddComponent<UIStartGame_Item>();
                prop.m_propType = UIStartGame_Item.PropType.AwardProp;
                prop.m_rectTransform = (RectTransform)prop.transform;
                prop.m_image = Image("Icon", prop.transform, null, 0, 0, 120, 120);
                prop.m_getButton = prop.m_image.gameObject.AddComponent<Button>();
                award.m_propItems[i] = prop;
            }
            var effect = Go("GiftboxEffect", award.transform, ui: true);
            Set(award, "m_giftboxEffect", effect.AddComponent<ParticleSystem>());
            var explainButton = Button("ExplainButton", giftPanel.transform, "UI/Explain", 250, 150, popup.OnExplainBtnClicked);

            Set(popup, "m_playButton", Button("PlayButton", go.transform, "UI/Play", 0, -360));
            // GetIt starts hidden at the same spot as Play, (0, -360).
            var getIt = Button("GetItButton", go.transform, "UI/GetIt", 0, -360);
            getIt.gameObject.SetActive(false);
            Set(popup, "m_getItButton", getIt);
            Set(popup, "m_giftboxAnimCtr", giftboxCtrl);
            Set(popup, "m_awardProp", award);
            Set(popup, "m_items", items);
            Set(popup, "m_explainPropItems", explains);
            Set(popup, "m_explainButton", explainButton);
            Set(popup, "m_explainPanel", explainPanel);
            Set(popup, "m_giftboxPanel", giftPanel);
            // The popup is returned as well as built; the result popups build another one under
            // the play canvas.
            return popup;
        }

        /// <summary>The popup that shows a booster the reached level unlocked.</summary>
        public static UIUnlockItemPopup BuildUnlockItemPopup(Transform parent)
        {
            // Unlike the other popups, this one's fields are assigned directly, and the Continue
            // button gets no listener here.
            var go = Popup("UnlockItemPopup", parent, UIPopupNameType.UnlockItem).gameObject;
            var popup = go.AddComponent<UIUnlockItemPopup>();
            popup.m_titleText = Text<TextMeshProUGUI>("Title", go.transform, "", 0, 300);
            popup.m_itemImage = Image("ItemIcon", go.transform, null, 0, 80, 200, 200);
            popup.m_descText = Text<TextMeshProUGUI>("Desc", go.transform, "", 0, -120);
            popup.m_continueButton = Button("ContinueButton", go.transform, "UI/Continue", 0, -330);
            return popup;
        }
    }
}
