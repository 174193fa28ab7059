/*
 * Holds one enemy type's tuning as a ScriptableObject asset: identity and prefab, HP and score,
 * movement, spawn invincibility, fire timing, bullet patterns, defeat effects and flash settings.
 * Each value is a private serialized field that is edited in the Inspector and exposed through a
 * get-only property, so readers of the asset cannot reassign it. OnValidate clamps every numeric
 * field except defeatScreenFlashMaxAlpha, and it replaces a zero fireDirection; enums, references,
 * colors, booleans and the name are not checked. The Damage Flash and Low HP Flash groups hold the
 * same eight values, with the same defaults and limits, that EnemyDamageFlashController.Configure
 * accepts.
 */
using UnityEngine;

/// <summary>
/// This attribute adds the asset type to the editor's Create menu, and new assets start with the
/// given file name.
/// </summary>
[CreateAssetMenu(fileName = "EnemyData_New", menuName = "PROJECT-S/Enemy Data")]
public class EnemyData : ScriptableObject
{
    [Header("Basic")]
    [SerializeField] private string enemyName = "Enemy";

    [SerializeField] private EnemyCategory enemyCategory;

    [SerializeField] private Enemy prefab;

    [Header("Status")]
    [SerializeField] private int hitPoint = 1;
    [SerializeField] private int baseScore = 100;

    [Header("Move")]
    [SerializeField] private float moveSpeed = 3f;
    [SerializeField] private EnemyMovePattern movePattern;

    /// <summary>
    /// OnValidate keeps this value between 0 and 15, so there are sixteen possible indices; the
    /// default is 12.
    /// </summary>
    [SerializeField] private int moveDirectionIndex = 12;

    [Header("Spawn")]
    [SerializeField] private float spawnInvincibleSeconds = 0.2f;

    [Header("Fire Timing")]
    [SerializeField] private float fireStartDelay = 1f;
    [SerializeField] private float fireInterval = 2f;
    /// <summary>
    /// Clamped to between 1 and 32 shots per burst.
    /// </summary>
    [SerializeField] private int burstCount = 1;
    [SerializeField] private float burstInterval = 0.1f;
    [SerializeField] private bool lockAimDirectionDuringBurst;

    [Header("Fire Pattern")]
    [SerializeField] private EnemyAimType aimType;
    [SerializeField] private EnemyBulletPattern bulletPattern;
    /// <summary>
    /// OnValidate replaces a zero vector with down, because a zero vector has no heading.
    /// </summary>
    [SerializeField] private Vector2 fireDirection = Vector2.down;

    /// <summary>
    /// Kept between -31 and 31: since bulletWayCount is limited to 1..32, 31 is the largest step
    /// between any two counts, for example from 1 to 32.
    /// </summary>
    [SerializeField]
    private int changeWayPerBurst;

    /// <summary>
    /// Kept between -360 and 360 degrees, the same span that bulletSpreadAngleDegrees may take.
    /// </summary>
    [SerializeField]
    private float changeBulletSpreadAngleDegreesPerBurst;


    /// <summary>
    /// Two properties read this field: BulletSpeed and FireSpeed return the same value, and
    /// BulletSlowSpeed and FireSpeedAfterSlow both return the field below.
    /// </summary>
    [SerializeField, InspectorName("Bullet Speed")]
    private float fireSpeed = 10f;

    [SerializeField, InspectorName("Bullet Slow Speed")]
    private float fireSpeedAfterSlow = 5f;

    /// <summary>
    /// May be 0 but not negative.
    /// </summary>
    [SerializeField] private int slowAfterFrames = 5;

    [Header("Way Shot")]
    [SerializeField] private int bulletWayCount = 1;
    [SerializeField] private float bulletSpreadAngleDegrees = 30f;
    /// <summary>
    /// OnValidate wraps this value into 0..360 with Mathf.Repeat, so -90 becomes 270 and 450
    /// becomes 90.
    /// </summary>
    [SerializeField] private float bulletAngleDegrees = 270f;

