// Stand-in for UnityEngine's 2D physics: bodies, colliders, joints and effectors hold their values; nothing collides by itself (the host delivers OnTrigger*/OnCollision* messages); Physics2D.Raycast tests the enabled colliders' bounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezeRotation = 4 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public Vector2 centerOfMass { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }
        public float drag { get; set; }
        public bool fixedAngle { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;

        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }

        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        /// <summary>
        /// Velocity changes at once, even on a kinematic body. Unity applies the force at the next
        /// physics step, and a kinematic body ignores it.
        /// </summary>
        public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }
        public void AddTorque(float torque) { angularVelocity += torque / mass * Time.fixedDeltaTime; }
        /// <summary>
        /// Moves the transform at once, while Unity moves the body at the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) { this.position = position; }
        public void MoveRotation(float angle) { rotation = angle; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }
    }

    public class PhysicsMaterial2D : Object { }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        protected virtual Vector2 LocalSize { get { return Vector2.zero; } }

        public Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var size = LocalSize;
                // Ignores rotation and scales each axis separately, so rotated boxes and unevenly
                // scaled circles get other bounds than Unity gives. Unity's bounds enclose the
                // rotated shape and scale a circle's radius by the larger axis.
                return new Bounds(transform.TransformPoint(offset), new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        protected override Vector2 LocalSize { get { return size; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        protected override Vector2 LocalSize { get { return new Vector2(radius * 2f, radius * 2f); } }
    }

    public class PolygonCollider2D : Collider2D
    {
        private readonly List<Vector2[]> _paths = new List<Vector2[]> { new Vector2[0] };

        public int pathCount
        {
            get { return _paths.Count; }
            set
            {
                while (_paths.Count < value) _paths.Add(new Vector2[0]);
                if (_paths.Count > value) _paths.RemoveRange(value, _paths.Count - value);
            }
        }

        /// <summary>
        /// Keeps the caller's array, so later edits to it change the path; Unity copies the points.
        /// </summary>
        public void SetPath(int index, Vector2[] points) { _paths[index] = points; }

        protected override Vector2 LocalSize
        {
            get
            {
                // The box keeps this size but is centred on the offset, not on the points'
                // midpoint as in Unity.
                var all = _paths.SelectMany(p => p).ToArray();
                if (all.Length == 0) return Vector2.zero;
                return new Vector2(all.Max(p => p.x) - all.Min(p => p.x), all.Max(p => p.y) - all.Min(p => p.y));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            Vector2 local = transform.InverseTransformPoint(point);
            local -= offset;
            var inside = false;
            foreach (var path in _paths)
            {
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    if ((path[i].y > local.y) != (path[j].y > local.y) &&
                        local.x < (path[j].x - path[i].x) * (local.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                        inside = !inside;
                }
            }
            return inside;
        }
    }

    public struct ContactPoint2D
    {
        public Collider2D collider { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 point { get; set; }
    }

    /// <summary>A collision the host delivers with OnCollisionEnter2D/Stay2D/Exit2D.</summary>
    public class Collision2D
    {
        public GameObject gameObject { get; set; }
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public float distance { get; set; }
        public Vector2 point { get; set; }
    }

    public static class Physics2D
    {
        /// <summary>The nearest enabled, non-trigger collider whose bounds the ray enters, on the layers of the mask.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction.normalized;
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                // Triggers are always skipped here, while Unity's raycasts hit triggers by default
                // (Physics2D.queriesHitTriggers).
                if (!c.enabled || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                float tMin = 0f, tMax = distance;
                if (!Slab(origin.x, dir.x, b.min.x, b.max.x, ref tMin, ref tMax) || !Slab(origin.y, dir.y, b.min.y, b.max.y, ref tMin, ref tMax)) continue;
                if (tMin < best.distance) best = new RaycastHit2D { collider = c, distance = tMin, point = origin + dir * tMin };
            }
            return best.collider == null ? new RaycastHit2D() : best;
        }

        private static bool Slab(float origin, float dir, float min, float max, ref float tMin, ref float tMax)
        {
            if (Mathf.Abs(dir) < 1e-8f) return origin >= min && origin <= max;
            float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
            tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
            tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            return tMin <= tMax;
        }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool enableCollision { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
    }

    public struct JointAngleLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    public struct JointSuspension2D
    {
        public float angle { get; set; }
        public float dampingRatio { get; set; }
        public float frequency { get; set; }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public JointAngleLimits2D limits { get; set; }
    }

    public class SpringJoint2D : AnchoredJoint2D
    {
        public float dampingRatio { get; set; }
        public float distance { get; set; }
        public float frequency { get; set; }
    }

    public class WheelJoint2D : AnchoredJoint2D
    {
        public JointSuspension2D suspension { get; set; }
    }

    public class Effector2D : Behaviour { }

    public class AreaEffector2D : Effector2D
    {
        public float forceAngle { get; set; }
        public float forceMagnitude { get; set; }
    }
}
