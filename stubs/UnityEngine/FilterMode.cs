// Stand-in for the engine: texture filtering choices.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear
    }
}
