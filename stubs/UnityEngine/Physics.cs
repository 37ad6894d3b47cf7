// Stand-in for the Unity engine's physics: Rigidbody, Collider, BoxCollider, Collision, ForceMode, Physics (boxes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        // Runtime state: a copy made by Instantiate starts at rest, as in Unity.
        [NonSerialized] Vector3 velocityValue;
        [NonSerialized] Vector3 angularVelocityValue;
        [NonSerialized] internal Vector3 pendingAngularAcceleration;

        public float mass { get; set; } = 1f;
        public float drag { get; set; } = 0f;
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; } = false;
        public float maxAngularVelocity { get; set; } = 7f;

        public Rigidbody() { Physics.bodies.Add(this); }

        public Vector3 velocity { get { return velocityValue; } set { velocityValue = value; } }
        public Vector3 angularVelocity { get { return angularVelocityValue; } set { angularVelocityValue = value; } }

        // The body's inertia is taken as its mass on every axis.
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            // Impulse and VelocityChange change angularVelocity, clamped, at once here, so a read
            // right after the call sees them; Unity applies added torque of every mode only in its
            // next simulation step.
            switch (mode)
            {
                case ForceMode.Force: pendingAngularAcceleration += torque / mass; break;
                case ForceMode.Acceleration: pendingAngularAcceleration += torque; break;
                case ForceMode.Impulse: angularVelocityValue += torque / mass; break;
                case ForceMode.VelocityChange: angularVelocityValue += torque; break;
            }
            ClampSpin();
        }
        public void AddTorque(float x, float y, float z, ForceMode mode) { AddTorque(new Vector3(x, y, z), mode); }

        internal void ClampSpin()
        {
            if (angularVelocityValue.sqrMagnitude > maxAngularVelocity * maxAngularVelocity)
                angularVelocityValue = angularVelocityValue.normalized * maxAngularVelocity;
        }

        internal float inverseMass { get { return isKinematic || mass <= 0f ? 0f : 1f / mass; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Collider() { Physics.colliders.Add(this); }

        // The nearest Rigidbody on this object or a parent, as Unity attaches colliders.
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        // World-space axis-aligned box.
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool Live { get { return !destroyed && enabled && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        // The box scaled by lossyScale at the object's position. A static box follows its object's
        // rotation (its world AABB); the box of a box on a moving body keeps axis-aligned, so that a
        // spinning ball keeps its size.
        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale;
                Vector3 half = Vector3.Scale(size, s) * 0.5f;
                half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
                Vector3 offset = Vector3.Scale(center, s);
                Rigidbody body = attachedRigidbody;
                if (body != null && !body.isKinematic) return new Bounds(t.position + offset, half * 2f);
                Quaternion r = t.rotation;
                Vector3 ax = r * new Vector3(half.x, 0f, 0f), ay = r * new Vector3(0f, half.y, 0f), az = r * new Vector3(0f, 0f, half.z);
                Vector3 ext = new Vector3(
                    Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(t.position + r * offset, ext * 2f);
            }
        }
    }

    // What one side is told about the other side of a contact.
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;

        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
    }

    public static class Physics
    {
        // Contacts slower than this along the normal do not bounce (Unity's default bounce threshold).
        const float BounceThreshold = 2f;
        // Boxes closer than this keep an existing contact (Unity's default contact offset).
        const float ContactOffset = 0.01f;
        // Bounciness used for every contact (no physic materials here).
        const float Bounciness = 0.5f;

        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static Physics()
        {
            Host.resetting += () =>
            {
                bodies.Clear();
                colliders.Clear();
                contacts.Clear();
                gravity = new Vector3(0f, -9.81f, 0f);
            };
        }

        // One fixed step: moves every non-kinematic body by its velocity, gravity and drag, then finds
        // new contacts (OnCollisionEnter to both sides) and pushes bodies out of the boxes they entered.
        public static void Simulate(float dt)
        {
            bodies.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            List<Collider> live = colliders.FindAll(c => c.Live);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider, Rigidbody, Rigidbody)> entered = new List<(Collider, Collider, Rigidbody, Rigidbody)>();

            foreach (Rigidbody body in bodies.ToArray())
            {
                if (body.destroyed || body.isKinematic || !body.gameObject.activeInHierarchy) continue;

                Vector3 v = body.velocity;
                if (body.useGravity) v += gravity * dt;
                v *= Math.Max(0f, 1f - body.drag * dt);
                body.velocity = v;

                body.angularVelocity = (body.angularVelocity + body.pendingAngularAcceleration * dt) * Math.Max(0f, 1f - body.angularDrag * dt);
                body.pendingAngularAcceleration = Vector3.zero;
                body.ClampSpin();
                Vector3 w = body.angularVelocity;
                if (w.sqrMagnitude > 0f)
                    body.transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * body.transform.rotation;

                List<Collider> own = live.FindAll(c => c.attachedRigidbody == body);
                // Sub-steps keep a fast body from passing through a thin box: each moves at most half its smallest size.
                float smallest = float.MaxValue;
                foreach (Collider c in own)
                {
                    Vector3 s = c.bounds.size;
                    smallest = Math.Min(smallest, Math.Min(s.x, Math.Min(s.y, s.z)));
                }
                int steps = 1;
                float travel = body.velocity.magnitude * dt;
                // Unity's default discrete detection takes no such sub-steps, so a fast body there
                // can pass through a thin box that stops it here.
                if (own.Count > 0 && smallest > 0f) steps = Mathf.Clamp(Mathf.CeilToInt(travel / (smallest * 0.5f)), 1, 32);
                float h = dt / steps;
                for (int i = 0; i < steps; i++)
                {
                    body.transform.position += body.velocity * h;
                    foreach (Collider mine in own) Touch(body, mine, live, now, entered);
                }
            }
            contacts = now;

            // Only OnCollisionEnter is sent: a contact that lasts or ends sends nothing here,
            // where Unity also sends OnCollisionStay and OnCollisionExit.
            foreach (var (a, b, ra, rb) in entered)
            {
                Send(a, b, rb);
                Send(b, a, ra);
            }
        }

        static void Send(Collider self, Collider other, Rigidbody otherBody)
        {
            if (self.destroyed || other.destroyed) return;
            Collision collision = new Collision
            {
                m_Collider = other,
                m_Rigidbody = otherBody
            };
            Rigidbody selfBody = self.attachedRigidbody;
            GameObject target = selfBody != null ? selfBody.gameObject : self.gameObject;
            target.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
        }

        // A body's own colliders, those on the same object and those below it do not meet.
        static bool Ignored(Rigidbody body, Collider mine, Collider other)
        {
            if (other == mine || !other.Live) return true;
            // Trigger colliders neither block nor send anything here, and layers are not checked;
            // Unity sends OnTriggerEnter for triggers and skips pairs that its layer collision
            // matrix disables.
            if (other.isTrigger || mine.isTrigger) return true;
            if (other.transform.IsChildOf(body.transform) || other.gameObject == mine.gameObject) return true;
            Rigidbody ob = other.attachedRigidbody;
            if (ob == body) return true;
            if (ob != null && mine.transform.IsChildOf(ob.transform)) return true;
            return false;
        }

        static void Touch(Rigidbody body, Collider mine, List<Collider> live, HashSet<(Collider, Collider)> now,
            List<(Collider, Collider, Rigidbody, Rigidbody)> entered)
        {
            foreach (Collider other in live)
            {
                if (Ignored(body, mine, other)) continue;
                Bounds a = mine.bounds, b = other.bounds;
                Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
                float ox = Math.Min(amax.x, bmax.x) - Math.Max(amin.x, bmin.x);
                float oy = Math.Min(amax.y, bmax.y) - Math.Max(amin.y, bmin.y);
                float oz = Math.Min(amax.z, bmax.z) - Math.Max(amin.z, bmin.z);
                if (ox <= -ContactOffset || oy <= -ContactOffset || oz <= -ContactOffset) continue;
                var key = mine.GetInstanceID() < other.GetInstanceID() ? (mine, other) : (other, mine);
                bool penetrating = ox > 0f && oy > 0f && oz > 0f;
                bool known = contacts.Contains(key) || now.Contains(key);
                if (!penetrating)
                {
                    // Resting within the contact offset keeps a contact but starts none.
                    if (contacts.Contains(key)) now.Add(key);
                    continue;
                }
                now.Add(key);

                Rigidbody otherBody = other.attachedRigidbody;
                Vector3 otherVelocity = otherBody != null && !otherBody.isKinematic ? otherBody.velocity : Vector3.zero;
                Vector3 relative = body.velocity - otherVelocity;

                // The axis of least penetration, pointing from the other box toward this one.
                Vector3 normal;
                float depth;
                Vector3 d = a.center - b.center;
                if (ox <= oy && ox <= oz) { depth = ox; normal = new Vector3(Side(d.x, relative.x), 0f, 0f); }
                else if (oy <= oz) { depth = oy; normal = new Vector3(0f, Side(d.y, relative.y), 0f); }
                else { depth = oz; normal = new Vector3(0f, 0f, Side(d.z, relative.z)); }

                float invA = body.inverseMass;
                float invB = otherBody != null && otherBody != body ? otherBody.inverseMass : 0f;
                float share = invA + invB > 0f ? invA / (invA + invB) : 1f;
                body.transform.position += normal * (depth * share);
                if (invB > 0f) otherBody.transform.position -= normal * (depth * (1f - share));

                // No friction acts along the surface here, and a fast contact bounces with 0.5;
                // Unity's default material has friction and no bounciness.
                float vn = Vector3.Dot(relative, normal);
                if (vn < 0f && invA + invB > 0f)
                {
                    float e = -vn > BounceThreshold ? Bounciness : 0f;
                    float j = -(1f + e) * vn / (invA + invB);
                    body.velocity += normal * (j * invA);
                    if (invB > 0f) otherBody.velocity -= normal * (j * invB);
                }

                if (!known) entered.Add((mine, other, body, otherBody));
            }
        }

        // Direction along one axis from the other box's centre to this one; when centred, against the motion.
        static float Side(float centreDelta, float relativeVelocity)
        {
            if (centreDelta > 0f) return 1f;
            if (centreDelta < 0f) return -1f;
            return relativeVelocity > 0f ? -1f : 1f;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity); }

        // The nearest enabled, active collider whose world box the ray enters (slab method); a ray that
        // starts inside a box does not hit it, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in colliders.ToArray())
            {
                // Layers are not checked: a collider on the Ignore Raycast layer is hit here,
                // though Unity's default raycast mask leaves it out.
                if (!c.Live) continue;
                // The hit is taken on the world box, so on a rotated static box the ray can hit
                // before reaching the box's faces, or where Unity, testing the true shape, reports
                // no hit.
                Bounds b = c.bounds;
                Vector3 bmin = b.min, bmax = b.max;
                float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
                int enterAxis = -1;
                float enterSign = 0f;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = origin[axis], dd = dir[axis];
                    if (Math.Abs(dd) < 1e-12f)
                    {
                        if (o < bmin[axis] || o > bmax[axis]) miss = true;
                        continue;
                    }
                    float t1 = (bmin[axis] - o) / dd, t2 = (bmax[axis] - o) / dd;
                    float sign = -1f;
                    if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                    if (t1 > tEnter) { tEnter = t1; enterAxis = axis; enterSign = sign; }
                    if (t2 < tExit) tExit = t2;
                    if (tEnter > tExit) miss = true;
                }
                if (miss || enterAxis < 0 || tEnter < 0f || tEnter > best) continue;
                best = tEnter;
                found = true;
                Vector3 n = Vector3.zero;
                n[enterAxis] = enterSign;
                hitInfo.m_Point = origin + dir * tEnter;
                hitInfo.m_Distance = tEnter;
                hitInfo.m_Normal = n;
                hitInfo.m_Collider = c;
            }
            return found;
        }
    }
}
