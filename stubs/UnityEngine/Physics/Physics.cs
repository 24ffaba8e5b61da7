// Stand-in for UnityEngine's Physics (queries and contact messages over colliders' world bounds).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        private static readonly Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
        private static int s_NextId;

        private static readonly HashSet<Collider> s_Colliders = new HashSet<Collider>();
        private static readonly HashSet<Rigidbody> s_Bodies = new HashSet<Rigidbody>();

        private struct Contact
        {
            public Collider a;
            public Collider b;
            public bool trigger;
        }

        // Pairs touching after the last step, keyed by their two collider ids.
        private static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();

        // The project's layer collision matrix: bit b of s_IgnoredLayers[a] set means layers a and b
        // never touch. A project setting, so a reset keeps it.
        private static readonly int[] s_IgnoredLayers = new int[32];

        static Physics()
        {
            Engine.OnReset += Clear;
        }

        private static void Clear()
        {
            s_Colliders.Clear();
            s_Bodies.Clear();
            s_Contacts.Clear();
        }

        /// <summary>
        /// Gravity is fixed at the default here; Unity's Physics.gravity can also be set.
        /// </summary>
        public static Vector3 gravity { get { return s_Gravity; } }

        /// <summary>
        /// This stub only turns ignoring on; Unity's overload with a false third argument lets the
        /// two layers touch again.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            s_IgnoredLayers[layer1] |= 1 << layer2;
            s_IgnoredLayers[layer2] |= 1 << layer1;
        }

        internal static int NextId() { return System.Threading.Interlocked.Increment(ref s_NextId); }

        internal static void Register(Collider collider) { s_Colliders.Add(collider); }

        internal static void Register(Rigidbody body) { s_Bodies.Add(body); }

        // Live colliders whose layer is in the mask; destroyed ones are forgotten.
        private static List<Collider> Candidates(int layerMask)
        {
            List<Collider> result = new List<Collider>();
            List<Collider> dead = null;
            foreach (Collider c in s_Colliders)
            {
                if (c.destroyed)
                {
                    (dead ?? (dead = new List<Collider>())).Add(c);
                    continue;
                }
                if (c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0)
                    result.Add(c);
            }
            if (dead != null)
                foreach (Collider c in dead)
                    s_Colliders.Remove(c);
            return result;
        }

        /// <summary>
        /// Here maxDistance and layerMask must be passed; Unity gives them defaults of infinity and
        /// the default raycast layers.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float best = float.PositiveInfinity;
            foreach (RaycastHit hit in Cast(origin, direction, maxDistance, layerMask))
            {
                if (hit.distance < best)
                {
                    best = hit.distance;
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask);
        }

        // Every collider along the ray, in no particular order.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, maxDistance, layerMask).ToArray();
        }

        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            float length = direction.magnitude;
            if (length < 1e-6f || maxDistance < 0f)
                return hits;
            Vector3 dir = direction / length;
            foreach (Collider c in Candidates(layerMask))
            {
                float distance;
                Vector3 normal;
                if (c.RaycastShape(origin, dir, maxDistance, out distance, out normal))
                    hits.Add(new RaycastHit(c, origin + dir * distance, normal, distance));
            }
            return hits;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask))
                if (c.OverlapsSphere(position, radius))
                    result.Add(c);
            return result.ToArray();
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask))
                if (c.OverlapsCapsule(point0, point1, radius))
                    result.Add(c);
            return result.ToArray();
        }

        // One fixed step, run by the engine's frame loop after FixedUpdate: moves the bodies, finds
        // the touching pairs and sends OnTriggerEnter/Stay/Exit (either one a trigger) or
        // OnCollisionEnter (neither). A pair whose collider was disabled or destroyed is dropped
        // without an exit message, as in Unity.
        internal static void Simulate(float dt)
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            s_Bodies.RemoveWhere(b => b.destroyed);
            bodies.AddRange(s_Bodies);
            foreach (Rigidbody body in bodies)
                body.Integrate(dt);

            List<Collider> live = Candidates(~0);
            Rigidbody[] owners = new Rigidbody[live.Count];
            Vector3[] mins = new Vector3[live.Count], maxs = new Vector3[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                owners[i] = live[i].AttachedBody;
                live[i].GetWorldAabb(out mins[i], out maxs[i]);
            }

            Dictionary<long, Contact> current = new Dictionary<long, Contact>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    // Here pairs with no Rigidbody on either side still touch and get messages,
                    // while Unity sends contact messages only when at least one side has a
                    // Rigidbody.
                    if (owners[i] != null && owners[i] == owners[j])
                        continue;
                    if ((s_IgnoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) != 0)
                        continue;
                    if (!AabbOverlap(mins[i], maxs[i], mins[j], maxs[j]) || !a.Touches(b) || SameBranch(a.transform, b.transform))
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger)
                        Separate(a, owners[i], b, owners[j]);
                    current[Key(a, b)] = new Contact { a = a, b = b, trigger = trigger };
                }
            }

            Dictionary<long, Contact> previous = s_Contacts;
            s_Contacts = current;

            foreach (KeyValuePair<long, Contact> old in previous)
            {
                Contact c = old.Value;
                if (!current.ContainsKey(old.Key) && c.trigger && c.a.IsLive && c.b.IsLive)
                    SendPair(c, "OnTriggerExit");
            }
            foreach (KeyValuePair<long, Contact> now in current)
            {
                Contact c = now.Value;
                Contact before;
                bool stayed = previous.TryGetValue(now.Key, out before) && before.trigger == c.trigger;
                // Solid pairs get only OnCollisionEnter here; Unity also sends OnCollisionStay and
                // OnCollisionExit.
                if (c.trigger)
                    SendPair(c, stayed ? "OnTriggerStay" : "OnTriggerEnter");
                else if (!stayed)
                    SendPair(c, "OnCollisionEnter");
            }
        }

        private static long Key(Collider a, Collider b)
        {
            int lo = System.Math.Min(a.physicsId, b.physicsId), hi = System.Math.Max(a.physicsId, b.physicsId);
            return ((long)lo << 32) | (uint)hi;
        }

        // Colliders of one object and its children (a character's own colliders, one body as under
        // one Rigidbody) do not touch each other.
        private static bool SameBranch(Transform a, Transform b)
        {
            // Any two colliders sharing a root are kept apart here, whereas Unity only skips pairs
            // on the same Rigidbody.
            return a.root == b.root;
        }

        // Each side hears about the other; a collider is skipped once a handler has disabled it.
        private static void SendPair(Contact c, string message)
        {
            if (c.a.IsLive && c.b.IsLive)
                Send(c.a, c.b, message);
            if (c.a.IsLive && c.b.IsLive)
                Send(c.b, c.a, message);
        }

        private static void Send(Collider receiver, Collider other, string message)
        {
            object arg = message == "OnCollisionEnter" ? (object)new Collision(other) : other;
            Engine.SendMessage(receiver.gameObject, message, arg);
            Rigidbody body = receiver.AttachedBody;
            if (body != null && body.gameObject != receiver.gameObject && receiver.IsLive)
                Engine.SendMessage(body.gameObject, message, arg);
        }

        // A moving (non-kinematic) body is pushed out of a solid it touches along the shortest axis.
        private static void Separate(Collider a, Rigidbody bodyA, Collider b, Rigidbody bodyB)
        {
            bool dynA = bodyA != null && bodyA.IsDynamic, dynB = bodyB != null && bodyB.IsDynamic;
            // Two dynamic bodies are not pushed apart here, unlike Unity, which resolves contacts
            // between them.
            if (dynA == dynB)
                return;
            Collider mover = dynA ? a : b, solid = dynA ? b : a;
            Vector3 minM, maxM, minS, maxS;
            mover.GetWorldAabb(out minM, out maxM);
            solid.GetWorldAabb(out minS, out maxS);
            Vector3 push = Vector3.zero;
            float best = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float up = Get(maxS, axis) - Get(minM, axis);
                float down = Get(maxM, axis) - Get(minS, axis);
                float depth = up < down ? up : -down;
                if (System.Math.Abs(depth) < best)
                {
                    best = System.Math.Abs(depth);
                    push = axis == 0 ? new Vector3(depth, 0f, 0f) : axis == 1 ? new Vector3(0f, depth, 0f) : new Vector3(0f, 0f, depth);
                }
            }
            if (best > 0f)
                (dynA ? bodyA : bodyB).ResolveContact(push);
        }

        private static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        internal static bool AabbOverlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
        {
            return minA.x <= maxB.x && maxA.x >= minB.x && minA.y <= maxB.y && maxA.y >= minB.y && minA.z <= maxB.z && maxA.z >= minB.z;
        }

        internal static Vector3 ClampToBox(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f)
                return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        // Slab test of a ray (unit direction) against a box; the normal is the face entered.
        internal static bool RayAabb(Vector3 origin, Vector3 dir, float maxDistance, Vector3 min, Vector3 max, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int nearAxis = -1;
            float nearSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Get(origin, axis), d = Get(dir, axis), lo = Get(min, axis), hi = Get(max, axis);
                if (System.Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi)
                        return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                float sign = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; sign = 1f; }
                if (t1 > tNear) { tNear = t1; nearAxis = axis; nearSign = sign; }
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar)
                    return false;
            }
            if (nearAxis < 0 || tNear < 0f || tNear > maxDistance)
                return false;
            distance = tNear;
            normal = nearAxis == 0 ? new Vector3(nearSign, 0f, 0f) : nearAxis == 1 ? new Vector3(0f, nearSign, 0f) : new Vector3(0f, 0f, nearSign);
            return true;
        }
    }
}