    [Header("Random Shot")]
    [SerializeField] private float bulletRandomAngleRangeDegrees = 15f;

    [Header("Irregular Fan")]
    [SerializeField] private IrregularFanDirection irregularFanDirection;

    [Header("Spiral Bullet")]
    [SerializeField] private int spiralStraightFrames = 30;
    [SerializeField] private int spiralPauseFrames = 20;
    [SerializeField] private float spiralAngularSpeedDegrees = 180f;
    [SerializeField] private float spiralRadiusIncreaseSpeed = 1.5f;
    [SerializeField] private bool spiralClockwise = true;

    [Header("Burst Split Bullet")]
    [SerializeField] private int burstSplitMoveFrames = 60;
    [SerializeField] private float burstSplitParentMaxSpeedMultiplier = 1.5f;
    [SerializeField] private int burstSplitPauseFrames = 30;
    /// <summary>
    /// Clamped to between 1 and 64, twice the limit of 32 used for bulletWayCount.
    /// </summary>
    [SerializeField] private int burstSplitChildWayCount = 16;
    [SerializeField] private float burstSplitChildBulletSpeed = 8f;

    [Header("Destroy SE")]
    [SerializeField] private EnemyDestroySeType destroySeType;

    [Header("Score Text")]
    [SerializeField] private int scoreTextSize = 8;

    [Header("Defeat Bullet Clear")]
    [SerializeField] private bool clearEnemyBulletsOnDefeat;
    [SerializeField] private bool addBulletClearBonusOnDefeat;

    [Header("Defeat Screen Flash")]
    [SerializeField] private bool defeatScreenFlashEnabled;
    /// <summary>
    /// The Range attribute bounds only the Inspector slider, and OnValidate does not clamp this
    /// field, so a value written another way is kept as it is.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float defeatScreenFlashMaxAlpha = 0.4f;
    /// <summary>
    /// Kept at 1 frame or more.
    /// </summary>
    [SerializeField] private int defeatScreenFlashDurationFrames = 12;

    [Header("Damage Flash")]
    [SerializeField] private bool damageFlashEnabled = true;
    [SerializeField] private Color damageFlashColor = Color.white;
    [SerializeField] private int damageFlashDurationFrames = 12;
    [SerializeField] private int damageFlashIntervalFrames = 2;

    [Header("Low HP Flash")]
    [SerializeField] private bool lowHpFlashEnabled = true;
    [SerializeField, Range(0.01f, 1f)] private float lowHpFlashThresholdRatio = 0.1f;
    [SerializeField] private Color lowHpFlashColor = Color.red;
    [SerializeField] private int lowHpFlashIntervalFrames = 6;

    [Header("Defeat Behavior")]
    [SerializeField] private bool disableImmediatelyOnDefeat = true;

    public string EnemyName => enemyName;
    public EnemyCategory EnemyCategory => enemyCategory;
    public Enemy Prefab => prefab;

    public int HitPoint => hitPoint;
    public int BaseScore => baseScore;

    public float MoveSpeed => moveSpeed;
    public EnemyMovePattern MovePattern => movePattern;
    public int MoveDirectionIndex => moveDirectionIndex;

    public float SpawnInvincibleSeconds => spawnInvincibleSeconds;

    public float FireStartDelay => fireStartDelay;
    public float FireInterval => fireInterval;
    public int BurstCount => burstCount;
    public float BurstInterval => burstInterval;
    public bool LockAimDirectionDuringBurst => lockAimDirectionDuringBurst;

    public EnemyAimType AimType => aimType;
    public EnemyBulletPattern BulletPattern => bulletPattern;
    public Vector2 FireDirection => fireDirection;
    public float BulletSpeed => fireSpeed;
    public float BulletSlowSpeed => fireSpeedAfterSlow;

    public float FireSpeed => fireSpeed;
    public float FireSpeedAfterSlow => fireSpeedAfterSlow;
    public int SlowAfterFrames => slowAfterFrames;

