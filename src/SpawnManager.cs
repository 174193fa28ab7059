/*
 * Runs timed enemy spawning for a stage from its own clock. Each frame it advances
 * `elapsedTimeSeconds`, refreshes the mid-boss tracking, then walks `stageSpawnData.SpawnEntries`
 * from `nextSpawnIndex`. Each due entry is spawned from the pool picked by its enemy name, and
 * that enemy's `Enemy`, `EnemyMover` and `EnemyShooter` components are configured. The walk stops
 * at the first entry that is not yet due, so entries are handled in list order, not by time. The
 * schedule can be swapped for the one in `StageManager.Instance.CurrentStageData` at `Start` and
 * on every reset. While a mid-boss is tracked, Normal entries that fall due are dropped, and Boss
 * spawns start the boss BGM fade.
 */
using UnityEngine;

/// <summary>
/// 敵の出現を管理するクラス
/// StageSpawnDataに入っているSpawnEntryを時間順に読み、
/// 指定時間になったら対応するEnemyを対応プールから出す
/// </summary>
public class SpawnManager : MonoBehaviour
{
    [Header("Stage Spawn Data")]
    [SerializeField] private StageSpawnData stageSpawnData;

    /// <summary>
    /// When true, `Start` and every `ResetSpawner` overwrite `stageSpawnData` with the current
    /// stage's schedule if one is found. Otherwise the Inspector value stays in use.
    /// </summary>
    [SerializeField] private bool useStageManagerStageData = true;

    [Header("References")]
    [SerializeField] private StageManager stageManager;

    /// <summary>
    /// One pool per enemy name that `GetEnemyPool` recognises. If a pool is left unassigned,
    /// entries with that name log a warning and spawn nothing, but the schedule still moves past
    /// them.
    /// </summary>
    [Header("Enemy Pools")]
    [SerializeField] private EnemyPool zkaEnemyPool;
    [SerializeField] private EnemyPool zka2EnemyPool;
    [SerializeField] private EnemyPool zkcEnemyPool;
    [SerializeField] private EnemyPool zkc2EnemyPool;
    [SerializeField] private EnemyPool zkdEnemyPool;
    [SerializeField] private EnemyPool zkd2EnemyPool;
    [SerializeField] private EnemyPool chaEnemyPool;
    [SerializeField] private EnemyPool chbEnemyPool;
    [SerializeField] private EnemyPool chb2EnemyPool;
    [SerializeField] private EnemyPool chcEnemyPool;
    [SerializeField] private EnemyPool midbossEnemyPool;
    [SerializeField] private EnemyPool midboss2EnemyPool;
    [SerializeField] private EnemyPool midboss3EnemyPool;
    [SerializeField] private EnemyPool midboss3fakeEnemyPool;
    [SerializeField] private EnemyPool midboss3fake2EnemyPool;
    [SerializeField] private EnemyPool bossEnemyPool;
    [SerializeField] private EnemyPool boss2EnemyPool;
    [SerializeField] private EnemyPool boss3EnemyPool;

    [Header("Bullet Pool")]
    [SerializeField] private EnemyBulletPool enemyBulletPool;

    [Header("Player")]
    [SerializeField] private Transform playerTransform;

    [Header("State")]
    [SerializeField] private bool isSpawningEnabled = true;
    /// <summary>
    /// Seconds since the last `ResetSpawner`, compared against each entry's `SpawnTimeSeconds`. It
    /// is serialized, so it can be watched in the Inspector while playing.
    /// </summary>
    [SerializeField] private float elapsedTimeSeconds;
    /// <summary>
    /// Kept in step with `activeMidBossEnemy` by `RegisterActiveMidBoss` and
    /// `ClearMidBossActiveState`. While it is true, Normal-category entries are consumed without
    /// spawning.
    /// </summary>
    [SerializeField] private bool isMidBossActive;

    [Header("Debug")]
    [SerializeField] private bool logElapsedTime = false;
    /// <summary>
    /// Seconds between elapsed-time logs. A value of zero or less logs on every frame, because the
    /// countdown is already at or below zero after each reset.
    /// </summary>
    [SerializeField] private float logIntervalSeconds = 1f;

