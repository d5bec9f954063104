// Stand-in for the Unity engine (UnityEngine 2D physics): bodies that fall or are moved, box colliders, enter messages, point raycasts; no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
    }

    public sealed class Rigidbody2D : Component
    {
        bool m_HasMovePosition;
        Vector2 m_MovePosition;
        bool m_HasMoveRotation;
        float m_MoveRotation;

        [field: SerializeField]
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;

        [field: SerializeField]
        public float gravityScale { get; set; } = 1f;

        /// <summary>
        /// Setter only in this stub; Unity's isKinematic can also be read, giving true for a
        /// kinematic body.
        /// </summary>
        public bool isKinematic
        {
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public Vector2 velocity { get; set; }

        /// <summary>The transform's world position.</summary>
        public Vector2 position => transform.position;

        /// <summary>The transform's world z angle in degrees.</summary>
        public float rotation => transform.eulerAngles.z;

        /// <summary>Applied at the next physics step (a direct move of the transform before then cancels it).</summary>
        public void MovePosition(Vector2 position)
        {
            m_HasMovePosition = true;
            m_MovePosition = position;
        }

        public void MoveRotation(float angle)
        {
            m_HasMoveRotation = true;
            m_MoveRotation = angle;
        }

        internal void ResetMotion()
        {
            velocity = Vector2.zero;
            m_HasMovePosition = false;
            m_HasMoveRotation = false;
        }

        /// <summary>Requested moves first; otherwise dynamic bodies fall and moving bodies follow their velocity.</summary>
        internal void Step(float dt)
        {
            var t = transform;
            if (m_HasMoveRotation)
            {
                m_HasMoveRotation = false;
                t.rotation = Quaternion.Euler(0, 0, m_MoveRotation);
            }
            if (m_HasMovePosition)
            {
                m_HasMovePosition = false;
                t.position = new Vector3(m_MovePosition.x, m_MovePosition.y, t.position.z);
                return;
            }
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += Physics2D.gravity * gravityScale * dt;
            }
            if (velocity != Vector2.zero)
            {
                Vector3 p = t.position;
                t.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
            }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        [field: SerializeField]
        public bool isTrigger { get; set; }

        internal abstract Physics2D.Box WorldBox();

        internal Rigidbody2D AttachedBody()
        {
            for (var t = transform; t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.GetComponent<Rigidbody2D>() is Rigidbody2D body) return body;
            }
            return null;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [field: SerializeField]
        public Vector2 size { get; set; } = new Vector2(1, 1);

        /// <summary>The box in world space: size × lossy scale, turned with the world rotation.</summary>
        internal override Physics2D.Box WorldBox()
        {
            var t = transform;
            Vector3 scale = t.lossyScale;
            Quaternion r = t.rotation;
            return new Physics2D.Box(
                t.position,
                r * Vector3.right,
                r * Vector3.up,
                Math.Abs(size.x * scale.x) / 2,
                Math.Abs(size.y * scale.y) / 2);
        }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other;
        }

        /// <summary>The other side's collider.</summary>
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        readonly Collider2D m_Collider;

        internal RaycastHit2D(Collider2D collider)
        {
            m_Collider = collider;
        }

        /// <summary>Null when nothing was hit.</summary>
        public Collider2D collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public static class Physics2D
    {
        static readonly Vector2 s_DefaultGravity = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> s_Contacts =
            new HashSet<(Collider2D, Collider2D)>(new PairComparer());

        public static Vector2 gravity { get; set; } = s_DefaultGravity;

        /// <summary>
        /// The enabled, active scene collider that contains `origin` (the smallest if several), as a
        /// ray from the camera straight into the screen finds it.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction argument is ignored here and only the box at the origin point is
            // tested, whereas Unity's Physics2D.Raycast casts along the direction and reports the
            // first collider the ray meets.
            Collider2D best = null;
            float bestArea = float.MaxValue;
            foreach (var collider in LiveColliders())
            {
                var box = collider.WorldBox();
                float area = box.hx * box.hy;
                if (box.Contains(origin) && area < bestArea)
                {
                    best = collider;
                    bestArea = area;
                }
            }
            return new RaycastHit2D(best);
        }

        internal static void Reset()
        {
            gravity = s_DefaultGravity;
            s_Contacts.Clear();
        }

        internal static void Forget(Collider2D collider)
        {
            s_Contacts.RemoveWhere(p => ReferenceEquals(p.Item1, collider) || ReferenceEquals(p.Item2, collider));
        }

        static List<Collider2D> LiveColliders()
        {
            var colliders = new List<Collider2D>();
            foreach (var go in Engine.SceneList())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components)
                {
                    if (c is Collider2D collider && collider.enabled) colliders.Add(collider);
                }
            }
            return colliders;
        }

        static bool Live(Collider2D c) => !c.m_Destroyed && c.enabled && c.m_GameObject.Live;

        /// <summary>
        /// Moves the bodies, then sends the enter messages of every pair that starts to overlap
        /// (at least one side with a body, not both on the same body or object).
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var go in Engine.SceneList())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components)
                {
                    if (c is Rigidbody2D body) body.Step(dt);
                }
            }
            var colliders = LiveColliders();
            var boxes = new Box[colliders.Count];
            var bodies = new Rigidbody2D[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                boxes[i] = colliders[i].WorldBox();
                bodies[i] = colliders[i].AttachedBody();
            }
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    if (ReferenceEquals(a.m_GameObject, b.m_GameObject) || (bodies[i] == null && bodies[j] == null) ||
                        ReferenceEquals(bodies[i], bodies[j]) || !Live(a) || !Live(b))
                    {
                        continue;
                    }
                    var key = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    if (!Box.Overlap(boxes[i], boxes[j]))
                    {
                        s_Contacts.Remove(key);
                        continue;
                    }
                    if (!s_Contacts.Add(key)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    string message = trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D";
                    Engine.SendToObject(a.m_GameObject, message, trigger ? b : (object)new Collision2D(b));
                    if (Live(b))
                    {
                        Engine.SendToObject(b.m_GameObject, message, trigger ? a : (object)new Collision2D(a));
                    }
                }
            }
        }

        internal readonly struct Box
        {
            readonly Vector2 c;
            readonly Vector2 u;
            readonly Vector2 v;
            internal readonly float hx;
            internal readonly float hy;

            internal Box(Vector3 center, Vector3 axisX, Vector3 axisY, float hx, float hy)
            {
                c = center;
                u = Unit(axisX, new Vector2(1, 0));
                v = Unit(axisY, new Vector2(0, 1));
                this.hx = hx;
                this.hy = hy;
            }

            static Vector2 Unit(Vector2 a, Vector2 fallback)
            {
                float length = (float)Math.Sqrt(a.sqrMagnitude);
                return length < 1e-6f ? fallback : a / length;
            }

            static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

            internal bool Contains(Vector2 p)
            {
                Vector2 d = p - c;
                return Math.Abs(Dot(d, u)) <= hx && Math.Abs(Dot(d, v)) <= hy;
            }

            float Radius(Vector2 axis) => hx * Math.Abs(Dot(u, axis)) + hy * Math.Abs(Dot(v, axis));

            /// <summary>Separating axis test of two oriented boxes; touching counts as overlapping.</summary>
            internal static bool Overlap(Box a, Box b)
            {
                Vector2 d = b.c - a.c;
                foreach (var axis in new[] { a.u, a.v, b.u, b.v })
                {
                    if (Math.Abs(Dot(d, axis)) > a.Radius(axis) + b.Radius(axis)) return false;
                }
                return true;
            }
        }

        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) =>
                ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);

            public int GetHashCode((Collider2D, Collider2D) p) => HashCode.Combine(p.Item1.GetHashCode(), p.Item2.GetHashCode());
        }
    }
}
