// Stand-in for the engine: TextMeshPro text base; holds the text and font size, draws nothing.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 36f;
    }
}
