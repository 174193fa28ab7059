/*
 * Runs an enemy's shooting on a countdown. Each frame Update lowers fireTimer. When the timer runs
 * out and the enemy may fire, a burst coroutine starts, and the timer stays frozen until that
 * burst ends and reloads it. A normal burst fires shot sets from every fire port. The irregular
 * fan pattern instead staggers one coroutine per way. Each shot's base direction comes from the
 * aim type and is spread into ways. The bullet is then requested from the enemy bullet pool at a
 * speed scaled by the burst attack manager's multiplier. Configure copies settings from EnemyData,
 * and OnEnable/OnDisable reset and stop bursts so a re-enabled enemy starts its countdown fresh.
 */
using System.Collections;
using UnityEngine;

public class EnemyShooter : MonoBehaviour
{
    [Header("EnemyData Settings")]
    [SerializeField] private bool applyEnemyDataFireSettings = true;

    [Header("Bullet Pool")]
    [SerializeField] private EnemyBulletPool enemyBulletPool;

    [Header("References")]
    [SerializeField] private BurstAttackManager burstAttackManager;

    [Header("Fire Position")]
    [SerializeField] private Vector2 fireOffset = new Vector2(0f, -0.5f);

    [Header("Fire Timing")]
    [SerializeField] private float fireStartDelay = 1f;
    /// <summary>
    /// Base pause between the end of one burst and the start of the next. It is multiplied by the
    /// burst manager's interval multiplier and floored at 0.01 s.
    /// </summary>
    [SerializeField] private float fireInterval = 2f;
    /// <summary>
    /// Clamped to 1..32 where used. In a normal burst it is the number of shot sets; in the
    /// irregular fan it is the number of repeats per way.
    /// </summary>
    [SerializeField] private int burstCount = 1;
    /// <summary>
    /// Gap between shots inside a burst, and in the irregular fan also between way starts. Zero
    /// fires them all in the same frame.
    /// </summary>
    [SerializeField] private float burstInterval = 0.1f;
    /// <summary>
    /// Minimum seconds between shot sounds, so a multi-way shot or several ports fired together
    /// play one sound.
    /// </summary>
    [SerializeField] private float fireSeCooldownSeconds = 0.1f;

    [Header("Fire Area Limit")]
    [SerializeField] private bool useMinFireY = true;
    [SerializeField] private float minFireY = -9f;

    [Header("Target")]
    [SerializeField] private Transform playerTransform;

    [Header("Bullet")]
    [SerializeField] private float bulletSpeed = 10f;
    [SerializeField] private float bulletSlowSpeed = 5f;
    [SerializeField] private int slowAfterFrames = 5;
    /// <summary>
    /// When non-empty, these local offsets replace fireOffset, and every shot set fires once from
    /// each of them.
    /// </summary>
    [SerializeField] private Vector2[] fireOffsets;
    /// <summary>
    /// When set, a normal burst computes its base directions once at the start, so later shot sets
    /// keep that aim even if the player moves.
    /// </summary>
    [SerializeField] private bool lockAimDirectionDuringBurst;
    /// <summary>
    /// Added to bullet speed once per burst index. Configure does not set it, so it always comes
    /// from the inspector.
    /// </summary>
    [SerializeField] private float burstSpeedStep;
    /// <summary>
    /// Used by the FixedDirection aim type; a zero vector falls back to straight down.
    /// </summary>
    [SerializeField] private Vector2 fireDirection = Vector2.down;

    [Header("Sound")]
    [SerializeField] private bool playFireSe;

    [Header("Way Shot")]
    [SerializeField] private int bulletWayCount = 1;
    [SerializeField] private float bulletSpreadAngleDegrees = 30f;
    /// <summary>
    /// Fallback angle used when there is no player or the aim vector is zero. It follows the
    /// cos/sin convention: 0 is right, 90 up, 270 down.
    /// </summary>
    [SerializeField] private float bulletAngleDegrees = 270f;

    [Header("Random Shot")]
    [SerializeField] private float bulletRandomAngleRangeDegrees = 15f;

    [Header("Pause Then Homing")]
    [SerializeField] private int pauseThenHomingInitialDirectionIndex = 8;
    [SerializeField] private float pauseThenHomingInitialSpeed = 4f;
    [SerializeField] private int pauseThenHomingInitialMoveFrames = 30;
    [SerializeField] private int pauseThenHomingPauseFrames = 45;
    [SerializeField] private HomingRelaunchAimType pauseThenHomingRelaunchAimType = HomingRelaunchAimType.AimToPlayer;
    [SerializeField] private int pauseThenHomingRelaunchDirectionIndex = 8;
    [SerializeField] private float pauseThenHomingRelaunchSpeed = 8f;
    [SerializeField] private float pauseThenHomingTurnSpeedDegrees = 90f;

    [Header("Spiral Bullet")]
    [SerializeField] private int spiralStraightFrames = 30;
    [SerializeField] private int spiralPauseFrames = 20;
    [SerializeField] private float spiralAngularSpeedDegrees = 180f;
    [SerializeField] private float spiralRadiusIncreaseSpeed = 1.5f;
    [SerializeField] private bool spiralClockwise = true;

