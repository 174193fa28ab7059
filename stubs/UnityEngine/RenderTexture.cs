// Stand-in for the engine: render texture; holds its size and settings, renders nothing.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public int antiAliasing = 1;
        public bool useMipMap;
        public bool autoGenerateMips = true;

        // Depth and format are taken for the engine's signature; nothing uses them.
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        // Nothing to allocate: the texture is ready as soon as it exists.
        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }
}
