/*
 * Bootstraps the game. Awake configures the Adjust component found among this object's children
 * from AppInfo's debug flag. Start shows the loading screen and, unless m_isKernelLoaded is set,
 * runs StartLoad. StartLoad makes the kernel scene's root objects persistent and initializes
 * resources. It then waits for LevelManager's level info, initializes the player and runs
 * GameServiceManager's service coroutine. Finally it fires GameEvent.OnKernelLoaded and sets
 * m_isKernelLoaded. If the kernel scene was the only open scene, it then opens the main menu after
 * half a second.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections;

using DG.Tweening;

using SolneDex.Bubble.Data;

using SolneDex.Bubble.Level;

using SolneDex.Bubble.Play;

using SolneDex.Advertisement;
using SolneDex.Bubble.DB;
using com.adjust.sdk;

namespace SolneDex.Bubble
{

    public class GameApp : Singleton<GameApp>
    {
        public bool m_isKernelLoaded
        {
            get;
            private set;
        }
        public GameServiceManager m_servicesContainer
        {
            get;
            private set;
        }

        

        internal EventDispatcher MainEventDispatcher
        {
            get { return CurrentEventManager.GetInstance(); }
        }


        void Awake()
        {
            //adjust analytics tokens
            Adjust adjust = base.GetComponentInChildren<Adjust>(true);
            // A debug build gets verbose logging and the sandbox environment; any other build gets
            // Info logging and production.
            adjust.logLevel = (AppInfo.Instance.m_isDebug)?AdjustLogLevel.Verbose:AdjustLogLevel.Info;
            adjust.appToken = AppInfo.GetAdjustId();
            adjust.environment = (AppInfo.Instance.m_isDebug)?AdjustEnvironment.Sandbox:AdjustEnvironment.Production;
            //adjust trigger bound with sceneloading,initActivate GameObject firer actively.
            adjust.gameObject.SetActive(true);
        }

        // Use this for initialization
        private void Start()
        {
            // adjust event
            Singleton<AdvertisementManager>.Instance.SendAdjustEvent(AdjustEventInfo.Instance.m_android_Event_Init_Loading);

            Singleton<LoadingUIManager>.Instance.ShowLoading(0f,true);

            //only load kernel scene once
            if (!m_isKernelLoaded)
            {

                // m_isKernelLoaded becomes true only at the end of StartLoad, so this guard skips
                // loading only after a previous load has finished.
                StartCoroutine(StartLoad());

            }
        }

		void Update()
		{

            // GetKeyUp reports the release once per press, and Unity maps the Android back button
            // to Escape. The exit dialog opens only while the current scene is the main menu.
            if (Input.GetKeyUp(KeyCode.Escape))
            {

                BaseScene currentScene = CachedMonoBehavior<SceneManager>.Instance.m_currentScene;

                if (currentScene != null && currentScene.SceneType == SceneInfo.Type.MainMenu)
                {
                    Singleton<AdvertisementManager>.Instance.ShowExitDialog();
                }
            }

		}

        void DisableMouse()
        {
            foreach (Camera camera in Camera.allCameras)
            {
                // An eventMask of 0 stops the camera from sending mouse events to objects. Only
                // cameras that exist at this moment are changed.
                camera.eventMask = 0;
            }
        }

        IEnumerator StartLoad()
        {
            DOTween.Init();

            Application.targetFrameRate = 60;

            DisableMouse();

            // This is read before DetachScene can unload the kernel scene, so it counts the scenes
            // open at launch. A count of 1 means the game started directly in the kernel scene.
            int sceneCount = UnityEngine.SceneManagement.SceneManager.sceneCount;

            DetachScene();

            yield return null;


            ResourceManager.Instance.Init();

            // Polls once per frame and continues only after LevelManager sets m_levelInfoIsLoaded.
            while (!LevelManager.Instance.m_levelInfoIsLoaded)
            {
                yield return null;
            }

            if (AppInfo.Instance.m_isDebug)
            {
                UnlockAllLevel();
            }

            
            Player.Instance.Init();

            m_servicesContainer = CachedMonoBehavior<GameServiceManager>.Instance;


            // Yielding the nested coroutine makes StartLoad resume only after every service step
            // in StartLoadServices has run.
            yield return StartCoroutine(m_servicesContainer.StartLoadServices(this));



            CacheLevelData();
            yield return null;

			// init the unlock mode
			bool isUnlockMode = false;

			// Stores false under "OpenMode" on every launch, so any earlier stored value is
			// replaced.
			GameDataManager.Instance.SetBool ("OpenMode", isUnlockMode);

            // Handlers of m_onkernelLoadedEvent run before m_isKernelLoaded is set, so they still
            // read it as false.
            GameEvent.OnKernelLoaded();

            m_isKernelLoaded = true;

            Debug.Log("kernel is loaded, sceneCount = " + sceneCount);
            Debug.Log("persistentDataPath =" + Application.persistentDataPath);
            
            Player.Instance.ConsumeUnusedGameItems();

            if (sceneCount == 1)
            {
                yield return new WaitForSeconds(0.5f);
                // BroadcastMessage reaches ShowDefaultScene on this object even though that method
                // is private.
                this.BroadcastMessage("ShowDefaultScene");

            }

        }
        void ShowDefaultScene() { CachedMonoBehavior<SceneManager>.Instance.LoadScene(SceneInfo.Type.MainMenu); }







        /// <summary>
        /// Uses the episode name of the last level (GetLevelInfo(levelCount)) as the number of
        /// episodes. It then unlocks episodes 1 through that number and levels 1 through
        /// levelCount. For example, 120 levels with the last in episode 8 unlocks episodes 1–8 and
        /// levels 1–120.
        /// </summary>
        public void UnlockAllLevel()
        {


            var mgr = LevelManager.Instance;
            int episodeCount = mgr.m_episodeInfoList.Length;
            int levelCount = mgr.m_levelItemInfoList.Length;


            var levelResult = mgr.GetLevelInfo(levelCount);

            episodeCount = levelResult.m_definition.m_episodeName;

            for (int episodeName = 1; episodeName <= episodeCount; episodeName++)
            {
                mgr.UnLockEpisode(episodeName, 0, 0);
            }

            for (int levelName = 1; levelName <= levelCount; levelName++)
            {
                mgr.UnLockLevel(levelName, 0);
            }

        }



        /// <summary>
        /// Takes 500 rows from the grid row pool while holding all of them, then releases each one.
        /// The pool therefore has to supply 500 rows at once before play begins.
        /// </summary>
        void CacheLevelData()
        {
            LevelData levelData = LevelData.Instance;

            int n = 500;
            var rowList = new System.Collections.Generic.List<GridListRow<GridSpaceDef>>();
            ObjectPool<GridListRow<GridSpaceDef>> pool = levelData.gridList.m_rowPool;

            while (n-- > 0)
            {

                GridListRow<GridSpaceDef> row = pool.Get();
                rowList.Add(row);
            }

            while (rowList.Count > 0)
            {

                pool.Release(rowList[0]);
                rowList.RemoveAt(0);
            }
        }

        /// <summary>
        /// DontDestroyOnLoad moves each root object out of the kernel scene, so the objects survive
        /// when that scene unloads. The unload is attempted only when another scene is open,
        /// because Unity cannot unload the last loaded scene.
        /// </summary>
        void DetachScene()
        {
            var kernelScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(Definition.KernelSceneName);
            var gameObjList = kernelScene.GetRootGameObjects();

            foreach (var rootObject in gameObjList)
            {
                GameObject.DontDestroyOnLoad(rootObject);
            }

            if (UnityEngine.SceneManagement.SceneManager.sceneCount > 1)
            {
                UnityEngine.SceneManagement.SceneManager.UnloadScene(Definition.KernelSceneName);
            }

        }

        /// <summary>
        /// Returns the cached instance from CachedMonoBehavior&lt;T&gt; without searching the
        /// scene.
        /// </summary>
        public static T FindObjectOfTypeInCache<T>() where T : MonoBehaviour
        {
            return CachedMonoBehavior<T>.Instance;
        }

    }

}
