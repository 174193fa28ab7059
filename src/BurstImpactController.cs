/*
 * Plays a shockwave ripple and a short slow-motion for a burst attack at a world position, using
 * either the BA or the SBA preset of Inspector values. The preset overload of PlayBurstImpact
 * picks the values and forwards them to the full overload. The full overload cancels any running
 * impact, restores time scale and starts a coroutine. That coroutine hands the ripple to
 * BurstRippleDisplayController, then holds Time.timeScale low for a number of 60 fps frames. The
 * impactCoroutine handle and the isControllingTimeScale flag let StopImpact, OnDisable and
 * OnDestroy undo a slow at any point, and a new call replaces the impact already running.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// BA / SBA発動時の衝撃波表示とスローを管理する。
/// 
/// 役割:
/// - BAImpactまたはSBAImpactとしてワールド中心位置へ衝撃波を表示する。
/// - BA/SBAごとのStrength / Width / Frequency / Slow設定をInspectorで調整する。
/// - 一時的にTime.timeScaleを変更し、スローを実装する。
/// - アイテム取得、各種文字列表示、Particle Systemによる星演出は担当しない。
/// </summary>
public class BurstImpactController : MonoBehaviour
{
    /// <summary>
    /// Frame counts become seconds at this fixed rate rather than the real frame rate, so 12 slow
    /// frames last 12 / 60 = 0.2 s of real time.
    /// </summary>
    private const float TargetFrameRate = 60f;
    private const float NormalTimeScale = 1f;

    [Header("References")]
    [SerializeField] private BurstRippleDisplayController rippleDisplayController;

    [Header("BA Impact")]
    [SerializeField] private int baRippleDurationFrames = 24;
    [SerializeField] private float baRippleStrength = 0.03f;
    [SerializeField] private float baRippleWidth = 0.1f;
    [SerializeField] private float baRippleFrequency = 24f;
    [SerializeField] private int baSlowFrames = 8;
    [SerializeField] private float baSlowScale = 0.35f;

    [Header("SBA Impact")]
    [SerializeField] private int sbaRippleDurationFrames = 36;
    [SerializeField] private float sbaRippleStrength = 0.05f;
    [SerializeField] private float sbaRippleWidth = 0.13f;
    [SerializeField] private float sbaRippleFrequency = 30f;
    [SerializeField] private int sbaSlowFrames = 12;
    [SerializeField] private float sbaSlowScale = 0.2f;

    [Header("Test")]
    [SerializeField] private bool enableKeyboardTest = true;
    [SerializeField] private Vector3 testWorldCenter = new Vector3(5f, -8f, 0f);

    private Coroutine impactCoroutine;
    /// <summary>
    /// Set only between this component lowering Time.timeScale and putting it back;
    /// RestoreTimeScaleIfNeeded writes 1 only while this is set, so a time scale changed elsewhere
    /// is left untouched when no slow is running.
    /// </summary>
    private bool isControllingTimeScale;

    /// <summary>
    /// The first instance to wake keeps this, and it is cleared only when that same instance is
    /// destroyed.
    /// </summary>
    public static BurstImpactController Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Debug.LogWarning("[BurstImpactController] Duplicate instance found. Destroying this component.");
            Destroy(gameObject);
            return;
        }

        Instance = this;
        AutoFindReferences();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        // Ends a slow that is still running when this object goes away, so the game is not left at
        // the slowed scale.
        RestoreTimeScaleIfNeeded();
    }

    private void Update()
    {
        if (!enableKeyboardTest)
        {
            return;
        }

        // Key 8 plays the BA preset and key 9 the SBA preset at testWorldCenter; if both are
        // pressed in one frame, the second call replaces the first.
        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            PlayBurstImpact(false, testWorldCenter);
        }

        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            PlayBurstImpact(true, testWorldCenter);
        }
    }

    private void AutoFindReferences()
    {
        if (rippleDisplayController == null)
        {
            // Inactive objects are searched too, so a ripple display that starts disabled is still
            // found.
            rippleDisplayController = FindFirstObjectByType<BurstRippleDisplayController>(FindObjectsInactive.Include);
        }
    }

    /// <summary>
    /// BAまたはSBA発動時の衝撃波とスローを再生する。
    ///能力開始はBurstAttackManager側が担当するため、この中では二重発動しない。
    /// </summary>
    public void PlayBurstImpact(bool isSuper, Vector3 worldCenterPosition)
    {
        // Every value comes from the same preset; with the defaults SBA gives 36 ripple frames,
        // strength 0.05 and 12 slow frames at scale 0.2, against BA's 24 frames, 0.03 and 8 slow
        // frames at 0.35.
        int rippleDurationFrames = isSuper ? sbaRippleDurationFrames : baRippleDurationFrames;
        float rippleStrength = isSuper ? sbaRippleStrength : baRippleStrength;
        float rippleWidth = isSuper ? sbaRippleWidth : baRippleWidth;
        float rippleFrequency = isSuper ? sbaRippleFrequency : baRippleFrequency;
        int slowFrames = isSuper ? sbaSlowFrames : baSlowFrames;
        float slowScale = isSuper ? sbaSlowScale : baSlowScale;

        PlayBurstImpact(
            isSuper,
            worldCenterPosition,
            rippleDurationFrames,
            rippleStrength,
            rippleWidth,
            rippleFrequency,
            slowFrames,
            slowScale
        );
    }

    /// <summary>
    /// Callers passing their own values skip the OnValidate ranges, though the slow scale is still
    /// clamped inside the slow-motion coroutine.
    /// </summary>
    public void PlayBurstImpact(
        bool isSuper,
        Vector3 worldCenterPosition,
        int rippleDurationFrames,
        float rippleStrength,
        float rippleWidth,
        float rippleFrequency,
        int slowFrames,
        float slowScale)
    {
        if (impactCoroutine != null)
        {
            StopCoroutine(impactCoroutine);
            impactCoroutine = null;
        }

        // A stopped coroutine never reaches its own restore step, so time scale is put back here;
        // otherwise a new impact with zero slow frames would leave the game at the previous slow
        // scale.
        RestoreTimeScaleIfNeeded();

        impactCoroutine = StartCoroutine(
            PlayImpactCoroutine(
                isSuper,
                worldCenterPosition,
                rippleDurationFrames,
                rippleStrength,
                rippleWidth,
                rippleFrequency,
                slowFrames,
                slowScale
            )
        );
    }

    private IEnumerator PlayImpactCoroutine(
        bool isSuper,
        Vector3 worldCenterPosition,
        int rippleDurationFrames,
        float rippleStrength,
        float rippleWidth,
        float rippleFrequency,
        int slowFrames,
        float slowScale)
    {
        string impactName = isSuper ? "SBA" : "BA";

        Debug.Log(
            "[BurstImpactController] Play " + impactName + " impact. " +
            string.Format("Center={0}, ", worldCenterPosition) +
            string.Format("RippleDurationFrames={0}, ", rippleDurationFrames) +
            string.Format("RippleStrength={0}, ", rippleStrength) +
            string.Format("RippleWidth={0}, ", rippleWidth) +
            string.Format("RippleFrequency={0}, ", rippleFrequency) +
            string.Format("SlowFrames={0}, ", slowFrames) +
            string.Format("SlowScale={0}", slowScale)
        );

        // The ripple is started and not waited on, so it plays alongside the slow.
        PlayRipple(
            worldCenterPosition,
            rippleDurationFrames,
            rippleStrength,
            rippleWidth,
            rippleFrequency
        );

        yield return PlaySlowMotionCoroutine(slowFrames, slowScale);

        // Clearing the finished handle stops StopImpact and the next PlayBurstImpact from stopping
        // a coroutine that has already ended.
        impactCoroutine = null;
    }

    private void PlayRipple(
        Vector3 worldCenterPosition,
        int rippleDurationFrames,
        float rippleStrength,
        float rippleWidth,
        float rippleFrequency)
    {
        // A missing display is looked up again at play time; if it is still missing, a warning is
        // logged and the slow still runs.
        if (rippleDisplayController == null)
        {
            AutoFindReferences();
        }

        if (rippleDisplayController == null)
        {
            Debug.LogWarning("[BurstImpactController] BurstRippleDisplayController is not found.");
            return;
        }

        rippleDisplayController.PlayRipple(
            worldCenterPosition,
            rippleDurationFrames,
            rippleStrength,
            rippleWidth,
            rippleFrequency
        );
    }

    /// <summary>
    /// Time.timeScaleを一時的に変更し、指定フレーム数だけスローを再生する。
    /// timeScale変更中も再開できるよう、Time.unscaledDeltaTimeで経過時間を測る。
    /// </summary>
    private IEnumerator PlaySlowMotionCoroutine(int slowFrames, float slowScale)
    {
        // Zero or negative frames give a ripple with no slow, and time scale is not touched.
        if (slowFrames <= 0)
        {
            yield break;
        }

        // The scale stays within 0.01..1, so time never fully stops and is never sped up; BA's
        // default 8 frames at 0.35 last 8 / 60 ≈ 0.133 s of real time.
        float clampedSlowScale = Mathf.Clamp(slowScale, 0.01f, 1f);
        float durationSeconds = slowFrames / TargetFrameRate;

        Time.timeScale = clampedSlowScale;
        isControllingTimeScale = true;

        float elapsedSeconds = 0f;

        while (elapsedSeconds < durationSeconds)
        {
            // Unscaled time is summed so the wait lasts real seconds whatever the slowed scale;
            // the loop ends on the first frame where the total reaches the duration.
            elapsedSeconds += Time.unscaledDeltaTime;

            yield return null;
        }

        RestoreTimeScaleIfNeeded();
    }

    /// <summary>
    /// 発動中のスロー演出を強制停止し、Time.timeScaleを1に戻す。
    /// 衝撃波表示は消灯側を必要に応じて実行する。
    /// </summary>
    public void StopImpact()
    {
        if (impactCoroutine != null)
        {
            StopCoroutine(impactCoroutine);
            impactCoroutine = null;
        }

        RestoreTimeScaleIfNeeded();

        if (rippleDisplayController != null)
        {
            // The ripple is stopped even when no impact coroutine is running.
            rippleDisplayController.StopRipple();
        }
    }

    private void RestoreTimeScaleIfNeeded()
    {
        if (!isControllingTimeScale)
        {
            return;
        }

        Time.timeScale = NormalTimeScale;
        isControllingTimeScale = false;
    }

    private void OnDisable()
    {
        // Disabling the component ends any running impact and restores time scale, so neither is
        // left mid-effect.
        StopImpact();
    }

    private void OnValidate()
    {
        // Inspector values are kept in range: ripple duration at least 1 frame, strength 0..0.2,
        // width 0.01..0.5, frequency 1..80, slow frames at least 0, slow scale 0.01..1.
        if (baRippleDurationFrames < 1)
        {
            baRippleDurationFrames = 1;
        }

        if (sbaRippleDurationFrames < 1)
        {
            sbaRippleDurationFrames = 1;
        }

        baRippleStrength = Mathf.Clamp(baRippleStrength, 0f, 0.2f);
        sbaRippleStrength = Mathf.Clamp(sbaRippleStrength, 0f, 0.2f);

        baRippleWidth = Mathf.Clamp(baRippleWidth, 0.01f, 0.5f);
        sbaRippleWidth = Mathf.Clamp(sbaRippleWidth, 0.01f, 0.5f);

        baRippleFrequency = Mathf.Clamp(baRippleFrequency, 1f, 80f);
        sbaRippleFrequency = Mathf.Clamp(sbaRippleFrequency, 1f, 80f);

        if (baSlowFrames < 0)
        {
            baSlowFrames = 0;
        }

        if (sbaSlowFrames < 0)
        {
            sbaSlowFrames = 0;
        }

        baSlowScale = Mathf.Clamp(baSlowScale, 0.01f, 1f);
        sbaSlowScale = Mathf.Clamp(sbaSlowScale, 0.01f, 1f);
    }
}