    public int BulletWayCount => bulletWayCount;
    public float BulletSpreadAngleDegrees => bulletSpreadAngleDegrees;
    public float BulletAngleDegrees => bulletAngleDegrees;
    public int ChangeWayPerBurst => changeWayPerBurst;
    public float ChangeBulletSpreadAngleDegreesPerBurst => changeBulletSpreadAngleDegreesPerBurst;
    public float BulletRandomAngleRangeDegrees => bulletRandomAngleRangeDegrees;

    public IrregularFanDirection IrregularFanDirection => irregularFanDirection;

    public int SpiralStraightFrames => spiralStraightFrames;
    public int SpiralPauseFrames => spiralPauseFrames;
    public float SpiralAngularSpeedDegrees => spiralAngularSpeedDegrees;
    public float SpiralRadiusIncreaseSpeed => spiralRadiusIncreaseSpeed;
    public bool SpiralClockwise => spiralClockwise;

    public int BurstSplitMoveFrames => burstSplitMoveFrames;
    public float BurstSplitParentMaxSpeedMultiplier => burstSplitParentMaxSpeedMultiplier;
    public int BurstSplitPauseFrames => burstSplitPauseFrames;
    public int BurstSplitChildWayCount => burstSplitChildWayCount;
    public float BurstSplitChildBulletSpeed => burstSplitChildBulletSpeed;

    public int ScoreTextSize => scoreTextSize;

    public EnemyDestroySeType DestroySeType => destroySeType;

    public bool DisableImmediatelyOnDefeat => disableImmediatelyOnDefeat;

    public bool ClearEnemyBulletsOnDefeat => clearEnemyBulletsOnDefeat;
    public bool AddBulletClearBonusOnDefeat => addBulletClearBonusOnDefeat;
    public bool DefeatScreenFlashEnabled => defeatScreenFlashEnabled;
    public float DefeatScreenFlashMaxAlpha => defeatScreenFlashMaxAlpha;
    public int DefeatScreenFlashDurationFrames => defeatScreenFlashDurationFrames;

    public bool DamageFlashEnabled => damageFlashEnabled;
    public Color DamageFlashColor => damageFlashColor;
    public int DamageFlashDurationFrames => damageFlashDurationFrames;
    public int DamageFlashIntervalFrames => damageFlashIntervalFrames;

    public bool LowHpFlashEnabled => lowHpFlashEnabled;
    public float LowHpFlashThresholdRatio => lowHpFlashThresholdRatio;
    public Color LowHpFlashColor => lowHpFlashColor;
    public int LowHpFlashIntervalFrames => lowHpFlashIntervalFrames;

