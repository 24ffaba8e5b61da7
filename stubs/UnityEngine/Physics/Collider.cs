// Stand-in for UnityEngine's Collider (plain physics: a shape known by its world bounds).
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        [System.NonSerialized] internal readonly int physicsId = Physics.NextId();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public bool isTrigger { get { return m_IsTrigger; } }

        // World axis-aligned bounds of the shape.
        public Bounds bounds
        {
            get
            {
                Vector3 min, max;
                GetWorldAabb(out min, out max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // Counts for queries and contacts only while enabled on an active, living GameObject.
        internal bool IsLive
        {
            get { return !destroyed && m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        // The body that carries this collider: a Rigidbody on its GameObject or a parent.
        internal Rigidbody AttachedBody { get { return GetComponentInParent<Rigidbody>(); } }

        private void Awake() { Physics.Register(this); }

        private void OnEnable() { Physics.Register(this); }

        internal Matrix4x4 LocalToWorld { get { return transform.localToWorldMatrix; } }

        // Largest world scale of the transform's axes (how radii scale).
        internal static float AxisScale(Matrix4x4 m, int axis)
        {
            Vector3 v = axis == 0 ? new Vector3(m.m00, m.m10, m.m20) : axis == 1 ? new Vector3(m.m01, m.m11, m.m21) : new Vector3(m.m02, m.m12, m.m22);
            return v.magnitude;
        }

        // A collider without a shape of its own is a point at its transform.
        internal virtual void GetWorldAabb(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }

        // Ray against the world bounds (slab test). A ray that starts inside does not hit, as in Unity.
        internal virtual bool RaycastShape(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            Vector3 min, max;
            GetWorldAabb(out min, out max);
            return Physics.RayAabb(origin, dir, maxDistance, min, max, out distance, out normal);
        }

        // The point of the shape nearest to p (here: of the world bounds).
        internal virtual Vector3 ClosestPointOnShape(Vector3 p)
        {
            Vector3 min, max;
            GetWorldAabb(out min, out max);
            return Physics.ClampToBox(p, min, max);
        }

        internal virtual bool OverlapsSphere(Vector3 center, float radius)
        {
            return (ClosestPointOnShape(center) - center).sqrMagnitude <= radius * radius;
        }

        internal virtual bool OverlapsCapsule(Vector3 p1, Vector3 p2, float radius)
        {
            // Alternate projections between the segment and the shape converge to the closest pair.
            Vector3 q = ClosestPointOnShape((p1 + p2) * 0.5f);
            Vector3 p = q;
            for (int i = 0; i < 16; i++)
            {
                p = Physics.ClosestOnSegment(q, p1, p2);
                Vector3 nq = ClosestPointOnShape(p);
                if ((nq - q).sqrMagnitude < 1e-10f) { q = nq; break; }
                q = nq;
            }
            return (p - q).sqrMagnitude <= radius * radius;
        }

        // Contact test between two colliders: spheres are exact, boxes too against spheres and boxes,
        // other pairs use their bounds.
        internal virtual bool Touches(Collider other)
        {
            SphereCollider sphere = other as SphereCollider;
            if (sphere != null)
                return sphere.Touches(this);
            Vector3 minA, maxA, minB, maxB;
            GetWorldAabb(out minA, out maxA);
            other.GetWorldAabb(out minB, out maxB);
            return Physics.AabbOverlap(minA, maxA, minB, maxB);
        }
    }
}
