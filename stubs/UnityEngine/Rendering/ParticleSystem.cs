// Stand-in for UnityEngine's ParticleSystem (module structs write through to the system's state).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public MainModule main { get { return new MainModule(this); } }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public bool enabled
            {
                get { return m_ParticleSystem.m_EmissionEnabled; }
                set { m_ParticleSystem.m_EmissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return m_ParticleSystem.m_RateOverTime; }
                set { m_ParticleSystem.m_RateOverTime = value; }
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            /// <summary>
            /// Read-only here, unlike Unity, where startLifetime can also be set; this MinMaxCurve
            /// holds only constants, with none of Unity's curve or random modes.
            /// </summary>
            public MinMaxCurve startLifetime { get { return m_ParticleSystem.m_StartLifetime; } }
        }

        [System.Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private float m_ConstantMin;
            [SerializeField] private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMin = constant;
                m_ConstantMax = constant;
            }

            public float constant { get { return m_ConstantMax; } }

            public float constantMin { get { return m_ConstantMin; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }
}
