// Stand-in for the engine: a gamepad d-pad; its direction is set by the host.
namespace UnityEngine.InputSystem.Controls
{
    public class DpadControl : InputControl<Vector2>
    {
    }
}
