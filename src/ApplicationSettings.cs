/*
 * Pushes inspector-set frame rate, vertical sync and physics timing values into Unity's global
 * settings. They are applied once in Awake and again each time the application regains focus if
 * applySettingsOnEveryFocus is on. OnValidate keeps the inspector values in range so ApplySettings
 * never writes a non-positive frame rate or timestep.
 */
using UnityEngine;

public class ApplicationSettings : MonoBehaviour
{
    [Header("Frame Rate")]
    [SerializeField]
    private int targetFrameRate = 60;

    [SerializeField]
    private int vSyncCount;

    [SerializeField]
    private bool applySettingsOnEveryFocus = true;

    [Header("Physics")]
    [SerializeField]
    private float fixedDeltaTime = 1f / 60f;

    [SerializeField]
    private int maximumDeltaFrames = 4;

    [Header("Debug")]
    [SerializeField]
    private bool logApplicationSettings = true;

    private void Awake()
    {
        ApplySettings();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            return;
        }

        if (!applySettingsOnEveryFocus)
        {
            return;
        }

        ApplySettings();
    }

    private void ApplySettings()
    {
        // When vSyncCount is nonzero Unity generally ignores targetFrameRate, so vSyncCount is
        // written first and the two are not meant to be combined.
        QualitySettings.vSyncCount = vSyncCount;
        Application.targetFrameRate = targetFrameRate;

        Time.fixedDeltaTime = fixedDeltaTime;
        // Caps how long one frame may be credited to physics. With the defaults, 1/60 × 4 gives
        // about 0.0667 seconds.
        Time.maximumDeltaTime = fixedDeltaTime * maximumDeltaFrames;

        if (logApplicationSettings)
        {
            Debug.Log(
                "Application settings applied." +
                " targetFrameRate: " + Application.targetFrameRate +
                ", vSyncCount: " + QualitySettings.vSyncCount +
                ", fixedDeltaTime: " + Time.fixedDeltaTime +
                ", maximumDeltaTime: " + Time.maximumDeltaTime
            );
        }
    }

    private void OnValidate()
    {
        if (targetFrameRate < 1)
        {
            targetFrameRate = 60;
        }

        if (vSyncCount < 0)
        {
            vSyncCount = 0;
        }

        // vSyncCount is kept in 0 to 4, the range QualitySettings accepts.
        if (vSyncCount > 4)
        {
            vSyncCount = 4;
        }

        if (fixedDeltaTime <= 0f)
        {
            fixedDeltaTime = 1f / 60f;
        }

        if (maximumDeltaFrames < 1)
        {
            maximumDeltaFrames = 1;
        }
    }
}
