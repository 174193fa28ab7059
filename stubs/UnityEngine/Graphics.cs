// Stand-in for the engine: graphics calls; draws nothing, only counts blits for the host.
namespace UnityEngine
{
    public static class Graphics
    {
        // For the host: how many blits ran, and the material of the last one (null for a plain copy).
        internal static int BlitCount;
        internal static Material LastBlitMaterial;

        public static void Blit(Texture source, RenderTexture dest)
        {
            BlitCount++;
            LastBlitMaterial = null;
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            BlitCount++;
            LastBlitMaterial = mat;
        }
    }
}
