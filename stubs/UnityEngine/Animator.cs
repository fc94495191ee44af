// Stand-in for Unity's Animator (UnityEngine): own code, written from the game's calls. The current state plays
// over its clip's length (a placeholder second when the controller names no such clip); triggers are taken and
// dropped. No state machine: no transitions, no blending, nothing drawn.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal float m_time, m_length;

        /// <summary>Time in loops of the state's length: past 1 once a non-looping state has played through.</summary>
        public float normalizedTime => m_length > 0f ? m_time / m_length : 0f;
    }

    public class Animator : MonoBehaviour
    {
        public const float PlaceholderLength = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;

        bool m_playing;
        int m_state;
        float m_time;

        /// <summary>A fixed hash of the name (FNV-1a), the same in every run.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        /// <summary>As Unity does on enable: back to the default state (the controller's first clip).</summary>
        void OnEnable()
        {
            var clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : null;
            m_state = StringToHash(clips != null && clips.Length > 0 && clips[0] != null ? clips[0].name : "Default");
            m_time = 0f;
            m_playing = true;
        }

        void Update()
        {
            if (m_playing) m_time += Time.deltaTime * speed;
        }

        AnimationClip Clip(int hash)
        {
            if (runtimeAnimatorController != null)
                foreach (var c in runtimeAnimatorController.animationClips)
                    if (c != null && StringToHash(c.name) == hash) return c;
            return null;
        }

        float StateLength()
        {
            var clip = Clip(m_state);
            return clip != null && clip.length > 0f ? clip.length : PlaceholderLength;
        }

        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>Negative infinity: from the start unless the state is already playing.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            bool same = m_playing && m_state == stateNameHash;
            m_state = stateNameHash;
            m_playing = true;
            if (!float.IsNegativeInfinity(normalizedTime)) m_time = normalizedTime * StateLength();
            else if (!same) m_time = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!m_playing) return default(AnimatorStateInfo);
            return new AnimatorStateInfo { m_time = m_time, m_length = StateLength() };
        }

        /// <summary>No transition listens for it.</summary>
        public void SetTrigger(int id) { }
    }
}
