// Stand-in for Unity: the host's side of the engine (frame loop, registries, plugins, input).
// Unity itself does this work; host/ and the tests drive it through this class.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A Java plugin stand-in reached through AndroidJavaClass (payment SDKs, image picker).</summary>
    public interface IAndroidPlugin
    {
        /// <summary>A static call on the Java class; returns the value (or an AndroidJavaObject) the plugin answers.</summary>
        object CallStatic(string method, object[] args);
        /// <summary>A call on an object the plugin handed out (instance is what CallStatic returned inside AndroidJavaObject).</summary>
        object Call(object instance, string method, object[] args);
    }

    public static class EngineHost
    {
        /// <summary>Fixed Time.deltaTime, so runs repeat.</summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>Runs one frame: Start for new behaviours, Update, coroutines, then advances the clock.</summary>
        public static void Frame() { Runtime.Frame(); }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>UnityWebRequest / WWW requests started and not finished.</summary>
        public static int PendingRequests => System.Threading.Volatile.Read(ref pendingRequests);
        internal static int pendingRequests;

        /// <summary>Runs frames until no request is pending and none started for a few frames (or maxFrames pass).</summary>
        public static void WaitIdle(int maxFrames = 3000)
        {
            int quiet = 0;
            for (int i = 0; i < maxFrames && quiet < 5; i++)
            {
                Frame();
                if (PendingRequests > 0) System.Threading.Thread.Sleep(2);
                quiet = Runtime.Busy() ? 0 : quiet + 1;
            }
        }

        /// <summary>Resources.Load&lt;GameObject&gt;(path) answers the prefab this builder makes (built once, kept out of the scene).</summary>
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) { Resources.RegisterPrefab(resourcesPath, build); }

        /// <summary>SceneManager.LoadSceneAsync(name) runs this builder (it creates the scene's objects).</summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            Runtime.s_SceneBuilders[sceneName] = build;
            if (!Runtime.s_SceneOrder.Contains(sceneName)) Runtime.s_SceneOrder.Add(sceneName);
        }

        /// <summary>AndroidJavaClass(javaClass) hands its calls to this plugin.</summary>
        public static void RegisterPlugin(string javaClass, IAndroidPlugin plugin) { AndroidJavaObject.s_Plugins[javaClass] = plugin; }

        /// <summary>UnitySendMessage: calls method(arg) on the components of the active GameObject with that name.</summary>
        public static void SendMessage(string gameObjectName, string method, string arg)
        {
            GameObject go = GameObject.Find(gameObjectName);
            if (go == null) { Debug.LogError("SendMessage: GameObject " + gameObjectName + " not found"); return; }
            go.SendMessage(method, arg);
        }

        /// <summary>Key pressed during the next frame: GetKeyDown/GetKey true for that frame, GetKeyUp the frame after.</summary>
        public static void PressKeys(params KeyCode[] keys) { Input.Press(keys); }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The root GameObjects of the loaded scenes (not prefabs), in creation order.</summary>
        public static IEnumerable<GameObject> SceneRoots() { return Runtime.SceneRootList(); }

        /// <summary>False while the host builds objects whose fields it sets itself: no placeholders then.</summary>
        public static bool Placeholders { get; set; } = true;

        /// <summary>Gives the component's null serialized engine-typed fields their placeholders now (after the host set its own).</summary>
        public static void FillPlaceholders(Component c) { UnityEngine.Placeholders.Fill(c); }
    }
}