    [Header("Slow Bullet")]
    [SerializeField] private bool useSlowBullet;

    [Header("Bullet Variant")]
    [SerializeField] private EnemyBulletVariant bulletVariant;

    [Header("Burst Split Bullet")]
    [SerializeField] private EnemyBulletVariant burstSplitParentBulletVariant;
    [SerializeField] private EnemyBulletVariant burstSplitChildBulletVariant;
    [SerializeField] private int burstSplitMoveFrames = 60;
    [SerializeField] private float burstSplitParentMaxSpeedMultiplier = 1.5f;
    [SerializeField] private int burstSplitPauseFrames = 30;
    /// <summary>
    /// Base child count. It grows by changeWayPerBurst per burst index and is clamped to 1..64.
    /// </summary>
    [SerializeField] private int burstSplitChildWayCount = 16;
    [SerializeField] private float burstSplitChildBulletSpeed = 8f;

    [SerializeField] private EnemyAimType aimType;
    [SerializeField] private EnemyBulletPattern bulletPattern;
    /// <summary>
    /// Added to the way count once per burst index. For example, 3 ways with +2 give 3, 5 and 7
    /// ways over a three-shot burst.
    /// </summary>
    [SerializeField] private int changeWayPerBurst;
    /// <summary>
    /// In fan patterns this widens the spread per burst index; in spiral and burst split it rotates
    /// the start angle instead.
    /// </summary>
    [SerializeField] private float changeBulletSpreadAngleDegreesPerBurst;

    [Header("Irregular Fan")]
    [SerializeField] private IrregularFanDirection irregularFanDirection;

    /// <summary>
    /// Seconds left until the next burst; it is only lowered while no burst is running.
    /// </summary>
    private float fireTimer;
    private bool isBursting;
    /// <summary>
    /// Set far in the past so the cooldown does not hold back the first shot sound.
    /// </summary>
    private float lastFireSeTime = -999f;
    /// <summary>
    /// Handle of the running burst. A non-null value tells StopBurstCoroutine there are coroutines
    /// to stop.
    /// </summary>
    private Coroutine burstCoroutine;

    private void Awake()
    {
        // Finds the manager before the first Update; FindFirstObjectByType scans the scene, so it
        // is not called per frame.
        AutoFindReferences();
    }

    private void OnEnable()
    {
        // A re-enabled or reused enemy waits fireStartDelay again and does not continue an old
        // burst.
        ResetShooter();
    }

    private void OnDisable()
    {
        // Disabling only the component does not stop its coroutines in Unity. The explicit stop
        // keeps the burst and the isBursting flag in step.
        StopBurstCoroutine();
    }

    private void Update()
    {
        UpdateFireTimer();
    }

    private void AutoFindReferences()
    {
        if (burstAttackManager == null)
        {
            burstAttackManager = FindFirstObjectByType<BurstAttackManager>();
        }
    }

    /// <summary>
    /// The pool and player are stored before any early return, so even with null data the shooter
    /// fires using its inspector settings. Values copied from EnemyData do not pass through
    /// OnValidate; only the clamps applied where values are used limit them. Fire offsets, minimum
    /// Y, burstSpeedStep, slow-bullet flag, pause-then-homing settings and bullet variants are not
    /// copied.
    /// </summary>
    public void Configure(
        EnemyData enemyData,
        EnemyBulletPool bulletPool,
        Transform player
    )
    {
        enemyBulletPool = bulletPool;
        playerTransform = player;
        AutoFindReferences();
        if (enemyData == null)
        {
            ResetShooter();
            return;
        }
        if (!applyEnemyDataFireSettings)
        {
            ResetShooter();
            return;
        }

        fireStartDelay = enemyData.FireStartDelay;
        fireInterval = enemyData.FireInterval;
        burstCount = enemyData.BurstCount;
        burstInterval = enemyData.BurstInterval;
        lockAimDirectionDuringBurst = enemyData.LockAimDirectionDuringBurst;
        bulletSpeed = enemyData.BulletSpeed;
        bulletSlowSpeed = enemyData.BulletSlowSpeed;
        slowAfterFrames = enemyData.SlowAfterFrames;
        aimType = enemyData.AimType;
        fireDirection = enemyData.FireDirection;
        bulletPattern = enemyData.BulletPattern;
        bulletWayCount = enemyData.BulletWayCount;
        bulletSpreadAngleDegrees = enemyData.BulletSpreadAngleDegrees;
        bulletAngleDegrees = enemyData.BulletAngleDegrees;
        changeWayPerBurst = enemyData.ChangeWayPerBurst;
        changeBulletSpreadAngleDegreesPerBurst =
            enemyData.ChangeBulletSpreadAngleDegreesPerBurst;
        bulletRandomAngleRangeDegrees =
            enemyData.BulletRandomAngleRangeDegrees;
        irregularFanDirection = enemyData.IrregularFanDirection;
        spiralStraightFrames = enemyData.SpiralStraightFrames;
        spiralPauseFrames = enemyData.SpiralPauseFrames;
        spiralAngularSpeedDegrees = enemyData.SpiralAngularSpeedDegrees;
        spiralRadiusIncreaseSpeed = enemyData.SpiralRadiusIncreaseSpeed;
        spiralClockwise = enemyData.SpiralClockwise;
        burstSplitMoveFrames = enemyData.BurstSplitMoveFrames;
        burstSplitParentMaxSpeedMultiplier =
            enemyData.BurstSplitParentMaxSpeedMultiplier;
        burstSplitPauseFrames = enemyData.BurstSplitPauseFrames;
        burstSplitChildWayCount = enemyData.BurstSplitChildWayCount;
        burstSplitChildBulletSpeed = enemyData.BurstSplitChildBulletSpeed;
        // Runs after the copy so the new fireStartDelay is the one loaded into the timer.
        ResetShooter();
    }
    private void ResetShooter()
    {
        // The running burst is stopped first so its completion cannot overwrite the freshly loaded
        // timer.
        StopBurstCoroutine();
        fireTimer = fireStartDelay;
    }

