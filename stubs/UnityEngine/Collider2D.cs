// Stand-in for the engine: a 2D collider shape; the host's trigger step tests overlaps between them.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        public Bounds bounds
        {
            // For a box on a rotated transform this stays an unrotated box, while Unity's bounds
            // enclose the rotated shape.
            get { return new Bounds(WorldCenter, WorldSize); }
        }

        internal Vector2 WorldCenter
        {
            get { return transform.TransformPoint(offset); }
        }

        internal virtual Vector2 WorldSize
        {
            get { return Vector2.zero; }
        }

        internal bool HasSimulatedBody()
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                Rigidbody2D body = current.GetComponent<Rigidbody2D>();
                if (body != null)
                {
                    return body.simulated;
                }
            }

            return false;
        }

        /// <summary>
        /// Boxes are compared here as unrotated rectangles, whereas Unity's 2D physics takes their
        /// rotation into account.
        /// </summary>
        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D circleA && b is CircleCollider2D circleB)
            {
                float reach = circleA.WorldRadius + circleB.WorldRadius;
                return (circleA.WorldCenter - circleB.WorldCenter).sqrMagnitude <= reach * reach;
            }

            if (a is CircleCollider2D circle)
            {
                return CircleTouchesBox(circle, b);
            }

            if (b is CircleCollider2D otherCircle)
            {
                return CircleTouchesBox(otherCircle, a);
            }

            Vector2 distance = a.WorldCenter - b.WorldCenter;
            Vector2 reachBoth = a.WorldSize + b.WorldSize;
            return Mathf.Abs(distance.x) * 2f <= reachBoth.x && Mathf.Abs(distance.y) * 2f <= reachBoth.y;
        }

        private static bool CircleTouchesBox(CircleCollider2D circle, Collider2D box)
        {
            Vector2 center = circle.WorldCenter;
            Vector2 boxCenter = box.WorldCenter;
            var half = new Vector2(box.WorldSize.x * 0.5f, box.WorldSize.y * 0.5f);
            var closest = new Vector2(
                Mathf.Clamp(center.x, boxCenter.x - half.x, boxCenter.x + half.x),
                Mathf.Clamp(center.y, boxCenter.y - half.y, boxCenter.y + half.y));
            float radius = circle.WorldRadius;
            return (center - closest).sqrMagnitude <= radius * radius;
        }
    }
}
