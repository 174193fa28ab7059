// Stand-in for the engine: mesh renderer; holds what is set, draws nothing.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