    /// <summary>
    /// Besides reloading fireStartDelay, this also cancels any burst in progress.
    /// </summary>
    public void ResetFireTimer()
    {
        ResetShooter();
    }

    private void StopBurstCoroutine()
    {
        if (burstCoroutine != null)
        {
            // Stops the irregular fan's way coroutines along with the burst.
            StopAllCoroutines();
            burstCoroutine = null;
        }

        // Cleared even when no coroutine was running, so the countdown can always resume after a
        // reset.
        isBursting = false;
    }

    private void UpdateFireTimer()
    {
        // Without a pool the timer does not count down at all, so the first burst after a pool is
        // assigned still waits its full delay.
        if (enemyBulletPool == null)
        {
            return;
        }
        if (isBursting)
        {
            return;
        }

        // Time.deltaTime is scaled time, so the countdown stops while Time.timeScale is zero.
        fireTimer -= Time.deltaTime;

        if (fireTimer > 0f)
        {
            return;
        }

        if (!CanFireNow())
        {
            // Below the limit the timer reloads with a full interval rather than retrying next
            // frame. An enemy that crosses the line can therefore wait up to one interval before
            // firing.
            fireTimer = GetCurrentFireInterval();
            return;
        }

        // The timer stays at or below zero while the burst runs; isBursting keeps this line from
        // running again until the burst reloads the timer.
        burstCoroutine = StartCoroutine(FireBurstRoutine());
    }

    private bool CanFireNow()
    {
        if (!useMinFireY)
        {
            return true;
        }

        return transform.position.y > minFireY;
    }

    /// <summary>
    /// The interval is reloaded only after the nested routine finishes, so it counts from the end
    /// of the burst. For example, with interval 2, burstCount 3 and burstInterval 0.1, shots fall
    /// at 0, 0.1 and 0.2, and the next burst starts about 2.2 s after the first shot.
    /// </summary>
    private IEnumerator FireBurstRoutine()
    {
        isBursting = true;

        if (bulletPattern == EnemyBulletPattern.IrregularFan)
        {
            yield return FireIrregularFanRoutine();
        }
        else
        {
            yield return FireNormalBurstRoutine();
        }

        fireTimer = GetCurrentFireInterval();
        isBursting = false;
        burstCoroutine = null;
    }
    private IEnumerator FireNormalBurstRoutine()
    {
        // The burst index i is passed on, so speed, way count and spread can change from one shot
        // set to the next. If the enemy drops below the fire limit mid-burst, shots are skipped
        // but the waits still run.
        int count = Mathf.Clamp(burstCount, 1, 32);
        Vector3[] lockedBaseDirections =
            CreateLockedBaseDirectionsIfNeeded();
        for (int i = 0; i < count; i++)
        {
            if (CanFireNow())
            {
                FireSingleShotSetFromAllPorts(
                    i,
                    lockedBaseDirections
                );
            }

            // No wait follows the last shot, so the fire interval starts as soon as the final set
            // is fired.
            bool hasNextShot = i < count - 1;
            if (hasNextShot && burstInterval > 0f)
            {
                yield return new WaitForSeconds(burstInterval);
            }
        }
    }
    /// <summary>
    /// Returns null when aim is not locked, so each shot set aims fresh. Otherwise it holds one
    /// base direction per fire port, in port order.
    /// </summary>
    private Vector3[] CreateLockedBaseDirectionsIfNeeded()
    {
        if (!lockAimDirectionDuringBurst)
        {
            return null;
        }
        Vector3[] firePositions = GetCurrentFirePositions();
        if (firePositions == null || firePositions.Length == 0)
        {
            return null;
        }
        Vector3[] directions = new Vector3[firePositions.Length];
        for (int i = 0; i < firePositions.Length; i++)
        {
            directions[i] = GetFireDirection(
                firePositions[i]
            );
        }
        return directions;
    }
    private IEnumerator FireIrregularFanRoutine()
    {
        // Base directions are taken once here and shared by every way and repeat, so the irregular
        // fan keeps its aim for the whole burst whatever lockAimDirectionDuringBurst says.
        Vector3[] firePositions = GetCurrentFirePositions();
        if (firePositions.Length == 0)
        {
            yield break;
        }

        Vector3[] baseDirections = new Vector3[firePositions.Length];
        for (int i = 0; i < firePositions.Length; i++)
        {
            baseDirections[i] = GetFireDirection(firePositions[i]);
        }

        int wayCount = Mathf.Clamp(bulletWayCount, 1, 32);
        int repeatCount = Mathf.Clamp(burstCount, 1, 32);
        // Time the last started way still needs after its first shot. For example, 3 ways, 2
        // repeats and burstInterval 0.1 give way starts at 0, 0.1 and 0.2 and a wait of 0.1, so
        // the routine ends at 0.3, together with the last shot.
        float lastStartedWayDuration =
            Mathf.Max(0f, burstInterval) * (repeatCount - 1);

        for (int sequenceIndex = 0;
             sequenceIndex < wayCount;
             sequenceIndex++)
        {
            int wayIndex = GetIrregularFanWayIndex(
                sequenceIndex,
                wayCount
            );
            // Each way runs as its own coroutine, so the ways overlap in time. StopBurstCoroutine
            // stops them along with the burst.
            StartCoroutine(
                FireIrregularFanWayRepeatRoutine(
                    wayIndex,
                    wayCount,
                    repeatCount,
                    baseDirections
                )
            );

            bool hasNextWay = sequenceIndex < wayCount - 1;
            if (hasNextWay && burstInterval > 0f)
            {
                yield return new WaitForSeconds(burstInterval);
            }
        }
        if (lastStartedWayDuration > 0f)
        {
            yield return new WaitForSeconds(
                lastStartedWayDuration
            );
        }
    }

