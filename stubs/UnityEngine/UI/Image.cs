// Stand-in for the engine: UI image; holds its sprite, draws nothing.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;
    }
}
