// Stand-in for the engine: sprite; a named placeholder with no image.
namespace UnityEngine
{
    public class Sprite : Object
    {
        // For the host: a placeholder sprite with a name.
        public Sprite(string name)
        {
            this.name = name;
        }
    }
}
