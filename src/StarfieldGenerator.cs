/*
 * Fills a starfield once when the scene starts. It places starCount copies of a prefab at random
 * points in a rectangle, parented to this object, and gives each a random color from a palette and
 * a random scroll speed. Each star's SpriteRenderer and ScrollingStar are looked up on the
 * instance, and a star without them is left as it is. OnValidate keeps the count and speed range
 * from going negative or inverted.
 */
using UnityEngine;

/// <summary>
/// Generates stars for the starfield at the start of the scene.
/// シーン開始時に星空の星を生成するクラス。
/// </summary>
public class StarfieldGenerator : MonoBehaviour
{
    [Header("Prefab")]
    [SerializeField] private GameObject starPrefab;

    [Header("Generate Settings")]
    [SerializeField] private int starCount = 50;

    /// <summary>
    /// Spawn rectangle in world units: x from -2.5 to 12.5 and y from -10 to 10 by default.
    /// </summary>
    [Header("Spawn Area")]
    [SerializeField] private float minX = -2.5f;
    [SerializeField] private float maxX = 12.5f;
    [SerializeField] private float minY = -10f;
    [SerializeField] private float maxY = 10f;

    [Header("Scroll Speed")]
    [SerializeField] private float minScrollSpeed = 1f;
    [SerializeField] private float maxScrollSpeed = 6f;

    [Header("Star Colors")]
    [SerializeField]
    private Color[] starColors =
    {
        Color.white,
        new Color(0.7f, 0.85f, 1f), // 薄い青
        new Color(1f, 0.92f, 0.65f), // 薄い黄
        new Color(0.9f, 0.75f, 1f), // 薄い紫
        new Color(0.65f, 1f, 1f) // 薄いシアン
    };

    private void Start()
    {
        GenerateStars();
    }

    private void GenerateStars()
    {
        if (starPrefab == null)
        {
            Debug.LogWarning("StarfieldGenerator: Star Prefab が設定されていません。");
            return;
        }

        // A count of 0 creates nothing; a missing prefab stops before any star is made.
        for (int i = 0; i < starCount; i++)
        {
            Vector3 randomPosition = new Vector3(
                Random.Range(minX, maxX),
                Random.Range(minY, maxY),
                0f
            );

            // The position is in world space and the star becomes a child of this object, keeping
            // the generated stars grouped under it.
            GameObject star = Instantiate(
                starPrefab,
                randomPosition,
                Quaternion.identity,
                transform
            );

            star.name = "Star";

            ApplyRandomColor(star);
            ApplyRandomScrollSpeed(star);
        }
    }

    private void ApplyRandomColor(GameObject star)
    {
        SpriteRenderer spriteRenderer = star.GetComponent<SpriteRenderer>();

        if (spriteRenderer == null)
        {
            return;
        }

        // An empty palette falls back to white instead of indexing an empty array.
        if (starColors == null || starColors.Length == 0)
        {
            spriteRenderer.color = Color.white;
            return;
        }

        // The integer Random.Range excludes its maximum, so with five colors the index is 0 to 4.
        int randomIndex = Random.Range(0, starColors.Length);
        spriteRenderer.color = starColors[randomIndex];
    }

    private void ApplyRandomScrollSpeed(GameObject star)
    {
        ScrollingStar scrollingStar = star.GetComponent<ScrollingStar>();

        if (scrollingStar == null)
        {
            return;
        }

        // The float Random.Range includes both ends, so with defaults the speed lies between 1 and
        // 6.
        float randomSpeed = Random.Range(minScrollSpeed, maxScrollSpeed);
        scrollingStar.SetScrollSpeed(randomSpeed);
    }

    private void OnValidate()
    {
        if (starCount < 0)
        {
            starCount = 0;
        }

        if (minScrollSpeed < 0f)
        {
            minScrollSpeed = 0f;
        }

        // Raising max to min keeps the range valid; e.g. min 3 and max 2 becomes a fixed speed of
        // 3.
        if (maxScrollSpeed < minScrollSpeed)
        {
            maxScrollSpeed = minScrollSpeed;
        }
    }
}
