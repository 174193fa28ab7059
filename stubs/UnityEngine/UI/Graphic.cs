// Stand-in for the engine: base of the UI graphics; holds color and material, draws nothing.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
    }
}
