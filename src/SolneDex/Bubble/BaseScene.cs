/*
 * Base for game scenes. Start loads the kernel scene additively when no GameApp exists, then polls
 * each frame until GameApp reports m_isKernelLoaded. It then calls OnKernelLoaded and publishes an
 * OnSceneLoadedEvent carrying this scene. Subclasses override the setup, unload and ready hooks,
 * and all event traffic goes through CurrentEventManager's dispatcher.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;

namespace SolneDex.Bubble
{
    public abstract class BaseScene : MonoBehaviour
    {
        public abstract SceneInfo.Type SceneType { get; }

        internal EventDispatcher KernelEventDispatcher
        {
            get
            {
                return CurrentEventManager.GetInstance();
            }
        }

        internal EventDispatcher.EventCallback<TEvent> OnEvent<TEvent>()
        {
            return KernelEventDispatcher.OnEvent<TEvent>();
        }

        /// <summary>
        /// The caller's post flag is passed through; the dispatcher's third argument is always
        /// false here.
        /// </summary>
        public void Publish<TEvent>(TEvent eventMessage, bool post = false)
        {
            this.KernelEventDispatcher.Publish<TEvent>(eventMessage, post, false);
        }

        protected virtual IEnumerator Start()
        {
            if (Singleton<GameApp>.Instance == null)
            {
                yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(Definition.KernelSceneName, LoadSceneMode.Additive);
            }
            // The wait also covers a GameApp that exists but has not finished loading the kernel,
            // so OnKernelLoaded never runs early.
            while (Singleton<GameApp>.Instance == null || !Singleton<GameApp>.Instance.m_isKernelLoaded)
            {
                yield return null;
            }

            this.OnKernelLoaded();
            CurrentEventManager.GetInstance().Publish(new OnSceneLoadedEvent { scene = this },false,false);
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnKernelLoaded()
        {
            Debug.Log("scene wait OnKernelLoaded");
        }

        public virtual void OnFinishSetupScene(SceneSettings settings)
        {
        }

        public virtual IEnumerator SetupSceneAsync(SceneSettings settings)
        {
            yield break;
        }

        public virtual void OnFinishUnLoadScene()
        {
        }

        public virtual IEnumerator UnLoadSceneAsync()
        {
            yield break;
        }

        /// <summary>
        /// The default removes the loading UI after 0.5 s; overrides that skip base do not remove
        /// it here.
        /// </summary>
        internal virtual void OnSceneReady()
        {
            Singleton<LoadingUIManager>.Instance.RemoveLoadingUI(0.5f);
        }
    }
}