    [Header("Boss BGM")]
    [SerializeField] private bool fadeOutBgmOnBossSpawn = true;
    [SerializeField] private float bossBgmFadeOutSeconds = 1f;
    [SerializeField] private bool logBossBgmFadeOut = true;

    private float logTimer;
    /// <summary>
    /// Index of the first entry not yet handled. It only grows until a reset, and spawned, skipped,
    /// null and misconfigured entries all advance it, so each entry is handled at most once per
    /// run.
    /// </summary>
    private int nextSpawnIndex;

    /// <summary>
    /// The one mid-boss whose `Destroyed` event is currently subscribed. A newer mid-boss replaces
    /// it.
    /// </summary>
    private Enemy activeMidBossEnemy;

    /// <summary>
    /// Read-only views for other components. `StageSpawnData` shows whichever schedule was last
    /// applied, not necessarily the Inspector one.
    /// </summary>
    public StageSpawnData StageSpawnData => stageSpawnData;
    public bool IsSpawningEnabled => isSpawningEnabled;
    public float ElapsedTimeSeconds => elapsedTimeSeconds;
    public bool IsMidBossActive => isMidBossActive;

    private void Start()
    {
        // This reference is used only to look up the boss BGM clip. Applying stage data reads
        // `StageManager.Instance` instead.
        if (stageManager == null)
        {
            stageManager = FindFirstObjectByType<StageManager>();
        }

        ApplyCurrentStageDataSpawnData();

        // The reset runs before validation so the validation log reports the schedule that will
        // actually be used.
        ResetSpawner();

        ValidateStageSpawnData();
        ValidateEnemyPools();
        ValidateBulletPool();
        ValidatePlayer();
    }

    private void Update()
    {
        // The clock is also frozen while disabled, so re-enabling resumes the schedule where it
        // paused instead of spawning everything that would have come due.
        if (!isSpawningEnabled)
        {
            return;
        }

        UpdateElapsedTime();
        // Runs before spawning so that a mid-boss which disappeared last frame no longer blocks
        // Normal entries that come due this frame.
        UpdateMidBossActiveState();
        TrySpawnEntries();
        UpdateDebugLog();
    }


    /// <summary>
    /// StageManager.CurrentStageData に入っている StageSpawnData を、
    /// SpawnManager の実際の出現データとして使う
    ///
    /// 重要
    /// StageData.StageSpawnData は元データ
    /// StageSpawnData は今回使う出現データ
    ///
    /// 今回は、敵を実際に出す役割は SpawnManager 側に残すため
    /// StageData 側ではなく、ここで StageSpawnData を差し替える
    ///
    /// useStageManagerStageData が true の場合のみ有効
    /// </summary>
    private void ApplyCurrentStageDataSpawnData()
    {
        // Every early return below leaves `stageSpawnData` as it was, whether that is the
        // Inspector asset or a schedule applied earlier.
        if (!useStageManagerStageData)
        {
            return;
        }

        if (StageManager.Instance == null)
        {
            Debug.LogWarning(@"SpawnManager: StageManager.Instance was not found. Inspector StageSpawnData will be used.");
            return;
        }

        StageData currentStageData = StageManager.Instance.CurrentStageData;

        if (currentStageData == null)
        {
            Debug.LogWarning(@"SpawnManager: CurrentStageData was null. Inspector StageSpawnData will be used.");
            return;
        }

        if (currentStageData.StageSpawnData == null)
        {
            Debug.LogWarning($"SpawnManager: StageSpawnData is not assigned in StageData: {currentStageData.StageName}");
            return;
        }

        // Only the reference is swapped here. `ResetSpawner` zeroes `nextSpawnIndex` and the clock
        // right after, so the new schedule starts from its first entry.
        stageSpawnData = currentStageData.StageSpawnData;

        Debug.Log(
            $"SpawnManager: StageSpawnData applied from StageData. " +
            $"Stage: {currentStageData.StageName}, " +
            $"SpawnData: {stageSpawnData.StageName}");
    }

