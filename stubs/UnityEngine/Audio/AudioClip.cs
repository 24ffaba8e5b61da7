// Stand-in for UnityEngine's AudioClip (a sound asset; only its length matters here).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length = 1f;

        internal float Length { get { return m_Length; } }
    }
}