    /// <summary>
    /// Fires one way of the fan repeatCount times. Ports are re-read each repeat so they follow the
    /// enemy, while the base direction stays fixed. The spread is the base bulletSpreadAngleDegrees
    /// without the per-burst change, and the repeat index feeds the speed step.
    /// </summary>
    private IEnumerator FireIrregularFanWayRepeatRoutine(
        int wayIndex,
        int wayCount,
        int repeatCount,
        Vector3[] baseDirections
    )
    {
        for (int repeatIndex = 0; repeatIndex < repeatCount; repeatIndex++)
        {
            if (CanFireNow())
            {
                Vector3[] firePositions = GetCurrentFirePositions();
                for (int i = 0; i < firePositions.Length; i++)
                {
                    Vector3 direction = GetWayDirection(
                        baseDirections[i],
                        wayIndex,
                        wayCount,
                        bulletSpreadAngleDegrees
                    );
                    // On this path, randomness depends on the RandomRange aim type, not on the
                    // Random pattern.
                    direction = ApplyRandomIfNeeded(direction);

                    SpawnBullet(
                        firePositions[i],
                        direction,
                        repeatIndex
                    );
                }
            }

            bool hasNextRepeat = repeatIndex < repeatCount - 1;
            if (hasNextRepeat && burstInterval > 0f)
            {
                yield return new WaitForSeconds(burstInterval);
            }
        }
    }

    /// <summary>
    /// Way 0 is the most clockwise way of the fan. RightToLeft reverses the start order, so with 5
    /// ways sequence 0 starts way 4.
    /// </summary>
    private int GetIrregularFanWayIndex(
        int sequenceIndex,
        int wayCount
    )
    {
        if (irregularFanDirection == IrregularFanDirection.RightToLeft)
        {
            return wayCount - 1 - sequenceIndex;
        }

        return sequenceIndex;
    }

    private Vector3 GetCurrentFirePosition()
    {
        Vector3 localFireOffset = new Vector3(
            fireOffset.x,
            fireOffset.y,
            0f
        );

        return transform.TransformPoint(localFireOffset);
    }

    private Vector3[] GetCurrentFirePositions()
    {
        if (fireOffsets == null || fireOffsets.Length == 0)
        {
            // Never returns an empty array, because the single fireOffset stands in when no
            // offsets are set.
            return new Vector3[] { GetCurrentFirePosition() };
        }

        Vector3[] firePositions = new Vector3[fireOffsets.Length];

        for (int i = 0; i < fireOffsets.Length; i++)
        {
            Vector3 localFireOffset = new Vector3(
                fireOffsets[i].x,
                fireOffsets[i].y,
                0f
            );

            firePositions[i] = transform.TransformPoint(
                localFireOffset
            );
        }

        return firePositions;
    }
    /// <summary>
    /// Fires one shot set: for each port, a base direction is chosen and expanded into that port's
    /// ways.
    /// </summary>
    private void FireSingleShotSetFromAllPorts(
        int burstIndex,
        Vector3[] lockedBaseDirections
    )
    {
        Vector3[] firePositions = GetCurrentFirePositions();
        for (int portIndex = 0;
             portIndex < firePositions.Length;
             portIndex++)
        {
            Vector3 firePosition = firePositions[portIndex];
            Vector3 baseDirection =
                GetBaseDirectionForBurstShot(
                    firePosition,
                    portIndex,
                    lockedBaseDirections
                );
            FireWayShot(
                firePosition,
                baseDirection,
                burstIndex
            );
        }
    }

