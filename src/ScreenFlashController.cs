/*
 * Fades a UI Image in and then out over a fixed number of rendered frames to flash the screen. One
 * instance is exposed through a static property, and any later copy destroys its own GameObject.
 * Each flash call clamps its arguments, stops any flash in progress, and starts a coroutine. The
 * coroutine sets the image's alpha once per frame along a triangle curve, from zero up to the
 * maximum and back down, then hides the image. While the debug toggle is on, the F key plays the
 * default flash.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFlashController : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private Image flashImage;

    [Header("Default Flash")]
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float defaultMaxAlpha = 0.4f;

    [SerializeField]
    private int defaultDurationFrames = 12;

    [Header("Debug")]
    [SerializeField]
    private bool testWithFKey = true;

    private Coroutine flashRoutine;

    public static ScreenFlashController Instance
    {
        get;
        private set;
    }

    private void Awake()
    {
        // A duplicate destroys its whole GameObject, not just this component, and returns before
        // touching Instance.
        if (Instance != null &&
            Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        // Starts hidden so the image does not cover the screen before a flash plays.
        HideImmediately();
    }

    private void Update()
    {
        if (!testWithFKey)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.F))
        {
            PlayWhiteFlash();
        }
    }

    public void PlayWhiteFlash()
    {
        PlayWhiteFlash(
            defaultMaxAlpha,
            defaultDurationFrames);
    }

    public void PlayWhiteFlash(
        float maxAlpha,
        int durationFrames)
    {
        if (flashImage == null)
        {
            Debug.LogWarning(
                "ScreenFlashController: Flash Image is not assigned.");

            return;
        }

        float normalizedMaxAlpha =
            Mathf.Clamp01(maxAlpha);

        // At least one frame, so the coroutine always runs one step before hiding the image.
        int normalizedDurationFrames =
            Mathf.Max(1, durationFrames);

        // A new flash replaces one in progress and starts again from zero alpha rather than
        // stacking on it.
        if (flashRoutine != null)
        {
            StopCoroutine(flashRoutine);
        }

        flashRoutine =
            StartCoroutine(
                WhiteFlashRoutine(
                    normalizedMaxAlpha,
                    normalizedDurationFrames));
    }

    private IEnumerator WhiteFlashRoutine(
        float maxAlpha,
        int durationFrames)
    {
        flashImage.enabled = true;

        for (
            int frame = 0;
            frame < durationFrames;
            frame += 1)
        {
            float normalizedTime =
                GetNormalizedFrameTime(
                    frame,
                    durationFrames);

            float currentAlpha =
                CalculateFlashAlpha(
                    normalizedTime,
                    maxAlpha);

            SetAlpha(currentAlpha);

            // Waits one rendered frame per step, so the flash length depends on frame rate rather
            // than seconds.
            yield return null;
        }

        HideImmediately();

        flashRoutine = null;
    }

    private float GetNormalizedFrameTime(
        int currentFrame,
        int totalFrames)
    {
        if (totalFrames <= 1)
        {
            // With a single frame this returns 1, which maps to zero alpha, so that frame shows no
            // visible flash.
            return 1.0f;
        }

        // Example: 12 frames map frame 0 to 0 and frame 11 to 1, in steps of 1/11.
        return (float)currentFrame /
            (totalFrames - 1);
    }

    private float CalculateFlashAlpha(
        float normalizedTime,
        float maxAlpha)
    {
        float clampedTime =
            Mathf.Clamp01(normalizedTime);

        // With a maximum of 0.4, time 0.25 gives 0.2 and time 0.5 gives 0.4. With an even frame
        // count no step lands on 0.5: for 12 frames the closest step is 5/11, giving about 0.364.
        if (clampedTime <= 0.5f)
        {
            return Mathf.Lerp(
                0.0f,
                maxAlpha,
                clampedTime / 0.5f);
        }

        return Mathf.Lerp(
            maxAlpha,
            0.0f,
            (clampedTime - 0.5f) / 0.5f);
    }

    private void SetAlpha(float alpha)
    {
        if (flashImage == null)
        {
            return;
        }

        // Only alpha changes; the image keeps its own color.
        Color currentColor =
            flashImage.color;

        currentColor.a =
            Mathf.Clamp01(alpha);

        flashImage.color =
            currentColor;
    }

    private void HideImmediately()
    {
        if (flashImage == null)
        {
            return;
        }

        SetAlpha(0.0f);

        // Disabling the image, not just zeroing its alpha, is what fully hides it between flashes.
        flashImage.enabled = false;
    }

    private void OnValidate()
    {
        // Keeps the default at one frame or more; runtime arguments are clamped separately in
        // PlayWhiteFlash.
        if (defaultDurationFrames < 1)
        {
            defaultDurationFrames = 1;
        }
    }
}
