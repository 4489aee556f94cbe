// A stand-in for Unity (see README.md): 2D physics state and queries over collider bounds. There is
// no simulation: bodies move only where the host moves them, and the host sends the trigger and
// collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int value) { return new LayerMask { mask = value }; }

        public static int NameToLayer(string layerName) { return Layers.NameToLayer(layerName); }
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction { get; set; } = 0.4f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;

        /// <summary>Changes the velocity by force / mass over one fixed step.</summary>
        public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public bool usedByEffector { get; set; }

        /// <summary>An axis-aligned box from the transform's position and scale.</summary>
        public abstract Bounds bounds { get; }

        internal Vector3 Center { get { return transform.TransformPoint(offset); } }
        internal Vector3 Scale { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), 1); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        /// <summary>
        /// Rotation is ignored, so a turned box keeps its unrotated extent. Unity's bounds enclose
        /// the rotated shape.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(Center, Vector3.Scale(size, Scale)); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                float r = radius * Math.Max(Scale.x, Scale.y);
                return new Bounds(Center, new Vector3(2 * r, 2 * r, 0));
            }
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        public override Bounds bounds
        {
            get
            {
                Vector3[] world = points.Select(p => transform.TransformPoint(p + offset)).ToArray();
                Vector3 min = new Vector3(world.Min(p => p.x), world.Min(p => p.y), 0);
                Vector3 max = new Vector3(world.Max(p => p.x), world.Max(p => p.y), 0);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public class PlatformEffector2D : Behaviour
    {
        public int colliderMask { get; set; } = -1;
    }

    public class Collision2D
    {
        internal Collider2D other;

        public GameObject gameObject { get { return other.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        /// <summary>The live, active, enabled colliders on the mask's layers.</summary>
        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Runtime.sceneObjects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.ComponentsOf<Collider2D>()).Where(c => c.enabled);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c =>
            {
                // Every collider shape is tested as its axis-aligned bounding box, so the corners
                // of a circle's box count as touching. Unity tests the real shape.
                Vector2 closest = c.bounds.ClosestPoint(point);
                return Vector2.Distance(closest, point) <= radius;
            }).ToArray();
        }

        /// <summary>The nearest collider whose bounds the ray meets within distance; a ray starting inside one hits it.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction.Normalize();
            RaycastHit2D best = new RaycastHit2D();
            foreach (Collider2D c in Colliders(layerMask))
            {
                // Ray hits are likewise found against the boxes from bounds rather than the
                // colliders' real shapes.
                Bounds b = c.bounds;
                float near = 0, far = distance;
                if (!Slab(origin.x, direction.x, b.min.x, b.max.x, ref near, ref far) || !Slab(origin.y, direction.y, b.min.y, b.max.y, ref near, ref far)) continue;
                if (best.collider == null || near < best.distance)
                    best = new RaycastHit2D { collider = c, distance = near, point = origin + direction * near };
            }
            return best;
        }

        static bool Slab(float start, float dir, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(dir) < 1e-8f) return start >= min && start <= max;
            float t1 = (min - start) / dir, t2 = (max - start) / dir;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }
}