    /// <summary>
    /// Unity calls this only in the editor, when the asset loads and after Inspector edits. It
    /// writes corrected values back into the fields instead of rejecting the input, so builds use
    /// whatever values were saved.
    /// </summary>
    private void OnValidate()
    {
        if (hitPoint < 1)
        {
            hitPoint = 1;
        }

        // Score may be 0, while HP must be at least 1.
        if (baseScore < 0)
        {
            baseScore = 0;
        }

        if (moveSpeed < 0f)
        {
            moveSpeed = 0f;
        }

        if (moveDirectionIndex < 0)
        {
            moveDirectionIndex = 0;
        }

        // Together with the check above, this keeps the index in 0..15.
        if (moveDirectionIndex > 15)
        {
            moveDirectionIndex = 15;
        }

        if (spawnInvincibleSeconds < 0f)
        {
            spawnInvincibleSeconds = 0f;
        }

        if (fireStartDelay < 0f)
        {
            fireStartDelay = 0f;
        }

        if (fireInterval < 0f)
        {
            fireInterval = 0f;
        }

        if (fireDirection == Vector2.zero)
        {
            fireDirection = Vector2.down;
        }

        if (burstCount < 1)
        {
            burstCount = 1;
        }

        if (burstCount > 32)
        {
            burstCount = 32;
        }

        if (burstInterval < 0f)
        {
            burstInterval = 0f;
        }

        if (fireSpeed < 0f)
        {
            fireSpeed = 0f;
        }

        if (fireSpeedAfterSlow < 0f)
        {
            fireSpeedAfterSlow = 0f;
        }

        if (slowAfterFrames < 0)
        {
            slowAfterFrames = 0;
        }

        if (bulletWayCount < 1)
        {
            bulletWayCount = 1;
        }

        if (bulletWayCount > 32)
        {
            bulletWayCount = 32;
        }
        // The limit of 31 follows from the way-count range of 1 to 32.
        if (changeWayPerBurst < -31)
        {
            changeWayPerBurst = -31;
        }

        if (changeWayPerBurst > 31)
        {
            changeWayPerBurst = 31;
        }

        if (changeBulletSpreadAngleDegreesPerBurst < -360f)
        {
            changeBulletSpreadAngleDegreesPerBurst = -360f;
        }

        if (changeBulletSpreadAngleDegreesPerBurst > 360f)
        {
            changeBulletSpreadAngleDegreesPerBurst = 360f;
        }
        if (bulletSpreadAngleDegrees < 0f)
        {
            bulletSpreadAngleDegrees = 0f;
        }

        if (bulletSpreadAngleDegrees > 360f)
        {
            bulletSpreadAngleDegrees = 360f;
        }

        // Wrapping keeps the angle while putting it in a single turn; for example, 720 becomes 0.
        bulletAngleDegrees = Mathf.Repeat(bulletAngleDegrees, 360f);

        if (bulletRandomAngleRangeDegrees < 0f)
        {
            bulletRandomAngleRangeDegrees = 0f;
        }

        if (bulletRandomAngleRangeDegrees > 180f)
        {
            bulletRandomAngleRangeDegrees = 180f;
        }

        if (spiralStraightFrames < 0)
        {
            spiralStraightFrames = 0;
        }

        if (spiralPauseFrames < 0)
        {
            spiralPauseFrames = 0;
        }

        if (spiralAngularSpeedDegrees < 0f)
        {
            spiralAngularSpeedDegrees = 0f;
        }

        if (spiralRadiusIncreaseSpeed < 0f)
        {
            spiralRadiusIncreaseSpeed = 0f;
        }

        // The minimum here is 1, unlike the other split and spiral frame counts, whose minimum is
        // 0.
        if (burstSplitMoveFrames < 1)
        {
            burstSplitMoveFrames = 1;
        }

        if (burstSplitParentMaxSpeedMultiplier < 0f)
        {
            burstSplitParentMaxSpeedMultiplier = 0f;
        }

        if (burstSplitPauseFrames < 0)
        {
            burstSplitPauseFrames = 0;
        }

        if (burstSplitChildWayCount < 1)
        {
            burstSplitChildWayCount = 1;
        }

        // This is the largest child count in the asset.
        if (burstSplitChildWayCount > 64)
        {
            burstSplitChildWayCount = 64;
        }

        if (burstSplitChildBulletSpeed < 0f)
        {
            burstSplitChildBulletSpeed = 0f;
        }

        if (scoreTextSize < 1)
        {
            scoreTextSize = 1;
        }

        if (defeatScreenFlashDurationFrames < 1)
        {
            defeatScreenFlashDurationFrames = 1;
        }

        if (damageFlashDurationFrames < 1)
        {
            damageFlashDurationFrames = 1;
        }

        if (damageFlashIntervalFrames < 1)
        {
            damageFlashIntervalFrames = 1;
        }

        // Matches the controller's clamp and the Range slider on this field.
        lowHpFlashThresholdRatio = Mathf.Clamp(lowHpFlashThresholdRatio, 0.01f, 1f);

        if (lowHpFlashIntervalFrames < 1)
        {
            lowHpFlashIntervalFrames = 1;
        }
    }
}
