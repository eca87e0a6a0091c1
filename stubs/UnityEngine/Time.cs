// Stand-in for UnityEngine.Time: a frame clock with a fixed deltaTime, so runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;

        public static float deltaTime { get { return EngineHost.FrameTime; } }
        public static float unscaledDeltaTime { get { return EngineHost.FrameTime; } }
        public static float time { get { return (float)s_Time; } }
        public static float unscaledTime { get { return (float)s_Time; } }
        public static float realtimeSinceStartup { get { return (float)s_Time; } }
        public static int frameCount { get { return Runtime.s_FrameCount; } }
        public static float timeScale { get; set; } = 1f;
    }
}