    /// <summary>
    /// SpawnManager自身の経過時間と次に出力するSpawnEntry番号をリセットする
    ///
    /// ここでは必ず StageManager.CurrentStageData からの反映を試す
    /// </summary>
    public void ResetSpawner()
    {
        // Calling this mid-stage restarts the schedule at time zero from the first entry. It
        // neither returns live enemies to their pools nor changes `isSpawningEnabled`.
        ApplyCurrentStageDataSpawnData();

        elapsedTimeSeconds = 0f;
        // The countdown starts full, so the first elapsed-time log appears one interval after the
        // reset.
        logTimer = logIntervalSeconds;
        nextSpawnIndex = 0;
        // Unsubscribes from any previous mid-boss, so that enemy being destroyed later cannot
        // affect the new run.
        ClearMidBossActiveState();
    }

    /// <summary>
    /// 現在のStageManager.CurrentStageDataのStageSpawnDataに合わせて
    /// SpawnManagerを初期化し、StageSpawnData情報も検証する
    ///
    /// StageManager側から呼ぶ場合はこちら
    /// </summary>
    public void ResetSpawnerForCurrentStage()
    {
        ResetSpawner();
        ValidateStageSpawnData();
    }

    private void UpdateElapsedTime()
    {
        // `Time.deltaTime` is scaled time, so setting `Time.timeScale` to 0 also stops the
        // schedule.
        elapsedTimeSeconds += Time.deltaTime;
    }

    private void TrySpawnEntries()
    {
        if (stageSpawnData == null)
        {
            return;
        }

        // Several entries can spawn in one frame. With the example schedule (three ZKC at 0.00,
        // ZKD at 1.00, ZKD2 at 3.00), the first Update spawns all three ZKC. If one frame then
        // jumps the clock from 0.9 to 3.1, ZKD and ZKD2 both spawn in that same frame.
        while (nextSpawnIndex < stageSpawnData.SpawnEntries.Count)
        {
            SpawnEntry spawnEntry = stageSpawnData.SpawnEntries[nextSpawnIndex];

            // A null slot is passed over immediately rather than holding up the entries after it.
            if (spawnEntry == null)
            {
                nextSpawnIndex++;
                continue;
            }

            // This is a return, not a continue. An entry listed after this one but timed earlier
            // waits until this one is due, which is why the list should be sorted by time.
            if (elapsedTimeSeconds < spawnEntry.SpawnTimeSeconds)
            {
                return;
            }

            EnemyData enemyData = spawnEntry.EnemyData;

            // Skipped entries are consumed, not deferred. They do not spawn later when the
            // mid-boss is gone.
            if (ShouldSkipSpawnBecauseMidBossActive(enemyData))
            {
                string enemyName = enemyData != null ? enemyData.EnemyName : "null";

                Debug.Log(
                    $"Skipped Normal enemy spawn because MidBoss is active. " +
                    $"Enemy: {enemyName}, Time: {elapsedTimeSeconds:F2}, SpawnIndex: {nextSpawnIndex}");

                nextSpawnIndex++;
                continue;
            }

            SpawnEnemy(spawnEntry);

            // The index advances even when `SpawnEnemy` gave up over missing data or a missing
            // pool, so a bad entry warns once instead of on every frame.
            nextSpawnIndex++;
        }
    }

    private void SpawnEnemy(SpawnEntry spawnEntry)
    {
        EnemyData enemyData = spawnEntry.EnemyData;

        if (enemyData == null)
        {
            Debug.LogWarning("EnemyData is not assigned in SpawnEntry.");
            return;
        }

        EnemyPool enemyPool = GetEnemyPool(enemyData);

        if (enemyPool == null)
        {
            Debug.LogWarning($"EnemyPool is not found for EnemyData: {enemyData.EnemyName}");
            return;
        }

        // Entry positions are world coordinates on the z = 0 plane; the `SpawnEntry` default is
        // (5, 11).
        Vector3 spawnPosition =
            new Vector3(spawnEntry.SpawnPosition.x, spawnEntry.SpawnPosition.y, 0f);

        // The pooled instance is configured only after it is placed. Each configure step below
        // returns quietly if the pool handed back null.
        Enemy spawnedEnemy = enemyPool.Spawn(spawnPosition, Quaternion.identity);

        ConfigureEnemy(spawnedEnemy, enemyData);
        ConfigureEnemyMover(spawnedEnemy, enemyData, spawnEntry);
        ConfigureEnemyShooter(spawnedEnemy, enemyData);

        HandleMidBossSpawnState(spawnedEnemy, enemyData);

        HandleBossSpawnBgm(enemyData);

        Debug.Log(
            $"Spawned Enemy from Pool: {enemyData.EnemyName}, " +
            $"Time: {elapsedTimeSeconds:F2}, " +
            $"Position: {spawnPosition}, " +
            $"Pool Active: {enemyPool.GetActiveCount()}, " +
            $"Pool Total: {enemyPool.GetTotalCount()}");
    }

