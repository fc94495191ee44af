// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes are built by the
// builders the host registers with Engine.RegisterScene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;
        readonly string m_name;

        internal Scene(int handle, string name) { this.handle = handle; m_name = name; }

        public string name => m_name;
        public int buildIndex => -1;
        public bool isLoaded { get { int h = handle; return h != 0 && (h == Engine.DontDestroyScene.handle || Engine.s_scenes.Exists(s => s.handle == h)); } }
        public bool IsValid() => handle != 0;
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Engine.LiveObjects().FindAll(go => go.transform.parent == null && go.m_scene.handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => Engine.s_scenes.Count;
        public static Scene GetActiveScene() => Engine.s_activeScene;
        public static bool SetActiveScene(Scene scene) { Engine.s_activeScene = scene; return true; }
        public static Scene GetSceneAt(int index) => Engine.s_scenes[index];
        public static Scene GetSceneByName(string name)
        {
            foreach (var s in Engine.s_scenes) if (s.name == name) return s;
            return default(Scene);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueLoad(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, mode);

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName) => Engine.UnloadScene(sceneName);
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Engine.UnloadScene(sceneName);
            return AsyncOperation.Done();
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
    }
}
