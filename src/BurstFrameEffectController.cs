/*
 * Each frame this reads the burst mode from a BurstAttackManager. While a mode is active it tints
 * four edge sprite renderers with that mode's color, and when the mode is None it hides them. The
 * alpha follows a triangle wave driven by blinkTimer: it rises from minAlpha to maxAlpha over
 * fadeInSeconds, then falls back over fadeOutSeconds. Any mode change resets blinkTimer, so a new
 * mode starts its blink from minAlpha. Awake must build the renderer array before the show or
 * color helpers can do anything, because both return early while it is null.
 */
using UnityEngine;

public class BurstFrameEffectController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private BurstAttackManager burstAttackManager;

    [Header("Frame Renderers")]
    [SerializeField] private SpriteRenderer topFrameRenderer;
    [SerializeField] private SpriteRenderer bottomFrameRenderer;
    [SerializeField] private SpriteRenderer leftFrameRenderer;
    [SerializeField] private SpriteRenderer rightFrameRenderer;

    [Header("Colors")]
    [SerializeField] private Color burstAttackColor = new Color(1f, 0f, 0f, 1f);
    [SerializeField] private Color superBurstAttackColor = new Color(0.7f, 0.2f, 1f, 1f);

    [Header("Alpha Blink")]
    [SerializeField] private float minAlpha = 0f;
    /// <summary>
    /// The default peak alpha is 15/255, about 0.059, so the frame stays a faint tint.
    /// </summary>
    [SerializeField] private float maxAlpha = 15f / 255f;

    [SerializeField] private float fadeInSeconds = 1f;
    [SerializeField] private float fadeOutSeconds = 1f;

    [Header("Debug")]
    [SerializeField] private bool logModeChange = false;

    /// <summary>
    /// The array is built once in Awake from the four fields, so renderer fields reassigned later
    /// are not reflected here.
    /// </summary>
    private SpriteRenderer[] frameRenderers;
    private BurstAttackMode lastMode = BurstAttackMode.None;
    private float blinkTimer = 0f;

    private void Awake()
    {
        AutoFindReferences();
        CacheRenderers();
        // The frame starts hidden. OnEnable runs after Awake and shows it again if a mode is
        // already active.
        SetFrameVisible(false);
    }

    private void OnEnable()
    {
        RefreshImmediately();
    }

    private void Update()
    {
        UpdateFrameEffect();
    }

    private void AutoFindReferences()
    {
        if (burstAttackManager == null)
        {
            burstAttackManager = FindFirstObjectByType<BurstAttackManager>();
        }
    }

    private void CacheRenderers()
    {
        frameRenderers = new SpriteRenderer[]
        {
            topFrameRenderer,
            bottomFrameRenderer,
            leftFrameRenderer,
            rightFrameRenderer
        };
    }

    private void RefreshImmediately()
    {
        // Resetting here means that re-enabling the component restarts the blink from minAlpha.
        blinkTimer = 0f;
        lastMode = GetCurrentMode();
        ApplyMode(lastMode);
    }

    private void UpdateFrameEffect()
    {
        BurstAttackMode currentMode = GetCurrentMode();

        if (currentMode != lastMode)
        {
            blinkTimer = 0f;
            lastMode = currentMode;

            if (logModeChange)
            {
                Debug.Log("Burst frame mode changed: " + currentMode);
            }
        }

        // ApplyMode runs every frame, not only on a change, because it is also what advances
        // blinkTimer.
        ApplyMode(currentMode);
    }

    private BurstAttackMode GetCurrentMode()
    {
        if (burstAttackManager == null)
        {
            return BurstAttackMode.None;
        }

        return burstAttackManager.CurrentMode;
    }

    private void ApplyMode(BurstAttackMode mode)
    {
        if (mode == BurstAttackMode.None)
        {
            SetFrameVisible(false);
            return;
        }

        SetFrameVisible(true);

        // The timer only advances while a mode is active. Leaving None always counts as a mode
        // change, so the timer is reset before it is used again.
        blinkTimer += Time.deltaTime;

        Color frameColor = GetColorForMode(mode);
        // The alpha of the configured color is replaced, so the Inspector alpha of both mode
        // colors has no effect.
        frameColor.a = CalculateBlinkAlpha();

        SetFrameColor(frameColor);
    }

    private Color GetColorForMode(BurstAttackMode mode)
    {
        switch (mode)
        {
            case BurstAttackMode.BurstAttack:
                return burstAttackColor;

            case BurstAttackMode.SuperBurstAttack:
                return superBurstAttackColor;

            default:
                // Color.clear has black RGB, so any other non-None mode would be drawn black at
                // the blink alpha.
                return Color.clear;
        }
    }

    private float CalculateBlinkAlpha()
    {
        // The duration is floored at 0.01 s so the divisions below never divide by zero, even if
        // OnValidate has not run.
        float safeFadeInSeconds = Mathf.Max(0.01f, fadeInSeconds);
        float safeFadeOutSeconds = Mathf.Max(0.01f, fadeOutSeconds);
        float cycleSeconds = safeFadeInSeconds + safeFadeOutSeconds;

        // Worked example with 1 s in and 1 s out, giving a 2 s cycle: a blinkTimer of 2.5 becomes
        // cycleTimer 0.5, which is in the fade-in at t = 0.5. A blinkTimer of 3.5 becomes 1.5,
        // which is in the fade-out at fadeOutT = 0.5.
        float cycleTimer = Mathf.Repeat(blinkTimer, cycleSeconds);

        // At exactly safeFadeInSeconds this branch returns the peak maxAlpha.
        if (cycleTimer <= safeFadeInSeconds)
        {
            float t = cycleTimer / safeFadeInSeconds;
            return Mathf.Lerp(minAlpha, maxAlpha, t);
        }

        float fadeOutTime = cycleTimer - safeFadeInSeconds;
        float fadeOutT = fadeOutTime / safeFadeOutSeconds;

        return Mathf.Lerp(maxAlpha, minAlpha, fadeOutT);
    }

    private void SetFrameVisible(bool isVisible)
    {
        // This guard covers calls made before CacheRenderers. Null entries are skipped
        // individually inside the loop.
        if (frameRenderers == null)
        {
            return;
        }

        for (int i = 0; i < frameRenderers.Length; i++)
        {
            if (frameRenderers[i] != null)
            {
                frameRenderers[i].enabled = isVisible;
            }
        }
    }

    private void SetFrameColor(Color color)
    {
        if (frameRenderers == null)
        {
            return;
        }

        for (int i = 0; i < frameRenderers.Length; i++)
        {
            if (frameRenderers[i] != null)
            {
                frameRenderers[i].color = color;
            }
        }
    }

    private void OnValidate()
    {
        // Together these checks keep the blink range inside 0..1 with minAlpha ≤ maxAlpha, and
        // keep both durations at 0.01 s or more.
        if (minAlpha < 0f)
        {
            minAlpha = 0f;
        }

        if (maxAlpha < 0f)
        {
            maxAlpha = 0f;
        }

        if (maxAlpha > 1f)
        {
            maxAlpha = 1f;
        }

        if (minAlpha > maxAlpha)
        {
            minAlpha = maxAlpha;
        }

        if (fadeInSeconds < 0.01f)
        {
            fadeInSeconds = 0.01f;
        }

        if (fadeOutSeconds < 0.01f)
        {
            fadeOutSeconds = 0.01f;
        }
    }
}
