// Stand-in for the engine: TextMeshPro text in the world, drawn through a MeshRenderer; holds what is set, draws nothing.
namespace TMPro
{
    [UnityEngine.RequireComponent(typeof(UnityEngine.MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
    }
}
