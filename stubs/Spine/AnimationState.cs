// Stand-in for the Spine runtime's animation state (Spine, the pre-3.5 API the game calls): own code, written
// from the game's calls. No skeleton data is loaded, so every animation lasts a placeholder second. A track holds
// one entry; a non-looping entry completes at its end and then leaves its track; a looping one completes at each
// loop.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public const float PlaceholderDuration = 1f;
        public readonly string name;

        public Animation(string name) { this.name = name; }
        public string Name => name;
    }

    public class TrackEntry
    {
        public readonly Animation animation;

        public event AnimationState.StartEndDelegate Start, End;
        public event AnimationState.CompleteDelegate Complete;

        internal TrackEntry(Animation animation, int trackIndex, bool loop)
        {
            this.animation = animation;
            TrackIndex = trackIndex;
            Loop = loop;
        }

        public Animation Animation => animation;
        public int TrackIndex { get; }
        public bool Loop { get; set; }
        public float Time { get; set; }

        internal void RaiseStart(AnimationState state) => Start?.Invoke(state, TrackIndex);
        internal void RaiseEnd(AnimationState state) => End?.Invoke(state, TrackIndex);
        internal void RaiseComplete(AnimationState state, int loopCount) => Complete?.Invoke(state, TrackIndex, loopCount);
        public override string ToString() => animation.name;
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        readonly List<TrackEntry> m_tracks = new List<TrackEntry>();

        public event StartEndDelegate Start, End;
        public event CompleteDelegate Complete;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < m_tracks.Count ? m_tracks[trackIndex] : null;

        /// <summary>Plays at once on the track: what played there ends.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(new Animation(animationName), trackIndex, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            m_tracks[trackIndex] = null;
            RaiseEnd(current);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < m_tracks.Count; i++) ClearTrack(i);
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (m_tracks.Count <= trackIndex) m_tracks.Add(null);
            var old = m_tracks[trackIndex];
            m_tracks[trackIndex] = entry;
            if (old != null) RaiseEnd(old);
            entry.RaiseStart(this);
            Start?.Invoke(this, trackIndex);
        }

        void RaiseEnd(TrackEntry entry)
        {
            entry.RaiseEnd(this);
            End?.Invoke(this, entry.TrackIndex);
        }

        /// <summary>Advances every track: completions first (the entry is still current then), then a finished
        /// non-looping one leaves.</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < m_tracks.Count; i++)
            {
                var entry = m_tracks[i];
                if (entry == null) continue;
                float before = entry.Time, length = Animation.PlaceholderDuration;
                entry.Time += delta;
                int loopsBefore = (int)(before / length), loopsNow = (int)(entry.Time / length);
                if (entry.Loop ? loopsNow > loopsBefore : before < length && entry.Time >= length)
                {
                    entry.RaiseComplete(this, loopsNow);
                    Complete?.Invoke(this, i, loopsNow);
                }
                if (m_tracks[i] != entry) continue;
                if (!entry.Loop && entry.Time >= length) ClearTrack(i);
            }
        }
    }
}
