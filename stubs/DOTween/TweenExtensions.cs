// Stand-in for DOTween's settings and control calls on tweens (DG.Tweening): own code, written from the
// game's calls. Settings are read when the tween starts, so they chain right after it is made.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_delay = System.Math.Max(0f, delay); return t; }
        /// <summary>loops: -1 = infinite.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.m_loops = loops < 0 ? -1 : System.Math.Max(1, loops);
            t.m_loopType = loopType;
            return t;
        }
        /// <summary>isIndependentUpdate: advance by Time.unscaledDeltaTime, ignoring Time.timeScale.</summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            // updateType is ignored in this stub. DOTween uses it to choose the update loop:
            // normal, late, fixed or manual.
            t.m_independentUpdate = isIndependentUpdate;
            return t;
        }
        /// <summary>The end value is added to the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.m_relative = isRelative; return t; }
        /// <summary>The object that DOKill on it finds the tween by.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.m_target = target; return t; }
        /// <summary>The duration given is a speed in units a second.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.m_speedBased = isSpeedBased; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.m_onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.m_duration, t); return s; }
        /// <summary>Starts with the tween appended or joined last.</summary>
        public static Sequence Join(this Sequence s, Tween t) { s.Add(s.m_lastStart, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.AddInterval(interval); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>complete: jump to the end first, with the OnComplete callback.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.m_killed || t.m_parent != null) return;
            if (complete) t.Finish(true);
            t.Die();
        }
        /// <summary>Jumps to the end (the end of the current loop when loops are infinite); the tween is then killed.</summary>
        public static void Complete(this Tween t, bool withCallbacks = false) => t.Finish(withCallbacks);
        /// <summary>Back to the start values, paused.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true) => t.ToStart(includeDelay);
        public static T Play<T>(this T t) where T : Tween { if (!t.m_killed && t.m_parent == null) t.m_playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { if (!t.m_killed && t.m_parent == null) t.m_playing = false; return t; }
        public static bool IsPlaying(this Tween t) => !t.m_killed && t.m_playing && !t.m_complete;
    }
}
