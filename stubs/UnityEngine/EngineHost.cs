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
        public static void Frame() { throw new NotImplementedException(); }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>UnityWebRequest / WWW requests started and not finished.</summary>
        public static int PendingRequests => System.Threading.Volatile.Read(ref pendingRequests);
        internal static int pendingRequests;

        /// <summary>Runs frames until no request is pending and none started for a few frames (or maxFrames pass).</summary>
        public static void WaitIdle(int maxFrames = 3000) { throw new NotImplementedException(); }

        /// <summary>Resources.Load&lt;GameObject&gt;(path) answers the prefab this builder makes (built once, kept out of the scene).</summary>
        public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) { throw new NotImplementedException(); }

        /// <summary>SceneManager.LoadSceneAsync(name) runs this builder (it creates the scene's objects).</summary>
        public static void RegisterScene(string sceneName, Action build) { throw new NotImplementedException(); }

        /// <summary>AndroidJavaClass(javaClass) hands its calls to this plugin.</summary>
        public static void RegisterPlugin(string javaClass, IAndroidPlugin plugin) { throw new NotImplementedException(); }

        /// <summary>UnitySendMessage: calls method(arg) on the components of the active GameObject with that name.</summary>
        public static void SendMessage(string gameObjectName, string method, string arg) { throw new NotImplementedException(); }

        /// <summary>Key pressed during the next frame: GetKeyDown/GetKey true for that frame, GetKeyUp the frame after.</summary>
        public static void PressKeys(params KeyCode[] keys) { throw new NotImplementedException(); }

        /// <summary>Axis values that Input.GetAxis answers until changed.</summary>
        public static void SetAxis(string axis, float value) { throw new NotImplementedException(); }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The root GameObjects of the loaded scenes (not prefabs), in creation order.</summary>
        public static IEnumerable<GameObject> SceneRoots() { throw new NotImplementedException(); }
    }
}
