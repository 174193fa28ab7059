/*
 * Runs a one-time timed sequence after a boss is defeated. While the component is enabled it
 * listens to the static Enemy.AnyDefeated event. The first defeat of an enemy whose category is
 * Boss sets a flag and starts a main coroutine. That coroutine adds the time bonus, then runs
 * three child coroutines side by side: repeated destroy sounds, randomly offset explosions, and
 * hiding the boss after a visible time. When the stage clear delay ends, it stops the children,
 * hides the boss if it is still active, and asks for stage clear only while the game is Playing.
 * It then clears the flag so a later boss can start a new sequence.
 */
using System.Collections;
using UnityEngine;

public class BossDefeatSequenceController : MonoBehaviour
{
    /// <summary>
    /// Time from the defeat to the stage clear request. It also limits how long the sound,
    /// explosion and hide coroutines can run, because all three are stopped when it ends. Example:
    /// with a 2.5 s delay and 2.0 s visible time, the boss hides at 2.0 s and stage clear follows
    /// 0.5 s later.
    /// </summary>
    [Header("Stage Clear Delay")]
    [SerializeField]
    private float stageClearDelaySeconds = 2.5f;

    /// <summary>
    /// If this is longer than the stage clear delay, the hide coroutine is stopped before it acts,
    /// and the main coroutine deactivates the boss instead.
    /// </summary>
    [Header("Boss Visible After Defeat")]
    [SerializeField]
    private float keepBossVisibleSeconds = 2.0f;

    [Header("Destroy SE")]
    [SerializeField]
    private EnemyDestroySeType destroySeType =
        EnemyDestroySeType.Big;

    /// <summary>
    /// Number of times the destroy sound plays; zero plays none.
    /// </summary>
    [SerializeField]
    private int destroySeCount = 5;

    [SerializeField]
    private float destroySeInterval = 0.22f;

    [Header("Explosion Effect")]
    [SerializeField]
    private ExplosionEffect explosionEffectPrefab;

    /// <summary>
    /// Ten effects 0.15 s apart put the last one at 9 × 0.15 = 1.35 s. Any spawn that would fall
    /// after the stage clear delay never happens.
    /// </summary>
    [SerializeField]
    private int explosionEffectCount = 10;

    [SerializeField]
    private float explosionEffectInterval = 0.15f;

    /// <summary>
    /// Half-width and half-height of the box around the boss position where each explosion lands. X
    /// 5 and Y 3 give offsets in [-5, 5] by [-3, 3], with no Z offset.
    /// </summary>
    [SerializeField]
    private float explosionRandomRangeX = 5.0f;

    [SerializeField]
    private float explosionRandomRangeY = 3.0f;

    [Header("Debug")]
    [SerializeField]
    private bool logBossDefeatSequence = true;

    /// <summary>
    /// Makes OnAnyEnemyDefeated ignore every defeat while a sequence runs. It is set on the first
    /// boss defeat and cleared when the sequence finishes or the component is enabled again.
    /// </summary>
    private bool isSequenceStarted;

    /// <summary>
    /// Handle of the main coroutine only, kept so OnDisable can stop it. The child coroutines are
    /// tracked as locals inside it.
    /// </summary>
    private Coroutine defeatSequenceCoroutine;

    private void OnEnable()
    {
        // The event is static, so subscribing here and unsubscribing in OnDisable is what limits
        // the callbacks to the time this component is enabled.
        Enemy.AnyDefeated +=
            OnAnyEnemyDefeated;

        // Clearing the flag here lets a sequence that was cut off by disabling start again after
        // the component is enabled.
        ResetSequenceState();
    }

    private void OnDisable()
    {
        Enemy.AnyDefeated -=
            OnAnyEnemyDefeated;

        StopDefeatSequenceCoroutine();
    }

    private void ResetSequenceState()
    {
        isSequenceStarted = false;
    }

    private void OnAnyEnemyDefeated(Enemy defeatedEnemy)
    {
        // Only the first boss defeat counts. Every later defeat, boss or not, is dropped until the
        // flag clears.
        if (isSequenceStarted)
        {
            return;
        }

        if (defeatedEnemy == null)
        {
            return;
        }

        if (defeatedEnemy.EnemyCategory !=
            EnemyCategory.Boss)
        {
            return;
        }

        // Set before the boss is prepared and the coroutine starts, so any further AnyDefeated
        // call is ignored from here on.
        isSequenceStarted = true;

        defeatedEnemy.PrepareForDefeatSequence();

        if (logBossDefeatSequence)
        {
            Debug.Log(
                "BossDefeatSequenceController: BOSS defeated. " +
                $"StageClear will start after {stageClearDelaySeconds} seconds. " +
                $"Boss will stay visible for {keepBossVisibleSeconds} seconds.");
        }

        // StartCoroutine runs the routine synchronously up to its first yield. So the time bonus,
        // the first sound and the first explosion all happen inside this call.
        defeatSequenceCoroutine =
            StartCoroutine(
                DefeatSequenceRoutine(
                    defeatedEnemy));
    }

