/*
 * Applies one stage's background look to two persistent background objects, A and B: the sprite,
 * scale, starting local position and scroll settings. ApplyStageData unpacks a StageData asset and
 * passes its values to ApplyStageBackgrounds, which can also be called directly with raw values.
 * Renderer and scroll references can be left empty in the Inspector. AssignReferencesIfNeeded
 * fills them from child objects, and it runs on Awake, on OnValidate and at the start of every
 * apply.
 */
using UnityEngine;

/// <summary>
/// Applies stage-specific background sprites to the persistent background objects.
/// 永続背景へステージごとの背景スプライトを適用するためのクラス。
/// </summary>
public class StageBackgroundController : MonoBehaviour
{
    /// <summary>
    /// Either renderer may be left unassigned, in which case it is looked up among direct children
    /// named "BackgroundA" or "BackgroundB".
    /// </summary>
    [Header("Background Renderers")]
    [SerializeField] private SpriteRenderer backgroundARenderer;
    [SerializeField] private SpriteRenderer backgroundBRenderer;

    /// <summary>
    /// When unassigned, each scroll component is taken from the same GameObject as its renderer.
    /// </summary>
    [Header("Background Scroll")]
    [SerializeField] private ScrollingBackground backgroundAScrolling;
    [SerializeField] private ScrollingBackground backgroundBScrolling;

    [Header("Debug")]
    [SerializeField] private bool logApply = false;

    private void Awake()
    {
        // Resolving references here lets an ApplyStageData call later in the frame find the
        // children without extra lookups.
        AssignReferencesIfNeeded();
    }

    /// <summary>
    /// Applies background sprites and scroll settings from StageData.
    /// StageData から背景スプライトとスクロール設定を適用する。
    /// </summary>
    public void ApplyStageData(StageData stageData)
    {
        // A null asset only logs a warning; sprites, transforms and scroll settings all keep
        // whatever they had before.
        if (stageData == null)
        {
            Debug.LogWarning("StageBackgroundController could not apply background because StageData is null.");
            return;
        }

        ApplyStageBackgrounds(
            stageData.StageBackgroundA,
            stageData.StageBackgroundB,
            stageData.StageBackgroundAScale,
            stageData.StageBackgroundBScale,
            stageData.StageBackgroundAInitialLocalPosition,
            stageData.StageBackgroundBInitialLocalPosition,
            stageData.StageBackgroundScrollSpeed,
            stageData.StageBackgroundHeight,
            stageData.StageBackgroundBottomY);
    }

    /// <summary>
    /// Applies two background sprites to BackgroundA and BackgroundB.
    /// BackgroundA / BackgroundB へ2枚の背景スプライトを適用する。
    /// </summary>
    public void ApplyStageBackgrounds(
        Sprite stageBackgroundA,
        Sprite stageBackgroundB,
        Vector3 stageBackgroundAScale,
        Vector3 stageBackgroundBScale,
        Vector3 stageBackgroundAInitialLocalPosition,
        Vector3 stageBackgroundBInitialLocalPosition,
        float scrollSpeed,
        float backgroundHeight,
        float bottomY)
    {
        // References are resolved again so a call that arrives before this object's Awake still
        // finds the child renderers.
        AssignReferencesIfNeeded();

        // These checks only warn; the rest of the method still runs, so transforms and scroll
        // settings are applied even without sprites.
        if (stageBackgroundA == null)
        {
            Debug.LogWarning("StageBackgroundController could not apply Background A because Stage Background A is null.");
        }

        if (stageBackgroundB == null)
        {
            Debug.LogWarning("StageBackgroundController could not apply Background B because Stage Background B is null.");
        }

        // A null sprite leaves the renderer's current sprite in place instead of clearing it.
        if (backgroundARenderer != null && stageBackgroundA != null)
        {
            backgroundARenderer.sprite = stageBackgroundA;
        }

        if (backgroundBRenderer != null && stageBackgroundB != null)
        {
            backgroundBRenderer.sprite = stageBackgroundB;
        }

        // Scale and position are written even when the sprite was null, so the transforms are
        // always reset to the given values.
        if (backgroundARenderer != null)
        {
            backgroundARenderer.transform.localScale = stageBackgroundAScale;
            backgroundARenderer.transform.localPosition = stageBackgroundAInitialLocalPosition;
        }

        if (backgroundBRenderer != null)
        {
            backgroundBRenderer.transform.localScale = stageBackgroundBScale;
            backgroundBRenderer.transform.localPosition = stageBackgroundBInitialLocalPosition;
        }

        // Both scroll components receive identical speed, height and bottom Y; only the sprites,
        // scales and start positions differ between A and B.
        if (backgroundAScrolling != null)
        {
            backgroundAScrolling.SetScrollSettings(scrollSpeed, backgroundHeight, bottomY);
        }

        if (backgroundBScrolling != null)
        {
            backgroundBScrolling.SetScrollSettings(scrollSpeed, backgroundHeight, bottomY);
        }

        if (logApply)
        {
            string spriteAName = stageBackgroundA != null ? stageBackgroundA.name : "null";
            string spriteBName = stageBackgroundB != null ? stageBackgroundB.name : "null";

            Debug.Log(
                "Stage backgrounds applied. A: " + spriteAName +
                ", B: " + spriteBName +
                ", A Position: " + stageBackgroundAInitialLocalPosition +
                ", B Position: " + stageBackgroundBInitialLocalPosition +
                ", Scroll Speed: " + scrollSpeed +
                ", Height: " + backgroundHeight +
                ", Bottom Y: " + bottomY);
        }
    }

    /// <summary>
    /// Automatically assigns background references from child objects.
    /// 子オブジェクトから背景参照を自動取得する。
    /// </summary>
    private void AssignReferencesIfNeeded()
    {
        // Each lookup runs only for a null field, so an Inspector-assigned reference is never
        // overwritten.
        if (backgroundARenderer == null)
        {
            Transform backgroundAObject = transform.Find("BackgroundA");

            if (backgroundAObject != null)
            {
                backgroundARenderer = backgroundAObject.GetComponent<SpriteRenderer>();
            }
        }

        if (backgroundBRenderer == null)
        {
            Transform backgroundBObject = transform.Find("BackgroundB");

            if (backgroundBObject != null)
            {
                backgroundBRenderer = backgroundBObject.GetComponent<SpriteRenderer>();
            }
        }

        // This must follow the renderer lookups above, because the scroll component is read from
        // the renderer's GameObject.
        if (backgroundAScrolling == null && backgroundARenderer != null)
        {
            backgroundAScrolling = backgroundARenderer.GetComponent<ScrollingBackground>();
        }

        if (backgroundBScrolling == null && backgroundBRenderer != null)
        {
            backgroundBScrolling = backgroundBRenderer.GetComponent<ScrollingBackground>();
        }
    }

    /// <summary>
    /// Running the lookup in the editor makes the auto-found references show up in the Inspector.
    /// </summary>
    private void OnValidate()
    {
        AssignReferencesIfNeeded();
    }
}
