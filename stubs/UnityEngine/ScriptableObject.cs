// Stand-in for the engine: a data asset, created by the host and never part of the scene.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            var instance = new T();
            instance.name = typeof(T).Name;
            return instance;
        }
    }
}