    private IEnumerator DefeatSequenceRoutine(Enemy defeatedBoss)
    {
        // The bonus is worked out at the moment of defeat, before any waiting starts.
        AddTimeBonusIfPossible();

        Coroutine destroySeCoroutine =
            StartCoroutine(
                PlayDestroySeRoutine());

        Coroutine explosionEffectCoroutine =
            StartCoroutine(
                PlayExplosionEffectRoutine(
                    defeatedBoss));

        Coroutine hideBossCoroutine =
            StartCoroutine(
                HideBossAfterDelayRoutine(
                    defeatedBoss));

        // Negative values become zero here as well as in OnValidate. With a zero delay the wait is
        // skipped, and each child is stopped in the same frame after running only up to its first
        // yield.
        float safeStageClearDelaySeconds =
            Mathf.Max(0.0f, stageClearDelaySeconds);

        if (safeStageClearDelaySeconds > 0.0f)
        {
            yield return new WaitForSeconds(
                safeStageClearDelaySeconds);
        }

        // Stopping the children here ends any sound, explosion or hide that is still waiting when
        // the delay runs out.
        if (destroySeCoroutine != null)
        {
            StopCoroutine(destroySeCoroutine);
        }

        if (explosionEffectCoroutine != null)
        {
            StopCoroutine(explosionEffectCoroutine);
        }

        if (hideBossCoroutine != null)
        {
            StopCoroutine(hideBossCoroutine);
        }

        // Covers the case where the hide coroutine was stopped before its own wait finished, so an
        // existing boss is not left active when stage clear starts.
        if (defeatedBoss != null &&
            defeatedBoss.gameObject.activeSelf)
        {
            defeatedBoss.DeactivateAfterDefeatSequence();
        }

        ChangeToStageClearIfPossible();

        // The handle and the flag are cleared last, after the stage clear request, so a later boss
        // defeat can start a fresh sequence.
        defeatSequenceCoroutine = null;

        ResetSequenceState();
    }

    private IEnumerator HideBossAfterDelayRoutine(Enemy defeatedBoss)
    {
        // When keepBossVisibleSeconds is zero, the boss is hidden in the same frame as the defeat,
        // inside the StartCoroutine call.
        float safeKeepBossVisibleSeconds =
            Mathf.Max(0.0f, keepBossVisibleSeconds);

        if (safeKeepBossVisibleSeconds > 0.0f)
        {
            yield return new WaitForSeconds(
                safeKeepBossVisibleSeconds);
        }

        // During the wait the boss may have been destroyed, or already deactivated elsewhere. In
        // either case there is nothing left to hide.
        if (defeatedBoss == null)
        {
            yield break;
        }

        if (!defeatedBoss.gameObject.activeSelf)
        {
            yield break;
        }

        defeatedBoss.DeactivateAfterDefeatSequence();

        if (logBossDefeatSequence)
        {
            Debug.Log(
                "BossDefeatSequenceController: BOSS was hidden after defeat sequence visible time.");
        }
    }

    private IEnumerator PlayDestroySeRoutine()
    {
        // A negative count plays nothing, and a negative interval means no wait.
        int totalCount =
            Mathf.Max(0, destroySeCount);

        float safeInterval =
            Mathf.Max(0.0f, destroySeInterval);

        for (int i = 0; i < totalCount; i += 1)
        {
            PlayDestroySeOnce();

            // No wait follows the last sound, and a zero interval plays every sound in one frame.
            // Example: 5 sounds at 0.22 s play at 0, 0.22, 0.44, 0.66 and 0.88 s.
            if (i < totalCount - 1 &&
                safeInterval > 0.0f)
            {
                yield return new WaitForSeconds(safeInterval);
            }
        }
    }

    private void PlayDestroySeOnce()
    {
        // With no AudioManager instance the sound is skipped, but the routine still waits between
        // attempts.
        if (AudioManager.Instance == null)
        {
            return;
        }

        AudioManager.Instance.PlayEnemyDestroySe(
            destroySeType);

        if (logBossDefeatSequence)
        {
            Debug.Log(
                $"BossDefeatSequenceController: Destroy SE played. Type: {destroySeType}");
        }
    }

