// Stand-in for Unity's physics (no physics engine is rebuilt): non-kinematic Rigidbodies with
// gravity fall; colliders have world boxes (oriented, from position, rotation and scale); when two
// boxes start or stop overlapping the scripts get OnCollisionEnter/Stay/Exit (the mover comes to
// rest on the other) or OnTriggerEnter/Stay/Exit (only pairs a script listens to are tested);
// Physics.Raycast tests rays against the boxes with a layer mask.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true, freezeRotation, detectCollisions = true, useConeFriction;
        public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7;
        public Vector3 velocity, angularVelocity;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyInterpolation interpolation;
        internal bool sleeping;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Velocity changes at once, so the new value can be read back before the next step; Unity
        /// gathers forces and applies them during the next simulation step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
        /// <summary>
        /// The position is ignored, so no torque results; Unity also spins the body when the point
        /// is off its centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
        /// <summary>
        /// Torque is divided by mass, not by the body's inertia tensor as in Unity, so a body's
        /// shape and size do not change how fast it spins up.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!freezeRotation) angularVelocity += torque / mass * (mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.fixedDeltaTime : 1); }
        /// <summary>
        /// The full force acts along the line from the centre whatever the distance, and radius is
        /// ignored; Unity weakens the push with distance and gives none outside the radius.
        /// </summary>
        public void AddExplosionForce(float force, Vector3 position, float radius) => AddForce((transform.position - position).normalized * force, ForceMode.Impulse);
        /// <summary>
        /// The transform moves at once; Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;
    }

    public class Collider : Component
    {
        internal bool enabledValue = true;
        public bool enabled { get => enabledValue; set => enabledValue = value; }
        public bool isTrigger;
        PhysicMaterial shared, instance;
        public PhysicMaterial sharedMaterial { get => shared; set { shared = value; instance = null; } }
        /// <summary>The collider's own material: the first read makes an instance of the shared one (of the default one when none is set).</summary>
        public PhysicMaterial material
        {
            get
            {
                if (instance == null) instance = shared == null ? new PhysicMaterial("Default (Instance)") : new PhysicMaterial(shared.name + " (Instance)") { bounciness = shared.bounciness, dynamicFriction = shared.dynamicFriction, staticFriction = shared.staticFriction };
                return instance;
            }
            set { shared = value; instance = value; }
        }
        public Rigidbody attachedRigidbody { get { for (var t = transform; t != null; t = t.parent) { var r = t.gameObject.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;
        public Bounds bounds
        {
            get
            {
                var corners = Physics.Corners(this);
                Vector3 min = corners[0], max = corners[0];
                foreach (var c in corners) { min = Vector3.Min(min, c); max = Vector3.Max(max, c); }
                return new Bounds((min + max) / 2, max - min);
            }
        }
        public Vector3 ClosestPointOnBounds(Vector3 p) { var b = bounds; return Vector3.Max(b.min, Vector3.Min(b.max, p)); }
        public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Physics.RayBox(this, ray, maxDistance, out hit);
        internal override void CloneFrom(Component source, Dictionary<Object, Object> map)
        {
            var c = (Collider)source;
            enabledValue = c.enabledValue; shared = c.shared;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalCenter => center;
        /// <summary>
        /// Spheres take part in rays and overlaps as the cube around them, unlike Unity's round
        /// test, so a ray can hit a corner that a sphere would miss.
        /// </summary>
        internal override Vector3 LocalSize => Vector3.one * radius * 2;
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2;
        public int direction = 1;
        internal override Vector3 LocalCenter => center;
        /// <summary>
        /// The capsule likewise becomes a box: its length along the direction axis is the height,
        /// or the diameter when that is larger.
        /// </summary>
        internal override Vector3 LocalSize { get { var s = Vector3.one * radius * 2; s[direction] = Math.Max(height, radius * 2); return s; } }
    }
    /// <summary>The mesh is not known here: a unit box around the object.</summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 1 << 2;
        public static bool queriesHitTriggers = true;
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            Player.FixedTick += Step;
            Player.Cleared += () => { touching.Clear(); gravity = new Vector3(0, -9.81f, 0); };
        }
        /// <summary>Called by the player so the physics step is hooked before the first frame.</summary>
        public static void Init() { }

        internal static Vector3[] Corners(Collider c)
        {
            // The world place, rotation and scale, gathered once up the hierarchy.
            Vector3 pos = Vector3.zero, scale = Vector3.one;
            Quaternion rot = Quaternion.identity;
            for (var t = c.transform; t != null; t = t.parent)
            {
                pos = t.localPosition + t.localRotation * Vector3.Scale(t.localScale, pos);
                rot = t.localRotation * rot;
                scale = Vector3.Scale(t.localScale, scale);
            }
            Vector3 h = c.LocalSize / 2, o = c.LocalCenter;
            var list = new Vector3[8];
            for (int i = 0; i < 8; i++)
                list[i] = pos + rot * Vector3.Scale(scale, o + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
            return list;
        }

        static IEnumerable<Collider> Active() => Object.FindObjectsOfType<Collider>().Where(c => c.enabledValue);

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray.origin, ray.direction, out hit, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
            hit = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }
        /// <summary>Every collider the ray crosses, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Active())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
                if (RayBox(c, ray, maxDistance, out var h)) hits.Add(h);
            }
            // Hits come back sorted by distance; Unity makes no promise on the order of RaycastAll
            // results.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        internal static bool RayBox(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var toLocal = c.transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint(ray.origin) - c.LocalCenter, d = toLocal.MultiplyVector(ray.direction);
            Vector3 h = c.LocalSize / 2;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < -h[i] || o[i] > h[i]) return false; continue; }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmax < 0) return false;
            // A ray starting inside a box hits it at distance zero; Unity does not report
            // colliders that contain the ray's origin.
            float t = Math.Max(tmin, 0);
            Vector3 localPoint = o + d * t + c.LocalCenter;
            Vector3 point = c.transform.TransformPoint(localPoint);
            float dist = (point - ray.origin).magnitude;
            if (dist > maxDistance) return false;
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0 ? -1 : 1;
            hit = new RaycastHit { point = point, distance = dist, collider = c, normal = c.transform.TransformDirection(n).normalized };
            return true;
        }

        /// <summary>Separating axis test of two oriented boxes; gives the push that separates b from a.</summary>
        static bool Overlap(Collider a, Collider b, out Vector3 push)
        {
            push = Vector3.zero;
            Vector3[] ca = Corners(a), cb = Corners(b);
            var axes = new List<Vector3>();
            Vector3[] ea = { ca[1] - ca[0], ca[2] - ca[0], ca[4] - ca[0] }, eb = { cb[1] - cb[0], cb[2] - cb[0], cb[4] - cb[0] };
            axes.AddRange(ea); axes.AddRange(eb);
            foreach (var x in ea) foreach (var y in eb) axes.Add(Vector3.Cross(x, y));
            float best = float.PositiveInfinity;
            foreach (var raw in axes)
            {
                if (raw.sqrMagnitude < 1e-8f) continue;
                var axis = raw.normalized;
                float amin = float.PositiveInfinity, amax = float.NegativeInfinity, bmin = amin, bmax = amax;
                foreach (var p in ca) { float v = Vector3.Dot(p, axis); amin = Math.Min(amin, v); amax = Math.Max(amax, v); }
                foreach (var p in cb) { float v = Vector3.Dot(p, axis); bmin = Math.Min(bmin, v); bmax = Math.Max(bmax, v); }
                float depth = Math.Min(amax - bmin, bmax - amin);
                if (depth < -0.005f) return false;
                // Boxes only touching (within the tolerance) need no push.
                if (depth < best) { best = depth; push = axis * (amax - bmin < bmax - amin ? 1 : -1) * Math.Max(depth, 0); }
            }
            return true;
        }

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var colliders = Active().ToList();
            // Each collider's body and world box, found once a step (the broad phase).
            var bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var boxes = colliders.ToDictionary(c => c, c => c.bounds);
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic || rb.sleeping) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                if (rb.drag > 0) rb.velocity *= Math.Max(0, 1 - rb.drag * dt);
                var c = rb.constraints;
                if ((c & RigidbodyConstraints.FreezePositionX) != 0) rb.velocity.x = 0;
                if ((c & RigidbodyConstraints.FreezePositionY) != 0) rb.velocity.y = 0;
                if ((c & RigidbodyConstraints.FreezePositionZ) != 0) rb.velocity.z = 0;
                rb.transform.position += rb.velocity * dt;
                if (!rb.freezeRotation && (c & RigidbodyConstraints.FreezeRotation) == 0 && rb.angularVelocity.sqrMagnitude > 1e-8f)
                    rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * Mathf.Rad2Deg * dt, rb.angularVelocity) * rb.transform.rotation;
                // The mover comes to rest on what it lands on.
                foreach (var mine in rb.GetComponentsInChildren<Collider>().Where(x => x.enabledValue && !x.isTrigger))
                {
                    var mineBox = mine.bounds;
                    foreach (var other in colliders)
                    {
                        if (!mineBox.Intersects(boxes[other]) || other.isTrigger || ReferenceEquals(bodies[other], rb) || other == mine) continue;
                        if (Overlap(other, mine, out var push) && push.magnitude > 0.001f)
                        {
                            // Only the velocity into the surface is removed; no bounciness or
                            // friction from the physic materials is applied, unlike Unity.
                            rb.transform.position += push;
                            mineBox.center += push;
                            var n = push.normalized;
                            float vn = Vector3.Dot(rb.velocity, n);
                            if (vn < 0) rb.velocity -= n * vn;
                        }
                    }
                }
                foreach (var mine in rb.GetComponentsInChildren<Collider>().Where(x => boxes.ContainsKey(x))) boxes[mine] = mine.bounds;
            }
            Contacts(colliders, bodies, boxes);
        }

        static void Contacts(List<Collider> colliders, Dictionary<Collider, Rigidbody> bodies, Dictionary<Collider, Bounds> boxes)
        {
            var now = new HashSet<(Collider, Collider)>();
            // Only pairs with a collider whose scripts listen are tested.
            foreach (var a in colliders)
            {
                var ra = bodies[a];
                bool onTrigger = Listens(a, ra, true), onCollision = Listens(a, ra, false);
                if (!onTrigger && !onCollision) continue;
                var ba = boxes[a];
                ba.extents += Vector3.one * 0.01f;
                foreach (var b in colliders)
                {
                    if (b == a || !ba.Intersects(boxes[b])) continue;
                    var rb = bodies[b];
                    if (ra == null && rb == null || ReferenceEquals(ra, rb)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!(trigger ? onTrigger : onCollision)) continue;
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    if (!Overlap(a, b, out _)) continue;
                    now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            }
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToArray())
            {
                touching.Remove(pair);
                Notify(pair.Item1, pair.Item2, "Exit");
            }
            foreach (var pair in now)
            {
                bool isNew = touching.Add(pair);
                Notify(pair.Item1, pair.Item2, isNew ? "Enter" : "Stay");
            }
        }

        static readonly Dictionary<(Type, bool), bool> listening = new Dictionary<(Type, bool), bool>();
        /// <summary>Whether a script on the collider's object or its body's takes trigger (or collision) messages.</summary>
        static bool Listens(Collider c, Rigidbody body, bool trigger) => Has(c.gameObject, trigger) || body != null && Has(body.gameObject, trigger);
        static bool Has(GameObject go, bool trigger)
        {
            foreach (var comp in go.components)
            {
                if (!(comp is MonoBehaviour mb)) continue;
                if (!listening.TryGetValue((mb.GetType(), trigger), out bool has))
                {
                    string prefix = trigger ? "OnTrigger" : "OnCollision";
                    listening[(mb.GetType(), trigger)] = has = Messages.Has(mb, prefix + "Enter") || Messages.Has(mb, prefix + "Stay") || Messages.Has(mb, prefix + "Exit");
                }
                if (has) return true;
            }
            return false;
        }

        static void Notify(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self || !other) continue;
                object arg = other;
                if (!trigger)
                {
                    // The single contact point is the nearest point on the other's world box to
                    // this object's position, not the real point of touch that Unity reports.
                    var point = other.ClosestPointOnBounds(self.transform.position);
                    arg = new Collision
                    {
                        collider = other,
                        relativeVelocity = (other.attachedRigidbody?.velocity ?? Vector3.zero) - (self.attachedRigidbody?.velocity ?? Vector3.zero),
                        contacts = new[] { new ContactPoint { point = point, normal = (self.transform.position - point).normalized, thisCollider = self, otherCollider = other } }
                    };
                }
                string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
                var targets = new List<GameObject> { self.gameObject };
                var body = self.attachedRigidbody;
                if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
                foreach (var go in targets)
                    if (go && go.activeInHierarchy)
                        foreach (var mb in go.GetComponents<MonoBehaviour>())
                            if (mb.enabledValue || !trigger) Messages.Send(mb, message, arg, true);
            }
        }
    }
}
