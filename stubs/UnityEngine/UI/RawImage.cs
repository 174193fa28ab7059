// Stand-in for the engine: UI raw image; holds its texture and UV rectangle, draws nothing.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }
}
