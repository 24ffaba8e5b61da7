// Stand-in for UnityEngine's BoxCollider (a box in local space, tested by its oriented shape; its rotated extent gives the bounds).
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

        // World centre and the three half-size axes of the oriented box.
        private Vector3 GetWorldBox(Vector3[] axes)
        {
            Matrix4x4 m = LocalToWorld;
            Vector3 h = m_Size * 0.5f;
            axes[0] = m.MultiplyVector(new Vector3(h.x, 0f, 0f));
            axes[1] = m.MultiplyVector(new Vector3(0f, h.y, 0f));
            axes[2] = m.MultiplyVector(new Vector3(0f, 0f, h.z));
            return m.MultiplyPoint3x4(m_Center);
        }

        internal override Vector3 ClosestPointOnShape(Vector3 p)
        {
            Vector3[] axes = new Vector3[3];
            Vector3 c = GetWorldBox(axes);
            Vector3 q = c;
            foreach (Vector3 axis in axes)
                if (axis.sqrMagnitude > 1e-12f)
                    q += axis * Mathf.Clamp(Vector3.Dot(p - c, axis) / axis.sqrMagnitude, -1f, 1f);
            return q;
        }

        // Two boxes touch unless one of their face normals or edge cross products separates them.
        internal override bool Touches(Collider other)
        {
            BoxCollider box = other as BoxCollider;
            if (box == null)
                return base.Touches(other);
            Vector3[] a = new Vector3[3], b = new Vector3[3];
            Vector3 d = box.GetWorldBox(b) - GetWorldBox(a);
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis = i < 3 ? a[i] : i < 6 ? b[i - 3] : Vector3.Cross(a[(i - 6) / 3], b[(i - 6) % 3]);
                if (axis.sqrMagnitude < 1e-12f)
                    continue;
                float reach = 0f;
                for (int k = 0; k < 3; k++)
                    reach += Mathf.Abs(Vector3.Dot(a[k], axis)) + Mathf.Abs(Vector3.Dot(b[k], axis));
                if (Mathf.Abs(Vector3.Dot(d, axis)) > reach)
                    return false;
            }
            return true;
        }
    }
}
