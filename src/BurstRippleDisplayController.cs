/*
 * Plays a ring-shaped distortion on a RawImage that shows the gameplay camera's render texture.
 * Awake points the image at the texture, forces the camera to an orthographic view with the
 * texture's aspect, and gives the image its own copy of the distortion material. PlayRipple
 * replaces any running ripple with one coroutine. That coroutine turns a world point into camera
 * viewport coordinates and writes the fixed shader values once. Each frame it then writes progress
 * and a faded strength until the duration ends, and finally zeroes both. Keys 8 and 9 fire test
 * ripples when the keyboard test is enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The required RawImage guarantees that the GetComponent fallback in Awake finds an image when the
/// field is left empty.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class BurstRippleDisplayController : MonoBehaviour
{
    /// <summary>
    /// These cached IDs must match the property names in the shader that the distortion material
    /// uses.
    /// </summary>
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

    private static readonly int GameAreaAspectPropertyId =
        Shader.PropertyToID("_GameAreaAspect");

    /// <summary>
    /// Ripple lengths are given in frames and divided by this value, so 24 frames last 0.4 seconds
    /// whatever the real frame rate is.
    /// </summary>
    private const float TargetFrameRate = 60f;

    [Header("References")]
    [SerializeField] private RawImage targetRawImage;
    [SerializeField] private Camera gameplayCamera;
    [SerializeField] private Material distortionMaterial;
    [SerializeField] private RenderTexture gameplayRenderTexture;

    [Header("Default Ripple")]
    [SerializeField] private float defaultRippleWidth = 0.1f;
    [SerializeField] private float defaultRippleFrequency = 24f;

    [Header("Test")]
    [SerializeField] private bool enableKeyboardTest = true;
    [SerializeField] private Vector3 testWorldCenter = new Vector3(5f, -8f, 0f);

    /// <summary>
    /// This is a per-component copy of distortionMaterial that the component owns and destroys in
    /// OnDestroy; it stays null while no material is assigned.
    /// </summary>
    private Material runtimeMaterial;
    /// <summary>
    /// This is the handle of the running ripple, or null when idle, so that at most one ripple
    /// drives the material at a time.
    /// </summary>
    private Coroutine rippleCoroutine;

    private void Awake()
    {
        if (targetRawImage == null)
        {
            targetRawImage = GetComponent<RawImage>();
        }

        // Preparation must come first because ResetRippleValues does nothing while runtimeMaterial
        // is still null.
        PrepareMaterialAndTexture();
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
            PlayRipple(testWorldCenter, 24, 0.03f, 0.1f, 24f);
        }

        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            PlayRipple(testWorldCenter, 36, 0.05f, 0.13f, 30f);
        }
    }

    private void PrepareMaterialAndTexture()
    {
        if (targetRawImage == null)
        {
            Debug.LogWarning("[BurstRippleDisplayController] Target RawImage is missing.");
            return;
        }

        if (gameplayRenderTexture != null)
        {
            targetRawImage.texture = gameplayRenderTexture;
        }

        ConfigureGameplayCamera();

        if (distortionMaterial == null)
        {
            Debug.LogWarning("[BurstRippleDisplayController] Distortion Material is not assigned.");
            return;
        }

        // Working on a copy means the per-frame SetFloat calls change only this image's material,
        // not the shared asset.
        runtimeMaterial = Instantiate(distortionMaterial);
        targetRawImage.material = runtimeMaterial;

        // RenderTexture が 240x320 なら、UI上の見た目アスペクトは 0.75。
        runtimeMaterial.SetFloat(GameAreaAspectPropertyId, 0.75f);
    }

    private void ConfigureGameplayCamera()
    {
        if (gameplayCamera == null)
        {
            return;
        }

        if (gameplayRenderTexture != null)
        {
            gameplayCamera.targetTexture = gameplayRenderTexture;
            // The cast to float matters: 240 / 320 in integer math is 0, while the float division
            // gives 0.75.
            gameplayCamera.aspect =
                (float)gameplayRenderTexture.width / gameplayRenderTexture.height;
        }
        else
        {
            gameplayCamera.aspect = 0.75f;
        }

        gameplayCamera.orthographic = true;
        // A size of 10 makes the view span 20 world units vertically and 15 horizontally at aspect
        // 0.75.
        gameplayCamera.orthographicSize = 10f;
    }

    public void PlayRipple(
        Vector3 worldCenterPosition,
        int durationFrames,
        float strength,
        float width,
        float frequency)
    {
        // Preparation is retried here in case Awake ran without a material; if one is still
        // missing, the ripple is dropped after the logged warning.
        if (runtimeMaterial == null)
        {
            PrepareMaterialAndTexture();
        }

        if (runtimeMaterial == null)
        {
            return;
        }

        // A new ripple cuts off the old one without resetting it first; the new coroutine
        // overwrites every value anyway.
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

        // At least one frame keeps durationSeconds above zero, so the progress division below can
        // never divide by zero.
        int safeDurationFrames = Mathf.Max(1, durationFrames);

        // Application.targetFrameRate = 60 前提。
        float durationSeconds = safeDurationFrames / TargetFrameRate;

        float safeStrength = Mathf.Max(0f, strength);
        // Width and frequency use the same ranges as OnValidate, so a width of 2 becomes 0.5 and a
        // frequency of 0 becomes 1.
        float safeWidth = Mathf.Clamp(width, 0.01f, 0.5f);
        float safeFrequency = Mathf.Clamp(frequency, 1f, 80f);

        runtimeMaterial.SetVector(
            RippleCenterPropertyId,
            new Vector4(viewportCenter.x, viewportCenter.y, 0f, 0f));

        runtimeMaterial.SetFloat(RippleWidthPropertyId, safeWidth);
        runtimeMaterial.SetFloat(RippleFrequencyPropertyId, safeFrequency);
        runtimeMaterial.SetFloat(GameAreaAspectPropertyId, 0.75f);

        float elapsedSeconds = 0f;

        // The last pass clamps progress to 1, where fadeOut is 0, so the final frame before the
        // reset already shows no distortion.
        while (elapsedSeconds < durationSeconds)
        {
            // Unscaled time keeps the ripple running and ending even when Time.timeScale is 0.
            elapsedSeconds += Time.unscaledDeltaTime;

            float normalizedProgress =
                Mathf.Clamp01(elapsedSeconds / durationSeconds);

            // Strength ramps up over the first 12% of the ripple: at progress 0.06 the input is
            // 0.5, so fadeIn is 0.5.
            float fadeIn =
                Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(normalizedProgress / 0.12f));

            // Strength ramps down over the last 30%: at progress 0.85 the input is 0.5, giving
            // fadeOut 0.5, so a strength of 0.03 shows as 0.015.
            float fadeOut =
                1f - Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((normalizedProgress - 0.7f) / 0.3f));

            float currentStrength =
                safeStrength * fadeIn * fadeOut;

            runtimeMaterial.SetFloat(RippleProgressPropertyId, normalizedProgress);
            runtimeMaterial.SetFloat(RippleStrengthPropertyId, currentStrength);

            yield return null;
        }

        // Clearing the handle on natural completion stops a later StopRipple or PlayRipple from
        // stopping a coroutine that has already finished.
        ResetRippleValues();
        rippleCoroutine = null;
    }

    private Vector2 ConvertWorldPositionToViewport(Vector3 worldPosition)
    {
        if (gameplayCamera == null)
        {
            // The fallback to Camera.main is stored in the field, so later ripples reuse that
            // camera.
            gameplayCamera = Camera.main;
        }

        if (gameplayCamera == null)
        {
            // With no camera, the ripple is centered in the middle of the image.
            return new Vector2(0.5f, 0.5f);
        }

        Vector3 viewportPosition =
            gameplayCamera.WorldToViewportPoint(worldPosition);

        // Clamping pins an off-screen world position to the nearest edge of the view instead of
        // placing the ripple outside it.
        return new Vector2(
            Mathf.Clamp01(viewportPosition.x),
            Mathf.Clamp01(viewportPosition.y));
    }

    private void ResetRippleValues()
    {
        if (runtimeMaterial == null)
        {
            return;
        }

        runtimeMaterial.SetFloat(RippleProgressPropertyId, 0f);
        runtimeMaterial.SetFloat(RippleStrengthPropertyId, 0f);
    }

    /// <summary>
    /// The inspector defaults are clamped to the same ranges that PlayRippleCoroutine applies to
    /// its arguments.
    /// </summary>
    private void OnValidate()
    {
        defaultRippleWidth =
            Mathf.Clamp(defaultRippleWidth, 0.01f, 0.5f);

        defaultRippleFrequency =
            Mathf.Clamp(defaultRippleFrequency, 1f, 80f);
    }
}