    /// <summary>
    /// A locked direction is used only when locking is on, the array exists, the port index is in
    /// range and the entry is non-zero. Every other case falls back to aiming from the current
    /// position.
    /// </summary>
    private Vector3 GetBaseDirectionForBurstShot(
        Vector3 firePosition,
        int portIndex,
        Vector3[] lockedBaseDirections
    )
    {
        if (!lockAimDirectionDuringBurst)
        {
            return GetFireDirection(firePosition);
        }

        if (lockedBaseDirections == null)
        {
            return GetFireDirection(firePosition);
        }

        if (portIndex < 0 || portIndex >= lockedBaseDirections.Length)
        {
            return GetFireDirection(firePosition);
        }

        if (lockedBaseDirections[portIndex] == Vector3.zero)
        {
            return GetFireDirection(firePosition);
        }

        return lockedBaseDirections[portIndex].normalized;
    }

    private void FireWayShot(
        Vector3 firePosition,
        Vector3 baseDirection,
        int burstIndex
    )
    {
        // Spiral and burst split replace the fan entirely: their ways ring a full circle instead
        // of spreading around the base direction.
        if (bulletPattern == EnemyBulletPattern.Spiral)
        {
            FireSpiralShot(firePosition, baseDirection, burstIndex);
            return;
        }
        if (bulletPattern == EnemyBulletPattern.BurstSplit)
        {
            FireBurstSplitShot(
                firePosition,
                baseDirection,
                burstIndex
            );
            return;
        }
        int wayCount = GetWayCountForBurstIndex(burstIndex);
        float spreadAngleDegrees = GetSpreadAngleForBurstIndex(burstIndex);

        for (int wayIndex = 0; wayIndex < wayCount; wayIndex++)
        {
            Vector3 direction = GetWayDirection(
                baseDirection,
                wayIndex,
                wayCount,
                spreadAngleDegrees
            );

            // Only the Random pattern changes the direction here; every other pattern just
            // normalizes it.
            direction = ApplyBulletPattern(direction);

            SpawnBullet(firePosition, direction, burstIndex);
        }
    }
    private void FireSpiralShot(
        Vector3 firePosition,
        Vector3 baseDirection,
        int burstIndex
    )
    {
        int wayCount = GetWayCountForBurstIndex(burstIndex);
        float startAngleDegrees = GetSpiralStartAngleDegrees(
            baseDirection,
            burstIndex
        );
        for (int i = 0; i < wayCount; i++)
        {
            // Ways are spaced evenly around 360 degrees from the start angle, and the spread
            // setting is ignored. For example, 4 ways starting at 270 give 270, 360, 450 and 540:
            // down, right, up and left.
            float launchAngleDegrees = startAngleDegrees
                + 360.0f * i / wayCount;
            Vector3 direction = GetDirectionFromAngle(
                launchAngleDegrees
            );
            SpawnSpiralBullet(
                firePosition,
                direction,
                burstIndex
            );
        }
    }

    private void FireBurstSplitShot(
        Vector3 firePosition,
        Vector3 baseDirection,
        int burstIndex
    )
    {
        int wayCount = GetWayCountForBurstIndex(burstIndex);
        float startAngleDegrees = GetBurstSplitStartAngleDegrees(
            baseDirection,
            burstIndex
        );
        for (int i = 0; i < wayCount; i++)
        {
            // Same even ring as the spiral, but each bullet is a burst split parent that later
            // releases children.
            float launchAngleDegrees = startAngleDegrees
                + 360.0f * i / wayCount;
            Vector3 direction = GetDirectionFromAngle(
                launchAngleDegrees
            );
            SpawnBurstSplitBullet(
                firePosition,
                direction,
                burstIndex
            );
        }
    }
    private float GetSpiralStartAngleDegrees(
        Vector3 baseDirection,
        int burstIndex
    )
    {
        // Atan2 yields -180..180, so Repeat maps the sum into 0..360. For example, base down (-90)
        // with change 10 at burst index 2 gives -70, which becomes 290.
        float baseAngleDegrees = GetAngleFromDirection(baseDirection);
        int safeBurstIndex = Mathf.Max(0, burstIndex);
        float burstAngleOffset = changeBulletSpreadAngleDegreesPerBurst * safeBurstIndex;
        return Mathf.Repeat(
            baseAngleDegrees + burstAngleOffset,
            360.0f
        );
    }
    private float GetBurstSplitStartAngleDegrees(
        Vector3 baseDirection,
        int burstIndex
    )
    {
        float baseAngle = GetAngleFromDirection(baseDirection);
        int safeBurstIndex =
            Mathf.Max(0, burstIndex);
        float burstAngleOffset =
            changeBulletSpreadAngleDegreesPerBurst *
            safeBurstIndex;
        return Mathf.Repeat(
            baseAngle + burstAngleOffset,
            360.0f
        );
    }
    private int GetWayCountForBurstIndex(int burstIndex)
    {
        // Clamped both before and after the per-burst change. For example, 3 ways with change -1
        // at burst index 5 give -2, which clamps to 1.
        int baseWayCount = Mathf.Clamp(bulletWayCount, 1, 32);
        int safeBurstIndex = Mathf.Max(0, burstIndex);

        return Mathf.Clamp(
            baseWayCount + safeBurstIndex * changeWayPerBurst,
            1,
            32
        );
    }

