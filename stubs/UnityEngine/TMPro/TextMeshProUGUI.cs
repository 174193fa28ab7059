// Stand-in for the engine: TextMeshPro text on a UI canvas; holds what is set, draws nothing.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
