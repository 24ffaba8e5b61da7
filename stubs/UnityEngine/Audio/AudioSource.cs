// Stand-in for UnityEngine's AudioSource (plays nothing aloud; tracks playing state for the clip's length).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;

        [System.NonSerialized] private bool m_Playing;
        [System.NonSerialized] private float m_PlayTime;

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }

        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        public bool isPlaying { get { return m_Playing; } }

        // Without a clip, or while disabled, nothing plays.
        public void Play()
        {
            // A missing clip or a disabled source makes Play return silently here; Unity also
            // plays nothing on a disabled source, but it logs a warning.
            if (m_Clip == null || !isActiveAndEnabled)
                return;
            m_Playing = true;
            m_PlayTime = 0f;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake)
                Play();
        }

        private void OnDisable()
        {
            m_Playing = false;
        }

        private void Update()
        {
            if (!m_Playing)
                return;
            m_PlayTime += Time.deltaTime * System.Math.Abs(m_Pitch);
            if (!m_Loop && (m_Clip == null || m_PlayTime >= m_Clip.Length))
                m_Playing = false;
        }
    }
}
