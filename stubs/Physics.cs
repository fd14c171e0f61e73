// Stand-in for the Unity engine's 2D physics (no registry serves the engine): box colliders, bodies that
// fall and stand on solid colliders, trigger enter, Raycast and CircleCast. Plain, not the engine's solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>The box in the world, grown by grow on every side; the object's scale mirrors the offset.</summary>
        internal (Vector2 min, Vector2 max) Box(float grow = 0)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 center = transform.position + Vector3.Scale(offset, scale);
            var half = new Vector2(size.x * Math.Abs(scale.x) / 2 + grow, size.y * Math.Abs(scale.y) / 2 + grow);
            return (center - half, center + half);
        }

        internal bool Overlaps(BoxCollider2D other)
        {
            var (a, b) = (Box(), other.Box());
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
        }
    }

    public enum ForceMode2D { Force }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float mass = 1, gravityScale = 1;
        internal Vector2 force;

        public void AddForce(Vector2 force, ForceMode2D mode) => this.force += force;
    }

    /// <summary>
    /// Only the collider is filled in here; Unity's RaycastHit2D also carries point, normal,
    /// distance and fraction.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        static readonly Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new();

        internal static void Step()
        {
            float dt = Time.deltaTime;
            var boxes = Runtime.Live<BoxCollider2D>();
            foreach (var body in Runtime.Live<Rigidbody2D>())
            {
                body.linearVelocity += body.force * (dt / body.mass) + gravity * (body.gravityScale * dt);
                body.force = Vector2.zero;
                body.transform.position += (Vector3)(body.linearVelocity * dt);
                var own = body.GetComponent<BoxCollider2D>();
                if (own == null || own.isTrigger) continue;
                // Contacts in this stub only set a falling body on the top of a non-trigger box
                // that has no Rigidbody2D. Unity's solver also separates bodies sideways, from
                // below and from other bodies.
                foreach (var floor in boxes)
                    if (!floor.isTrigger && floor.GetComponent<Rigidbody2D>() == null && own.Overlaps(floor))
                    {
                        // Stands on the top of the floor, its velocity stopped.
                        float scale = body.transform.lossyScale.y, top = floor.Box().max.y;
                        Vector3 position = body.transform.position;
                        body.transform.position = new Vector3(position.x, top - (own.offset.y * scale - own.size.y * Math.Abs(scale) / 2), position.z);
                        body.linearVelocity = Vector2.zero;
                    }
            }

            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            var entered = new List<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < boxes.Length; i++)
                for (int j = i + 1; j < boxes.Length; j++)
                {
                    var pair = (boxes[i], boxes[j]);
                    // Unity sends OnTriggerEnter2D only when one of the pair has a Rigidbody2D.
                    // This stub sends it for any overlapping pair that includes a trigger, and
                    // sends no stay or exit messages.
                    if ((pair.Item1.isTrigger || pair.Item2.isTrigger) && pair.Item1.Overlaps(pair.Item2) && now.Add(pair) && !touching.Contains(pair))
                        entered.Add(pair);
                }
            touching = now;
            foreach (var (a, b) in entered)
            {
                a.gameObject.SendMessage("OnTriggerEnter2D", b);
                b.gameObject.SendMessage("OnTriggerEnter2D", a);
            }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            CircleCast(origin, 0, direction, distance, layerMask);

        /// <summary>The nearest active collider on the mask that the cast meets; one that holds the origin counts.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            RaycastHit2D nearest = default;
            float nearestDistance = float.PositiveInfinity;
            foreach (var box in Runtime.Live<BoxCollider2D>())
            {
                if ((layerMask & 1 << box.gameObject.layer) == 0) continue;
                var (min, max) = box.Box(radius);
                float enter = 0, exit = distance;
                if (Slab(origin.x, direction.x, min.x, max.x, ref enter, ref exit) &&
                    Slab(origin.y, direction.y, min.y, max.y, ref enter, ref exit) && enter < nearestDistance)
                {
                    nearestDistance = enter;
                    nearest.collider = box;
                }
            }
            return nearest;
        }

        static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float exit)
        {
            if (direction == 0) return origin >= min && origin <= max;
            float a = (min - origin) / direction, b = (max - origin) / direction;
            enter = Math.Max(enter, Math.Min(a, b));
            exit = Math.Min(exit, Math.Max(a, b));
            return enter <= exit;
        }
    }
}
