// Stand-in for the Unity engine: Time, driven by UnityHost's frames.
namespace UnityEngine
{
    /// <summary>
    /// Keeps a scaled and an unscaled clock that move only when Advance is called once per stepped
    /// frame; Reset sets them back to zero.
    /// </summary>
    public static class Time
    {
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_LevelLoadTime;

        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1.0f;

        public static float timeSinceLevelLoad
        {
            get { return (float)(s_Time - s_LevelLoadTime); }
        }

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            s_UnscaledTime += dt;
            s_Time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_LevelLoadTime = 0;
            deltaTime = 0;
            frameCount = 0;
            timeScale = 1.0f;
        }
    }
}
