// Stand-in for DOTween's shortcuts (DG.Tweening): own code, written from the game's calls. DO... methods
// make a tween whose target is the component they are called on; DOTween and DOVirtual make the others.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>
        /// Here Init takes no settings and returns nothing; it only makes sure TweenManager's
        /// static constructor has run. DOTween's Init takes recycling, safe-mode and logging
        /// options and returns a settings object.
        /// </summary>
        public static void Init() => TweenManager.Init();
        public static Sequence Sequence() => TweenManager.Add(new Sequence());
    }

    public static class DOVirtual
    {
        /// <summary>Tweens a plain float from <paramref name="from"/> to <paramref name="to"/>, handing each value to the callback.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return Tweens.Float(null, () => value, v => { value = v; onVirtualUpdate?.Invoke(v); }, to, duration, false);
        }
    }

    public static class ShortcutExtensions
    {
        // Transform
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Tweens.Vec3(t, () => t.position, v => t.position = v, endValue, duration, snapping);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Tweens.Vec3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Tweens.Float(t, () => t.localPosition.x, x => { var p = t.localPosition; p.x = x; t.localPosition = p; }, endValue, duration, snapping);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Tweens.Float(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration, snapping);
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Tweens.Vec3(t, () => t.localScale, v => t.localScale = v, endValue, duration, false);
        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        /// <summary>Fast: each angle the short way round; FastBeyond360: straight to the given angles, whole turns included.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Tweens.Rotation(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, mode);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Tweens.Rotation(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, mode);
        /// <summary>Moves through the waypoints, starting from the current position, at an even speed along the path.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D) =>
            Tweens.Path(t, () => t.position, v => t.position = v, path, duration, pathType);
        /// <summary>
        /// Both path methods ignore pathMode, and neither takes DOTween's resolution or gizmo color
        /// arguments; in DOTween the mode only affects look-at orientation.
        /// </summary>
        public static Tweener DOLocalPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D) =>
            Tweens.Path(t, () => t.localPosition, v => t.localPosition = v, path, duration, pathType);
        /// <summary>Shakes the scale by up to <paramref name="punch"/> and comes back to the start scale.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Tweens.Punch(t, () => t.localScale, v => t.localScale = v, punch, duration, vibrato, elasticity, false);
        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Tweens.Punch(t, () => t.localEulerAngles, v => t.localEulerAngles = v, punch, duration, vibrato, elasticity, false);

        // RectTransform
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            Tweens.Vec3(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, snapping);
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            Tweens.Float(t, () => t.anchoredPosition.x, x => t.anchoredPosition = new Vector2(x, t.anchoredPosition.y), endValue, duration, snapping);
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) =>
            Tweens.Float(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), endValue, duration, snapping);
        public static Tweener DOAnchorPos3D(this RectTransform t, Vector3 endValue, float duration, bool snapping = false) =>
            Tweens.Vec3(t, () => t.anchoredPosition3D, v => t.anchoredPosition3D = v, endValue, duration, snapping);
        public static Tweener DOPunchAnchorPos(this RectTransform t, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false) =>
            Tweens.Punch(t, () => t.anchoredPosition, v => t.anchoredPosition = v, punch, duration, vibrato, elasticity, snapping);

        // Fades
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Tweens.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration, false);
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Tweens.Float(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, false);

        /// <summary>Kills the tweens whose target is this component (and the sequences holding one); complete: jump to their end first.</summary>
        public static int DOKill(this Component target, bool complete = false) => TweenManager.Kill(target, complete);
    }

    /// <summary>Makes and registers tweeners of each kind of value.</summary>
    internal static class Tweens
    {
        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration, bool snapping) =>
            TweenManager.Add(new TweenerCore<float>(target, get, snapping ? (v => set((float)Math.Round(v))) : set, end, duration,
                (s, e, p) => s + (e - s) * p, (a, b) => a + b, (a, b) => Math.Abs(b - a)));

        internal static Tweener Vec3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping) =>
            TweenManager.Add(new TweenerCore<Vector3>(target, get, snapping ? (v => set(Round(v))) : set, end, duration,
                Vector3.LerpUnclamped, (a, b) => a + b, Vector3.Distance));

        internal static Tweener Rotation(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, RotateMode mode) =>
            TweenManager.Add(new TweenerCore<Vector3>(target, get, set, end, duration,
                (s, e, p) => s + (mode == RotateMode.Fast ? ShortWay(e - s) : e - s) * p, (a, b) => a + b,
                (a, b) => (mode == RotateMode.Fast ? ShortWay(b - a) : b - a).magnitude));

        internal static Tweener Punch(object target, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity, bool snapping)
        {
            var tween = new TweenerCore<Vector3>(target, get, snapping ? (v => set(Round(v))) : set, punch, duration,
                (s, e, p) => s + e * PunchOffset(p, vibrato, elasticity), (a, b) => a, (a, b) => b.magnitude);
            tween.m_ease = Ease.Linear;
            return TweenManager.Add(tween);
        }

        internal static Tweener Path(object target, Func<Vector3> get, Action<Vector3> set, Vector3[] waypoints, float duration, PathType type)
        {
            var path = new PathCurve(waypoints, type);
            Vector3 last = waypoints != null && waypoints.Length > 0 ? waypoints[waypoints.Length - 1] : Vector3.zero;
            return TweenManager.Add(new TweenerCore<Vector3>(target, get, set, last, duration,
                (s, e, p) => path.Evaluate(s, p), (a, b) => b, (a, b) => path.Length(a)));
        }

        static Vector3 Round(Vector3 v) => new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        static float ShortWay(float a) { a %= 360f; return a > 180f ? a - 360f : a < -180f ? a + 360f : a; }
        static Vector3 ShortWay(Vector3 d) => new Vector3(ShortWay(d.x), ShortWay(d.y), ShortWay(d.z));

        /// <summary>Fraction of the punch at progress p: swings that shrink to nothing at the end; the backward swings scaled by elasticity.</summary>
        static float PunchOffset(float p, int vibrato, float elasticity)
        {
            if (p <= 0f || p >= 1f) return 0f;
            float swing = (float)Math.Sin(p * Math.Max(1, vibrato) * Math.PI);
            if (swing < 0f) swing *= Mathf.Clamp01(elasticity);
            return swing * (1f - p);
        }
    }

    /// <summary>A path from a start point through waypoints, straight or Catmull-Rom, walked at an even speed.</summary>
    internal sealed class PathCurve
    {
        const int Resolution = 10;  // samples a Catmull-Rom segment
        readonly Vector3[] m_waypoints;
        readonly PathType m_type;
        Vector3 m_start;
        List<Vector3> m_samples;
        List<float> m_lengths;      // distance along the path at each sample

        internal PathCurve(Vector3[] waypoints, PathType type) { m_waypoints = waypoints ?? new Vector3[0]; m_type = type; }

        internal float Length(Vector3 start) { Build(start); return m_lengths[m_lengths.Count - 1]; }

        internal Vector3 Evaluate(Vector3 start, float p)
        {
            Build(start);
            float total = m_lengths[m_lengths.Count - 1];
            if (total <= 0f) return m_samples[m_samples.Count - 1];
            float d = Mathf.Clamp01(p) * total;
            int i = 1;
            while (i < m_lengths.Count - 1 && m_lengths[i] < d) i++;
            float seg = m_lengths[i] - m_lengths[i - 1];
            return seg > 0f ? Vector3.Lerp(m_samples[i - 1], m_samples[i], (d - m_lengths[i - 1]) / seg) : m_samples[i];
        }

        void Build(Vector3 start)
        {
            if (m_samples != null && m_start == start) return;
            m_start = start;
            var points = new List<Vector3> { start };
            foreach (var w in m_waypoints) if (w != points[points.Count - 1]) points.Add(w);
            m_samples = new List<Vector3> { start };
            for (int i = 0; i + 1 < points.Count; i++)
            {
                if (m_type == PathType.Linear) { m_samples.Add(points[i + 1]); continue; }
                Vector3 p0 = i > 0 ? points[i - 1] : 2f * points[i] - points[i + 1];
                Vector3 p3 = i + 2 < points.Count ? points[i + 2] : 2f * points[i + 1] - points[i];
                for (int k = 1; k <= Resolution; k++) m_samples.Add(CatmullRom(p0, points[i], points[i + 1], p3, k / (float)Resolution));
            }
            m_lengths = new List<float> { 0f };
            for (int i = 1; i < m_samples.Count; i++) m_lengths.Add(m_lengths[i - 1] + Vector3.Distance(m_samples[i - 1], m_samples[i]));
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }
    }
}