    private void ConfigureEnemy(Enemy enemy, EnemyData enemyData)
    {
        if (enemy == null)
        {
            return;
        }

        enemy.Configure(enemyData);
    }

    private void ConfigureEnemyMover(Enemy enemy, EnemyData enemyData, SpawnEntry spawnEntry)
    {
        if (enemy == null)
        {
            return;
        }

        // Looks only on the enemy's own GameObject, not on its children.
        EnemyMover enemyMover = enemy.GetComponent<EnemyMover>();

        if (enemyMover == null)
        {
            Debug.LogWarning($"EnemyMover is not found on spawned enemy: {enemy.name}");
            return;
        }

        // The direction is already normalized by `SpawnEntry`, while speed and pattern come from
        // `EnemyData`. `playerTransform` is passed as is and may be null, because `ValidatePlayer`
        // only warns.
        enemyMover.Configure(
            enemyData.MoveSpeed,
            spawnEntry.MoveDirection,
            enemyData.MovePattern,
            playerTransform);
    }

    private void ConfigureEnemyShooter(Enemy enemy, EnemyData enemyData)
    {
        if (enemy == null)
        {
            return;
        }

        // Every `EnemyShooter` on the GameObject gets the same data, bullet pool and player, so an
        // enemy with two shooters has both configured identically.
        EnemyShooter[] shooters = enemy.GetComponents<EnemyShooter>();

        if (shooters == null || shooters.Length == 0)
        {
            return;
        }

        for (int i = 0; i < shooters.Length; i++)
        {
            shooters[i].Configure(enemyData, enemyBulletPool, playerTransform);
        }
    }

    private void HandleMidBossSpawnState(Enemy spawnedEnemy, EnemyData enemyData)
    {
        if (enemyData == null)
        {
            return;
        }

        // Only the MidBoss category is tracked. A Boss spawn does not block Normal entries.
        if (enemyData.EnemyCategory != EnemyCategory.MidBoss)
        {
            return;
        }

        RegisterActiveMidBoss(spawnedEnemy, enemyData);
    }

    private void RegisterActiveMidBoss(Enemy midBossEnemy, EnemyData enemyData)
    {
        // Clearing first means only the newest mid-boss is tracked. If two are alive, the flag
        // follows the later one, and the earlier one's destruction is ignored.
        ClearMidBossActiveState();

        activeMidBossEnemy = midBossEnemy;
        // The flag is set even when the pool returned null. In that case the next
        // `UpdateMidBossActiveState` sees the missing reference and clears it.
        isMidBossActive = true;

        if (activeMidBossEnemy != null)
        {
            activeMidBossEnemy.Destroyed += HandleActiveMidBossDestroyed;
        }

        Debug.Log(
            $"MidBoss spawn detected. " +
            $"MidBoss Active: {isMidBossActive}, " +
            $"Enemy: {enemyData.EnemyName}");
    }

    /// <summary>
    /// Handler subscribed on each tracked mid-boss. It is the event-driven way of ending the
    /// Normal-spawn block.
    /// </summary>
    private void HandleActiveMidBossDestroyed(Enemy destroyedEnemy)
    {
        // Ignores events from an enemy that is no longer the tracked one.
        if (activeMidBossEnemy != destroyedEnemy)
        {
            return;
        }

        ClearMidBossActiveState();

        Debug.Log("MidBoss defeated. MidBoss Active: false");
    }

