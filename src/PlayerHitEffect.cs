/*
 * Plays a short scale pulse on a hit effect object and then turns the object off. Play or OnEnable
 * resets the timer to zero. Update moves the timer forward each frame and maps the elapsed
 * fraction of durationSeconds to a scale multiplier: it rises linearly from the start value to the
 * peak, then falls linearly to the end value. When the time is up the object deactivates itself,
 * and OnDisable restores the base scale.
 */
using UnityEngine;

public class PlayerHitEffect : MonoBehaviour
{
    private float elapsedSeconds;

    [Header("Lifetime")]
    [SerializeField]
    private float durationSeconds = 0.35f;

    [Header("Scale Animation")]
    [SerializeField]
    private Vector3 baseScale = Vector3.one;

    [SerializeField]
    private float startScaleMultiplier = 0.85f;

    [SerializeField]
    private float peakScaleMultiplier = 1.25f;

    [SerializeField]
    private float endScaleMultiplier = 0.75f;

    [SerializeField]
    private float peakNormalizedTime = 0.35f;

    private void Awake()
    {
        // A zero base scale falls back to the scale the transform already has.
        if (baseScale == Vector3.zero)
        {
            baseScale = transform.localScale;
        }
    }

    private void OnEnable()
    {
        elapsedSeconds = 0.0f;
        // Applied on activation so the first rendered frame shows the start size, not whatever
        // scale was left over.
        ApplyCurrentScale(0.0f);
    }

    private void Update()
    {
        elapsedSeconds += Time.deltaTime;

        // OnValidate keeps durationSeconds at 0.01 or above, so this division stays defined for
        // inspector values.
        float normalizedTime =
            Mathf.Clamp01(elapsedSeconds / durationSeconds);

        ApplyCurrentScale(normalizedTime);

        if (elapsedSeconds >= durationSeconds)
        {
            // Turning itself off is what marks this instance as free for PlayerHitEffectPool to
            // reuse.
            gameObject.SetActive(false);
        }
    }

    public void Play(Vector3 position)
    {
        transform.position = position;

        // If the object is already active, OnEnable does not run again, so this reset alone
        // restarts the animation.
        elapsedSeconds = 0.0f;
        ApplyCurrentScale(0.0f);

        gameObject.SetActive(true);
    }

    private void ApplyCurrentScale(float normalizedTime)
    {
        float scaleMultiplier;

        if (normalizedTime <= peakNormalizedTime)
        {
            // Example with the defaults (peak at 0.35): at time 0.175 the rise is half done,
            // giving 0.85 + 0.5 × (1.25 − 0.85) = 1.05.
            float firstPartTime =
                peakNormalizedTime <= 0.0f
                    ? 1.0f
                    : normalizedTime / peakNormalizedTime;

            scaleMultiplier = Mathf.Lerp(
                startScaleMultiplier,
                peakScaleMultiplier,
                firstPartTime);
        }
        else
        {
            float secondPartDuration = 1.0f - peakNormalizedTime;

            // With the peak at 0.35 the fall covers the remaining 0.65, and at time 1 the
            // multiplier reaches the end value of 0.75. The guard keeps the division defined when
            // there is no second part.
            float secondPartTime =
                secondPartDuration <= 0.0f
                    ? 1.0f
                    : (normalizedTime - peakNormalizedTime)
                        / secondPartDuration;

            scaleMultiplier = Mathf.Lerp(
                peakScaleMultiplier,
                endScaleMultiplier,
                secondPartTime);
        }

        transform.localScale = baseScale * scaleMultiplier;
    }

    private void OnDisable()
    {
        transform.localScale = baseScale;
    }

    private void OnValidate()
    {
        if (durationSeconds < 0.01f)
        {
            durationSeconds = 0.01f;
        }

        if (startScaleMultiplier < 0.01f)
        {
            startScaleMultiplier = 0.01f;
        }

        if (peakScaleMultiplier < 0.01f)
        {
            peakScaleMultiplier = 0.01f;
        }

        if (endScaleMultiplier < 0.01f)
        {
            endScaleMultiplier = 0.01f;
        }

        peakNormalizedTime =
            Mathf.Clamp01(peakNormalizedTime);

        // In the editor a zero base scale becomes one; at runtime Awake takes the transform's
        // scale instead.
        if (baseScale == Vector3.zero)
        {
            baseScale = Vector3.one;
        }
    }
}
