// Stand-in for the engine: a circle collider, its radius scaled by the transform.
namespace UnityEngine
{
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            }
        }

        internal override Vector2 WorldSize
        {
            get { return new Vector2(WorldRadius * 2f, WorldRadius * 2f); }
        }
    }
}
