// Stand-in for the engine: UI rectangle transform; holds the layout values and computes its rect, lays out nothing.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition = Vector2.zero;
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        // Size = the parent's size spread between the anchors, plus sizeDelta. A RectTransform with
        // no RectTransform parent sits in the screen, as a root canvas does.
        public Rect rect
        {
            get
            {
                float parentWidth;
                float parentHeight;
                RectTransform parentRect = parent as RectTransform;
                if (parentRect != null)
                {
                    Rect parentArea = parentRect.rect;
                    parentWidth = parentArea.width;
                    parentHeight = parentArea.height;
                }
                else
                {
                    parentWidth = Screen.width;
                    parentHeight = Screen.height;
                }

                float width = parentWidth * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float height = parentHeight * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * width, -pivot.y * height, width, height);
            }
        }
    }
}