    private IEnumerator PlayExplosionEffectRoutine(
        Enemy defeatedBoss)
    {
        // Effects are placed relative to the boss, so a missing boss ends the routine before
        // anything spawns.
        if (defeatedBoss == null)
        {
            yield break;
        }

        int totalCount =
            Mathf.Max(0, explosionEffectCount);

        float safeInterval =
            Mathf.Max(0.0f, explosionEffectInterval);

        for (int i = 0; i < totalCount; i += 1)
        {
            SpawnExplosionEffectOnBoss(defeatedBoss);

            if (i < totalCount - 1 &&
                safeInterval > 0.0f)
            {
                yield return new WaitForSeconds(safeInterval);
            }
        }
    }

    private void SpawnExplosionEffectOnBoss(Enemy defeatedBoss)
    {
        // The prefab is checked on every spawn, so with logging on a missing prefab logs one
        // warning per attempted explosion.
        if (explosionEffectPrefab == null)
        {
            if (logBossDefeatSequence)
            {
                Debug.LogWarning(
                    "BossDefeatSequenceController: Explosion Effect Prefab is not assigned.");
            }

            return;
        }

        // Float Random.Range includes both ends. A range of zero puts every explosion exactly on
        // the boss position.
        Vector3 randomOffset =
            new Vector3(
                Random.Range(
                    -explosionRandomRangeX,
                    explosionRandomRangeX),
                Random.Range(
                    -explosionRandomRangeY,
                    explosionRandomRangeY),
                0.0f);

        Vector3 spawnPosition =
            defeatedBoss.transform.position + randomOffset;

        // Spawned with no parent, so deactivating the boss does not affect explosions already
        // placed.
        Instantiate(
            explosionEffectPrefab,
            spawnPosition,
            Quaternion.identity);

        if (logBossDefeatSequence)
        {
            Debug.Log(
                $"BossDefeatSequenceController: Explosion effect spawned at {spawnPosition}.");
        }
    }

    private void AddTimeBonusIfPossible()
    {
        // With no StageClearBonusManager instance the bonus is skipped and nothing is logged.
        if (StageClearBonusManager.Instance == null)
        {
            return;
        }

        StageClearBonusManager.Instance
            .CalculateAndAddTimeBonusByBossDefeat();

        if (logBossDefeatSequence)
        {
            Debug.Log(
                "BossDefeatSequenceController: Time bonus was calculated and added.");
        }
    }

    private void ChangeToStageClearIfPossible()
    {
        // Looked up at stage clear time rather than cached, so it finds whatever manager exists
        // then.
        GameStateManager gameStateManager =
            FindFirstObjectByType<GameStateManager>();

        if (gameStateManager == null)
        {
            Debug.LogWarning(
                "BossDefeatSequenceController: GameStateManager is not found.");

            return;
        }

        // A game over during the delay stays a game over.
        if (gameStateManager.CurrentState != GameState.Playing)
        {
            return;
        }

        if (logBossDefeatSequence)
        {
            Debug.Log(
                "BossDefeatSequenceController: StageClear starts now.");
        }

        gameStateManager.ChangeToStageClear();
    }

    private void StopDefeatSequenceCoroutine()
    {
        if (defeatSequenceCoroutine == null)
        {
            return;
        }

        StopCoroutine(defeatSequenceCoroutine);
        defeatSequenceCoroutine = null;
    }

    /// <summary>
    /// These editor-time limits match the Mathf.Max guards in the coroutines. Keeping the explosion
    /// ranges non-negative means the minimum passed to Random.Range never exceeds the maximum.
    /// </summary>
    private void OnValidate()
    {
        if (stageClearDelaySeconds < 0.0f)
        {
            stageClearDelaySeconds = 0.0f;
        }

        if (keepBossVisibleSeconds < 0.0f)
        {
            keepBossVisibleSeconds = 0.0f;
        }

        if (destroySeCount < 0)
        {
            destroySeCount = 0;
        }

        if (destroySeInterval < 0.0f)
        {
            destroySeInterval = 0.0f;
        }

        if (explosionEffectCount < 0)
        {
            explosionEffectCount = 0;
        }

        if (explosionEffectInterval < 0.0f)
        {
            explosionEffectInterval = 0.0f;
        }

        if (explosionRandomRangeX < 0.0f)
        {
            explosionRandomRangeX = 0.0f;
        }

        if (explosionRandomRangeY < 0.0f)
        {
            explosionRandomRangeY = 0.0f;
        }
    }
}
