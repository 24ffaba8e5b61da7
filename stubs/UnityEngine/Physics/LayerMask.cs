// Stand-in for UnityEngine's LayerMask (an int bit mask of layers).
namespace UnityEngine
{
    [System.Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Value;


        public static implicit operator int(LayerMask mask) { return mask.m_Value; }

        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Value = intVal; return mask; }
    }
}
