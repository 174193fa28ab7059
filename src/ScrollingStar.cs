/*
 * Scrolls a shooting-star object down. Once it falls below bottomY, it is placed back at topY at a
 * random X between minX and maxX, so the same object keeps reappearing from the top. Its speed can
 * be changed at runtime.
 */
using UnityEngine;

/// <summary>
/// 流れ星専用の下方向スクロール処理。
/// 通常背景スクロールとは分離されている。
/// </summary>
public class ScrollingStar : MonoBehaviour
{
    [Header("Scroll Settings")]
[SerializeField]
    private float scrollSpeed = 2f;

    [Header("Loop Settings")]
[SerializeField]
    private float bottomY = -10.2f;

    [SerializeField]
    private float topY = 10.2f;

    [SerializeField]
    private float minX = -2.5f;

    [SerializeField]
    private float maxX = 12.5f;

    public float ScrollSpeed => scrollSpeed;

    void Update()
    {
        Scroll();
        LoopIfNeeded();
    }

    /// <summary>
    /// 流星だけの下方向スクロール速度を差し替える。
    /// </summary>
    public void SetScrollSpeed(float newScrollSpeed)
    {
        scrollSpeed = Mathf.Max(0f, newScrollSpeed);
    }

    void Scroll()
    {
        transform.position += Vector3.down * scrollSpeed * Time.deltaTime;
    }

    void LoopIfNeeded()
    {
        if (transform.position.y >= bottomY)
        {
            return;
        }

        Vector3 position = transform.position;

        // Unlike the background wrap, this drops any overshoot and restarts the star at exactly
        // topY; Random.Range for floats can return either end.
        position.x = Random.Range(minX, maxX);
        position.y = topY;

        transform.position = position;
    }

    /// <summary>
    /// Keeps the speed non-negative and each range ordered, so the random X range and the reset
    /// height stay consistent.
    /// </summary>
    void OnValidate()
    {
        if (scrollSpeed < 0f)
        {
            scrollSpeed = 0f;
        }

        if (maxX < minX)
        {
            maxX = minX;
        }

        if (topY < bottomY)
        {
            topY = bottomY;
        }
    }
}
