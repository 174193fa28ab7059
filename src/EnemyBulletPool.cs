/*
 * Keeps a reusable set of enemy bullet instances under this object and hands out inactive ones to
 * the Spawn methods, which pass launch parameters on to the bullet. A bullet counts as free while
 * its GameObject is inactive, and it is returned simply by deactivating it. Every spawn first
 * counts active bullets against maxActiveCount and returns null or stops once the cap is reached.
 * The pool only grows while the total is below that cap. The clear methods deactivate all active
 * bullets at once, optionally spawning clear effects, score text or collecting positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyBulletPool : MonoBehaviour
{
    [SerializeField]
    private Transform playerTransform;

    [Header("Pool")]
    [SerializeField]
    private int initialPoolSize = 50;

    /// <summary>
    /// Caps both the number of bullets active at once and, through GetInactiveBullet, the total
    /// number of instances the pool will ever create.
    /// </summary>
    [SerializeField]
    private int maxActiveCount = 120;

    [SerializeField]
    private bool showBulletClearEffect = true;

    [Header("Prefab")]
    [SerializeField]
    private EnemyBullet enemyBulletPrefab;

    [Header("Bullet Clear Effect")]
    [SerializeField]
    private HitEffect bulletClearEffectPrefab;

    [SerializeField]
    private Transform bulletClearEffectParent;

    [Header("Debug")]
    [SerializeField]
    private bool logClearAllActiveBullets = true;

    /// <summary>
    /// Holds every instance the pool created. Entries are never removed, and null entries are
    /// skipped by every loop.
    /// </summary>
    private readonly List<EnemyBullet> bullets = new List<EnemyBullet>();

    private void Awake()
    {
        // The initial pool is built before the player lookup. The lookup runs only when no
        // transform was assigned in the inspector, uses the "Player" tag, and leaves the field
        // null if no such object exists.
        CreateInitialPool();

        if (playerTransform == null)
        {
            GameObject playerObject = GameObject.FindGameObjectWithTag("Player");

            if (playerObject != null)
            {
                playerTransform = playerObject.transform;
            }
        }
    }

    public EnemyBullet Spawn(Vector3 position, Vector3 direction, float speed)
    {
        // Plain straight shot: slowing is off, slowSpeed just repeats speed, and no variant is
        // passed.
        return Spawn(position, direction, speed, false, speed, 0, null);
    }

    public EnemyBullet Spawn(Vector3 position, Vector3 direction, float speed, bool useSlow, float slowSpeed, int slowAfterFrames)
    {
        return Spawn(position, direction, speed, useSlow, slowSpeed, slowAfterFrames, null);
    }

    /// <summary>
    /// Returns null either when the active cap is reached or when no inactive bullet exists and the
    /// pool cannot grow, so callers must check the result.
    /// </summary>
    public EnemyBullet Spawn(Vector3 position, Vector3 direction, float speed, bool useSlow, float slowSpeed, int slowAfterFrames, EnemyBulletVariant bulletVariant)
    {
        if (IsActiveCountAtLimit())
        {
            return null;
        }

        EnemyBullet bullet = GetInactiveBullet();

        if (bullet == null)
        {
            return null;
        }

        bullet.Launch(position, direction, speed, useSlow, slowSpeed, slowAfterFrames, bulletVariant);

        return bullet;
    }

    /// <summary>
    /// Same acquire sequence as Spawn; only the launch call on the bullet differs.
    /// </summary>
    public EnemyBullet SpawnPauseThenHoming(Vector3 position, Vector3 initialDirection, float initialSpeed, int initialMoveFrames, int pauseFrames, HomingRelaunchAimType relaunchAimType, Vector3 relaunchDirection, float relaunchSpeed, float homingTurnSpeedDegrees, EnemyBulletVariant bulletVariant)
    {
        if (IsActiveCountAtLimit())
        {
            return null;
        }

        EnemyBullet bullet = GetInactiveBullet();

        if (bullet == null)
        {
            return null;
        }

        bullet.LaunchPauseThenHoming(position, initialDirection, initialSpeed, initialMoveFrames, pauseFrames, relaunchAimType, relaunchDirection, relaunchSpeed, homingTurnSpeedDegrees, bulletVariant);

        return bullet;
    }

    /// <summary>
    /// Same acquire sequence as Spawn; the spiral parameters go to the bullet unchanged.
    /// </summary>
    public EnemyBullet SpawnSpiral(Vector3 position, Vector3 initialDirection, float initialSpeed, int straightFrames, int pauseFrames, Vector3 centerPosition, float angularSpeedDegrees, float radiusIncreaseSpeed, bool clockwise, EnemyBulletVariant bulletVariant)
    {
        if (IsActiveCountAtLimit())
        {
            return null;
        }

        EnemyBullet bullet = GetInactiveBullet();

        if (bullet == null)
        {
            return null;
        }

        bullet.LaunchSpiral(position, initialDirection, initialSpeed, straightFrames, pauseFrames, centerPosition, angularSpeedDegrees, radiusIncreaseSpeed, clockwise, bulletVariant);

        return bullet;
    }

    public EnemyBullet SpawnBurstSplit(Vector3 position, Vector3 initialDirection, float initialSpeed, int moveFrames, float parentMaxSpeedMultiplier, int pauseFrames, int childWayCount, float childBulletSpeed, EnemyBulletVariant parentBulletVariant, EnemyBulletVariant childBulletVariant)
    {
        if (IsActiveCountAtLimit())
        {
            return null;
        }

        EnemyBullet bullet = GetInactiveBullet();

        if (bullet == null)
        {
            return null;
        }

        // This is the only spawn path that gives the bullet the pool and the player transform.
        // Both are set before the launch call, so they are already in place when it runs.
        bullet.SetOwnerPool(this);
        bullet.SetPlayerTransform(playerTransform);
        bullet.LaunchBurstSplit(position, initialDirection, initialSpeed, moveFrames, parentMaxSpeedMultiplier, pauseFrames, childWayCount, childBulletSpeed, parentBulletVariant, childBulletVariant);

        return bullet;
    }

    public void SpawnBurstSplitChildRadialBullets(Vector3 position, Vector3 centerDirection, int wayCount, float bulletSpeed, EnemyBulletVariant childBulletVariant)
    {
        // Way count is forced into 1 to 64 and speed to at least 0, so a request for 0 ways still
        // fires one bullet and a request for 100 fires 64.
        int safeWayCount = Mathf.Clamp(wayCount, 1, 64);
        float safeBulletSpeed = Mathf.Max(0f, bulletSpeed);

        if (centerDirection == Vector3.zero)
        {
            // A zero vector cannot be normalized into a direction, so it falls back to straight
            // down.
            centerDirection = Vector3.down;
        }

        centerDirection.Normalize();

        // Converts the center direction to degrees; Vector3.down gives -90.
        float centerAngleDegrees = Mathf.Atan2(centerDirection.y, centerDirection.x) * Mathf.Rad2Deg;
        float wayAngleStep = 360f / safeWayCount;
        // Centers the ring on the given direction. For 4 ways around -90, the step is 90 and the
        // start is -90 - 90 × 3 × 0.5 = -225, giving -225, -135, -45, 45, whose average is -90.
        // With 1 way the step is 360 and the single bullet flies along the center.
        float startAngleDegrees = centerAngleDegrees - wayAngleStep * (safeWayCount - 1) * 0.5f;

        for (int wayIndex = 0; wayIndex < safeWayCount; wayIndex++)
        {
            // The cap is checked before each way, so near the limit only part of the ring is
            // fired.
            if (IsActiveCountAtLimit())
            {
                return;
            }

            float angleDegrees = startAngleDegrees + wayAngleStep * wayIndex;
            float angleRadians = angleDegrees * Mathf.Deg2Rad;

            Vector3 bulletDirection = new Vector3(Mathf.Cos(angleRadians), Mathf.Sin(angleRadians), 0f).normalized;

            Spawn(position, bulletDirection, safeBulletSpeed, false, safeBulletSpeed, 0, childBulletVariant);
        }
    }

    public int GetActiveCount()
    {
        int count = 0;

        // Counts by scanning the whole list, so every spawn check costs one pass over all pooled
        // bullets.
        for (int i = 0; i < bullets.Count; i++)
        {
            EnemyBullet bullet = bullets[i];

            if (bullet == null)
            {
                continue;
            }

            if (bullet.gameObject.activeInHierarchy)
            {
                count++;
            }
        }

        return count;
    }

    public int GetTotalCount()
    {
        return bullets.Count;
    }

    public int GetMaxActiveCount()
    {
        return maxActiveCount;
    }

    public int ClearAllActiveBullets()
    {
        return ClearAllActiveBulletsAndCollectPositions(null);
    }

    public int ClearAllActiveBulletsAndCollectPositions(List<Vector3> clearedPositions)
    {
        // The caller's list is emptied first, so afterwards it holds only the positions cleared by
        // this call, in list order.
        if (clearedPositions != null)
        {
            clearedPositions.Clear();
        }

        int clearedCount = 0;

        for (int i = 0; i < bullets.Count; i++)
        {
            EnemyBullet bullet = bullets[i];

            if (bullet == null)
            {
                continue;
            }

            if (!bullet.gameObject.activeInHierarchy)
            {
                continue;
            }

            // Position is read before deactivation so effects and the collected list use where the
            // bullet was.
            Vector3 bulletPosition = bullet.transform.position;

            if (clearedPositions != null)
            {
                clearedPositions.Add(bulletPosition);
            }

            if (showBulletClearEffect)
            {
                SpawnBulletClearEffect(bulletPosition);
            }

            // Deactivating hands the bullet back to the pool; it stays in the list for reuse.
            bullet.gameObject.SetActive(false);
            clearedCount++;
        }

        if (logClearAllActiveBullets)
        {
            Debug.Log("Enemy bullets cleared: " + clearedCount);
        }

        return clearedCount;
    }

    public void DeactivateAll()
    {
        for (int i = 0; i < bullets.Count; i++)
        {
            EnemyBullet bullet = bullets[i];

            if (bullet == null)
            {
                continue;
            }

            // Unlike the clear methods, this spawns no effects, writes no log and returns no
            // count. It also sets already inactive bullets inactive.
            bullet.gameObject.SetActive(false);
        }
    }

    private void SpawnBulletClearEffect(Vector3 position)
    {
        if (bulletClearEffectPrefab == null)
        {
            Debug.LogWarning("Bullet Clear Effect Prefab is not assigned to EnemyBulletPool.");
            return;
        }

        // Effects go under the configured parent, or under the pool itself when none is set.
        Transform parent = bulletClearEffectParent != null ? bulletClearEffectParent : transform;

        HitEffect effect = Instantiate(bulletClearEffectPrefab, position, Quaternion.identity, parent);
        effect.Play(position);
    }

    private bool IsActiveCountAtLimit()
    {
        return GetActiveCount() >= maxActiveCount;
    }

    private void CreateInitialPool()
    {
        for (int i = 0; i < initialPoolSize; i++)
        {
            CreateBullet();
        }
    }

    private EnemyBullet GetInactiveBullet()
    {
        for (int i = 0; i < bullets.Count; i++)
        {
            EnemyBullet bullet = bullets[i];

            if (bullet == null)
            {
                continue;
            }

            if (!bullet.gameObject.activeInHierarchy)
            {
                return bullet;
            }
        }

        // Growth is bounded by total instances, not active ones. For example, with maxActiveCount
        // 120 and 120 instances all active, this returns null instead of creating a 121st.
        if (bullets.Count >= maxActiveCount)
        {
            return null;
        }

        return CreateBullet();
    }

    private EnemyBullet CreateBullet()
    {
        // The new instance is a child of the pool and is deactivated at once, so it counts as free
        // until launched.
        EnemyBullet bullet = Instantiate(enemyBulletPrefab, transform);

        bullet.gameObject.SetActive(false);
        bullets.Add(bullet);

        return bullet;
    }

    [ContextMenu("Debug Clear All Active Bullets")]
    private void DebugClearAllActiveBullets()
    {
        ClearAllActiveBullets();
    }

    [ContextMenu("Debug Clear All Active Bullets And Collect Positions")]
    private void DebugClearAllActiveBulletsAndCollectPositions()
    {
        List<Vector3> positions = new List<Vector3>();
        int count = ClearAllActiveBulletsAndCollectPositions(positions);

        Debug.Log("Enemy bullets cleared with positions. Count: " + count + ", Positions Count: " + positions.Count);
    }

    public int ClearAllActiveBulletsWithScoreText(int scorePerBullet, SmallScoreText smallScoreTextPrefab, Color scoreTextColor, int scoreTextFontSize)
    {
        // Negative scores are treated as 0, and a score of 0 suppresses the score text while still
        // clearing bullets and spawning effects.
        int safeScorePerBullet = Mathf.Max(0, scorePerBullet);
        int clearedCount = 0;

        for (int i = 0; i < bullets.Count; i++)
        {
            EnemyBullet bullet = bullets[i];

            if (bullet == null)
            {
                continue;
            }

            if (!bullet.gameObject.activeInHierarchy)
            {
                continue;
            }

            Vector3 bulletPosition = bullet.transform.position;

            if (showBulletClearEffect)
            {
                SpawnBulletClearEffect(bulletPosition);
            }

            if (safeScorePerBullet > 0)
            {
                SpawnBulletClearScoreText(safeScorePerBullet, bulletPosition, smallScoreTextPrefab, scoreTextColor, scoreTextFontSize);
            }

            bullet.gameObject.SetActive(false);
            clearedCount++;
        }

        if (logClearAllActiveBullets)
        {
            Debug.Log("Enemy bullets cleared with score text. Count: " + clearedCount + ", Score Per Bullet: " + safeScorePerBullet);
        }

        return clearedCount;
    }

    private void SpawnBulletClearScoreText(int score, Vector3 position, SmallScoreText smallScoreTextPrefab, Color scoreTextColor, int scoreTextFontSize)
    {
        if (smallScoreTextPrefab == null)
        {
            return;
        }

        // The text is instantiated without a parent and placed through Show.
        SmallScoreText instance = Instantiate(smallScoreTextPrefab);
        instance.Show(score, position, scoreTextFontSize, scoreTextColor);
    }

    private void OnValidate()
    {
        if (initialPoolSize < 0)
        {
            initialPoolSize = 0;
        }

        // maxActiveCount is clamped before the comparison below, so initialPoolSize ends within 0
        // to maxActiveCount.
        if (maxActiveCount < 1)
        {
            maxActiveCount = 1;
        }

        if (initialPoolSize > maxActiveCount)
        {
            initialPoolSize = maxActiveCount;
        }
    }
}
