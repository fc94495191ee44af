/*
 * Thin wrappers over Unity's Debug logging.
 */
using UnityEngine;

namespace SolneDex
{
    public static class DebugUtils
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void assert(bool condition, string message)
        {
            // A failed assertion only logs an error; execution continues.
            if (!condition) Debug.LogError("Assertion failed: " + message);
        }
    }
}
