// Stand-in for smaller pieces of Unity (UnityEngine and its sub-namespaces) the game names: serialisation and
// stripping attributes, SortingGroup, Assert, Profiler, immediate-mode GUI layout and the Android Java bridge.
// Own code, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Rendering
{
    /// <summary>Sorts a group of renderers together; held, nothing is drawn.</summary>
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>A failed assertion is logged as an error, as in a development player.</summary>
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNotNull(object value, string message = null) { if (IsNullValue(value)) Fail("Value was Null", message); }
        public static void IsNull(object value, string message = null) { if (!IsNullValue(value)) Fail("Value was not Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal. Expected: " + expected + " But was: " + actual, message);
        }
        static bool IsNullValue(object value) => value == null || (value is Object o && o == null);
        static void Fail(string what, string message) => Debug.LogError("Assertion failure. " + what + (message != null ? "\n" + message : ""));
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled;
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}

namespace UnityEngine
{
    public class GUIStyle
    {
        public string name = "";
        public GUIStyle() { }
        public GUIStyle(string styleName) { name = styleName; }
        public static implicit operator GUIStyle(string styleName) => new GUIStyle(styleName);
    }

    public sealed class GUILayoutOption { }

    /// <summary>Immediate-mode GUI layout: nothing is drawn and the host sends no OnGUI input, so no button is ever pressed.</summary>
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, string text) { }
        public static void BeginArea(Rect screenRect, string text, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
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
        public T Call<T>(string methodName, params object[] args) { Log(methodName, args); return Nothing<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) => Log(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return Nothing<T>(methodName); }
        public T Get<T>(string fieldName) => Nothing<T>(fieldName);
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
