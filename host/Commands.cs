// The typed commands: they feed the engine's input and report what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SolneDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>Runs the typed commands; false at `quit`.</summary>
    public class Commands
    {
        readonly TextWriter m_out;
        /// <summary>
        /// Set by Press and cleared by Release; while it is set, Pointer takes the press position
        /// from the previous pointer event instead of the current one.
        /// </summary>
        GameObject m_dragged;
        /// <summary>
        /// False after Press and turned true by the first Drag; Release uses it to choose between
        /// ending a drag and sending a click.
        /// </summary>
        bool m_dragging;
        /// <summary>
        /// The position of the last pointer event built. Pointer computes each event's delta from
        /// it, e.g. last (100, 200) and now (130, 200) gives a delta of (30, 0).
        /// </summary>
        Vector2 m_lastPointer;
        /// <summary>
        /// Kept in the order the popups were first seen open, because only the last entry counts as
        /// the front popup in Target.
        /// </summary>
        readonly List<UIPopup> m_openPopups = new List<UIPopup>();

        public Commands(TextWriter output)
        {
            m_out = output;
            // Registered once, so the list follows popups as they open and close between commands,
            // and not only when Target asks.
            Engine.AddUpdater(TrackPopups);
        }

        /// <summary>Each frame: the game's popups that are open, in the order they opened (the last is in front).</summary>
        void TrackPopups()
        {
            // Destroyed or hidden popups go first, so a popup that is closed and opened again is
            // re-added at the end and becomes the front one.
            m_openPopups.RemoveAll(p => p == null || !p.gameObject.activeInHierarchy);
            // Before the UIManager singleton exists, only the cleanup above runs.
            if (!UIManager.HasInstance) return;
            foreach (var popup in UIManager.Instance.m_popupList)
                if (popup != null && popup.gameObject.activeInHierarchy && !m_openPopups.Contains(popup)) m_openPopups.Add(popup);
        }

        public bool Run(string line)
        {
            // Splitting on spaces with empty entries dropped means "  tap   Turret " gives ["tap",
            // "Turret"]; an object name containing a space cannot be given.
            string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped and keep the session going.
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            try
            {
                switch (parts[0])
                {
                    case "quit": return false;
                    case "wait": Engine.Run(Number(parts, 1)); break;
                    case "tap": Tap(Target(parts)); break;
                    case "press": Press(Target(parts), Point(parts)); break;
                    case "drag": Drag(Target(parts), Point(parts)); break;
                    case "release": Release(Target(parts), Point(parts)); break;
                    case "key":
                        // Parses without regard to case, so "key escape" gives KeyCode.Escape; a
                        // missing or unknown name becomes a command error.
                        if (parts.Length < 2 || !Enum.TryParse(parts[1], true, out KeyCode key)) throw new CommandException("key: a key name is needed");
                        Input.PressKey(key);
                        // Two engine steps run after the key press before the next command is
                        // read.
                        Engine.Step();
                        Engine.Step();
                        break;
                    case "show": Show(); break;
                    default: m_out.WriteLine("unknown command: " + parts[0]); break;
                }
            }
            catch (CommandException e) { m_out.WriteLine(e.Message); }
            return true;
        }

        class CommandException : Exception { public CommandException(string m) : base(m) { } }

        static float Number(string[] parts, int i)
        {
            // Invariant culture makes "0.5" parse the same on every locale; a missing argument or
            // "abc" gives "<command>: a number is needed".
            if (parts.Length <= i || !float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                throw new CommandException(parts[0] + ": a number is needed");
            return v;
        }

        /// <summary>
        /// The point comes from arguments 2 and 3, e.g. "press Turret 360 200" gives (360, 200).
        /// </summary>
        static Vector2 Point(string[] parts) => new Vector2(Number(parts, 2), Number(parts, 3));

        /// <summary>The named object; refused when the popup in front covers it, as the popup's panel takes the pointer.</summary>
        GameObject Target(string[] parts)
        {
            if (parts.Length < 2) throw new CommandException(parts[0] + ": a name is needed");
            var go = Find(parts[1]);
            if (go == null) throw new CommandException(parts[0] + ": no active object " + parts[1]);
            // Refreshed here so a popup opened since the last frame already blocks the target.
            TrackPopups();
            if (m_openPopups.Count == 0) return go;
            var front = m_openPopups[m_openPopups.Count - 1].transform;
            // Walks up the ancestors, so any descendant of the front popup is accepted and
            // everything else is refused.
            for (var t = go.transform; t != null; t = t.parent) if (t == front) return go;
            throw new CommandException(parts[0] + ": " + go.name + " is behind " + front.name);
        }

        /// <summary>The active object with that name, or that Parent/Child path; the last made wins a tie.</summary>
        public static GameObject Find(string path)
        {
            // "Shooter/Turret" matches a Turret whose parent is Shooter, at any depth; the path
            // need not start at a root.
            string[] names = path.Split('/');
            GameObject found = null;
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != names[names.Length - 1]) continue;
                var t = go.transform.parent;
                int i = names.Length - 2;
                // Compares the remaining names with the ancestors, nearest first; i < 0 means
                // every name matched.
                while (i >= 0 && t != null && t.name == names[i]) { t = t.parent; i--; }
                // A later match overwrites an earlier one, so the last match in LiveObjects order
                // is returned; null when none match.
                if (i < 0) found = go;
            }
            return found;
        }

        PointerEventData Pointer(Vector2 position)
        {
            var e = new PointerEventData(EventSystem.current)
            {
                position = position,
                pressPosition = m_dragged != null ? m_lastPointer : position,
                delta = position - m_lastPointer,
                button = PointerEventData.InputButton.Left,
                clickCount = 1,
                dragging = m_dragging,
            };
            // Every call moves the reference point, so the next event's delta is measured from
            // this one.
            m_lastPointer = position;
            return e;
        }

        /// <summary>What a click on the object's place hits: the object if it takes clicks, else its first active child that does.</summary>
        static GameObject Clicked(GameObject go)
        {
            // An object counts as clickable if it has a Button or handles any of pointer click,
            // down or up.
            if (go.GetComponent<Button>() != null || ExecuteEvents.CanHandleEvent<IPointerClickHandler>(go)
                || ExecuteEvents.CanHandleEvent<IPointerDownHandler>(go) || ExecuteEvents.CanHandleEvent<IPointerUpHandler>(go)) return go;
            // Depth first and in child order, skipping inactive children; the first clickable
            // descendant wins.
            foreach (Transform child in go.transform)
            {
                var hit = child.gameObject.activeInHierarchy ? Clicked(child.gameObject) : null;
                if (hit != null) return hit;
            }
            return null;
        }

        void Tap(GameObject go)
        {
            // When nothing below takes clicks, the events go to the named object itself.
            go = Clicked(go) ?? go;
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                // A Button is clicked by invoking onClick directly, with no pointer events; a
                // disabled or non-interactable one only prints a note.
                if (button.enabled && button.IsInteractable()) button.onClick.Invoke();
                else m_out.WriteLine("tap: " + go.name + " is not interactable");
            }
            else
            {
                Vector2 p = ScreenPosition(go);
                Input.SetPointer(p, true);
                // Setting the last pointer to the tap point gives the down, up and click events a
                // zero delta.
                m_lastPointer = p;
                ExecuteEvents.Execute(go, Pointer(p), ExecuteEvents.pointerDownHandler);
                // One frame passes between down and up, so code that polls the pressed pointer
                // sees it held for a frame.
                Engine.Step();
                Input.SetPointer(p, false);
                ExecuteEvents.Execute(go, Pointer(p), ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(go, Pointer(p), ExecuteEvents.pointerClickHandler);
            }
            // A frame runs after every tap so its result is on screen before the next command.
            Engine.Step();
        }

        void Press(GameObject go, Vector2 p)
        {
            m_dragged = go;
            m_dragging = false;
            m_lastPointer = p;
            Input.SetPointer(p, true);
            ExecuteEvents.Execute(go, Pointer(p), ExecuteEvents.pointerDownHandler);
            // Sent after pointer down, as the event system does on a press, so drag handlers can
            // prepare.
            ExecuteEvents.Execute(go, Pointer(p), ExecuteEvents.initializePotentialDrag);
            Engine.Step();
        }

        void Drag(GameObject go, Vector2 p)
        {
            Input.SetPointer(p, null);
            // the drag begins where the pointer went down, then every move drags
            if (!m_dragging)
            {
                m_dragging = true;
                // The begin-drag event is built at the press point before the first move, so the
                // drag handler then gets the move as its delta.
                ExecuteEvents.Execute(go, Pointer(m_lastPointer), ExecuteEvents.beginDragHandler);
            }
            ExecuteEvents.Execute(go, Pointer(p), ExecuteEvents.dragHandler);
            Engine.Step();
        }

        void Release(GameObject go, Vector2 p)
        {
            Input.SetPointer(p, false);
            bool dragged = m_dragging;
            // A release after any Drag ends the drag and sends no click; a release with no drag in
            // between counts as a click.
            if (dragged) ExecuteEvents.Execute(go, Pointer(p), ExecuteEvents.endDragHandler);
            ExecuteEvents.Execute(go, Pointer(p), ExecuteEvents.pointerUpHandler);
            if (!dragged) ExecuteEvents.Execute(go, Pointer(p), ExecuteEvents.pointerClickHandler);
            // The press state is cleared on release, so the next Press starts fresh.
            m_dragged = null;
            m_dragging = false;
            Engine.Step();
        }

        /// <summary>Where an object is on the 720 x 1280 screen.</summary>
        public static Vector2 ScreenPosition(GameObject go)
        {
            Vector3 world = go.transform.position;
            var canvas = go.GetComponentInParent<Canvas>();
            Camera cam = canvas != null ? canvas.rootCanvas.worldCamera : null;
            // An overlay canvas has no camera, and its objects' world positions are already screen
            // pixels.
            if (canvas != null && cam == null) return world;
            cam = cam ?? Camera.main;
            // Objects outside canvases go through the main camera; with no camera at all, the raw
            // world position is returned.
            return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
        }

        /// <summary>The scene, then each active object that shows something: path, sprite or text, screen position.</summary>
        void Show()
        {
            m_out.WriteLine("scene " + SceneManager.GetActiveScene().name);
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                string what = Shown(go);
                if (what == null) continue;
                // Only legacy Animation components are checked for a playing clip.
                if (go.GetComponent<Animation>() is Animation anim && anim.isPlaying) what += " (playing)";
                Vector2 p = ScreenPosition(go);
                // Invariant culture with F0 prints positions rounded to whole pixels, e.g. (359.6,
                // 200.2) as (360, 200).
                m_out.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0}: {1} @ ({2:F0}, {3:F0})", PathOf(go), what, p.x, p.y));
            }
        }

        static string Shown(GameObject go)
        {
            // Any enabled CanvasGroup at alpha 0 on the object or an ancestor hides it from the
            // listing.
            foreach (var g in go.GetComponentsInParent<CanvasGroup>()) if (g.enabled && g.alpha <= 0f) return null;
            var tmp = go.GetComponent<TMP_Text>();
            // The first match wins: TextMeshPro text, then legacy Text, Image sprite,
            // SpriteRenderer, a bare Button and finally a Spine skeleton.
            if (tmp != null && tmp.enabled) return "\"" + tmp.text + "\"";
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled) return "\"" + text.text + "\"";
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.overrideSprite != null) return "[" + image.overrideSprite.name + "]";
            var sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled && sprite.sprite != null) return "[" + sprite.sprite.name + "]";
            if (go.GetComponent<Button>() is Button b && b.enabled) return "(button)";
            if (go.GetComponent<Spine.Unity.SkeletonAnimation>() is Spine.Unity.SkeletonAnimation spine && spine.enabled) return Playing(spine.state);
            return null;
        }

        /// <summary>A skeleton (not drawn): the animations its tracks play, as {track0+track1}.</summary>
        static string Playing(Spine.AnimationState state)
        {
            var names = new List<string>();
            // Only tracks 0 to 3 are read and empty tracks are skipped, so idle on track 0 and
            // shoot on track 1 gives {idle+shoot}; no tracks gives {}.
            for (int i = 0; i < 4; i++) if (state.GetCurrent(i) is Spine.TrackEntry entry) names.Add(entry.Animation.Name);
            return "{" + string.Join("+", names) + "}";
        }

        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            // Inserting at the front builds the path from the root down, e.g.
            // GamePlayScene/Shooter/Turret.
            for (var t = go.transform; t != null; t = t.parent) names.Insert(0, t.name);
            return string.Join("/", names);
        }
    }
}