    /// <summary>
    /// Polling fallback for cases where `Destroyed` is not raised. A destroyed Unity object
    /// compares equal to null, and a pooled enemy that is merely deactivated fails
    /// `activeInHierarchy`; either case ends the block.
    /// </summary>
    private void UpdateMidBossActiveState()
    {
        if (!isMidBossActive)
        {
            return;
        }

        if (activeMidBossEnemy == null)
        {
            ClearMidBossActiveState();
            Debug.Log("MidBoss reference was lost. MidBoss Active: false");
            return;
        }

        if (!activeMidBossEnemy.gameObject.activeInHierarchy)
        {
            ClearMidBossActiveState();
            Debug.Log("MidBoss left the gameplay area. MidBoss Active: false");
        }
    }

    /// <summary>
    /// Unsubscribes before dropping the reference, so a pooled mid-boss reused later cannot call
    /// back into this manager. With nothing tracked it just resets the flag.
    /// </summary>
    private void ClearMidBossActiveState()
    {
        if (activeMidBossEnemy != null)
        {
            activeMidBossEnemy.Destroyed -= HandleActiveMidBossDestroyed;
        }

        activeMidBossEnemy = null;
        isMidBossActive = false;
    }

    /// <summary>
    /// Only the Normal category is suppressed. MidBoss, Boss and any other category still spawn,
    /// and a new MidBoss replaces the tracked one.
    /// </summary>
    private bool ShouldSkipSpawnBecauseMidBossActive(EnemyData enemyData)
    {
        if (!isMidBossActive)
        {
            return false;
        }

        if (enemyData == null)
        {
            return false;
        }

        return enemyData.EnemyCategory == EnemyCategory.Normal;
    }

    /// <summary>
    /// Fires for every Boss-category spawn while fadeOutBgmOnBossSpawn is on, so a second boss in
    /// the same schedule restarts the fade. The clip may be null when no StageManager or stage
    /// data is found.
    /// </summary>
    private void HandleBossSpawnBgm(EnemyData enemyData)
    {
        if (enemyData == null)
        {
            return;
        }

        if (enemyData.EnemyCategory != EnemyCategory.Boss)
        {
            return;
        }

        if (!fadeOutBgmOnBossSpawn)
        {
            return;
        }

        // Without an `AudioManager` the boss spawns and the stage BGM simply keeps playing.
        if (AudioManager.Instance == null)
        {
            return;
        }

        // Uses the cached `stageManager` field, unlike `ApplyCurrentStageDataSpawnData`, which
        // reads `StageManager.Instance`.
        AudioClip bossBgmClip = GetCurrentStageBossBgmClip();

        if (logBossBgmFadeOut)
        {
            Debug.Log($"SpawnManager: Boss spawned. BGM fade out started. FadeOutSeconds: {bossBgmFadeOutSeconds:F2}");
        }

        AudioManager.Instance.FadeOutStageBgmAndPlayBossBgm(
            bossBgmClip,
            bossBgmFadeOutSeconds);
    }

    private EnemyPool GetEnemyPool(EnemyData enemyData)
    {
        // Exact, case-sensitive string match on `EnemyName`, so "zka" or "ZKA " returns null. A
        // new enemy type needs both its own pool field and a line here.
        if (enemyData.EnemyName == "ZKA") return zkaEnemyPool;
        if (enemyData.EnemyName == "ZKA2") return zka2EnemyPool;
        if (enemyData.EnemyName == "ZKC") return zkcEnemyPool;
        if (enemyData.EnemyName == "ZKC2") return zkc2EnemyPool;
        if (enemyData.EnemyName == "ZKD") return zkdEnemyPool;
        if (enemyData.EnemyName == "ZKD2") return zkd2EnemyPool;
        if (enemyData.EnemyName == "CHA") return chaEnemyPool;
        if (enemyData.EnemyName == "CHB") return chbEnemyPool;
        if (enemyData.EnemyName == "CHB2") return chb2EnemyPool;
        if (enemyData.EnemyName == "CHC") return chcEnemyPool;
        if (enemyData.EnemyName == "MIDBOSS") return midbossEnemyPool;
        if (enemyData.EnemyName == "MIDBOSS2") return midboss2EnemyPool;
        if (enemyData.EnemyName == "MIDBOSS3") return midboss3EnemyPool;
        if (enemyData.EnemyName == "MIDBOSS3_fake") return midboss3fakeEnemyPool;
        if (enemyData.EnemyName == "MIDBOSS3_fake2") return midboss3fake2EnemyPool;
        if (enemyData.EnemyName == "BOSS") return bossEnemyPool;
        if (enemyData.EnemyName == "BOSS2") return boss2EnemyPool;
        if (enemyData.EnemyName == "BOSS3") return boss3EnemyPool;

        return null;
    }

