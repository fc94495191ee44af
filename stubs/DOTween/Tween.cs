// Stand-in for DOTween (DG.Tweening): own code, written from the game's calls. Tweens, tweeners and
// sequences, advanced once a frame by the engine's loop (after LateUpdate).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo, Incremental }
    /// <summary>
    /// DOTween's UpdateType also has Late, Fixed and Manual; here every tween is stepped by the one
    /// updater, using Time.deltaTime, or Time.unscaledDeltaTime when independent.
    /// </summary>
    public enum UpdateType { Normal }
    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }
    public enum PathType { Linear, CatmullRom }
    /// <summary>
    /// PathMode has only Full3D here, and its value is never read; DOTween's also has Ignore,
    /// TopDown2D and Sideways2D.
    /// </summary>
    public enum PathMode { Full3D }

    public abstract class Tween
    {
        const float Epsilon = 1e-4f;            // frame times summed in floats: 30 frames of 1/60 s make 0.5 s
        internal object m_target;
        internal Sequence m_parent;             // set when nested: the sequence drives it
        internal float m_duration;              // one loop, delay excluded (a speed when speed-based, until it starts)
        internal float m_delay;
        internal int m_loops = 1;               // -1: infinite
        internal LoopType m_loopType;
        internal Ease m_ease = Ease.OutQuad;
        internal bool m_relative, m_speedBased, m_independentUpdate;
        internal TweenCallback m_onStart, m_onComplete;
        internal bool m_killed, m_playing = true, m_started, m_complete;
        internal float m_delayElapsed, m_position;  // position: time played after the delay, over all loops

        internal float FullDuration => m_loops < 0 ? (m_duration > 0f ? float.PositiveInfinity : 0f) : m_duration * m_loops;
        internal bool TargetDestroyed => m_target is UnityEngine.Object o && o == null;

        /// <summary>Captures the start values on the first play; false when the target is gone.</summary>
        internal abstract bool Startup();
        /// <summary>Applies the eased progress of loop number <paramref name="loop"/>; false when the target is gone.</summary>
        internal abstract bool Apply(float eased, int loop);
        internal virtual bool Targets(object target) => ReferenceEquals(m_target, target);

        /// <summary>One frame of a top-level tween.</summary>
        internal void Advance(float dt)
        {
            if (m_killed || !m_playing || m_complete) return;
            if (TargetDestroyed) { Die(); return; }
            if (m_delayElapsed < m_delay)
            {
                m_delayElapsed += dt;
                if (m_delayElapsed < m_delay - Epsilon) return;
                dt = m_delayElapsed - m_delay;
                m_delayElapsed = m_delay;
            }
            // A completed tween is always killed here; DOTween kills it only while autoKill is on,
            // which is the default.
            if (!Goto(m_position + dt, true) || m_complete) Die();
        }

        /// <summary>Moves to a time position (after the delay) and applies it; false when the tween must die.</summary>
        internal bool Goto(float position, bool callbacks)
        {
            if (!m_started)
            {
                m_started = true;
                if (!Startup()) return false;
                if (callbacks) Invoke(m_onStart);
                if (m_killed) return false;
            }
            float full = FullDuration;
            m_position = position >= full - Epsilon ? full : Math.Max(0f, position);
            bool end = m_position >= full;
            int loop = 0;
            float t = 1f;
            if (end) loop = Math.Max(m_loops, 1) - 1;
            else if (m_duration > 0f)
            {
                loop = (int)(m_position / m_duration);
                t = (m_position - loop * m_duration) / m_duration;
            }
            bool backwards = m_loopType == LoopType.Yoyo && loop % 2 == 1;
            try
            {
                if (!Apply(EaseCurves.Evaluate(m_ease, backwards ? 1f - t : t), loop)) return false;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return false;
            }
            bool wasComplete = m_complete;
            m_complete = end;
            if (end && !wasComplete && callbacks) Invoke(m_onComplete);
            return true;
        }

        internal void Finish(bool callbacks)
        {
            if (m_killed || m_parent != null) return;
            m_delayElapsed = m_delay;
            // With infinite loops this stub completes at the end of the loop now playing, whereas
            // DOTween's Complete has no effect on a tween with infinite loops.
            if (m_loops < 0) m_loops = (m_duration > 0f ? (int)(m_position / m_duration) : 0) + 1;
            Goto(FullDuration, callbacks);
            Die();  // tweens are auto-killed once complete
        }

        internal void ToStart(bool includeDelay)
        {
            if (m_killed || m_parent != null) return;
            if (m_started && !Goto(0f, false)) { Die(); return; }
            m_position = 0f;
            m_complete = false;
            m_playing = false;
            m_delayElapsed = includeDelay ? 0f : m_delay;
        }

        internal virtual void Die() { m_killed = true; }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A tweener of one value of type T, read and written through a getter and a setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> m_getter;
        readonly Action<T> m_setter;
        readonly T m_endValue;
        readonly Func<T, T, float, T> m_lerp;   // (start, end, progress); progress past 1 for incremental loops
        readonly Func<T, T, T> m_add;
        readonly Func<T, T, float> m_distance;
        T m_start, m_end;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, float> distance)
        {
            m_target = target;
            m_getter = getter;
            m_setter = setter;
            m_endValue = endValue;
            m_duration = Math.Max(0f, duration);
            m_lerp = lerp;
            m_add = add;
            m_distance = distance;
        }

        internal override bool Startup()
        {
            if (TargetDestroyed) return false;
            m_start = m_getter();
            m_end = m_relative ? m_add(m_start, m_endValue) : m_endValue;
            if (m_speedBased) m_duration = m_duration > 0f ? m_distance(m_start, m_end) / m_duration : 0f;
            return true;
        }

        internal override bool Apply(float eased, int loop)
        {
            if (TargetDestroyed) return false;
            m_setter(m_lerp(m_start, m_end, m_loopType == LoopType.Incremental ? eased + loop : eased));
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float start, length; public Tween tween; }

        readonly List<Item> m_items = new List<Item>();   // ordered by start time
        internal float m_lastStart;
        float m_time;
        int m_loop;

        internal Sequence() { m_ease = Ease.Linear; }

        internal void Add(float at, Tween tween)
        {
            if (tween == null || tween.m_parent != null || tween.m_killed || tween == this) return;
            tween.m_parent = this;
            tween.m_playing = true;
            if (tween.m_loops < 0) tween.m_loops = 1;
            var item = new Item { start = at + tween.m_delay, length = tween.FullDuration, tween = tween };
            int i = m_items.Count;
            while (i > 0 && m_items[i - 1].start > item.start) i--;
            m_items.Insert(i, item);
            m_lastStart = at;
            m_duration = Math.Max(m_duration, item.start + item.length);
        }

        internal void AddInterval(float interval)
        {
            m_lastStart = m_duration;
            m_duration += Math.Max(0f, interval);
        }

        internal override bool Startup() => true;

        internal override bool Apply(float eased, int loop)
        {
            float time = eased * m_duration;
            if (loop != m_loop)
            {
                // finish the loop that was playing, then jump to where the new one begins
                bool wasBackwards = m_loopType == LoopType.Yoyo && m_loop % 2 == 1;
                bool backwards = m_loopType == LoopType.Yoyo && loop % 2 == 1;
                float loopEnd = wasBackwards ? 0f : m_duration, loopStart = backwards ? m_duration : 0f;
                if (!Move(m_time, loopEnd) || !Move(loopEnd, loopStart)) return false;
                m_time = loopStart;
                m_loop = loop;
            }
            bool ok = Move(m_time, time);
            m_time = time;
            return ok;
        }

        /// <summary>Brings the nested tweens from sequence time <paramref name="from"/> to <paramref name="to"/>.</summary>
        bool Move(float from, float to)
        {
            if (to >= from)
            {
                for (int i = 0; i < m_items.Count; i++)
                {
                    var it = m_items[i];
                    if (to >= it.start && from <= it.start + it.length && !it.tween.Goto(to - it.start, true)) return false;
                }
            }
            else
            {
                for (int i = m_items.Count - 1; i >= 0; i--)
                {
                    var it = m_items[i];
                    if (from >= it.start && to <= it.start + it.length && it.tween.m_started && !it.tween.Goto(to - it.start, true)) return false;
                }
            }
            return true;
        }

        internal override bool Targets(object target)
        {
            foreach (var it in m_items) if (it.tween.Targets(target)) return true;
            return false;
        }

        internal override void Die()
        {
            base.Die();
            foreach (var it in m_items) it.tween.Die();
        }
    }

    /// <summary>Holds the playing top-level tweens; the engine runs <see cref="Update"/> once a frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.AddUpdater(Update);
        }

        internal static void Init() { }

        internal static T Add<T>(T tween) where T : Tween
        {
            s_tweens.Add(tween);
            return tween;
        }

        internal static void Update()
        {
            float dt = Time.deltaTime, unscaled = Time.unscaledDeltaTime;
            foreach (var t in s_tweens.ToArray())   // tweens made during this update start at the next one
                if (t.m_parent == null) t.Advance(t.m_independentUpdate ? unscaled : dt);
            s_tweens.RemoveAll(t => t.m_killed || t.m_parent != null);
        }

        internal static int Kill(object target, bool complete)
        {
            if (ReferenceEquals(target, null)) return 0;
            int count = 0;
            foreach (var t in s_tweens.ToArray())
            {
                if (t.m_killed || t.m_parent != null || !t.Targets(target)) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }
    }
}
