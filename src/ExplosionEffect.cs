/*
 * Runs a short self-ending explosion animation on its own object. It spins around the z axis and
 * grows from startScale to endScale times the scale it had at Awake, over lifeTimeFrames converted
 * at 60 per second, and then deactivates itself. Play moves and activates the object, and every
 * enable resets the timer, scale and rotation.
 */
using UnityEngine;

public class ExplosionEffect : MonoBehaviour
{
    private const float TargetFrameRate = 60f;
    [Header("Life Time")]
    [SerializeField] private int lifeTimeFrames = 20;

    [Header("Scale Animation")]
    [SerializeField] private float startScale = 0.5f;
    [SerializeField] private float endScale = 2f;

    [Header("Rotation Animation")]
    [SerializeField] private float rotateSpeed = 180f;

    /// <summary>
    /// The default of 20 frames gives about 0.333 seconds.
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
        Rotate();
        UpdateScale();
        CountDownLifeTime();
    }

    public void Play(Vector3 worldPosition)
    {
        transform.position = worldPosition;
        // Enabling first lets Awake capture the prefab scale on a never-active instance.
        // ResetEffect also runs in OnEnable, so enabling the object through Play resets it twice
        // without any harm.
        gameObject.SetActive(true);
        ResetEffect();
    }

    private void ResetEffect()
    {
        lifeTimerSeconds = LifeTimeSeconds;

        transform.localScale = initialScale * startScale;
        transform.rotation = Quaternion.identity;
    }

    private void Rotate()
    {
        transform.Rotate(0f, 0f, rotateSpeed * Time.deltaTime);
    }

    private void UpdateScale()
    {
        // With zero frames the scale stays at startScale, which also avoids dividing by zero, and
        // the countdown hides the object on its first Update.
        if (lifeTimeFrames <= 0)
        {
            return;
        }

        // Progress is the elapsed fraction of the lifetime: with 0.1667 of 0.333 seconds left it
        // is 0.5, so the defaults give a scale factor of 1.25.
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
