// Stand-in for the platform SDKs the game's ad and analytics wrappers call (the iOS ad bridge MetaUnity and the
// Android analytics proxy AN_ProxyPool): own code, written from the game's calls. Every call is logged; nothing
// is available (no ad loaded, no video, no gift box), nothing is shown and nothing is ever rewarded.
using UnityEngine;

/// <summary>The iOS ad bridge: one entry point taking a command code and JSON arguments, answering a string.</summary>
public static class MetaUnity
{
    /// <summary>Answers "false" to every question (loaded? available?) and to every command.</summary>
    public static string invokeMeta(int code, string json)
    {
        Debug.Log("platform: MetaUnity.invokeMeta " + code + " " + json);
        return "false";
    }
}

/// <summary>The Android proxy for static Java calls (analytics): logged, there is no Java side.</summary>
public static class AN_ProxyPool
{
    public static void CallStatic(string className, string methodName, params object[] args)
        => Debug.Log("platform: " + className + "." + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")");
}
