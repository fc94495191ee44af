// Stand-in for Unity's Animator (UnityEngine): own code, written from the game's calls. The current state plays
// over its clip's length (a placeholder second when the controller names no such clip); parameters are held.
// No state machine: no transitions, no blending, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal int m_hash, m_fullHash;
        internal float m_time, m_length, m_speed;
        internal bool m_loop;

        /// <summary>Time in loops of the state's length: past 1 once a non-looping state has played through.</summary>
        public float normalizedTime => m_length > 0f ? m_time / m_length : 0f;
        public float length => m_length;
        public float speed => m_speed;
        public bool loop => m_loop;
        public int shortNameHash => m_hash;
        public int fullPathHash => m_fullHash;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_hash || h == m_fullHash; }
    }

    public class Animator : MonoBehaviour
    {
        public const float PlaceholderLength = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;

        bool m_playing;
        int m_state;
        string m_stateName;
        float m_time;
        Dictionary<int, object> m_parameters;
        Dictionary<int, object> Parameters => m_parameters ??= new Dictionary<int, object>();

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

        /// <summary>As Unity does on enable: back to the default state (the controller's first clip) with fresh parameters.</summary>
        void OnEnable()
        {
            var clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : null;
            m_stateName = clips != null && clips.Length > 0 && clips[0] != null ? clips[0].name : "Default";
            m_state = StringToHash(m_stateName);
            m_time = 0f;
            m_playing = true;
            m_parameters?.Clear();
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

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
            m_stateName = stateName;
        }
        /// <summary>Negative infinity: from the start unless the state is already playing.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            bool same = m_playing && m_state == stateNameHash;
            if (!same) m_stateName = Clip(stateNameHash)?.name;
            m_state = stateNameHash;
            m_playing = true;
            if (!float.IsNegativeInfinity(normalizedTime)) m_time = normalizedTime * StateLength();
            else if (!same) m_time = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!m_playing) return default(AnimatorStateInfo);
            var clip = Clip(m_state);
            return new AnimatorStateInfo
            {
                m_hash = m_state, m_fullHash = m_stateName != null ? StringToHash("Base Layer." + m_stateName) : m_state,
                m_time = m_time, m_length = StateLength(), m_speed = speed, m_loop = clip != null && clip.wrapMode == WrapMode.Loop
            };
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => Parameters[id] = true;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => Parameters[id] = false;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Parameters.TryGetValue(id, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => Parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => Parameters.TryGetValue(id, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => Parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;
    }
}