    private float GetSpreadAngleForBurstIndex(int burstIndex)
    {
        int safeBurstIndex = Mathf.Max(0, burstIndex);

        // For example, spread 30 with +10 per burst gives 30, 40 and 50 across a three-shot burst,
        // never leaving 0..360.
        return Mathf.Clamp(
            bulletSpreadAngleDegrees
            + safeBurstIndex * changeBulletSpreadAngleDegreesPerBurst,
            0f,
            360f
        );
    }
    private Vector3 GetWayDirection(
        Vector3 baseDirection,
        int wayIndex,
        int wayCount,
        float spreadAngleDegrees
    )
    {
        // A single way goes straight along the base direction, which also avoids dividing by zero
        // in the step below.
        if (wayCount <= 1)
        {
            return baseDirection.normalized;
        }

        float safeSpreadAngleDegrees = Mathf.Clamp(
            spreadAngleDegrees,
            0f,
            360f
        );

        // Ways are centred on the base direction. For example, 3 ways with a 30 degree spread
        // rotate by -15, 0 and +15 degrees.
        float startAngle = -safeSpreadAngleDegrees * 0.5f;
        float angleStep = safeSpreadAngleDegrees / (wayCount - 1);
        float rotationAngle = startAngle + angleStep * wayIndex;

        return Quaternion.Euler(0f, 0f, rotationAngle)
            * baseDirection.normalized;
    }

    private Vector3 ApplyBulletPattern(Vector3 direction)
    {
        switch (bulletPattern)
        {
            case EnemyBulletPattern.Random:
                return ApplyRandomAngle(direction);

            case EnemyBulletPattern.Normal:
            case EnemyBulletPattern.IrregularFan:
            case EnemyBulletPattern.PauseThenHoming:
            case EnemyBulletPattern.Spiral:
            case EnemyBulletPattern.BurstSplit:
            default:
                return direction.normalized;
        }
    }

    private Vector3 ApplyRandomIfNeeded(Vector3 direction)
    {
        if (aimType == EnemyAimType.RandomRange)
        {
            return ApplyRandomAngle(direction);
        }

        return direction.normalized;
    }

    private Vector3 ApplyRandomAngle(Vector3 direction)
    {
        // Unity's float Random.Range includes both ends, so a range of 15 gives any angle in [-15,
        // 15].
        float randomAngle = Random.Range(
            -bulletRandomAngleRangeDegrees,
            bulletRandomAngleRangeDegrees
        );

        return RotateDirection(direction, randomAngle);
    }

    private void SpawnBullet(
        Vector3 firePosition,
        Vector3 direction,
        int burstIndex
    )
    {
        // The computed direction is not used for this pattern; the bullet's directions come from
        // the pause-then-homing index settings.
        if (bulletPattern == EnemyBulletPattern.PauseThenHoming)
        {
            SpawnPauseThenHomingBullet(firePosition, burstIndex);
            return;
        }
        float speed = GetBulletSpeedForBurstIndex(burstIndex);
        enemyBulletPool.Spawn(
            firePosition,
            direction,
            speed,
            useSlowBullet,
            bulletSlowSpeed,
            slowAfterFrames,
            bulletVariant
        );
        // The sound is requested after every spawn call here, and PlayFireSeIfNeeded's cooldown
        // limits how often it actually plays.
        PlayFireSeIfNeeded();
    }

    private void SpawnPauseThenHomingBullet(
        Vector3 firePosition,
        int burstIndex
    )
    {
        if (enemyBulletPool == null)
        {
            return;
        }
        // The burst speed step is added to both the initial and relaunch speeds before scaling.
        // For example, initial 4, step 1, burst index 2 and multiplier 1.5 give (4 + 2) × 1.5 = 9.
        float enemyBulletMultiplier = GetCurrentEnemyBulletSpeedMultiplier();
        float safeBurstIndex = Mathf.Max(0, burstIndex);
        float burstSpeedOffset = burstSpeedStep * safeBurstIndex;
        float initialSpeed = (pauseThenHomingInitialSpeed + burstSpeedOffset)
            * enemyBulletMultiplier;
        float relaunchSpeed = (pauseThenHomingRelaunchSpeed + burstSpeedOffset)
            * enemyBulletMultiplier;
        Vector3 initialDirection = GetDirectionFromDirectionIndex(
            pauseThenHomingInitialDirectionIndex
        );
        Vector3 relaunchDirection = GetDirectionFromDirectionIndex(
            pauseThenHomingRelaunchDirectionIndex
        );

        EnemyBullet bullet = enemyBulletPool.SpawnPauseThenHoming(
            firePosition,
            initialDirection,
            initialSpeed,
            pauseThenHomingInitialMoveFrames,
            pauseThenHomingPauseFrames,
            pauseThenHomingRelaunchAimType,
            relaunchDirection,
            relaunchSpeed,
            pauseThenHomingTurnSpeedDegrees,
            bulletVariant
        );

        // The sound plays only when the pool returned a bullet, so a failed spawn stays silent.
        if (bullet != null)
        {
            PlayFireSeIfNeeded();
        }
    }

