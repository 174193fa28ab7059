/*
 * Tracks the per-stage burst stock and a timed mode (None, BurstAttack, SuperBurstAttack). It
 * exposes score, enemy bullet speed and enemy fire interval multipliers chosen by the current
 * mode. TryActivateBurstOrSuperBurst moves None to BurstAttack and BurstAttack to
 * SuperBurstAttack. Each step spends one stock, refills the timer, plays an impact effect and a
 * voice, and can clear active enemy bullets. Update counts the timer down and returns to None at
 * zero. Other code follows the state through three events, and ResetForStageStart refills the
 * stock.
 */
using System;
using UnityEngine;

/// <summary>
/// バーストアタックの所持数、発動状態、効果時間、倍率管理を担当する。
/// </summary>
public class BurstAttackManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. A later duplicate destroys its own GameObject and leaves the first instance in
    /// place.
    /// </summary>
    public static BurstAttackManager Instance { get; private set; }

    [Header("Burst Count")]
    [SerializeField] private int maxBurstCountPerStage = 3;
    /// <summary>
    /// Awake only clamps this to 0..maxBurstCountPerStage; the full refill happens in
    /// ResetForStageStart.
    /// </summary>
    [SerializeField] private int remainingBurstCount = 3;

    [Header("Duration")]
    [SerializeField] private float burstAttackDurationSeconds = 10.0f;
    /// <summary>
    /// Counts down only while a mode is active, and is serialized so it can be watched in the
    /// Inspector.
    /// </summary>
    [SerializeField] private float remainingTimeSeconds = 0.0f;

    [Header("References")]
    [SerializeField] private EnemyBulletPool enemyBulletPool;
    [SerializeField] private BurstImpactController burstImpactController;
    [SerializeField] private Transform playerTransform;

    [Header("Score Multiplier")]
    [SerializeField] private float normalScoreMultiplier = 1.0f;
    [SerializeField] private float burstAttackScoreMultiplier = 2.0f;
    [SerializeField] private float superBurstAttackScoreMultiplier = 3.0f;

    [Header("Enemy Bullet Speed Multiplier")]
    [SerializeField] private float normalEnemyBulletSpeedMultiplier = 1.0f;
    [SerializeField] private float burstAttackEnemyBulletSpeedMultiplier = 2.0f;
    [SerializeField] private float superBurstAttackEnemyBulletSpeedMultiplier = 3.0f;

    [Header("Enemy Fire Interval Multiplier")]
    [SerializeField] private float normalEnemyFireIntervalMultiplier = 1.0f;
    [SerializeField] private float burstAttackEnemyFireIntervalMultiplier = 0.5f;
    /// <summary>
    /// These values multiply an interval, so smaller means more frequent fire; 1/3 gives three
    /// times as many shots. ClampValues keeps each one at 0.01 or above.
    /// </summary>
    [SerializeField] private float superBurstAttackEnemyFireIntervalMultiplier = 1.0f / 3.0f;

    [Header("Bullet Clear")]
    [SerializeField] private bool clearEnemyBulletsOnActivation = true;

    [Header("Audio")]
    [SerializeField] private AudioManager audioManager;
    [Header("Current Mode")]
    [SerializeField] private BurstAttackMode currentMode = BurstAttackMode.None;

    [Header("Debug")]
    [SerializeField] private bool logModeChanges = true;
    [SerializeField] private bool logBurstCountChanges = true;
    [SerializeField] private bool logBulletClear = true;

    /// <summary>
    /// Raised from SetMode only when the mode really changes.
    /// </summary>
    public event Action<BurstAttackMode> ModeChanged;
    public event Action<int> RemainingBurstCountChanged;
    /// <summary>
    /// Raised every frame while a mode is active, and also on activation, stage reset and forced
    /// deactivation.
    /// </summary>
    public event Action<float> RemainingTimeChanged;

    public BurstAttackMode CurrentMode => currentMode;
    public int MaxBurstCountPerStage => maxBurstCountPerStage;
    public int RemainingBurstCount => remainingBurstCount;
    public float RemainingTimeSeconds => remainingTimeSeconds;

    public bool IsActive => currentMode != BurstAttackMode.None;
    public bool IsBurstAttack => currentMode == BurstAttackMode.BurstAttack;
    public bool IsSuperBurstAttack => currentMode == BurstAttackMode.SuperBurstAttack;
    /// <summary>
    /// Checks only the stock. The mode is checked separately in TryActivateBurstOrSuperBurst.
    /// </summary>
    public bool CanUseBurst => remainingBurstCount > 0;

    /// <summary>
    /// 現在のスコア倍率。
    /// </summary>
    public float ScoreMultiplier => GetScoreMultiplier();

    /// <summary>
    /// 敵弾移動速度の現在倍率。
    /// </summary>
    public float EnemyBulletSpeedMultiplier => GetEnemyBulletSpeedMultiplier();

    /// <summary>
    /// 敵の発射間隔の現在倍率。
    /// 1.0なら変化なし。0.5なら発射間隔が半分になり、発射頻度が2倍になる。
    /// </summary>
    public float EnemyFireIntervalMultiplier => GetEnemyFireIntervalMultiplier();

    private void Awake()
    {
        // Destroy is deferred to the end of the frame, so the remaining setup steps still run on a
        // duplicate before it goes away.
        InitializeSingleton();
        AutoFindReferences();
        AssignReferencesIfNeeded();
        ClampValues();
    }

    private void AssignReferencesIfNeeded()
    {
        if (audioManager == null)
        {
            audioManager = FindFirstObjectByType<AudioManager>();
        }
    }

    private void Update()
    {
        UpdateBurstTimer();
    }

    private void InitializeSingleton()
    {
        if (Instance != null && Instance != this)
        {
            Debug.LogWarning("Duplicate BurstAttackManager was found. Destroying this GameObject.");
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void AutoFindReferences()
    {
        if (enemyBulletPool == null)
        {
            enemyBulletPool = FindFirstObjectByType<EnemyBulletPool>();
        }

        if (burstImpactController == null)
        {
            // FindObjectsInactive.Include lets a controller on a disabled GameObject still be
            // found.
            burstImpactController = FindFirstObjectByType<BurstImpactController>(FindObjectsInactive.Include);
        }

        if (playerTransform == null)
        {
            GameObject playerObject = GameObject.FindGameObjectWithTag("Player");

            if (playerObject != null)
            {
                playerTransform = playerObject.transform;
            }
        }
    }

    /// <summary>
    /// ステージ開始時にバースト状態を初期化する。
    /// </summary>
    public void ResetForStageStart()
    {
        remainingBurstCount = maxBurstCountPerStage;
        // Going through SetMode fires ModeChanged only if a burst was running. The count and time
        // events below always fire, so listeners refresh even when nothing changed.
        SetMode(BurstAttackMode.None);
        remainingTimeSeconds = 0.0f;

        RemainingBurstCountChanged?.Invoke(remainingBurstCount);
        RemainingTimeChanged?.Invoke(remainingTimeSeconds);

        if (logBurstCountChanges == true)
        {
            Debug.Log("BurstAttackManager reset. Remaining Burst: " + remainingBurstCount);
        }
    }

    /// <summary>
    /// バーストアタックまたはスーパーバーストを発動する。
    /// Normal → Burst、Burst中 → SuperBurstの順で使用する。
    /// </summary>
    public bool TryActivateBurstOrSuperBurst()
    {
        // Example: with one stock left, a press at None enters BurstAttack and the stock drops to
        // 0. The next press is refused here, so reaching SuperBurstAttack from None needs two
        // stocks.
        if (CanUseBurst == false)
        {
            if (logBurstCountChanges == true)
            {
                Debug.Log("BurstAttack cannot be activated. Remaining Burst is 0.");
            }

            return false;
        }

        if (currentMode == BurstAttackMode.None)
        {
            ActivateMode(BurstAttackMode.BurstAttack);
            return true;
        }

        // Upgrading restarts the full duration; it does not add to the time left. Example: at 4 s
        // remaining with a 10 s duration, the timer goes back to 10.
        if (currentMode == BurstAttackMode.BurstAttack)
        {
            ActivateMode(BurstAttackMode.SuperBurstAttack);
            return true;
        }

        // Reached only in SuperBurstAttack. Nothing is spent and false is returned.
        return false;
    }

    /// <summary>
    /// テスト用にバースト状態を強制解除する。
    /// </summary>
    public void ForceDeactivate()
    {
        SetMode(BurstAttackMode.None);
        remainingTimeSeconds = 0.0f;

        RemainingTimeChanged?.Invoke(remainingTimeSeconds);
    }

    private void ActivateMode(BurstAttackMode nextMode)
    {
        // The decrement is unguarded, so callers must have checked CanUseBurst first, as
        // TryActivateBurstOrSuperBurst does.
        remainingBurstCount -= 1;
        remainingTimeSeconds = burstAttackDurationSeconds;

        // The mode switches before the effects and events. ModeChanged listeners and the
        // multiplier properties therefore see the new mode before the count and time events fire.
        SetMode(nextMode);
        PlayBurstImpactOnActivation(nextMode);
        ClearEnemyBulletsOnBurstActivation(nextMode);
		// Only the voice matching the mode just entered is played; a missing AudioManager skips it
		// silently.
		if (nextMode == BurstAttackMode.SuperBurstAttack)
	    {
	        PlaySuperBurstAttackVoice();
	    }
	    else if (nextMode == BurstAttackMode.BurstAttack)
	    {
	        PlayBurstAttackVoice();
	    }
		
        RemainingBurstCountChanged?.Invoke(remainingBurstCount);
        RemainingTimeChanged?.Invoke(remainingTimeSeconds);

        if (logBurstCountChanges == true)
        {
            Debug.Log("Burst used. Remaining Burst: " + remainingBurstCount);
        }
    }

    /// <summary>
    /// Plays the impact effect only for the two burst modes, passing whether it is the super
    /// variant and where to center it.
    /// </summary>
    private void PlayBurstImpactOnActivation(BurstAttackMode activatedMode)
    {
        // CBでBurstAttack / SuperBurstAttackのどちらかへ入ったタイミングだけ再生する。
        if (activatedMode != BurstAttackMode.BurstAttack
            && activatedMode != BurstAttackMode.SuperBurstAttack)
        {
            return;
        }

        // The lookup is retried here in case it failed in Awake. If it still fails, a warning is
        // logged and no effect plays.
        if (burstImpactController == null)
        {
            burstImpactController = FindFirstObjectByType<BurstImpactController>(FindObjectsInactive.Include);
        }

        if (burstImpactController == null)
        {
            Debug.LogWarning("BurstImpactController is not assigned to BurstAttackManager.");
            return;
        }

        Vector3 center = GetBurstImpactCenterPosition();
        bool isSuperBurst = activatedMode == BurstAttackMode.SuperBurstAttack;

        burstImpactController.PlayBurstImpact(isSuperBurst, center);
    }

    private Vector3 GetBurstImpactCenterPosition()
    {
        // The Player lookup is retried on each activation, so a Player-tagged object that appears
        // after Awake is still found and cached.
        if (playerTransform == null)
        {
            GameObject playerObject = GameObject.FindGameObjectWithTag("Player");

            if (playerObject != null)
            {
                playerTransform = playerObject.transform;
            }
        }

        if (playerTransform != null)
        {
            return playerTransform.position;
        }

        // Fixed fallback position, used only when no Player-tagged object exists.
        return new Vector3(5.0f, -8.0f, 0.0f);
    }

    private void ClearEnemyBulletsOnBurstActivation(BurstAttackMode activatedMode)
    {
        // With the flag on, bullets are cleared both on entering BurstAttack and on upgrading to
        // SuperBurstAttack.
        if (clearEnemyBulletsOnActivation == false)
        {
            return;
        }

        if (enemyBulletPool == null)
        {
            Debug.LogWarning("EnemyBulletPool is not assigned to BurstAttackManager. Enemy bullets cannot be cleared.");
            return;
        }

        // The pool returns how many bullets it removed; the number is used only for the log line.
        int clearedCount = enemyBulletPool.ClearAllActiveBullets();

        if (logBulletClear == true)
        {
            Debug.Log(activatedMode.ToString() + " cleared enemy bullets: " + clearedCount);
        }
    }

    private void UpdateBurstTimer()
    {
        if (currentMode == BurstAttackMode.None)
        {
            return;
        }

        // Example: a 10 s duration at a steady 60 fps lasts about 600 frames. The frame that
        // crosses zero clamps the time to 0 and ends the mode.
        remainingTimeSeconds -= Time.deltaTime;

        if (remainingTimeSeconds <= 0.0f)
        {
            remainingTimeSeconds = 0.0f;
            // The mode changes before the time event below, so a listener that receives 0 already
            // sees None.
            SetMode(BurstAttackMode.None);
        }

        RemainingTimeChanged?.Invoke(remainingTimeSeconds);
    }

    private void SetMode(BurstAttackMode nextMode)
    {
        // Setting the current mode again does nothing, which avoids duplicate ModeChanged events
        // and log lines.
        if (currentMode == nextMode)
        {
            return;
        }

        BurstAttackMode previousMode = currentMode;

        currentMode = nextMode;

        ModeChanged?.Invoke(currentMode);

        if (logModeChanges == true)
        {
            Debug.Log("BurstAttackMode changed: " + previousMode + " -> " + currentMode);
        }
    }

    /// <summary>
    /// Each read of a multiplier property picks its value from the current mode; nothing is cached.
    /// The default branch covers None.
    /// </summary>
    private float GetScoreMultiplier()
    {
        switch (currentMode)
        {
            case BurstAttackMode.BurstAttack:
                return burstAttackScoreMultiplier;

            case BurstAttackMode.SuperBurstAttack:
                return superBurstAttackScoreMultiplier;

            default:
                return normalScoreMultiplier;
        }
    }

    private float GetEnemyBulletSpeedMultiplier()
    {
        switch (currentMode)
        {
            case BurstAttackMode.BurstAttack:
                return burstAttackEnemyBulletSpeedMultiplier;

            case BurstAttackMode.SuperBurstAttack:
                return superBurstAttackEnemyBulletSpeedMultiplier;

            default:
                return normalEnemyBulletSpeedMultiplier;
        }
    }

    private float GetEnemyFireIntervalMultiplier()
    {
        switch (currentMode)
        {
            case BurstAttackMode.BurstAttack:
                return burstAttackEnemyFireIntervalMultiplier;

            case BurstAttackMode.SuperBurstAttack:
                return superBurstAttackEnemyFireIntervalMultiplier;

            default:
                return normalEnemyFireIntervalMultiplier;
        }
    }
    private void PlayBurstAttackVoice()
    {
        if (audioManager == null)
        {
            return;
        }

        audioManager.PlayBurstAttackVoice();
    }

    private void PlaySuperBurstAttackVoice()
    {
        if (audioManager == null)
        {
            return;
        }

        audioManager.PlaySuperBurstAttackVoice();
    }

    /// <summary>
    /// Runs in Awake and on every Inspector edit through OnValidate.
    /// </summary>
    private void ClampValues()
    {
        if (maxBurstCountPerStage < 0)
        {
            maxBurstCountPerStage = 0;
        }

        // Example: max 3 with remaining set to 5 becomes 3. Max set to -2 becomes 0 first, which
        // then forces remaining to 0.
        remainingBurstCount = Mathf.Clamp(remainingBurstCount, 0, maxBurstCountPerStage);

        // Keeps every activation lasting at least 0.1 s.
        if (burstAttackDurationSeconds < 0.1f)
        {
            burstAttackDurationSeconds = 0.1f;
        }

        if (remainingTimeSeconds < 0.0f)
        {
            remainingTimeSeconds = 0.0f;
        }

        if (normalScoreMultiplier < 0.0f)
        {
            normalScoreMultiplier = 0.0f;
        }

        if (burstAttackScoreMultiplier < 0.0f)
        {
            burstAttackScoreMultiplier = 0.0f;
        }

        if (superBurstAttackScoreMultiplier < 0.0f)
        {
            superBurstAttackScoreMultiplier = 0.0f;
        }

        if (normalEnemyBulletSpeedMultiplier < 0.0f)
        {
            normalEnemyBulletSpeedMultiplier = 0.0f;
        }

        if (burstAttackEnemyBulletSpeedMultiplier < 0.0f)
        {
            burstAttackEnemyBulletSpeedMultiplier = 0.0f;
        }

        if (superBurstAttackEnemyBulletSpeedMultiplier < 0.0f)
        {
            superBurstAttackEnemyBulletSpeedMultiplier = 0.0f;
        }

        // Fire interval multipliers are floored at 0.01 so they stay above zero. Score and speed
        // multipliers only need to be non-negative.
        if (normalEnemyFireIntervalMultiplier < 0.01f)
        {
            normalEnemyFireIntervalMultiplier = 0.01f;
        }

        if (burstAttackEnemyFireIntervalMultiplier < 0.01f)
        {
            burstAttackEnemyFireIntervalMultiplier = 0.01f;
        }

        if (superBurstAttackEnemyFireIntervalMultiplier < 0.01f)
        {
            superBurstAttackEnemyFireIntervalMultiplier = 0.01f;
        }
    }

    /// <summary>
    /// These entries appear in the component's Inspector context menu and go through the same
    /// public methods as gameplay.
    /// </summary>
    [ContextMenu("Debug Activate Burst Or Super Burst")]
    private void DebugActivateBurstOrSuperBurst()
    {
        TryActivateBurstOrSuperBurst();
    }

    [ContextMenu("Debug Force Deactivate")]
    private void DebugForceDeactivate()
    {
        ForceDeactivate();
    }

    private void OnValidate()
    {
        ClampValues();
    }
}