    private AudioClip GetCurrentStageBossBgmClip()
    {
        if (stageManager == null)
        {
            return null;
        }

        StageData currentStageData = stageManager.CurrentStageData;

        if (currentStageData == null)
        {
            return null;
        }

        return currentStageData.BossBgmClip;
    }

    private void UpdateDebugLog()
    {
        if (!logElapsedTime)
        {
            return;
        }

        // Counts down in scaled time. With a 1-second interval at 60 fps, a log appears roughly
        // every 60 frames.
        logTimer -= Time.deltaTime;

        if (logTimer > 0f)
        {
            return;
        }

        Debug.Log($"SpawnManager Elapsed Time: {elapsedTimeSeconds:F2} sec");

        // Resets to the full interval rather than adding to the leftover, so any overshoot past
        // zero is discarded.
        logTimer = logIntervalSeconds;
    }

    /// <summary>
    /// Only logs; it changes nothing and does not stop spawning when the schedule is missing.
    /// </summary>
    private void ValidateStageSpawnData()
    {
        if (stageSpawnData == null)
        {
            Debug.LogWarning("StageSpawnData is not assigned to SpawnManager.");
            return;
        }

        Debug.Log(
            $"SpawnManager initialized. " +
            $"Stage: {stageSpawnData.StageName}, " +
            $"Entries: {stageSpawnData.SpawnEntries.Count}");
    }

