/*
 * Applies a ring-shaped distortion to a camera's final image as a post effect, limited by the
 * shader to a horizontal viewport band. PlayRipple starts a single coroutine that converts a world
 * point through this camera to viewport coordinates. The coroutine writes the center, width,
 * frequency and band bounds once, then updates progress and faded strength each frame. The
 * coroutine shares isRippleActive and currentStrength with OnRenderImage, which runs the material
 * only while a ripple is active and visible; otherwise it copies the image through unchanged. Keys
 * 8 and 9 fire test ripples.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// OnRenderImage is only called on components that sit on a camera, and this camera is also used
/// for the world-to-viewport conversion.
/// </summary>
[RequireComponent(typeof(Camera))]
public class BurstRipplePostEffect : MonoBehaviour
{
    private static readonly int RippleCenterPropertyId =
        Shader.PropertyToID("_RippleCenter");

    private static readonly int RippleProgressPropertyId =
        Shader.PropertyToID("_RippleProgress");

    private static readonly int RippleStrengthPropertyId =
        Shader.PropertyToID("_RippleStrength");

    private static readonly int RippleWidthPropertyId =
        Shader.PropertyToID("_RippleWidth");

    private static readonly int RippleFrequencyPropertyId =
        Shader.PropertyToID("_RippleFrequency");

    /// <summary>
    /// The game area is given in viewport x, from 0 at the left edge to 1 at the right edge.
    /// </summary>
    private static readonly int GameAreaMinXPropertyId =
        Shader.PropertyToID("_GameAreaMinX");

    private static readonly int GameAreaMaxXPropertyId =
        Shader.PropertyToID("_GameAreaMaxX");

    private const float TargetFrameRate = 60f;

    [Header("Material")]
    [SerializeField] private Material distortionMaterial;

    [Header("Game Area Viewport")]
    [SerializeField] private float gameAreaMinX = 0.4f;
    [SerializeField] private float gameAreaMaxX = 1f;

    [Header("Default Ripple")]
    [SerializeField] private float defaultRippleWidth = 0.1f;
    [SerializeField] private float defaultRippleFrequency = 24f;

    [Header("Test")]
    [SerializeField] private bool enableKeyboardTest = true;
    [SerializeField] private Vector3 testWorldCenter = new Vector3(5f, -8f, 0f);

    private Camera targetCamera;
    private Material runtimeMaterial;
    private Coroutine rippleCoroutine;

    /// <summary>
    /// These three fields are written by the coroutine and ResetRippleValues and read each frame by
    /// OnRenderImage to decide whether to apply the material.
    /// </summary>
    private bool isRippleActive;
    private float currentProgress;
    private float currentStrength;

    /// <summary>
    /// This flag makes the OnRenderImage log fire once per component instance rather than every
    /// frame.
    /// </summary>
    private bool hasLoggedOnRenderImage;

    private void Awake()
    {
        targetCamera = GetComponent<Camera>();
        PrepareMaterial();
        ResetRippleValues();
    }

    private void OnDestroy()
    {
        if (runtimeMaterial != null)
        {
            Destroy(runtimeMaterial);
            runtimeMaterial = null;
        }
    }

    private void Update()
    {
        if (!enableKeyboardTest)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            // Unlike key 9, key 8 takes width and frequency from the inspector defaults.
            PlayRipple(testWorldCenter, 24, 0.02f, defaultRippleWidth, defaultRippleFrequency);
        }

        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            PlayRipple(testWorldCenter, 36, 0.035f, 0.13f, 30f);
        }
    }

    private void PrepareMaterial()
    {
        if (distortionMaterial == null)
        {
            Debug.LogWarning("[BurstRipplePostEffect] Distortion Material is not assigned.");
            return;
        }

        // The band bounds are set when the copy is made and again at every ripple start, so
        // inspector edits take effect on the next ripple.
        runtimeMaterial = Instantiate(distortionMaterial);

        runtimeMaterial.SetFloat(GameAreaMinXPropertyId, gameAreaMinX);
        runtimeMaterial.SetFloat(GameAreaMaxXPropertyId, gameAreaMaxX);
    }

    public void PlayRipple(
        Vector3 worldCenterPosition,
        int durationFrames,
        float strength,
        float width,
        float frequency)
    {
        if (runtimeMaterial == null)
        {
            PrepareMaterial();
        }

        if (runtimeMaterial == null)
        {
            return;
        }

        if (rippleCoroutine != null)
        {
            StopCoroutine(rippleCoroutine);
            rippleCoroutine = null;
        }

        rippleCoroutine = StartCoroutine(
            PlayRippleCoroutine(
                worldCenterPosition,
                durationFrames,
                strength,
                width,
                frequency));
    }

    public void StopRipple()
    {
        if (rippleCoroutine != null)
        {
            StopCoroutine(rippleCoroutine);
            rippleCoroutine = null;
        }

        ResetRippleValues();
    }

    private IEnumerator PlayRippleCoroutine(
        Vector3 worldCenterPosition,
        int durationFrames,
        float strength,
        float width,
        float frequency)
    {
        Vector2 viewportCenter = ConvertWorldPositionToViewport(worldCenterPosition);

        int safeDurationFrames = Mathf.Max(1, durationFrames);
        // Thirty-six frames give 0.6 seconds at the assumed 60 frames per second; a zero or
        // negative count becomes one frame, or about 0.0167 seconds.
        float durationSeconds = safeDurationFrames / TargetFrameRate;

        float safeStrength = Mathf.Max(0f, strength);
        float safeWidth = Mathf.Clamp(width, 0.01f, 0.5f);
        float safeFrequency = Mathf.Clamp(frequency, 1f, 80f);

        runtimeMaterial.SetVector(
            RippleCenterPropertyId,
            new Vector4(viewportCenter.x, viewportCenter.y, 0f, 0f));

        runtimeMaterial.SetFloat(RippleWidthPropertyId, safeWidth);
        runtimeMaterial.SetFloat(RippleFrequencyPropertyId, safeFrequency);
        runtimeMaterial.SetFloat(GameAreaMinXPropertyId, gameAreaMinX);
        runtimeMaterial.SetFloat(GameAreaMaxXPropertyId, gameAreaMaxX);

        // Setting the active flag here lets OnRenderImage start applying the material from the
        // next rendered frame.
        isRippleActive = true;
        currentProgress = 0f;
        currentStrength = safeStrength;

        float elapsedSeconds = 0f;

        while (elapsedSeconds < durationSeconds)
        {
            // Unscaled time keeps the ripple running and ending even when Time.timeScale is 0.
            elapsedSeconds += Time.unscaledDeltaTime;

            float normalizedProgress =
                Mathf.Clamp01(elapsedSeconds / durationSeconds);

            // Over a 0.6 second ripple, strength rises during the first 0.072 seconds and falls
            // during the last 0.18 seconds, and holds full strength from progress 0.12 to 0.7.
            float fadeIn =
                Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(normalizedProgress / 0.12f));

            float fadeOut =
                1f - Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((normalizedProgress - 0.7f) / 0.3f));

            // The values are stored as well as sent to the material so that OnRenderImage can skip
            // the effect once strength fades to 0.
            currentProgress = normalizedProgress;
            currentStrength = safeStrength * fadeIn * fadeOut;

            runtimeMaterial.SetFloat(RippleProgressPropertyId, currentProgress);
            runtimeMaterial.SetFloat(RippleStrengthPropertyId, currentStrength);

            yield return null;
        }

        // Resetting clears isRippleActive, so rendering returns to a plain copy from the next
        // frame.
        ResetRippleValues();
        rippleCoroutine = null;
    }

    private Vector2 ConvertWorldPositionToViewport(Vector3 worldPosition)
    {
        if (targetCamera == null)
        {
            targetCamera = GetComponent<Camera>();
        }

        if (targetCamera == null)
        {
            // The fallback x of 0.7 is the midpoint of the default band from 0.4 to 1.
            return new Vector2(0.7f, 0.5f);
        }

        Vector3 viewportPosition =
            targetCamera.WorldToViewportPoint(worldPosition);

        float x = Mathf.Clamp01(viewportPosition.x);
        float y = Mathf.Clamp01(viewportPosition.y);

        return new Vector2(x, y);
    }

    private void ResetRippleValues()
    {
        // The flags are cleared even without a material, so OnRenderImage always falls back to a
        // plain copy after a stop.
        isRippleActive = false;
        currentProgress = 0f;
        currentStrength = 0f;

        if (runtimeMaterial == null)
        {
            return;
        }

        runtimeMaterial.SetFloat(RippleProgressPropertyId, 0f);
        runtimeMaterial.SetFloat(RippleStrengthPropertyId, 0f);
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (!hasLoggedOnRenderImage)
        {
            Debug.Log("[BurstRipplePostEffect] OnRenderImage called.");
            hasLoggedOnRenderImage = true;
        }

        // Without a material, an active ripple or positive strength, the source is still copied so
        // the destination receives the unmodified image.
        if (runtimeMaterial == null || !isRippleActive || currentStrength <= 0f)
        {
            Graphics.Blit(source, destination);
            return;
        }

        // The distortion is applied only here, while the coroutine keeps the material's values
        // current.
        Graphics.Blit(source, destination, runtimeMaterial);
    }

    private void OnValidate()
    {
        // Both bounds are clamped to the viewport, and the maximum is pushed at least 0.01 past
        // the minimum: a minimum of 0.5 with a maximum of 0.3 becomes 0.5 to 0.51.
        gameAreaMinX = Mathf.Clamp01(gameAreaMinX);
        gameAreaMaxX = Mathf.Clamp01(gameAreaMaxX);

        if (gameAreaMaxX < gameAreaMinX + 0.01f)
        {
            gameAreaMaxX = Mathf.Clamp01(gameAreaMinX + 0.01f);
        }

        // The defaults are clamped to the same ranges that PlayRippleCoroutine applies.
        defaultRippleWidth =
            Mathf.Clamp(defaultRippleWidth, 0.01f, 0.5f);

        defaultRippleFrequency =
            Mathf.Clamp(defaultRippleFrequency, 1f, 80f);
    }
}
