// Stand-in for UnityEngine.Application and Screen: a desktop player whose folders come from settings.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public static class Application
    {
        // Neither Android nor iOS nor WebGL: the scripts take their desktop paths.
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }

        public static string persistentDataPath
        {
            get { return Folder("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Directory.GetCurrentDirectory(), "persistent")); }
        }

        public static string dataPath
        {
            get { return Folder("UNITY_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "Data")); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        static string Folder(string setting, string fallback)
        {
            string path = Environment.GetEnvironmentVariable(setting);
            if (string.IsNullOrEmpty(path)) path = fallback;
            path = Path.GetFullPath(path).TrimEnd('/');
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Only sets a flag for the host to read, where Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; }

        /// <summary>
        /// Only prints the URL, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    /// <summary>
    /// Fixed values in this stub, unlike Unity, which reports the real display.
    /// </summary>
    public static class Screen
    {
        public static float dpi { get { return 160f; } }
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }
}
