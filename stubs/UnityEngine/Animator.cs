// Stand-in for Unity's Animator (UnityEngine): own code, written from the game's calls. The current state plays
// over a placeholder second (no controller or clip is ever given); triggers are taken and dropped. No state
// machine: no transitions, no blending, nothing drawn.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal float m_time, m_length;

        /// <summary>Time in loops of the state's length: past 1 once a non-looping state has played through.</summary>
        public float normalizedTime => m_length > 0f ? m_time / m_length : 0f;
    }

    public class Animator : MonoBehaviour
    {
        public const float PlaceholderLength = 1f;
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

        /// <summary>As Unity does on enable: back to the default state.</summary>
        void OnEnable()
        {
            m_state = StringToHash("Default");
            m_time = 0f;
            m_playing = true;
        }

        void Update()
        {
            if (m_playing) m_time += Time.deltaTime * speed;
        }

        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>Negative infinity: from the start unless the state is already playing.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            bool same = m_playing && m_state == stateNameHash;
            m_state = stateNameHash;
            m_playing = true;
            if (!float.IsNegativeInfinity(normalizedTime)) m_time = normalizedTime * PlaceholderLength;
            else if (!same) m_time = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!m_playing) return default(AnimatorStateInfo);
            return new AnimatorStateInfo { m_time = m_time, m_length = PlaceholderLength };
        }

        /// <summary>No transition listens for it.</summary>
        public void SetTrigger(int id) { }
    }
}
