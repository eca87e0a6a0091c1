// Stand-in for UnityEngine.SceneManagement: scenes built by the builders the host registers.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only an exact name matches in this stub; Unity's GetSceneByName also accepts a scene's path.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        internal SceneData data { get { return m_Data; } }
        public string name { get { return m_Data == null ? null : m_Data.name; } }
        public int buildIndex { get { return m_Data == null ? -1 : m_Data.buildIndex; } }
        public int handle { get { return m_Data == null ? 0 : m_Data.handle; } }
        public bool isLoaded { get { return m_Data != null && m_Data.isLoaded; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        public bool IsValid() { return m_Data != null; }

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject g in Runtime.SceneRootList())
                if (g.m_Scene == m_Data) list.Add(g);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object o) { return o is Scene s && s.m_Data == m_Data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Runtime.s_Scenes.Count; } }

        public static Scene GetActiveScene() { return new Scene(Runtime.s_ActiveScene); }

        public static Scene GetSceneAt(int index) { return new Scene(Runtime.s_Scenes[index]); }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in Runtime.s_Scenes)
                if (s.name == name) return new Scene(s);
            return new Scene(null);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !Runtime.s_Scenes.Contains(scene.data)) return false;
            Runtime.s_ActiveScene = scene.data;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        /// <summary>The builder runs at the start of the next frame; the operation is done then.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Runtime.QueueLoad(sceneName, mode == LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Runtime.s_SceneOrder.Count) return null;
            return LoadSceneAsync(Runtime.s_SceneOrder[sceneBuildIndex], mode);
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            foreach (SceneData s in Runtime.s_Scenes)
                if (s.buildIndex == sceneBuildIndex) return Runtime.QueueUnload(s);
            Debug.LogError("Scene to unload is invalid");
            return null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            foreach (SceneData s in Runtime.s_Scenes)
                if (s.name == sceneName) return Runtime.QueueUnload(s);
            Debug.LogError("Scene to unload is invalid");
            return null;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) { return Runtime.QueueUnload(scene.data); }
    }
}
