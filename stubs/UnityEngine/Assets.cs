// Stand-in for Unity's assets, data and platform (UnityEngine): Resources from src/Resources (JSON data,
// prefab builders, blank placeholders for art), JsonUtility, PlayerPrefs in a JSON file, Application,
// Screen and WWW. Own code, written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Unity leaves a new instance's name empty; this stub names it after its type and
            // fills serialized defaults.
            so.name = type.Name;
            Cloner.FillSerializedDefaults(so);
            return so;
        }
    }

    /// <summary>Art that is never drawn: a placeholder named after its path.</summary>
    public class Texture : Object
    {
        public int width = 64, height = 64;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Rect rect = new Rect(0, 0, 100, 100);
        public Vector2 pivot = new Vector2(50, 50);
        public float pixelsPerUnit = 100f;
        public Bounds bounds => new Bounds(new Vector3(rect.width / 2f - pivot.x, rect.height / 2f - pivot.y) / pixelsPerUnit,
            new Vector3(rect.width, rect.height) / pixelsPerUnit);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { name = texture != null ? texture.name : "", rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
    }

    public static class Resources
    {
        /// <summary>Where the data assets live: src/Resources, copied beside the program.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject)) return Engine.LoadPrefab(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = FindFile(path);
                if (file == null) return null;
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = Path.GetFileName(path);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                Cloner.FillSerializedDefaults(so);
                so.m_isAsset = true;
                return so;
            }
            // Unity gives null for a path with no asset. This stub returns a blank placeholder of
            // any Object type with a public parameterless constructor, whether or not a file
            // exists at the path.
            if (typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var placeholder = (Object)Activator.CreateInstance(type);
                placeholder.name = Path.GetFileName(path);
                placeholder.m_isAsset = true;
                return placeholder;
            }
            return null;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*")) return f;
            return null;
        }

        /// <summary>
        /// Completes at once and frees nothing, unlike Unity, which unloads unreferenced assets
        /// over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => AsyncOperation.Done();
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                WriteObject(w, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            ReadInto(doc.RootElement, objectToOverwrite);
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Cloner.SerializedFields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t)
        {
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            switch (v)
            {
                case null:
                    if (t == typeof(string)) w.WriteStringValue("");
                    else if (t.IsArray || Cloner.IsList(t)) { w.WriteStartArray(); w.WriteEndArray(); }
                    else if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", 0); w.WriteEndObject(); }
                    else w.WriteNullValue();
                    return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case int i: w.WriteNumberValue(i); return;
                case long l: w.WriteNumberValue(l); return;
                case uint u: w.WriteNumberValue(u); return;
                case short sh: w.WriteNumberValue(sh); return;
                case ushort us: w.WriteNumberValue(us); return;
                case byte by: w.WriteNumberValue(by); return;
                case Object o: w.WriteStartObject(); w.WriteNumber("instanceID", o.GetInstanceID()); w.WriteEndObject(); return;
                case System.Collections.IList list:
                    w.WriteStartArray();
                    Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    foreach (var e in list) WriteValue(w, e, et);
                    w.WriteEndArray();
                    return;
                default: WriteObject(w, v); return;
            }
        }

        static void ReadInto(JsonElement e, object obj)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Cloner.SerializedFields(obj.GetType()))
                if (e.TryGetProperty(f.Name, out var p)) f.SetValue(obj, ReadValue(p, f.FieldType, f.GetValue(obj)));
        }

        static object ReadValue(JsonElement e, Type t, object current)
        {
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.ToString();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetInt32() != 0);
            if (t == typeof(float)) return (float)e.GetDouble();
            if (t == typeof(double)) return e.GetDouble();
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
            if (typeof(Object).IsAssignableFrom(t)) return current;
            if (t.IsArray || Cloner.IsList(t))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (var item in e.EnumerateArray()) items.Add(ReadValue(item, et, null));
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (e.ValueKind == JsonValueKind.Null) return current;
            object obj = current ?? Activator.CreateInstance(t, true);
            ReadInto(e, obj);
            return obj;
        }
    }

    /// <summary>Kept in PlayerPrefs.json in Application.persistentDataPath, written at each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, JsonElement>();
                if (File.Exists(FilePath))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                    foreach (var p in doc.RootElement.EnumerateObject()) s_values[p.Name] = p.Value.Clone();
                }
                return s_values;
            }
        }

        static void Set(string key, object value)
        {
            // Written to the file at every set, unlike Unity, which keeps changes in memory until
            // Save or quitting.
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f)
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : defaultValue;
        public static string GetString(string key, string defaultValue = "")
            => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "BubbleShooter");
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Always LinuxPlayer and never the editor here, whatever the host; Unity reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate = 60;

        /// <summary>
        /// Unity closes the player; this stub only logs and raises Engine.QuitRequested.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
        [Obsolete("Use ScreenCapture.CaptureScreenshot.")]
        public static void CaptureScreenshot(string filename) => Debug.Log("CaptureScreenshot " + filename);
    }

    public enum ScreenOrientation { Portrait = 1, AutoRotation = 5 }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable numbers here; Unity's are read-only and follow the real window or
        /// display.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
    }

    public static class SystemInfo
    {
        public static bool supportsAccelerometer => false;
    }

    public static class QualitySettings
    {
        static int s_level;
        /// <summary>
        /// Always these three names; Unity lists the quality levels set up in the project.
        /// </summary>
        public static string[] names => new[] { "Low", "Medium", "High" };
        public static int GetQualityLevel() => s_level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_level = index;
    }

    /// <summary>Reads local files (file:// URLs and paths) at once; no network.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public readonly string url;

        public WWW(string url)
        {
            this.url = url;
            string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            // Only a local file's existence is checked, and the request is done at once; Unity's
            // WWW downloads over the network in the background.
            if (!File.Exists(path)) error = "Cannot open " + url;
        }

        public override bool keepWaiting => false;
        public bool isDone => true;
        public string error { get; }
        /// <summary>
        /// A blank 64 by 64 texture named after the file; the file's pixels are never read, unlike
        /// Unity, which decodes the downloaded image.
        /// </summary>
        public Texture2D texture => new Texture2D(64, 64) { name = Path.GetFileNameWithoutExtension(url) };
        public void Dispose() { }
    }
}
