// Stand-in for UnityEngine's BoxCollider (a box in local space; its rotated extent gives the bounds).
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;


        internal override void GetWorldAabb(out Vector3 min, out Vector3 max)
        {
            Matrix4x4 m = LocalToWorld;
            Vector3 c = m.MultiplyPoint3x4(m_Center);
            Vector3 h = m_Size * 0.5f;
            Vector3 e = new Vector3(
                Mathf.Abs(m.m00 * h.x) + Mathf.Abs(m.m01 * h.y) + Mathf.Abs(m.m02 * h.z),
                Mathf.Abs(m.m10 * h.x) + Mathf.Abs(m.m11 * h.y) + Mathf.Abs(m.m12 * h.z),
                Mathf.Abs(m.m20 * h.x) + Mathf.Abs(m.m21 * h.y) + Mathf.Abs(m.m22 * h.z));
            min = c - e;
            max = c + e;
        }
    }
}
