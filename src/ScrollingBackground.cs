/*
 * Moves this background object down at a constant speed and, once it reaches bottomY, lifts it by
 * twice backgroundHeight; SetScrollSettings lets other code change the speed and loop bounds.
 */
using UnityEngine;

public class ScrollingBackground : MonoBehaviour
{
    [Header("Scroll Settings")]
[SerializeField]
    private float scrollSpeed = 4f;

    [Header("Loop Settings")]
[SerializeField]
    private float backgroundHeight = 20f;

    [SerializeField]
    private float bottomY = -20f;

    void Update()
    {
        Scroll();
        LoopIfNeeded();
    }

    /// <summary>
    /// ステージに応じて背景スクロール設定を切り替える。
    /// 背景の見た目差し替えは行わず、スクロール速度と折り返し設定だけを変更する。
    /// </summary>
    public void SetScrollSettings(float newScrollSpeed, float newBackgroundHeight, float newBottomY)
    {
        // The height floor of 0.01 keeps each wrap moving the object upward.
        scrollSpeed = Mathf.Max(0f, newScrollSpeed);
        backgroundHeight = Mathf.Max(0.01f, newBackgroundHeight);
        bottomY = newBottomY;
    }

    void Scroll()
    {
        transform.position += Vector3.down * scrollSpeed * Time.deltaTime;
    }

    void LoopIfNeeded()
    {
        if (transform.position.y <= bottomY)
        {
            Vector3 pos = transform.position;
            // Adding to y keeps the overshoot: with the defaults, y = -20.1 becomes 19.9.
            pos.y += backgroundHeight * 2f;
            transform.position = pos;
        }
    }
}
