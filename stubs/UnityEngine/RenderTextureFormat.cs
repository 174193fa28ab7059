// Stand-in for the engine: render texture formats (only the one the scripts name).
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32
    }
}
