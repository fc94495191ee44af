// Stand-in for Unity's ParticleSystem (UnityEngine): own code, written from the game's calls. A system plays over
// its duration (a placeholder second by default) and stops unless it loops; play-on-awake starts it each time it is
// enabled. No particles are simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : MonoBehaviour
    {
        [SerializeField] float m_duration = 1f;
        [SerializeField] bool m_loop;
        [SerializeField] bool m_playOnAwake = true;
        bool m_playing;
        float m_time;

        /// <summary>Settings, read and written through to the system (as Unity's module structs are).</summary>
        public struct MainModule
        {
            readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }
            public bool loop { get => m_system.m_loop; set => m_system.m_loop = value; }
        }

        public MainModule main => new MainModule(this);

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play() => Play(true);
        /// <summary>Starts a stopped system from the beginning, leaves a playing one be.</summary>
        public void Play(bool withChildren)
        {
            foreach (var s in Systems(withChildren))
            {
                if (!s.m_playing) s.m_time = 0f;
                s.m_playing = true;
            }
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var s in Systems(withChildren)) { s.m_playing = false; s.m_time = 0f; } }
        public bool IsAlive()
        {
            foreach (var s in Systems(true)) if (s.m_playing) return true;
            return false;
        }

        void OnEnable()
        {
            if (m_playOnAwake) Play(false);
        }

        void OnDisable() => Stop(false);

        void Update()
        {
            if (!m_playing) return;
            m_time += Time.deltaTime;
            if (!m_loop && m_time >= m_duration) m_playing = false;
        }
    }

    public class ParticleSystemRenderer : Renderer { }
}
