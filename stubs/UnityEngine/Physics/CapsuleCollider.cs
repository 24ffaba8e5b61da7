// Stand-in for UnityEngine's CapsuleCollider (tested by its world bounds).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        // 0 = X, 1 = Y, 2 = Z axis.
        [SerializeField] private int m_Direction = 1;

        internal override void GetWorldAabb(out Vector3 min, out Vector3 max)
        {
            Matrix4x4 m = LocalToWorld;
            int axis = Mathf.Clamp(m_Direction, 0, 2);
            Vector3 c = m.MultiplyPoint3x4(m_Center);
            float r = Mathf.Abs(m_Radius) * Mathf.Max(AxisScale(m, (axis + 1) % 3), AxisScale(m, (axis + 2) % 3));
            Vector3 local = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
            Vector3 dir = m.MultiplyVector(local).normalized;
            float half = Mathf.Max(Mathf.Abs(m_Height) * AxisScale(m, axis) * 0.5f - r, 0f);
            Vector3 a = c + dir * half, b = c - dir * half;
            Vector3 e = new Vector3(r, r, r);
            min = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)) - e;
            max = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)) + e;
        }
    }
}
