// Stand-in for the engine: a 2D body. It holds what is set; only `simulated` takes part in the trigger rule.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;

        public Vector2 linearVelocity { get; set; }

        public float angularVelocity { get; set; }
    }
}
