// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes are built by the
// builders the host registers with Engine.RegisterScene.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;
        readonly string m_name;

        internal Scene(int handle, string name) { this.handle = handle; m_name = name; }

        public string name => m_name;
        /// <summary>
        /// In this stub a scene is valid just when its handle is not zero, whereas Unity also asks
        /// the engine, so an unloaded scene turns invalid there but not here.
        /// </summary>
        public bool IsValid() => handle != 0;

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Engine.LiveObjects().FindAll(go => go.transform.parent == null && go.m_scene.handle == h).ToArray();
        }

        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => Engine.s_scenes.Count;
        public static Scene GetActiveScene() => Engine.s_activeScene;
        public static Scene GetSceneByName(string name)
        {
            foreach (var s in Engine.s_scenes) if (s.name == name) return s;
            return default(Scene);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, mode);

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName) => Engine.UnloadScene(sceneName);

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
    }
}
