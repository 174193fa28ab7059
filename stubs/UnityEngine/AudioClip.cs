// Stand-in for the engine: audio clip; a named placeholder with no sound data.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // For the host: a placeholder clip with a name.
        public AudioClip(string name)
        {
            this.name = name;
        }
    }
}
