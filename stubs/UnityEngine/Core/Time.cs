// Stand-in for UnityEngine.Time (a fixed-step clock advanced by Engine.Step).
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;

        /// <summary>Scaled seconds of the current frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime { get; internal set; }

        /// <summary>Scaled seconds since the start.</summary>
        public static float time { get; private set; }

        /// <summary>Unscaled seconds since the start; runs on while timeScale is 0.</summary>
        public static float realtimeSinceStartup { get; private set; }

        /// <summary>Scaled seconds since the last scene load.</summary>
        public static float timeSinceLevelLoad { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame(float frameTime)
        {
            frameCount++;
            deltaTime = frameTime * s_TimeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            realtimeSinceStartup += frameTime;
        }

        internal static void SceneLoaded()
        {
            timeSinceLevelLoad = 0f;
        }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            deltaTime = 0f;
            time = 0f;
            realtimeSinceStartup = 0f;
            timeSinceLevelLoad = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