    private void SpawnSpiralBullet(
        Vector3 firePosition,
        Vector3 direction,
        int burstIndex
    )
    {
        if (enemyBulletPool == null)
        {
            return;
        }

        float speed = GetBulletSpeedForBurstIndex(burstIndex);

        // firePosition is passed a second time as the spiral centre, so the spiral turns around
        // the point it was fired from.
        EnemyBullet bullet = enemyBulletPool.SpawnSpiral(
            firePosition,
            direction,
            speed,
            spiralStraightFrames,
            spiralPauseFrames,
            firePosition,
            spiralAngularSpeedDegrees,
            spiralRadiusIncreaseSpeed,
            spiralClockwise,
            bulletVariant
        );

        if (bullet != null)
        {
            PlayFireSeIfNeeded();
        }
    }
    private void SpawnBurstSplitBullet(
        Vector3 firePosition,
        Vector3 direction,
        int burstIndex
    )
    {
        if (enemyBulletPool == null)
        {
            return;
        }
        // The parent speed follows bulletSpeed, the speed step and the multiplier. The child speed
        // is passed as configured, without the step or the multiplier.
        float parentSpeed = GetBulletSpeedForBurstIndex(burstIndex);
        int childWayCount = GetBurstSplitChildWayCountForBurstIndex(
            burstIndex
        );
        EnemyBullet bullet = enemyBulletPool.SpawnBurstSplit(
            firePosition,
            direction,
            parentSpeed,
            burstSplitMoveFrames,
            burstSplitParentMaxSpeedMultiplier,
            burstSplitPauseFrames,
            childWayCount,
            burstSplitChildBulletSpeed,
            burstSplitParentBulletVariant,
            burstSplitChildBulletVariant
        );
        if (bullet != null)
        {
            PlayFireSeIfNeeded();
        }
    }

    private float GetBulletSpeedForBurstIndex(int burstIndex)
    {
        int safeBurstIndex = Mathf.Max(0, burstIndex);
        // For example, bulletSpeed 10, step 2, burst index 2 and multiplier 1.5 give (10 + 4) ×
        // 1.5 = 21.
        float baseBulletSpeed = bulletSpeed + burstSpeedStep * safeBurstIndex;
        float enemyBulletMultiplier =
            GetCurrentEnemyBulletSpeedMultiplier();
        return baseBulletSpeed * enemyBulletMultiplier;
    }
    private int GetBurstSplitChildWayCountForBurstIndex(
        int burstIndex
    )
    {
        int safeBurstIndex = Mathf.Max(0, burstIndex);
        // The upper limit is 64 here, double the 32 used for regular ways.
        return Mathf.Clamp(
            burstSplitChildWayCount
            + changeWayPerBurst * safeBurstIndex,
            1,
            64
        );
    }

    private float GetCurrentEnemyBulletSpeedMultiplier()
    {
        // With no manager in the scene, speeds stay unscaled.
        if (burstAttackManager == null)
        {
            return 1f;
        }

        return burstAttackManager.EnemyBulletSpeedMultiplier;
    }

    private float GetCurrentFireInterval()
    {
        float enemyFireIntervalMultiplier =
            GetCurrentEnemyFireIntervalMultiplier();

        // The 0.01 s floor keeps a zero interval or zero multiplier from reloading the timer at
        // zero. For example, interval 2 with multiplier 0.5 gives 1 s.
        return Mathf.Max(
            0.01f,
            fireInterval * enemyFireIntervalMultiplier
        );
    }

    private float GetCurrentEnemyFireIntervalMultiplier()
    {
        if (burstAttackManager == null)
        {
            return 1f;
        }

        return burstAttackManager.EnemyFireIntervalMultiplier;
    }
    private Vector3 RotateDirection(
        Vector3 direction,
        float angleDegrees
    )
    {
        // A positive angle turns counter-clockwise about the Z axis.
        return Quaternion.Euler(0f, 0f, angleDegrees)
            * direction.normalized;
    }

    private Vector3 GetFireDirection(Vector3 firePosition)
    {
        switch (aimType)
        {
            case EnemyAimType.AimAtPlayer:
                return GetAimAtPlayerDirection(firePosition);

            case EnemyAimType.FixedDirection:
                return GetFixedFireDirection();

            case EnemyAimType.RandomRange:
                // RandomRange aims like AimAtPlayer; its random offset is added only on the
                // irregular fan path through ApplyRandomIfNeeded.
                return GetAimAtPlayerDirection(firePosition);

            default:
                return GetFixedFireDirection();
        }
    }

    private Vector3 GetFixedFireDirection()
    {
        if (fireDirection == Vector2.zero)
        {
            return Vector3.down;
        }

        return new Vector3(
            fireDirection.x,
            fireDirection.y,
            0f
        ).normalized;
    }

