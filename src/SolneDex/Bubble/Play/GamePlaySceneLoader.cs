/*
 * Builds a gameplay scene once it is loaded. OnLoadScene checks the settings type and passes a
 * GamePlayScene to LoadScene. LoadScene merges the settings into the cached PlaySceneSettings and
 * loads the level definition. It then adds a game mode chosen by the level's target type, sets up
 * physics and UI, runs the scene's game services by priority, and broadcasts and publishes the
 * loaded signals before the scene's own setup. A failed lookup logs an error and ends the
 * coroutine, so none of the later steps run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolneDex.Bubble.Level;
using System.Linq;
using SolneDex.UI;
using SolneDex.Bubble.Play.Event;

namespace SolneDex.Bubble.Play
{
    public class GamePlaySceneLoader : SceneLoader
    {
        [System.NonSerialized]
        public bool gameIsLoaded = false;
        [System.NonSerialized]
        public bool gameIsLoading = false;

        public override IEnumerator OnUnLoadScene(BaseScene scene)
        {
            yield return StartCoroutine(scene.UnLoadSceneAsync());
            scene.OnFinishUnLoadScene();
        }

        /// <summary>
        /// The scene passed in must be the GamePlayScene found in the cache; otherwise the load
        /// stops before touching any settings.
        /// </summary>
        IEnumerator LoadScene(GamePlayScene scene, GamPlaySettings settings = null)
        {
            GamePlayScene playScene = this.FindObjectOfTypeInCache<GamePlayScene>();
            if (playScene != scene)
            {
                Debug.LogError("Scene is not pair!!");
                yield break;
            }

            var playSceneSettings = this.FindObjectOfTypeInCache<PlaySceneSettings>();

            // update level from settings
            playSceneSettings.UpdateFromSceneSettings(settings);

            // A level name of 0 means no level was chosen, so the scene's test default level is
            // used instead.
            if (playSceneSettings.m_levelName == 0)
                playSceneSettings.m_levelName = playScene.defaultLevelIndexForTest;

            // Any non-null settings object sets m_isFromLevelScene; loading with no settings
            // clears it.
            playSceneSettings.m_isFromLevelScene = settings != null;
            LoadLevelDataFromSettings(playSceneSettings);
            if (playSceneSettings.levelDefinition == null)
            {
                Debug.LogError("cannot get level definition");
                yield break;
            }

            var gameEnv = this.FindObjectOfTypeInCache<GameEnv>();
            var objectsRoot = gameEnv.m_objectRootTr.gameObject;

            // SetupGameMode returns null for target types without a case, which ends the load
            // here.
            var gameMode = SetupGameMode(objectsRoot);
            if (!gameMode)
            {
                Debug.LogError("error to setup game mode");
                yield break;
            }

            // Waits one frame after adding the game mode before physics and UI setup.
            yield return null;

            //init game env
            playScene.m_gameEnv.SetupLevelPhysicsBody();

            var uiManager = Singleton<UIManager>.Instance;
            var uiCamera = uiManager.m_UICamera;
            var gamePlayUI = this.FindObjectOfTypeInCache<GamePlayUIManager>();
            gamePlayUI.Init(uiCamera, playScene.mainCamera);

            //setup service
            {
                BaseGameService[] services = playScene.GetComponentsInChildren<BaseGameService>();
                List<BaseGameService> servicesList = new List<BaseGameService>();
                servicesList.AddRange(services);
                yield return StartCoroutine(SetupGameService(scene, servicesList));
            }

            //active all behaviour
            playScene.BroadcastMessage("OnGameSetup", SendMessageOptions.DontRequireReceiver);

            // Runs after every component under playScene with an OnGameSetup method has been
            // messaged; DontRequireReceiver keeps that broadcast from logging an error when
            // nothing has the method. The loaded flag is set before the scene's own async setup,
            // so it is already true while that setup runs.
            playScene.Publish(new OnGameLoadedEvent(), false);
            playScene.m_gameState.m_gameIsLoadedSuccessful = true;

            yield return StartCoroutine(scene.SetupSceneAsync(settings));
            scene.OnFinishSetupScene(settings);
        }

        public override IEnumerator OnLoadScene(BaseScene scene, SceneSettings settings = null)
        {
            // Settings of any other type are logged and dropped, and the load goes on as if none
            // were given.
            if (settings != null && !(settings is GamPlaySettings))
            {
                Debug.LogError("error settings");
                settings = null;
            }

            GamePlayScene playScene = scene as GamePlayScene;
            if (null != playScene)
            {
                yield return StartCoroutine(LoadScene(playScene, settings as GamPlaySettings));
            }
        }

        /// <summary>
        /// SaveGhost adds WheelGameMode, DestroyDevil adds HitGameMode, and SaveAnimal or
        /// Collection add ClassicGameMode to the object root; any other type adds nothing and
        /// returns null.
        /// </summary>
        GameMode SetupGameMode(GameObject bubbleRoot)
        {
            var levelSettings = this.FindObjectOfTypeInCache<PlaySceneSettings>();
            GameMode gameMode = null;
            switch (levelSettings.levelDefinition.m_targetType)
            {
                case TargetType.SaveGhost:
                gameMode = bubbleRoot.AddComponent<WheelGameMode>();
                break;

                case TargetType.DestroyDevil:
                gameMode = bubbleRoot.AddComponent<HitGameMode>();
                break;

                case TargetType.SaveAnimal:
                case TargetType.Collection:
                gameMode = bubbleRoot.AddComponent<ClassicGameMode>();
                break;
            }

            return gameMode;
        }

        /// <summary>
        /// Keeps the cached level definition when its name matches the requested one; otherwise it
        /// clears it and asks LevelManager for the requested level. For example, cached level 5
        /// with m_levelName 7 reloads level 7.
        /// </summary>
        void LoadLevelDataFromSettings(PlaySceneSettings settings)
        {
            if (settings.levelDefinition != null)
            {
                if (settings.levelDefinition.m_levelName != settings.m_levelName)
                {
                    //free old level
                    settings.levelDefinition = null;
                }
                else
                {
                    return;
                }
            }
            settings.levelDefinition = Singleton<LevelManager>.Instance.LoadLevel(settings.m_levelName);
        }

        public override SceneInfo.Type type
        {
            get { return SceneInfo.Type.GamePlay; }
        }
    }
}
