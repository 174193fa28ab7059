// Stand-in for the engine: a box collider, its size scaled by the transform (rotation is not applied).
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Vector2 WorldSize
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Vector2(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y));
            }
        }
    }
}
