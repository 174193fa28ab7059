// Stand-in for the engine: whether scene searches include objects on inactive GameObjects.
namespace UnityEngine
{
    public enum FindObjectsInactive
    {
        Exclude,
        Include
    }

    public enum FindObjectsSortMode
    {
        None
    }
}
