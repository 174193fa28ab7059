// Stand-in for the engine: canvas group; holds its alpha, draws nothing.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
