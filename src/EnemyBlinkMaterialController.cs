/*
 * Puts a blink material on an enemy's sprite renderer and sets its shader parameters per renderer
 * through a MaterialPropertyBlock. The first material seen on the renderer is remembered, so
 * RestoreOriginalMaterial can switch back to it and clear the block. Awake applies the material
 * and properties once, and OnEnable reapplies them on each activation when applyMaterialOnEnable
 * is set.
 */
using UnityEngine;

public class EnemyBlinkMaterialController : MonoBehaviour
{
    [Header("Renderer")]
    [SerializeField] private SpriteRenderer targetSpriteRenderer;
    [SerializeField] private Material blinkMaterial;

    [SerializeField] private bool applyMaterialOnEnable = true;

    [Header("Blink Properties")]
    [SerializeField] private Color targetColor = Color.red;
    [SerializeField] private float colorTolerance = 1.0f;
    [SerializeField] private float blinkSpeed = 1.2f;
    [SerializeField] private float minBrightness = 0.1f;
    [SerializeField] private float maxBrightness = 1.0f;
    [SerializeField] private float alphaCutoff = 0.01f;

    [Header("Debug")]
    [SerializeField] private bool logApply = false;

    /// <summary>
    /// Captured once, before the first swap, and never overwritten afterwards.
    /// </summary>
    private Material originalMaterial;
    /// <summary>
    /// Holds per-renderer parameters, so instances sharing one blink material can use different
    /// colors and speeds without creating material copies.
    /// </summary>
    private MaterialPropertyBlock propertyBlock;

    /// <summary>
    /// Shader property IDs are looked up once for the class and reused for every SetColor and
    /// SetFloat call.
    /// </summary>
    private static readonly int TargetColorId = Shader.PropertyToID("_TargetColor");
    private static readonly int ColorToleranceId = Shader.PropertyToID("_ColorTolerance");
    private static readonly int BlinkSpeedId = Shader.PropertyToID("_BlinkSpeed");
    private static readonly int MinBrightnessId = Shader.PropertyToID("_MinBrightness");
    private static readonly int MaxBrightnessId = Shader.PropertyToID("_MaxBrightness");
    private static readonly int AlphaCutoffId = Shader.PropertyToID("_AlphaCutoff");

    private void Awake()
    {
        AssignReferencesIfNeeded();
        CacheOriginalMaterialIfNeeded();
        ApplyBlinkMaterialAndProperties();
    }

    private void OnEnable()
    {
        if (applyMaterialOnEnable)
        {
            ApplyBlinkMaterialAndProperties();
        }
    }

    /// <summary>
    /// Example: a minimum of 0.8 and a maximum of 0.5 end with a maximum of 0.8, so the brightness
    /// range never inverts. Tolerance is kept above zero.
    /// </summary>
    private void OnValidate()
    {
        colorTolerance = Mathf.Clamp(colorTolerance, 0.001f, 1f);

        blinkSpeed = Mathf.Max(0f, blinkSpeed);

        minBrightness = Mathf.Clamp(minBrightness, 0f, 1f);
        maxBrightness = Mathf.Clamp(maxBrightness, 0f, 2f);

        alphaCutoff = Mathf.Clamp01(alphaCutoff);

        if (maxBrightness < minBrightness)
        {
            maxBrightness = minBrightness;
        }
    }

    /// <summary>
    /// If blinkMaterial is empty, the renderer keeps its current material and only the properties
    /// are written.
    /// </summary>
    public void ApplyBlinkMaterialAndProperties()
    {
        AssignReferencesIfNeeded();

        if (targetSpriteRenderer == null)
        {
            return;
        }

        // Caching happens before the swap, so the remembered material is the renderer's own rather
        // than blinkMaterial.
        CacheOriginalMaterialIfNeeded();

        if (blinkMaterial != null)
        {
            targetSpriteRenderer.sharedMaterial = blinkMaterial;
        }

        ApplyBlinkProperties();

        if (logApply)
        {
            Debug.Log("Enemy blink material applied: " + gameObject.name);
        }
    }

    public void ApplyBlinkProperties()
    {
        AssignReferencesIfNeeded();

        if (targetSpriteRenderer == null)
        {
            return;
        }

        if (propertyBlock == null)
        {
            propertyBlock = new MaterialPropertyBlock();
        }

        // Reads the existing block first, so other properties already set on this renderer are
        // kept.
        targetSpriteRenderer.GetPropertyBlock(propertyBlock);

        propertyBlock.SetColor(TargetColorId, targetColor);
        propertyBlock.SetFloat(ColorToleranceId, colorTolerance);
        propertyBlock.SetFloat(BlinkSpeedId, blinkSpeed);
        propertyBlock.SetFloat(MinBrightnessId, minBrightness);
        propertyBlock.SetFloat(MaxBrightnessId, maxBrightness);
        propertyBlock.SetFloat(AlphaCutoffId, alphaCutoff);

        targetSpriteRenderer.SetPropertyBlock(propertyBlock);
    }

    public void RestoreOriginalMaterial()
    {
        AssignReferencesIfNeeded();

        if (targetSpriteRenderer == null || originalMaterial == null)
        {
            return;
        }

        targetSpriteRenderer.sharedMaterial = originalMaterial;
        // Passing null clears every per-renderer override, not only the blink values.
        targetSpriteRenderer.SetPropertyBlock(null);
    }

    private void AssignReferencesIfNeeded()
    {
        if (targetSpriteRenderer == null)
        {
            targetSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }
    }

    private void CacheOriginalMaterialIfNeeded()
    {
        if (targetSpriteRenderer == null)
        {
            return;
        }

        if (originalMaterial == null)
        {
            originalMaterial = targetSpriteRenderer.sharedMaterial;
        }
    }
}
