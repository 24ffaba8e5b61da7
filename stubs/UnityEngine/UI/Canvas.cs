// Stand-in for UnityEngine's Canvas (the root of a UI tree; only its scale factor is read).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        [SerializeField] private float m_ScaleFactor = 1f;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
        }
    }
}
