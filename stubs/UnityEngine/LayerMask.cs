// Stand-in for the engine: layer names; a fixed table of the built-in layers and the game's own.
namespace UnityEngine
{
    public struct LayerMask
    {
        // Returns -1 for a name that is not a layer.
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                case "Player": return 6;
                case "Enemy": return 7;
                default: return -1;
            }
        }
    }
}
