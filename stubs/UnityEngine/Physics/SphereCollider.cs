// Stand-in for UnityEngine's SphereCollider (exact sphere tests; radius scales with the largest axis).
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        /// <summary>
        /// No public center or radius properties exist here; Unity's SphereCollider exposes both to
        /// read and set.
        /// </summary>
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;


        internal void GetWorldSphere(out Vector3 center, out float radius)
        {
            Matrix4x4 m = LocalToWorld;
            center = m.MultiplyPoint3x4(m_Center);
            radius = Mathf.Abs(m_Radius) * Mathf.Max(AxisScale(m, 0), Mathf.Max(AxisScale(m, 1), AxisScale(m, 2)));
        }

        internal override void GetWorldAabb(out Vector3 min, out Vector3 max)
        {
            Vector3 c;
            float r;
            GetWorldSphere(out c, out r);
            Vector3 e = new Vector3(r, r, r);
            min = c - e;
            max = c + e;
        }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 c;
            float r;
            GetWorldSphere(out c, out r);
            distance = 0f;
            normal = Vector3.zero;
            Vector3 oc = origin - c;
            float cc = oc.sqrMagnitude - r * r;
            if (cc <= 0f)
                return false;
            float b = Vector3.Dot(oc, dir);
            float disc = b * b - cc;
            if (b > 0f || disc < 0f)
                return false;
            float t = -b - System.MathF.Sqrt(disc);
            if (t > maxDistance)
                return false;
            distance = t;
            normal = (origin + dir * t - c).normalized;
            return true;
        }

        internal override bool OverlapsSphere(Vector3 center, float radius)
        {
            Vector3 c;
            float r;
            GetWorldSphere(out c, out r);
            return (c - center).sqrMagnitude <= (r + radius) * (r + radius);
        }

        internal override bool OverlapsCapsule(Vector3 p1, Vector3 p2, float radius)
        {
            Vector3 c;
            float r;
            GetWorldSphere(out c, out r);
            return (Physics.ClosestOnSegment(c, p1, p2) - c).sqrMagnitude <= (r + radius) * (r + radius);
        }

        internal override bool Touches(Collider other)
        {
            Vector3 c;
            float r;
            GetWorldSphere(out c, out r);
            return other.OverlapsSphere(c, r);
        }
    }
}
