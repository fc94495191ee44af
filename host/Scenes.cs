// The scene builders: each creates the scene's GameObjects with the real components and sets their
// serialized fields, as the Unity scenes did, and wires the buttons the scenes wired in the editor.
using System;
using com.adjust.sdk;
using SolneDex;
using SolneDex.Advertisement;
using SolneDex.Analytics;
using SolneDex.Bubble;
using SolneDex.Bubble.Audio;
using SolneDex.Bubble.Data;
using SolneDex.Bubble.GameUI;
using SolneDex.Bubble.Level;
using SolneDex.Bubble.Play;
using SolneDex.UI;
using SolneDex.UI.InOut;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static partial class Scenes
    {
        static Options s_options;

        /// <summary>
        /// Register comes before Start: it maps each scene name, and the loading overlay's prefab
        /// path, to the builder that creates it, and Start then loads the kernel by the same
        /// Definition.KernelSceneName. The builders take no arguments, so s_options is how they
        /// reach the options.
        /// </summary>
        public static void Register(Options options)
        {
            s_options = options;
            Engine.RegisterScene(Definition.KernelSceneName, BuildKernel);
            Engine.RegisterScene("MainMenuScene", BuildMainMenu);
            Engine.RegisterScene("LevelScene", BuildLevelScene);
            Engine.RegisterScene("GamePlayScene", BuildGamePlayScene);
            // The loading overlay is registered as a prefab path, not a scene: BuildLoadingUI
            // returns its root object instead of filling a scene.
            Engine.RegisterPrefab("PrefabRoot/LoadingUI", BuildLoadingUI);
            RegisterTutorials();
        }

        /// <summary>The kernel scene is the first scene, as in the built game.</summary>
        public static void Start() => Engine.LoadSceneNow(Definition.KernelSceneName);

        // ---- kernel ----

        static void BuildKernel()
        {
            var app = Go("GameApp");
            app.AddComponent<GameApp>();
            var adjust = Go("Adjust", app);
            // The object is made inactive before Adjust is added, so in Unity the component's
            // Awake and OnEnable wait until something activates it, rather than running at once.
            adjust.SetActive(false);
            adjust.AddComponent<Adjust>();

            Go("EventSystem").AddComponent<EventSystem>();
            var uiCamera = Kit.Camera("UICamera", null, 6.4f, false);
            uiCamera.transform.position = new Vector3(0, 0, -100);

            var uiRoot = Canvas("UIRoot", null, uiCamera, 10).gameObject;
            var loading = Go("LoadingUIManager");
            // The same LoadingUIManager gets both fields: the UIRoot canvas and the UI camera it
            // shares with UIManager.
            Set(loading.AddComponent<LoadingUIManager>(), "m_UIRoot", uiRoot);
            Set(loading.GetComponent<LoadingUIManager>(), "m_uiCamera", uiCamera);
            var logo = Go("MainLogoUI");
            // The logo is parented under UIRoot so it draws on that canvas, while its MainLogoUI
            // sits on a separate root object. The logo starts hidden, and m_logoRoot is the only
            // link between the two.
            var logoImage = Image("Logo", uiRoot.transform, "MainLogo", 0, 0, 720, 1280).gameObject;
            logoImage.SetActive(false);
            Set(logo.AddComponent<MainLogoUI>(), "m_logoRoot", logoImage);

            // Each manager gets its own root GameObject and is found through its component, not
            // through a parent.
            Go("LevelManager").AddComponent<LevelManager>();
            Go("Player").AddComponent<Player>();
            Go("GameDataManager").AddComponent<GameDataManager>();
            Go("ResourceManager").AddComponent<ResourceManager>();
            Go("TextureManager").AddComponent<TextureManager>();
            Go("AdvertisementManager").AddComponent<AdvertisementManager>();
            Go("MoreGameHelper").AddComponent<MoreGameHelper>();
            Go("GameAnalyticsManager").AddComponent<GameAnalyticsManager>();
            BuildAudio();

            var uiManagerGo = Canvas("UIManager", null, uiCamera, 5).gameObject;
            var uiManager = uiManagerGo.AddComponent<UIManager>();
            Set(uiManager, "_UICamera", uiCamera);
            // The cast holds because the object Canvas returns carries a RectTransform. The top
            // bar is then built under this same transform.
            Set(uiManager, "_UIContainerTr", (RectTransform)uiManagerGo.transform);
            BuildTopBar(uiManagerGo.transform);

            var services = Go("GameServiceManager");
            services.AddComponent<GameServiceManager>();
            // Qualified in full to name the game's own SceneManager component.
            var sceneManager = Go("SceneManager", services).AddComponent<SolneDex.Bubble.SceneManager>();
            var loaders = Go("SceneLoaders", services);
            loaders.AddComponent<MainMenuSceneLoader>();
            loaders.AddComponent<LevelSceneLoader>();
            loaders.AddComponent<GamePlaySceneLoader>();
            // All three loaders share one object, and the SceneManager is handed that object as
            // loaderHolder rather than each loader.
            Set(sceneManager, "loaderHolder", loaders);
        }

        static void BuildAudio()
        {
            var audio = Go("AudioManager");
            audio.AddComponent<AudioManager>();
            Go("MainAudioListener", audio).AddComponent<MainAudioListener>();
            var fabric = Go("FabricManager", audio);
            fabric.AddComponent<Fabric.FabricManager>();
            fabric.AddComponent<Fabric.EventManager>();
            var music = Go("Audio_Music", fabric);
            music.AddComponent<Fabric.SwitchComponent>();
            // The switch listens for the "Music" event, and its children are the tracks it chooses
            // between.
            music.AddComponent<Fabric.EventListener>()._eventName = "Music";
            // There is one looping child per MusicType, named "Music_" plus the type; for example,
            // Level gives "Music_Level" and GamePlay gives "Music_GamePlay".
            foreach (MusicType type in Enum.GetValues(typeof(MusicType)))
                Go("Music_" + type, music).AddComponent<Fabric.Component>().Loop = true;
            // Both groups must exist before BuildSfx, which looks them up by name with Find. Built
            // in the other order, the lookup would find nothing to parent the sounds to.
            Go("Audio_PlaySceneSfx", fabric).AddComponent<Fabric.GroupComponent>();
            Go("Audio_DialogSfx", fabric).AddComponent<Fabric.GroupComponent>();
            BuildSfx(fabric);
        }

        /// <summary>The coin bar at the top: slides in and out, shows the coins.</summary>
        static void BuildTopBar(Transform parent)
        {
            var bar = Ui("TopBar", parent, 0, 600, 720, 80);
            // InOut gives the bar its slide animation from the top screen edge. UITopBar, on its
            // own object beside the bar, drives that animation through m_topBarAnim.
            var anim = InOut(bar.gameObject, MoveType.TopScreenEdge);
            var coins = Text<TextMeshProUGUI>("CoinText", bar, "0", 200, 0);
            Image("CoinIcon", bar, "UI/Coin", 120, 0, 60, 60);
            var topBar = Go("UITopBar", parent).AddComponent<UITopBar>();
            Set(topBar, "m_topBarAnim", anim);
            Set(topBar, "m_coinText", coins);
        }

        /// <summary>The loading overlay the LoadingUIManager fades in and out between scenes.</summary>
        static GameObject BuildLoadingUI()
        {
            var root = Ui("LoadingUI", null, 0, 0, 720, 1280).gameObject;
            // The root is tagged "LoadingUI" and given a CanvasGroup, whose alpha is the value a
            // fade can drive.
            root.tag = "LoadingUI";
            root.AddComponent<CanvasGroup>();
            Image("Background", root.transform, "UI/LoadingBackground", 0, 0, 720, 1280);
            Text<Text>("LoadingText", root.transform, "Loading...", 0, -400);
            LoadingSpinner(root.transform);
            // Separate from the result popups' ad panels, this AdContainer gives a native ad a 640
            // by 400 area on the overlay.
            Ui("NativeAdContainer", root.transform, 0, 0, 640, 400).gameObject.AddComponent<AdContainer>();
            return root;
        }

        // ---- main menu ----

        static void BuildMainMenu()
        {
            var root = Go("MenuScene");
            var menu = root.AddComponent<MenuScene>();
            var camera = Kit.Camera("MainCamera", root.transform, 6.4f, true);
            // The camera is disabled and the content starts inactive. MenuScene receives both, as
            // _mainCamera and _uiContentGO, so it decides when each appears.
            camera.enabled = false;
            var background = Go("Background", root).AddComponent<SpriteRenderer>();
            var canvas = Canvas("MenuCanvas", root.transform, camera);
            var content = Ui("Content", canvas.transform, 0, 0, 720, 1280).gameObject;
            content.SetActive(false);
            Image("Title", content.transform, "MainMenu/Title", 0, 350, 600, 300);
            // The menu's handlers are wired as click listeners here at build time, not through
            // serialized fields.
            var play = Button("PlayButton", content.transform, "MainMenu/Play", 0, -100, menu.OnPlayBtnClicked);
            play.gameObject.AddComponent<Animation>();
            play.gameObject.AddComponent<PlayBtnAnimation>().rate = 2;
            Button("RateButton", content.transform, "MainMenu/Rate", -200, -400, menu.OnRateClicked);
            Button("LeaderboardButton", content.transform, "MainMenu/Leaderboard", 0, -400, menu.OnLeaderboardClicked);
            var more = Button("MoreGameButton", content.transform, "MainMenu/MoreGame", 200, -400);
            var moreGame = more.gameObject.AddComponent<MoreGame>();
            // MoreGame handles its own button's click, and its badge image is a child of that
            // button.
            more.onClick.AddListener(moreGame.OnMoreBtnClicked);
            Set(moreGame, "m_oneImg", Image("Badge", more.transform, "MainMenu/Badge", 60, 30, 30, 30));
            var dev = Button("DevIconButton", content.transform, "MainMenu/DevIcon", 280, 500);
            var version = Text<Text>("Version", content.transform, "1.0", 300, -620);

            Set(menu, "m_version", version);
            Set(menu, "m_devButton", dev);
            Set(menu, "_mainCamera", camera);
            Set(menu, "_uiContentGO", content);
            Set(menu, "backgroundSprite", background);
            // The cut scene is built under the same menu canvas, after the menu's fields are set.
            BuildCutScene(canvas.transform);
        }
    }
}
