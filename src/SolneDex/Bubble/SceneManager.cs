/*
 * Switches between whole Unity scenes in two halves. LoadScene shows a loading fade, and
 * LoadSceneAsync unloads the current scene through its loader and asks Unity for the next one. The
 * OnSceneLoadedEvent handler later checks the new scene against the type recorded during the
 * request and runs that type's loader. m_loadingSceneType links the two halves, and while it is
 * not None new requests are refused. Loaders are the SceneLoader components on loaderHolder, keyed
 * by the type each one reports.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace SolneDex.Bubble
{
    public class SceneManager : SystemService
    {
        public SceneManager()
        {
        }
        public static SceneManager Instance { get { return CachedMonoBehavior<SceneManager>.Instance; } }

        Dictionary<SceneInfo.Type, SceneLoader> SceneLoaders { get; set; }

        [SerializeField]
        private GameObject loaderHolder;

        public BaseScene m_currentScene { get; private set; }
        public SceneInfo.Type m_loadingSceneType { get; private set; }
        public SceneSettings m_loadingSceneSettings { get; private set; }

        public override IEnumerator PreSetupAsync()
        {
            m_currentScene = null;
            m_loadingSceneType = SceneInfo.Type.None;

            //create mapping
            SceneLoaders = new Dictionary<SceneInfo.Type, SceneLoader>();
            var loaders = loaderHolder.GetComponents<SceneLoader>();
            foreach (var loader in loaders)
            {
                // Dictionary.Add throws if two loaders report the same scene type.
                SceneLoaders.Add(loader.type, loader);
            }

            OnEvent<OnSceneLoadedEvent>().Subscribe(OnSceneLoaded);

            OnFinishPreSetup();

            yield break;
        }
        public bool IsInSceneTransition { get { return m_loadingSceneType != SceneInfo.Type.None; } }

        public void LoadScene(
                SceneInfo.Type sceneType,
                SceneSettings settings = null,
                float fadeInDuration = 0.25f)
        {
            // A zero duration skips the loading screen and waits only one frame.
            if (fadeInDuration != 0.0f)
                Singleton<LoadingUIManager>.Instance.ShowLoading(fadeInDuration, false);
            StartCoroutine(LoadSceneAsync(sceneType, settings, fadeInDuration));
        }

        IEnumerator LoadSceneAsync(SceneInfo.Type sceneType, SceneSettings settings = null, float delay = 0.25f)
        {
            if (delay != 0.0f)
            {
                yield return new WaitForSeconds(delay);
            }
            else
                yield return null; //force

            // Checked after the delay, so of two requests waiting at once, the first to resume
            // claims the transition and the other is refused.
            if (IsInSceneTransition)
            {
                Debug.LogError("scene is in transition");
                yield break;
            }

            if (sceneType == SceneInfo.Type.None)
            {
                Debug.LogError("invalid scene type");
                yield break;
            }

            m_loadingSceneType = sceneType;
            m_loadingSceneSettings = settings;

            //unload old scene if it is existed
            SceneLoader curLoader = null;
            if (null != m_currentScene)
            {
                // Throws KeyNotFoundException if no loader was registered for the current scene's
                // type.
                curLoader = SceneLoaders[m_currentScene.SceneType];

                yield return StartCoroutine(curLoader.OnUnLoadScene(m_currentScene));
                m_currentScene = null;
            }
            string newSceneName = SceneInfo.SceneTypeToName(m_loadingSceneType);
            Debug.Log("LoadLevel with Single " + newSceneName);

            yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(newSceneName, LoadSceneMode.Single);
            // Unity's unused-asset unload is started here but not waited for.
            Resources.UnloadUnusedAssets();

            CurrentEventManager.GetInstance().Dump();
        }

        IEnumerator OnSceneLoaded(BaseScene scene)
        {
            yield return null;

            // A scene that arrives without a LoadScene request adopts its own type here.
            if (m_loadingSceneType == SceneInfo.Type.None)
            {
                //if we haven't load a scene via LoadLevel.
                m_loadingSceneType = scene.SceneType;
            }

            // Stops when the loaded scene is not the requested type, leaving m_loadingSceneType
            // unchanged.
            if (scene.SceneType != m_loadingSceneType)
            {
                Debug.LogError("fatal error");
                yield break;
            }

            // Settings are read and the transition state is cleared before the loader runs, so a
            // new LoadScene can be accepted while the loader is still setting up.
            SceneSettings settings = m_loadingSceneSettings;
            m_currentScene = scene;
            SceneLoader curLoader = SceneLoaders[m_loadingSceneType];
            curLoader.Reset();
            m_loadingSceneType = SceneInfo.Type.None;
            m_loadingSceneSettings = null;

            yield return StartCoroutine(curLoader.OnLoadScene(m_currentScene, settings));
            // OnSceneReady is called only after the loader's whole load coroutine finishes.
            m_currentScene.OnSceneReady();
        }

        void OnSceneLoaded(OnSceneLoadedEvent e)
        {
            StartCoroutine(OnSceneLoaded(e.scene));
        }
    }
}
