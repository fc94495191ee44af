// Stand-in for Unity's Debug, Random and Time (UnityEngine): own code, written from the game's calls.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>Where log lines go; the host prints them as [log]/[warn]/[error] lines.</summary>
        public static Action<string, string> Sink = (kind, message) => Console.WriteLine("[" + kind + "] " + message);

        public static void Log(object message) => Sink("log", message?.ToString());
        public static void LogWarning(object message) => Sink("warn", message?.ToString());
        public static void LogError(object message) => Sink("error", message?.ToString());
        public static void LogException(Exception e) => Sink("error", e.ToString());
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public static class Random
    {
        // A fixed seed: every run of the stand-in plays out the same way.
        static System.Random s_random = new System.Random(1);

        /// <summary>Integer range: max exclusive.</summary>
        public static int Range(int min, int max) => max <= min ? min : s_random.Next(min, max);
        /// <summary>Float range: max inclusive.</summary>
        public static float Range(float min, float max) => min + (float)s_random.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime = Engine.FrameTime;
        public static float unscaledDeltaTime = Engine.FrameTime;
        public static float fixedDeltaTime = 0.02f;
        public static float time;
        public static int frameCount;
        public static float timeScale = 1f;
    }
}
