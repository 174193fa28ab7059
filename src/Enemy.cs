/*
 * Runs one enemy's life from spawn to defeat: hit points, a short spawn invincibility window, and
 * a kill score made of a speed-kill bonus and the burst multiplier. Configure copies an EnemyData
 * onto the fields and restarts the enemy, and OnEnable re-enables its gameplay components and
 * resets state on every activation. TakeDamage is the entry point for hits. When hit points reach
 * zero, DestroyEnemy runs once, guarded by isDestroyed: it spawns effects, adds score, can clear
 * enemy bullets, and raises the defeat events. When disableImmediatelyOnDefeat is false, the
 * object stays active until DeactivateAfterDefeatSequence is called, and PrepareForDefeatSequence
 * can freeze it meanwhile.
 */
using System;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Converts seconds alive into frames for the speed-kill bonus. These frames are derived from
    /// Time.time, not counted, so a slower real frame rate still yields 60 per second.
    /// </summary>
    private const float TargetFrameRate = 60f;

    [Header("Status")]
    [SerializeField] private int hitPoint = 1;
    [SerializeField] private int baseScore = 100;
    [SerializeField] private int scoreTextSize = 8;

    [Header("Speed Kill Bonus")]
    [SerializeField] private int bonusFrameLimit = 180;

    [Header("Spawn Invincible")]
    [SerializeField] private float spawnInvincibleSeconds = 0.2f;
    [SerializeField] private Vector3 smallScoreTextOffset = Vector3.zero;

    [Header("References")]
    [SerializeField] private BurstAttackManager burstAttackManager;
    [SerializeField] private EnemyBulletPool enemyBulletPool;
    [SerializeField] private EnemySpawnWarpController spawnWarpController;
    [SerializeField] private EnemyDamageFlashController damageFlashController;

    [Header("Small Score Text")]
    [SerializeField] private SmallScoreText smallScoreTextPrefab;

    [Header("Score Text Color")]
    [SerializeField] private Color normalScoreTextColor = Color.yellow;
    [SerializeField] private Color burstAttackScoreTextColor = Color.red;
    [SerializeField] private Color superBurstAttackScoreTextColor = new Color(0.7f, 0.2f, 1f, 1f);

    [Header("Explosion Effect")]
    [SerializeField] private ExplosionEffect explosionEffectPrefab;
    [SerializeField] private Vector3 explosionEffectOffset = Vector3.zero;

    [Header("Defeat Bullet Clear")]
    [SerializeField] private bool clearEnemyBulletsOnDefeat = false;
    [SerializeField] private bool addBulletClearBonusOnDefeat = false;
    [SerializeField] private int bulletClearBonusScoreTextSize = 8;
    [SerializeField] private float bulletClearBonusRate = 0.01f;

    [Header("Defeat Screen Flash")]
    [SerializeField] private bool defeatScreenFlashEnabled = false;
    /// <summary>
    /// Alpha and duration handed to ScreenFlashController.PlayWhiteFlash when the defeat flash is
    /// enabled.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float defeatScreenFlashMaxAlpha = 0.4f;
    [SerializeField] private int defeatScreenFlashDurationFrames = 12;

    [Header("Debug")]
    [SerializeField] private bool showHitboxGizmo = true;
    [SerializeField] private float hitboxRadius = 0.5f;
    [SerializeField] private Color hitboxGizmoColor = Color.red;

    /// <summary>
    /// Set only from EnemyData in Configure. When false, the defeated object stays active until
    /// DeactivateAfterDefeatSequence is called.
    /// </summary>
    private bool disableImmediatelyOnDefeat = true;
    private string enemyName = "";

    private int currentHitPoint;
    private float spawnedTime;
    /// <summary>
    /// Set on the first lethal hit. It blocks further damage and a second run of DestroyEnemy until
    /// InitializeEnemy clears it.
    /// </summary>
    private bool isDestroyed;

    private EnemyDestroySeType destroySeType = EnemyDestroySeType.Normal;

    /// <summary>
    /// Filled lazily by CacheGameplayComponents and used both to disable components on defeat and
    /// to re-enable them on activation.
    /// </summary>
    private EnemyShooter[] cachedEnemyShooters;
    private EnemyMover cachedEnemyMover;
    private Collider2D[] cachedColliders;
    private Rigidbody2D cachedRigidbody2D;

    private EnemyCategory enemyCategory = EnemyCategory.Common;

    public event Action<Enemy> Defeated;
    /// <summary>
    /// Static, so subscribers hear the defeat of every Enemy instance. It is raised after the
    /// per-instance Destroyed and Defeated events.
    /// </summary>
    public static event Action<Enemy> AnyDefeated;
    public event Action<Enemy> Destroyed;

    public int HitPoint => hitPoint;
    public int CurrentHitPoint => currentHitPoint;
    public int BaseScore => baseScore;
    public int ScoreTextSize => scoreTextSize;
    public int BonusFrameLimit => bonusFrameLimit;
    public float SpawnedTime => spawnedTime;
    public float SpawnInvincibleSeconds => spawnInvincibleSeconds;
    public string EnemyName => enemyName;

    public EnemyCategory EnemyCategory => enemyCategory;

    public float AliveSeconds => Time.time - spawnedTime;
    /// <summary>
    /// Example: 1.5 s alive gives FloorToInt(90) = 90 frames.
    /// </summary>
    public int AliveFrames => Mathf.FloorToInt(AliveSeconds * TargetFrameRate);

    /// <summary>
    /// Both values are recomputed from the current time on every read, so they shrink the longer
    /// the enemy lives.
    /// </summary>
    public int SpeedKillBonus => CalculateSpeedKillBonus();
    public int CalculatedScore => baseScore + SpeedKillBonus;
    public bool IsSpawnInvincible => AliveSeconds < spawnInvincibleSeconds;

    private void Awake()
    {
        AutoFindReferences();
    }

    /// <summary>
    /// Runs on every activation, including after SetActive(false) on defeat. A reused object
    /// therefore gets its shooters, mover, colliders and physics back, plus full hit points, before
    /// it can be hit again.
    /// </summary>
    private void OnEnable()
    {
        RestoreComponentsForReuse();
        InitializeEnemy();
    }

    /// <summary>
    /// Scene-wide searches fill the burst and bullet-pool references; the warp and flash
    /// controllers are looked for on this object first, then on its children. References already
    /// assigned in the Inspector are kept.
    /// </summary>
    private void AutoFindReferences()
    {
        if (burstAttackManager == null)
        {
            burstAttackManager = FindFirstObjectByType<BurstAttackManager>();
        }

        if (enemyBulletPool == null)
        {
            enemyBulletPool = FindFirstObjectByType<EnemyBulletPool>();
        }

        if (spawnWarpController == null)
        {
            spawnWarpController = GetComponent<EnemySpawnWarpController>();
        }

        if (spawnWarpController == null)
        {
            spawnWarpController = GetComponentInChildren<EnemySpawnWarpController>();
        }

        if (damageFlashController == null)
        {
            damageFlashController = GetComponent<EnemyDamageFlashController>();
        }

        if (damageFlashController == null)
        {
            damageFlashController = GetComponentInChildren<EnemyDamageFlashController>();
        }
    }

    private void PlaySpawnWarpIfPossible()
    {
        if (spawnWarpController == null)
        {
            return;
        }

        spawnWarpController.PlaySpawnWarp();
    }

    /// <summary>
    /// Applies an EnemyData and restarts the enemy: hit points are refilled, the spawn time is
    /// reset, and then the spawn warp plays. A null EnemyData only refreshes references and leaves
    /// the current settings and state unchanged. Values copied here replace Inspector values and do
    /// not pass through OnValidate.
    /// </summary>
    public void Configure(EnemyData enemyData)
    {
        AutoFindReferences();

        if (enemyData == null)
        {
            return;
        }

        enemyName = enemyData.EnemyName;
        enemyCategory = enemyData.EnemyCategory;
        hitPoint = enemyData.HitPoint;
        baseScore = enemyData.BaseScore;
        scoreTextSize = enemyData.ScoreTextSize;
        spawnInvincibleSeconds = enemyData.SpawnInvincibleSeconds;
        destroySeType = enemyData.DestroySeType;
        disableImmediatelyOnDefeat = enemyData.DisableImmediatelyOnDefeat;

        clearEnemyBulletsOnDefeat = enemyData.ClearEnemyBulletsOnDefeat;
        addBulletClearBonusOnDefeat = enemyData.AddBulletClearBonusOnDefeat;

        defeatScreenFlashEnabled = enemyData.DefeatScreenFlashEnabled;
        defeatScreenFlashMaxAlpha = enemyData.DefeatScreenFlashMaxAlpha;
        defeatScreenFlashDurationFrames = enemyData.DefeatScreenFlashDurationFrames;

        // Comes before InitializeEnemy, so the flash controller already has its new settings when
        // it receives the starting HP ratio.
        ConfigureDamageFlash(enemyData);

        InitializeEnemy();
        PlaySpawnWarpIfPossible();
    }

    /// <summary>
    /// Repeats the controller lookup in case the field is still empty, then forwards all
    /// damage-flash and low-HP-flash settings. With no controller found, these settings are
    /// dropped.
    /// </summary>
    private void ConfigureDamageFlash(EnemyData enemyData)
    {
        if (damageFlashController == null)
        {
            damageFlashController = GetComponent<EnemyDamageFlashController>();
        }

        if (damageFlashController == null)
        {
            damageFlashController = GetComponentInChildren<EnemyDamageFlashController>();
        }

        if (damageFlashController == null)
        {
            return;
        }

        damageFlashController.Configure(
            enemyData.DamageFlashEnabled,
            enemyData.DamageFlashColor,
            enemyData.DamageFlashDurationFrames,
            enemyData.DamageFlashIntervalFrames,
            enemyData.LowHpFlashEnabled,
            enemyData.LowHpFlashThresholdRatio,
            enemyData.LowHpFlashColor,
            enemyData.LowHpFlashIntervalFrames
        );
    }

    /// <summary>
    /// Resets per-life state: full hit points, the spawn time used for invincibility and speed-kill
    /// timing, and the defeat guard. Any running flash is stopped, and the controller is given a
    /// full HP ratio.
    /// </summary>
    private void InitializeEnemy()
    {
        currentHitPoint = hitPoint;
        spawnedTime = Time.time;
        isDestroyed = false;

        if (damageFlashController != null)
        {
            damageFlashController.StopAllFlash();
            damageFlashController.UpdateHpRatio(currentHitPoint, hitPoint);
        }
    }

    /// <summary>
    /// Returns true when the hit counted, including the hit that defeats the enemy. Returns false
    /// when the hit was ignored: the enemy is already defeated, still inside spawn invincibility,
    /// or the damage is not positive. Example: 3 HP and 5 damage leave -2, the flash ratio receives
    /// 0, and DestroyEnemy runs.
    /// </summary>
    public bool TakeDamage(int damage)
    {
        if (isDestroyed)
        {
            return false;
        }

        if (IsSpawnInvincible)
        {
            return false;
        }

        if (damage <= 0)
        {
            return false;
        }

        currentHitPoint -= damage;

        // The flash and ratio update run before DestroyEnemy, so the final hit still reaches the
        // flash controller. DestroyEnemy may stop the flash again when it deactivates the object.
        PlayDamageFlashIfNeeded();
        UpdateDamageFlashHpRatioIfNeeded();

        if (currentHitPoint <= 0)
        {
            DestroyEnemy();
        }

        return true;
    }

    private void PlayDamageFlashIfNeeded()
    {
        if (damageFlashController == null)
        {
            return;
        }

        damageFlashController.PlayDamageFlash();
    }

    private void StopDamageFlashIfNeeded()
    {
        if (damageFlashController == null)
        {
            return;
        }

        damageFlashController.StopAllFlash();
    }

    private void UpdateDamageFlashHpRatioIfNeeded()
    {
        if (damageFlashController == null)
        {
            return;
        }

        damageFlashController.UpdateHpRatio(Mathf.Max(0, currentHitPoint), hitPoint);
    }

    /// <summary>
    /// Scores the kill and plays the defeat effects once. Example: base 100, bonus limit 180
    /// frames, killed after 1 s (60 frames): the bonus is FloorToInt(100 × (1 − 60/180)) = 66,
    /// giving a base total of 166. With a multiplier of 1.5, the total is FloorToInt(249) = 249.
    /// </summary>
    private void DestroyEnemy()
    {
        if (isDestroyed)
        {
            return;
        }

        // Set first, so a call made from any handler below returns immediately instead of scoring
        // twice.
        isDestroyed = true;

        int speedKillBonus = SpeedKillBonus;
        int baseTotalScore = baseScore + speedKillBonus;

        // The multiplier is sampled at the moment of defeat; without a BurstAttackManager it is 1.
        float scoreMultiplier = GetCurrentScoreMultiplier();
        int totalScore = Mathf.FloorToInt(baseTotalScore * scoreMultiplier);

        // Captured before any effect or event handler can move or disable the object.
        Vector3 destroyedPosition = transform.position;

        Debug.Log(
            "Enemy Score Added. "
            + "Base: " + baseScore
            + ", Bonus: " + speedKillBonus
            + ", BaseTotal: " + baseTotalScore
            + ", Multiplier: " + scoreMultiplier
            + ", Total: " + totalScore
            + ", AliveFrames: " + AliveFrames
            + ", BurstMode: " + GetCurrentBurstMode()
        );

        ShowExplosionEffect(destroyedPosition);
        PlayDefeatScreenFlashIfNeeded();
        ShowSmallScoreText(totalScore, destroyedPosition);
        // The bullet-clear bonus is based on totalScore, so it already includes the speed bonus
        // and the multiplier.
        AddScore(totalScore);
        ApplyDefeatBulletClearBonus(totalScore);

        PlayDestroySeIfPossible();

        // Events fire after the score is added, in this order: Destroyed, Defeated, then the
        // static AnyDefeated.
        Destroyed?.Invoke(this);
        Defeated?.Invoke(this);
        AnyDefeated?.Invoke(this);

        // When false, the object stays active but flagged as destroyed, so it ignores damage until
        // DeactivateAfterDefeatSequence is called.
        if (disableImmediatelyOnDefeat)
        {
            StopDamageFlashIfNeeded();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Ends a defeat that left the object active. The method has no defeat check of its own, so
    /// calling it at any other time simply deactivates the enemy.
    /// </summary>
    public void DeactivateAfterDefeatSequence()
    {
        StopDamageFlashIfNeeded();
        gameObject.SetActive(false);
    }

    private float GetCurrentScoreMultiplier()
    {
        if (burstAttackManager == null)
        {
            return 1f;
        }

        return burstAttackManager.ScoreMultiplier;
    }

    private BurstAttackMode GetCurrentBurstMode()
    {
        if (burstAttackManager == null)
        {
            return BurstAttackMode.None;
        }

        return burstAttackManager.CurrentMode;
    }

    /// <summary>
    /// Text color follows the burst mode at the moment of defeat. Any other mode, including None
    /// when no manager exists, uses the normal color.
    /// </summary>
    private Color GetCurrentScoreTextColor()
    {
        switch (GetCurrentBurstMode())
        {
            case BurstAttackMode.BurstAttack:
                return burstAttackScoreTextColor;

            case BurstAttackMode.SuperBurstAttack:
                return superBurstAttackScoreTextColor;

            default:
                return normalScoreTextColor;
        }
    }

    /// <summary>
    /// Linear bonus that falls from the full baseScore at frame 0 to 0 at bonusFrameLimit. Example:
    /// with a limit of 180, 200 frames alive gives 1 − 1.11, clamped to 0. A limit of 0 returns 0
    /// before the division is reached.
    /// </summary>
    private int CalculateSpeedKillBonus()
    {
        if (bonusFrameLimit <= 0)
        {
            return 0;
        }

        float normalized = 1f - ((float)AliveFrames / bonusFrameLimit);
        normalized = Mathf.Clamp01(normalized);

        return Mathf.FloorToInt(baseScore * normalized);
    }

    /// <summary>
    /// Each defeat creates a new effect instance at the defeat position plus explosionEffectOffset.
    /// </summary>
    private void ShowExplosionEffect(Vector3 destroyedPosition)
    {
        if (explosionEffectPrefab == null)
        {
            Debug.LogWarning("ExplosionEffect Prefab is not assigned to Enemy.");
            return;
        }

        ExplosionEffect effectInstance =
            Instantiate(explosionEffectPrefab);

        effectInstance.Play(destroyedPosition + explosionEffectOffset);
    }

    /// <summary>
    /// Uses the enemy's own scoreTextSize, not the bullet-clear size, together with the color of
    /// the current burst mode.
    /// </summary>
    private void ShowSmallScoreText(int score, Vector3 destroyedPosition)
    {
        if (smallScoreTextPrefab == null)
        {
            Debug.LogWarning("SmallScoreText Prefab is not assigned to Enemy.");
            return;
        }

        SmallScoreText textInstance =
            Instantiate(smallScoreTextPrefab);

        Color scoreTextColor = GetCurrentScoreTextColor();

        textInstance.Show(
            score,
            destroyedPosition + smallScoreTextOffset,
            scoreTextSize,
            scoreTextColor
        );
    }

    /// <summary>
    /// A missing ScoreManager only logs a warning; the score is dropped, not kept for later.
    /// </summary>
    private void AddScore(int score)
    {
        if (ScoreManager.Instance == null)
        {
            Debug.LogWarning("ScoreManager is not found. Score was not added.");
            return;
        }

        ScoreManager.Instance.AddScore(score);
    }

    private void PlayDestroySeIfPossible()
    {
        if (AudioManager.Instance == null)
        {
            return;
        }

        AudioManager.Instance.PlayEnemyDestroySe(destroySeType);
    }

    private void PlayDefeatScreenFlashIfNeeded()
    {
        if (!defeatScreenFlashEnabled)
        {
            return;
        }

        if (ScreenFlashController.Instance == null)
        {
            Debug.LogWarning("ScreenFlashController is not found. Defeat screen flash was skipped.");
            return;
        }

        ScreenFlashController.Instance.PlayWhiteFlash(
            defeatScreenFlashMaxAlpha,
            defeatScreenFlashDurationFrames
        );
    }

    /// <summary>
    /// Each component set is fetched only while its cache is null or empty. Once a non-empty result
    /// is cached, it is kept for the object's lifetime.
    /// </summary>
    private void CacheGameplayComponents()
    {
        if (cachedEnemyShooters == null || cachedEnemyShooters.Length == 0)
        {
            cachedEnemyShooters = GetComponents<EnemyShooter>();
        }

        if (cachedEnemyMover == null)
        {
            cachedEnemyMover = GetComponent<EnemyMover>();
        }

        if (cachedColliders == null || cachedColliders.Length == 0)
        {
            cachedColliders = GetComponents<Collider2D>();
        }

        if (cachedRigidbody2D == null)
        {
            cachedRigidbody2D = GetComponent<Rigidbody2D>();
        }
    }

    /// <summary>
    /// Freezes a defeated enemy that stays active: shooters, mover and colliders are disabled, and
    /// the Rigidbody2D stops and leaves the physics simulation. OnEnable undoes this through
    /// RestoreComponentsForReuse.
    /// </summary>
    public void PrepareForDefeatSequence()
    {
        CacheGameplayComponents();

        if (cachedEnemyShooters != null)
        {
            for (int i = 0; i < cachedEnemyShooters.Length; i++)
            {
                if (cachedEnemyShooters[i] != null)
                {
                    cachedEnemyShooters[i].enabled = false;
                }
            }
        }

        if (cachedEnemyMover != null)
        {
            cachedEnemyMover.enabled = false;
        }

        if (cachedColliders != null)
        {
            for (int i = 0; i < cachedColliders.Length; i++)
            {
                if (cachedColliders[i] != null)
                {
                    cachedColliders[i].enabled = false;
                }
            }
        }

        if (cachedRigidbody2D != null)
        {
            // Velocities are zeroed before simulation is switched off, so the body does not carry
            // its old motion when simulated is set true again.
            cachedRigidbody2D.linearVelocity = Vector2.zero;
            cachedRigidbody2D.angularVelocity = 0f;
            cachedRigidbody2D.simulated = false;
        }
    }

    /// <summary>
    /// Re-enables exactly the components PrepareForDefeatSequence disables and puts the Rigidbody2D
    /// back into simulation.
    /// </summary>
    private void RestoreComponentsForReuse()
    {
        CacheGameplayComponents();

        if (cachedEnemyShooters != null)
        {
            for (int i = 0; i < cachedEnemyShooters.Length; i++)
            {
                if (cachedEnemyShooters[i] != null)
                {
                    cachedEnemyShooters[i].enabled = true;
                }
            }
        }

        if (cachedEnemyMover != null)
        {
            cachedEnemyMover.enabled = true;
        }

        if (cachedColliders != null)
        {
            for (int i = 0; i < cachedColliders.Length; i++)
            {
                if (cachedColliders[i] != null)
                {
                    cachedColliders[i].enabled = true;
                }
            }
        }

        if (cachedRigidbody2D != null)
        {
            cachedRigidbody2D.simulated = true;
        }
    }

    /// <summary>
    /// Runs only when clearing is enabled and a pool exists. The pool clears every active bullet
    /// even when the bonus is off, with 0 score per bullet. Example: a defeat score of 332 at rate
    /// 0.01 gives 3 per bullet, so 10 cleared bullets add 30.
    /// </summary>
    private void ApplyDefeatBulletClearBonus(int defeatScore)
    {
        if (!clearEnemyBulletsOnDefeat)
        {
            return;
        }

        if (enemyBulletPool == null)
        {
            Debug.LogWarning("EnemyBulletPool is not assigned. Defeat bullet clear cannot be applied.");
            return;
        }

        int scorePerBullet = 0;

        if (addBulletClearBonusOnDefeat)
        {
            scorePerBullet = Mathf.FloorToInt(defeatScore * bulletClearBonusRate);
        }

        Color bulletClearBonusTextColor = GetCurrentScoreTextColor();

        int clearedBulletCount =
            enemyBulletPool.ClearAllActiveBulletsWithScoreText(
                scorePerBullet,
                smallScoreTextPrefab,
                bulletClearBonusTextColor,
                bulletClearBonusScoreTextSize
            );

        if (!addBulletClearBonusOnDefeat)
        {
            Debug.Log(
                "Defeat bullet clear applied. "
                + "Cleared Bullet Count: " + clearedBulletCount
                + ", Bonus Disabled"
            );

            return;
        }

        int totalBonus = scorePerBullet * clearedBulletCount;

        // When the per-bullet score rounds down to 0, nothing is added to the score.
        if (totalBonus > 0)
        {
            AddScore(totalBonus);
        }

        Debug.Log(
            "Defeat bullet clear bonus added. "
            + "Defeat Score: " + defeatScore
            + ", Score Per Bullet: " + scorePerBullet
            + ", Cleared Bullet Count: " + clearedBulletCount
            + ", Total Bonus: " + totalBonus
            + ", BurstMode: " + GetCurrentBurstMode()
        );
    }

    /// <summary>
    /// Clamps Inspector edits to usable ranges: at least 1 for HP and text sizes, no negative
    /// scores, limits, times or rates, and at least one frame of screen flash.
    /// </summary>
    private void OnValidate()
    {
        if (hitPoint < 1)
        {
            hitPoint = 1;
        }

        if (baseScore < 0)
        {
            baseScore = 0;
        }

        if (bonusFrameLimit < 0)
        {
            bonusFrameLimit = 0;
        }

        if (spawnInvincibleSeconds < 0f)
        {
            spawnInvincibleSeconds = 0f;
        }

        if (hitboxRadius < 0f)
        {
            hitboxRadius = 0f;
        }

        if (scoreTextSize < 1)
        {
            scoreTextSize = 1;
        }

        if (bulletClearBonusScoreTextSize < 1)
        {
            bulletClearBonusScoreTextSize = 1;
        }

        if (bulletClearBonusRate < 0f)
        {
            bulletClearBonusRate = 0f;
        }

        if (defeatScreenFlashDurationFrames < 1)
        {
            defeatScreenFlashDurationFrames = 1;
        }
    }

    /// <summary>
    /// Editor-only wire circle at the enemy position. Within this class, hitboxRadius affects only
    /// this drawing.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!showHitboxGizmo)
        {
            return;
        }

        Gizmos.color = hitboxGizmoColor;
        Gizmos.DrawWireSphere(transform.position, hitboxRadius);
    }
}
