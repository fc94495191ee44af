// Stand-in for Unity's built-in components (UnityEngine): cameras, canvases, renderers and
// animation hold their state; nothing is drawn. Own code, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int eventMask = -1;

        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera[] allCameras => Array.ConvertAll(FindObjectsOfType(typeof(Camera)), o => (Camera)o);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            // Assumes an orthographic camera that is not rotated: a viewport x of 0 or 1 lies
            // orthographicSize times aspect left or right of the camera, and z is simply added.
            // Unity also applies the camera's rotation and its perspective projection.
            return new Vector3(p.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * orthographicSize, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2f * orthographicSize) + 0.5f, w.z - p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceCamera;
        public Camera worldCamera;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c) root = c;
                return root;
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class Shader : Object
    {
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    /// <summary>Nothing is drawn, so no shader property is kept.</summary>
    public class Material : Object
    {
        public Material() { }
        public Material(Material source) { }
        public void SetFloat(int nameID, float value) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material sharedMaterial;
        /// <summary>
        /// Unity copies the shared material into an instance owned by this renderer on first read.
        /// This returns the shared material itself, and when none is set it makes an empty one and
        /// stores it as the shared material.
        /// </summary>
        public Material material { get => sharedMaterial ??= new Material(); set => sharedMaterial = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = sprite.bounds;
                Vector3 s = transform.lossyScale;
                // Scales the sprite's size by the absolute lossy scale but ignores rotation, so a
                // sprite turned 45 degrees keeps its unrotated width. Unity's renderer bounds
                // enclose the rotated sprite in world space.
                return new Bounds(transform.TransformPoint(b.center), new Vector3(b.size.x * Mathf.Abs(s.x), b.size.y * Mathf.Abs(s.y), 0f));
            }
        }
    }

    public enum WrapMode { Default = 0, Loop = 2 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
        public AnimationEvent[] events = new AnimationEvent[0];
        public void AddEvent(AnimationEvent e) { var list = new List<AnimationEvent>(events) { e }; list.Sort((a, b) => a.time.CompareTo(b.time)); events = list.ToArray(); }
        /// <summary>
        /// Does nothing, unlike Unity, which poses the object as the clip stands at that time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    /// <summary>A call made by name (SendMessage) to the animated object when its clip passes the time.</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationState
    {
        public float length = 1f;
        public float time;
        public float speed = 1f;
        public bool enabled;
        public AnimationClip clip;
        public float normalizedTime { get => length > 0f ? time / length : 1f; set => time = value * length; }
    }

    /// <summary>Legacy animation: plays a clip over its placeholder length, reports playing and finished.</summary>
    public class Animation : MonoBehaviour, System.Collections.IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name] => State(name);
        AnimationState State(string name)
        {
            name ??= clip != null ? clip.name : "";
            if (!m_states.TryGetValue(name, out var s))
                m_states[name] = s = new AnimationState { clip = clip, length = clip != null ? clip.length : 1f };
            return s;
        }

        public bool isPlaying { get { foreach (var s in m_states.Values) if (s.enabled) return true; return false; } }
        /// <summary>
        /// Always answers true, even when there is no clip: the state is then named by the empty
        /// name and lasts one second. Unity answers false when there is no default animation to
        /// play.
        /// </summary>
        public bool Play()
        {
            foreach (var o in m_states.Values) o.enabled = false;
            var s = State(null);
            s.time = 0f;
            s.enabled = true;
            return true;
        }
        public void Stop() { foreach (var s in m_states.Values) { s.enabled = false; s.time = 0f; } }
        public void Sample() { }
        public void AddClip(AnimationClip c, string name) => m_states[name] = new AnimationState { clip = c, length = c != null ? c.length : 1f };
        public AnimationClip GetClip(string name) => m_states.TryGetValue(name, out var s) ? s.clip : null;
        public System.Collections.IEnumerator GetEnumerator() => m_states.Values.GetEnumerator();

        void OnEnable()
        {
            if (playAutomatically && clip != null) Play();
        }

        void Update()
        {
            foreach (var s in new List<AnimationState>(m_states.Values))
            {
                if (!s.enabled) continue;
                float from = s.time;
                s.time += Time.deltaTime * s.speed;
                if (s.clip != null)
                    foreach (var e in s.clip.events)
                        if (e.time > from && e.time <= s.time && s.enabled) gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
                if (s.time < s.length) continue;
                if (wrapMode == WrapMode.Loop || (s.clip != null && s.clip.wrapMode == WrapMode.Loop)) s.time -= s.length;
                else { s.enabled = false; s.time = 0f; }
            }
        }
    }

    public struct LayerMask
    {
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name) => Array.IndexOf(s_names, name);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>Fed by the host's commands: a key press is down for one frame and up the next.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        static readonly List<KeyCode> s_queuedPress = new List<KeyCode>(), s_queuedRelease = new List<KeyCode>();
        static bool s_mouseHeld, s_mouseDown, s_mouseUp, s_queuedMouseDown, s_queuedMouseUp;

        /// <summary>
        /// The mouse counts as one touch while held and on the frame it is released. Unity does not
        /// count the mouse as a touch.
        /// </summary>
        public static int touchCount => s_mouseHeld || s_mouseUp ? 1 : 0;

        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && s_mouseHeld;

        /// <summary>The key goes down at the next frame and up at the frame after.</summary>
        public static void PressKey(KeyCode key) => s_queuedPress.Add(key);
        /// <summary>Pointer down (true), up (false) or moved (null); the game reads no pointer position.</summary>
        public static void SetPointer(Vector2 position, bool? down)
        {
            if (down == true) s_queuedMouseDown = true;
            if (down == false) s_queuedMouseUp = true;
        }

        internal static void BeginFrame()
        {
            s_up.Clear();
            s_up.UnionWith(s_queuedRelease);
            s_queuedRelease.Clear();
            s_queuedRelease.AddRange(s_queuedPress);
            s_queuedPress.Clear();
            s_mouseDown = s_queuedMouseDown;
            s_mouseUp = s_queuedMouseUp && !s_queuedMouseDown;
            if (s_queuedMouseDown) s_mouseHeld = true;
            if (s_mouseUp) s_mouseHeld = false;
            s_queuedMouseDown = false;
            if (!s_mouseUp) s_queuedMouseUp = s_queuedMouseUp && s_mouseDown;
            else s_queuedMouseUp = false;
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