    /// <summary>
    /// Reports all 18 pools in the same order as `GetEnemyPool`. A warning here predicts a spawn
    /// warning later for that name, but nothing is blocked.
    /// </summary>
    private void ValidateEnemyPools()
    {
        if (zkaEnemyPool == null)
        {
            Debug.LogWarning("ZKA Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"ZKA Enemy Pool initialized. Active: {zkaEnemyPool.GetActiveCount()}, Total: {zkaEnemyPool.GetTotalCount()}");
        }

        if (zka2EnemyPool == null)
        {
            Debug.LogWarning("ZKA2 Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"ZKA2 Enemy Pool initialized. Active: {zka2EnemyPool.GetActiveCount()}, Total: {zka2EnemyPool.GetTotalCount()}");
        }

        if (zkcEnemyPool == null)
        {
            Debug.LogWarning("ZKC Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"ZKC Enemy Pool initialized. Active: {zkcEnemyPool.GetActiveCount()}, Total: {zkcEnemyPool.GetTotalCount()}");
        }

        if (zkc2EnemyPool == null)
        {
            Debug.LogWarning("ZKC2 Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"ZKC2 Enemy Pool initialized. Active: {zkc2EnemyPool.GetActiveCount()}, Total: {zkc2EnemyPool.GetTotalCount()}");
        }

        if (zkdEnemyPool == null)
        {
            Debug.LogWarning("ZKD Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"ZKD Enemy Pool initialized. Active: {zkdEnemyPool.GetActiveCount()}, Total: {zkdEnemyPool.GetTotalCount()}");
        }

        if (zkd2EnemyPool == null)
        {
            Debug.LogWarning("ZKD2 Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"ZKD2 Enemy Pool initialized. Active: {zkd2EnemyPool.GetActiveCount()}, Total: {zkd2EnemyPool.GetTotalCount()}");
        }

        if (chaEnemyPool == null)
        {
            Debug.LogWarning("CHA Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"CHA Enemy Pool initialized. Active: {chaEnemyPool.GetActiveCount()}, Total: {chaEnemyPool.GetTotalCount()}");
        }

        if (chbEnemyPool == null)
        {
            Debug.LogWarning("CHB Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"CHB Enemy Pool initialized. Active: {chbEnemyPool.GetActiveCount()}, Total: {chbEnemyPool.GetTotalCount()}");
        }

        if (chb2EnemyPool == null)
        {
            Debug.LogWarning("CHB2 Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"CHB2 Enemy Pool initialized. Active: {chb2EnemyPool.GetActiveCount()}, Total: {chb2EnemyPool.GetTotalCount()}");
        }

        if (chcEnemyPool == null)
        {
            Debug.LogWarning("CHC Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"CHC Enemy Pool initialized. Active: {chcEnemyPool.GetActiveCount()}, Total: {chcEnemyPool.GetTotalCount()}");
        }

        if (midbossEnemyPool == null)
        {
            Debug.LogWarning("MIDBOSS Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"MIDBOSS Enemy Pool initialized. Active: {midbossEnemyPool.GetActiveCount()}, Total: {midbossEnemyPool.GetTotalCount()}");
        }

        if (midboss2EnemyPool == null)
        {
            Debug.LogWarning("MIDBOSS2 Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"MIDBOSS2 Enemy Pool initialized. Active: {midboss2EnemyPool.GetActiveCount()}, Total: {midboss2EnemyPool.GetTotalCount()}");
        }

        if (midboss3EnemyPool == null)
        {
            Debug.LogWarning("MIDBOSS3 Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"MIDBOSS3 Enemy Pool initialized. Active: {midboss3EnemyPool.GetActiveCount()}, Total: {midboss3EnemyPool.GetTotalCount()}");
        }

        if (midboss3fakeEnemyPool == null)
        {
            Debug.LogWarning("MIDBOSS3_fake Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"MIDBOSS3_fake Enemy Pool initialized. Active: {midboss3fakeEnemyPool.GetActiveCount()}, Total: {midboss3fakeEnemyPool.GetTotalCount()}");
        }

        if (midboss3fake2EnemyPool == null)
        {
            Debug.LogWarning("MIDBOSS3_fake2 Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"MIDBOSS3_fake2 Enemy Pool initialized. Active: {midboss3fake2EnemyPool.GetActiveCount()}, Total: {midboss3fake2EnemyPool.GetTotalCount()}");
        }

        if (bossEnemyPool == null)
        {
            Debug.LogWarning("BOSS Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"BOSS Enemy Pool initialized. Active: {bossEnemyPool.GetActiveCount()}, Total: {bossEnemyPool.GetTotalCount()}");
        }

        if (boss2EnemyPool == null)
        {
            Debug.LogWarning("BOSS2 Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"BOSS2 Enemy Pool initialized. Active: {boss2EnemyPool.GetActiveCount()}, Total: {boss2EnemyPool.GetTotalCount()}");
        }

        if (boss3EnemyPool == null)
        {
            Debug.LogWarning("BOSS3 Enemy Pool is not assigned to SpawnManager.");
        }
        else
        {
            Debug.Log($"BOSS3 Enemy Pool initialized. Active: {boss3EnemyPool.GetActiveCount()}, Total: {boss3EnemyPool.GetTotalCount()}");
        }
    }

    /// <summary>
    /// The bullet pool is handed to shooters as is, so a missing pool is only reported here.
    /// </summary>
    private void ValidateBulletPool()
    {
        if (enemyBulletPool == null)
        {
            Debug.LogWarning("EnemyBulletPool is not assigned to SpawnManager.");
            return;
        }

        Debug.Log($"EnemyBulletPool initialized. Active: {enemyBulletPool.GetActiveCount()}, Total: {enemyBulletPool.GetTotalCount()}");
    }

    /// <summary>
    /// Only a warning; movers and shooters still receive the null transform.
    /// </summary>
    private void ValidatePlayer()
    {
        if (playerTransform == null)
        {
            Debug.LogWarning("Player Transform is not assigned to SpawnManager.");
        }
    }

    /// <summary>
    /// BOSS到達などで敵出現を止めるために使う
    /// 今は後で補助的に使う用途
    /// </summary>
    public void SetSpawningEnabled(bool enabled)
    {
        // Disabling stops the clock, the spawning and the polling of mid-boss state. A tracked
        // mid-boss's `Destroyed` event can still clear the flag in the meantime.
        isSpawningEnabled = enabled;
    }
}