    private Vector3 GetAimAtPlayerDirection(Vector3 firePosition)
    {
        if (playerTransform == null)
        {
            // No player falls back to the configured fixed angle rather than to fireDirection.
            return GetDirectionFromAngle(bulletAngleDegrees);
        }

        Vector3 direction = playerTransform.position - firePosition;

        if (direction == Vector3.zero)
        {
            return GetDirectionFromAngle(bulletAngleDegrees);
        }

        return direction.normalized;
    }

    private Vector3 GetDirectionFromAngle(float angleDegrees)
    {
        // Angles follow the cos/sin convention: 0 degrees is +X (right) and 90 degrees is +Y (up).
        float angleRadians = angleDegrees * Mathf.Deg2Rad;

        Vector3 direction = new Vector3(
            Mathf.Cos(angleRadians),
            Mathf.Sin(angleRadians),
            0f
        );

        if (direction == Vector3.zero)
        {
            return Vector3.down;
        }

        return direction.normalized;
    }

    private float GetAngleFromDirection(Vector3 direction)
    {
        if (direction == Vector3.zero)
        {
            return bulletAngleDegrees;
        }

        // Returns degrees in -180..180, measured counter-clockwise from +X.
        return Mathf.Atan2(direction.y, direction.x)
            * Mathf.Rad2Deg;
    }
    private Vector3 GetDirectionFromDirectionIndex(int directionIndex)
    {
        // Index 0 gives 90 (up), 4 gives 0 (right), 8 gives -90 (down) and 12 gives -180 (left);
        // out-of-range indices clamp to 0 or 15.
        int safeDirectionIndex = Mathf.Clamp(directionIndex, 0, 15);
        float angleDegrees =
            90.0f - safeDirectionIndex * 22.5f;
        return GetDirectionFromAngle(angleDegrees);
    }

    private void PlayFireSeIfNeeded()
    {
        if (!playFireSe)
        {
            return;
        }

        if (AudioManager.Instance == null)
        {
            return;
        }

        // Time.time is scaled time, so the cooldown also stops while the game is paused with a
        // zero time scale.
        if (Time.time - lastFireSeTime < fireSeCooldownSeconds)
        {
            return;
        }

        AudioManager.Instance.PlayEnemyShotSe();
        lastFireSeTime = Time.time;
    }

    /// <summary>
    /// Runs only when inspector values change in the editor, keeping them within the ranges the
    /// firing code expects; values set at runtime by Configure are not checked here.
    /// </summary>
    private void OnValidate()
    {
        if (fireInterval < 0f)
        {
            fireInterval = 0f;
        }

        if (fireStartDelay < 0f)
        {
            fireStartDelay = 0f;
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
        if (burstSpeedStep < 0f)
        {
            burstSpeedStep = 0f;
        }
        if (bulletSpeed < 0f)
        {
            bulletSpeed = 0f;
        }

        if (bulletSlowSpeed < 0f)
        {
            bulletSlowSpeed = 0f;
        }

        if (slowAfterFrames < 0)
        {
            slowAfterFrames = 0;
        }

        if (fireDirection == Vector2.zero)
        {
            fireDirection = Vector2.down;
        }

        if (bulletWayCount < 1)
        {
            bulletWayCount = 1;
        }

        if (bulletWayCount > 32)
        {
            bulletWayCount = 32;
        }

        // Keeps the per-burst change within -31..31; the resulting way count is still clamped to
        // 1..32 where it is used.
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

        // Wraps any angle into 0..360, for example -90 to 270 or 450 to 90.
        bulletAngleDegrees = Mathf.Repeat(bulletAngleDegrees, 360f);

        if (bulletRandomAngleRangeDegrees < 0f)
        {
            bulletRandomAngleRangeDegrees = 0f;
        }

        // The limit of 180 keeps the random offset within a half turn either way.
        if (bulletRandomAngleRangeDegrees > 180f)
        {
            bulletRandomAngleRangeDegrees = 180f;
        }

        if (fireSeCooldownSeconds < 0f)
        {
            fireSeCooldownSeconds = 0f;
        }
        // Matches the 0..15 clamp in GetDirectionFromDirectionIndex, so the inspector shows the
        // index that is actually used.
        pauseThenHomingInitialDirectionIndex = Mathf.Clamp(
            pauseThenHomingInitialDirectionIndex,
            0,
            15
        );
        if (pauseThenHomingInitialSpeed < 0f)
        {
            pauseThenHomingInitialSpeed = 0f;
        }
        if (pauseThenHomingInitialMoveFrames < 0)
        {
            pauseThenHomingInitialMoveFrames = 0;
        }
        if (pauseThenHomingPauseFrames < 0)
        {
            pauseThenHomingPauseFrames = 0;
        }
        pauseThenHomingRelaunchDirectionIndex = Mathf.Clamp(
            pauseThenHomingRelaunchDirectionIndex,
            0,
            15
        );
        if (pauseThenHomingRelaunchSpeed < 0f)
        {
            pauseThenHomingRelaunchSpeed = 0f;
        }
        if (pauseThenHomingTurnSpeedDegrees < 0f)
        {
            pauseThenHomingTurnSpeedDegrees = 0f;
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
    }
}
