// Stand-in for smaller pieces of Unity (UnityEngine and its sub-namespaces) the game names: serialisation and
// stripping attributes, SortingGroup, Assert, Profiler, immediate-mode GUI layout and the Android Java bridge.
// Own code, written from the game's calls. The game's files name UnityEngine.Serialization, .Scripting, .Rendering
// and .Assertions in using lines but call nothing in them, so each keeps a single bare type.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour { }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled;
    }
}

namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle(string styleName) { }
        public static implicit operator GUIStyle(string styleName) => new GUIStyle(styleName);
    }

    public sealed class GUILayoutOption { }

    /// <summary>Immediate-mode GUI layout: nothing is drawn and the host sends no OnGUI input, so no button is ever pressed.</summary>
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => false;
    }

    public delegate void AndroidJavaRunnable();

    /// <summary>
    /// The Java side is absent: every call is logged and answers the default ("nothing available": false, 0, null);
    /// an object asked for comes back as another empty proxy.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_className;
        public AndroidJavaObject(string className, params object[] args) { m_className = className; }

        public void Call(string methodName, params object[] args) => Log(methodName, args);
        public void CallStatic(string methodName, params object[] args) => Log(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return Nothing<T>(methodName); }
        public T GetStatic<T>(string fieldName) => Nothing<T>(fieldName);
        public void Dispose() { }

        T Nothing<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(m_className + "." + member);
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(m_className + "." + member);
            return default(T);
        }

        void Log(string methodName, object[] args)
            => Debug.Log("android: " + m_className + "." + methodName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a is AndroidJavaRunnable ? "runnable" : Convert.ToString(a))) + ")");
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
