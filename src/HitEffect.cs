/*
 * Runs a short self-ending hit animation that grows its object from startScale to endScale times
 * its scale at Awake over lifeTimeFrames, converted at 60 per second, and then deactivates it.
 * Play moves and activates the object, and every enable resets the timer and scale.
 */
using UnityEngine;

public class HitEffect : MonoBehaviour
{
    private const float TargetFrameRate = 60f;
    [Header("Life Time")]
    [SerializeField] private int lifeTimeFrames = 10;

    [Header("Scale Animation")]
    [SerializeField] private float startScale = 1f;
    [SerializeField] private float endScale = 2f;

    /// <summary>
    /// The default of 10 frames gives about 0.167 seconds.
    /// </summary>
    private float LifeTimeSeconds => lifeTimeFrames / TargetFrameRate;

    private float lifeTimerSeconds;
    private Vector3 initialScale;

    private void Awake()
    {
        // Capturing the scale once means every play scales from the original size, not from the
        // enlarged size the last play ended at.
        initialScale = transform.localScale;
    }

    private void OnEnable()
    {
        ResetEffect();
    }

    private void Update()
    {
        UpdateScale();
        CountDownLifeTime();
    }

    public void Play(Vector3 worldPosition)
    {
        transform.position = worldPosition;
        // Enabling first lets Awake capture the prefab scale on a never-active instance.
        gameObject.SetActive(true);
        ResetEffect();
    }

    private void ResetEffect()
    {
        lifeTimerSeconds = LifeTimeSeconds;
        transform.localScale = initialScale * startScale;
    }

    private void UpdateScale()
    {
        // With zero frames the scale stays at startScale, which also avoids dividing by zero, and
        // the countdown hides the object on its first Update.
        if (lifeTimeFrames <= 0)
        {
            return;
        }

        // Halfway through the lifetime, progress is 0.5, so the defaults of 1 and 2 give a scale
        // factor of 1.5.
        float progress = Mathf.Clamp01(
            (LifeTimeSeconds - lifeTimerSeconds) / LifeTimeSeconds);

        float scale = Mathf.Lerp(startScale, endScale, progress);
        transform.localScale = initialScale * scale;
    }

    private void CountDownLifeTime()
    {
        lifeTimerSeconds -= Time.deltaTime;

        if (lifeTimerSeconds <= 0f)
        {
            // Once deactivated, Update stops until the object is re-enabled, and OnEnable then
            // restarts the timer.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Negative values are raised to zero, since a negative lifetime or scale has no use here.
    /// </summary>
    private void OnValidate()
    {
        if (lifeTimeFrames < 0)
        {
            lifeTimeFrames = 0;
        }

        if (startScale < 0f)
        {
            startScale = 0f;
        }

        if (endScale < 0f)
        {
            endScale = 0f;
        }
    }
}
