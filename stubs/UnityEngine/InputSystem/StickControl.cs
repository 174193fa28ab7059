// Stand-in for the engine: a gamepad stick; its direction is set by the host.
namespace UnityEngine.InputSystem.Controls
{
    public class StickControl : InputControl<Vector2>
    {
    }
}
