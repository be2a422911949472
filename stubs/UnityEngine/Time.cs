// Stand-in for UnityEngine.Time: game time advanced by the host's fixed-step frame loop (Host.Step).
namespace UnityEngine
{
    /// <summary>
    /// realtimeSinceStartup counts stepped time, not wall-clock time as in Unity. Only deltaTime
    /// and time follow timeScale.
    /// </summary>
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime => Host.FixedStep;
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt; unscaledTime += dt; realtimeSinceStartup += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0; frameCount = 0; timeScale = 1f; }
    }
}
