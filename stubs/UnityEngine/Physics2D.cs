// Stand-in for the Unity engine (UnityEngine): plain 2D physics - bodies, axis-aligned box colliders, collisions, raycasts, layers, joints.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public sealed class Rigidbody2D : Component
    {
        RigidbodyType2D type;
        internal float angularVelocity;

        public RigidbodyType2D bodyType
        {
            get { return type; }
            set
            {
                type = value;
                if (value == RigidbodyType2D.Static)
                {
                    velocity = Vector2.zero;
                    angularVelocity = 0;
                }
            }
        }

        public float gravityScale { get; set; } = 1;
        public Vector2 velocity { get; set; }

        // A force acts for one physics step of 0.02 s on a body of mass 1.
        public void AddForce(Vector2 force)
        {
            if (type == RigidbodyType2D.Dynamic) velocity = velocity + force * 0.02f;
        }

        public void AddTorque(float torque)
        {
            // Torque is applied as if the body's inertia were 1, then turned into degrees per
            // second; Unity divides by the body's computed inertia instead.
            if (type == RigidbodyType2D.Dynamic) angularVelocity += torque * 0.02f * 180 / Mathf.PI;
        }
    }

    public class Collider2D : Behaviour
    {
        internal Vector2 offset;

        public bool isTrigger { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.up)
                {
                    Rigidbody2D rb = t.go.GetComponent<Rigidbody2D>();
                    if (!(rb is null)) return rb;
                }
                return null;
            }
        }

        internal virtual Vector2 Size { get { return Vector2.zero; } }

        internal bool Live { get { return !destroyed && enabled && go.live && go.activeInHierarchy; } }

        // World box: min corner and max corner.
        internal void Box(out Vector2 min, out Vector2 max)
        {
            // The box ignores the Transform's rotation and stays axis-aligned, unlike Unity, where
            // a BoxCollider2D turns with its object.
            Vector3 c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0));
            Vector3 s = transform.lossyScale;
            float hx = Math.Abs(Size.x * s.x) / 2, hy = Math.Abs(Size.y * s.y) / 2;
            min = new Vector2(c.x - hx, c.y - hy);
            max = new Vector2(c.x + hx, c.y + hy);
        }

        // The object that owns this collider's body: the topmost ancestor with a Rigidbody2D, else its own object.
        internal GameObject Group
        {
            get
            {
                GameObject g = go;
                for (Transform t = transform; !(t is null); t = t.up)
                {
                    if (!(t.go.GetComponent<Rigidbody2D>() is null)) g = t.go;
                }
                return g;
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 Size { get { return size; } }
    }

    public class Collision2D
    {
        internal Collider2D other;

        public Collider2D collider { get { return other; } }
        public GameObject gameObject { get { return other.gameObject; } }
        public Transform transform { get { return other.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider?.transform; } }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names are a fixed table in this stub, while Unity takes them from the project's
        /// layer settings; a name missing from this table gives -1 from NameToLayer and is skipped
        /// by GetMask.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Enemy", "Enemy1", "Enemy2", "Enemy3", "Enemy4" };

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }

        public static int GetMask(params string[] layerNames) { return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l); }
    }

    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    public class Joint2D : Behaviour
    {
    }

    public class AnchoredJoint2D : Joint2D
    {
    }

    /// <summary>
    /// Joints only hold their settings here: Simulate never reads them, so a HingeJoint2D and its
    /// limits constrain nothing, unlike in Unity.
    /// </summary>
    public sealed class HingeJoint2D : AnchoredJoint2D
    {
        public JointAngleLimits2D limits { get; set; }
    }

    public class Physics2D
    {
        static HashSet<long> touching = new HashSet<long>();

        internal static void Reset() { touching.Clear(); }

        static Collider2D[] Colliders()
        {
            return Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.comps.OfType<Collider2D>()).Where(c => c.Live).ToArray();
        }

        static bool Overlap(Vector2 amin, Vector2 amax, Vector2 bmin, Vector2 bmax, float slack)
        {
            return amin.x <= bmax.x + slack && bmin.x <= amax.x + slack && amin.y <= bmax.y + slack && bmin.y <= amax.y + slack;
        }

        static bool Above(Transform low, Transform high)
        {
            for (Transform t = high; !(t is null); t = t.up) if (t == (object)low) return true;
            return false;
        }

        // Colliders of one body tree (same topmost rigidbody owner, or one under the other) never touch each other.
        static bool Related(Collider2D a, GameObject ga, Collider2D b, GameObject gb)
        {
            return ga == (object)gb || Above(a.transform, b.transform) || Above(b.transform, a.transform);
        }

        // Moves the bodies, rests falling Dynamic bodies on other colliders, then reports new contacts.
        internal static void Simulate()
        {
            float dt = Time.deltaTime;
            // Triggers are dropped before both the movement and contact passes, so
            // OnTriggerEnter2D is never sent here, unlike Unity.
            Collider2D[] all = Colliders().Where(c => !c.isTrigger).ToArray();
            GameObject[] groups = all.Select(c => c.Group).ToArray();
            Rigidbody2D[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
            if (dt > 0)
            {
                foreach (GameObject g in Engine.objects.ToArray())
                {
                    Rigidbody2D rb = g.GetComponent<Rigidbody2D>();
                    if (rb is null || g.destroyed || !g.activeInHierarchy || rb.bodyType == RigidbodyType2D.Static) continue;
                    if (rb.bodyType == RigidbodyType2D.Dynamic) rb.velocity = rb.velocity + new Vector2(0, -9.81f * rb.gravityScale * dt);
                    Transform t = g.transform;
                    t.position = t.position + new Vector3(rb.velocity.x * dt, rb.velocity.y * dt, 0);
                    if (rb.angularVelocity != 0) t.rotation = t.rotation * Quaternion.Euler(0, 0, rb.angularVelocity * dt);
                    // Apart from landing in Rest, bodies pass through each other; Unity's solver
                    // would push overlapping Dynamic bodies apart.
                    if (rb.bodyType == RigidbodyType2D.Dynamic && rb.velocity.y <= 0) Rest(rb, all, groups, bodies);
                }
            }
            Vector2[] min = new Vector2[all.Length], max = new Vector2[all.Length];
            for (int i = 0; i < all.Length; i++) all[i].Box(out min[i], out max[i]);
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider2D, Collider2D>> began = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    if (!Dynamic(bodies[i]) && !Dynamic(bodies[j]) || !Overlap(min[i], max[i], min[j], max[j], 0.001f)) continue;
                    Collider2D a = all[i], b = all[j];
                    if (Related(a, groups[i], b, groups[j])) continue;
                    long key = (long)Math.Min(a.id, b.id) << 32 | (uint)Math.Max(a.id, b.id);
                    now.Add(key);
                    if (!touching.Contains(key)) began.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            }
            touching = now;
            foreach (KeyValuePair<Collider2D, Collider2D> p in began)
            {
                Enter(p.Key, p.Value);
                Enter(p.Value, p.Key);
            }
        }

        static bool Dynamic(Rigidbody2D rb) { return !(rb is null) && rb.bodyType == RigidbodyType2D.Dynamic; }

        static void Rest(Rigidbody2D rb, Collider2D[] all, GameObject[] groups, Rigidbody2D[] bodies)
        {
            for (int i = 0; i < all.Length; i++)
            {
                if (bodies[i] != (object)rb) continue;
                for (int j = 0; j < all.Length; j++)
                {
                    if (bodies[j] == (object)rb || Related(all[i], groups[i], all[j], groups[j])) continue;
                    all[i].Box(out Vector2 min, out Vector2 max);
                    all[j].Box(out Vector2 omin, out Vector2 omax);
                    // Lands only on a box it comes onto from above (its top below this box's middle), not on one met side by side.
                    if (!Overlap(min, max, omin, omax, 0) || omax.y > (min.y + max.y) / 2) continue;
                    Transform t = rb.transform;
                    t.position = t.position + new Vector3(0, omax.y - min.y, 0);
                    rb.velocity = Vector2.zero;
                    rb.angularVelocity = 0;
                }
            }
        }

        static void Enter(Collider2D self, Collider2D other)
        {
            Collision2D info = new Collision2D { other = other };
            GameObject owner = self.attachedRigidbody?.gameObject;
            Notify(self.gameObject, info);
            if (!(owner is null) && owner != (object)self.gameObject) Notify(owner, info);
        }

        static void Notify(GameObject g, Collision2D info)
        {
            if (g.destroyed || !g.activeInHierarchy) return;
            foreach (Component c in g.comps.ToArray())
            {
                // Only OnCollisionEnter2D is sent; this stub never raises OnCollisionStay2D or
                // OnCollisionExit2D, which Unity sends while bodies keep touching and after they
                // part.
                if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) Engine.Send(mb, "OnCollisionEnter2D", info);
            }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : default(RaycastHit2D);
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, direction, distance, layerMask).ToArray();
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance)
        {
            List<RaycastHit2D> hits = Cast(origin, direction, distance, ~(1 << 2));
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        // Slab test of the ray against every live box in the mask, nearest first; a ray starting inside a box hits it at 0.
        static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            float len = direction.magnitude;
            if (len == 0) return hits;
            Vector2 d = direction / len;
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.Box(out Vector2 min, out Vector2 max);
                double t0 = 0, t1 = distance;
                if (!Slab(origin.x, d.x, min.x, max.x, ref t0, ref t1) || !Slab(origin.y, d.y, min.y, max.y, ref t0, ref t1)) continue;
                hits.Add(new RaycastHit2D { collider = c, distance = (float)t0, point = origin + d * (float)t0 });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool Slab(float o, float d, float min, float max, ref double t0, ref double t1)
        {
            if (Math.Abs(d) < 1e-9) return o >= min && o <= max;
            double a = (min - o) / d, b = (max - o) / d;
            if (a > b)
            {
                double x = a;
                a = b;
                b = x;
            }
            t0 = Math.Max(t0, a);
            t1 = Math.Min(t1, b);
            return t0 <= t1;
        }
    }
}
