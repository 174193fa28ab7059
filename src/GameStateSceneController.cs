/*
 * Drives the scene from GameStateManager's state: each state switches player control, the stage
 * timer, spawning, burst mode, pooled objects, the intro message, the background and the music.
 * ApplyState runs once in Start for the current state, and after that from the StateChanged event,
 * which is subscribed while this component is enabled. The last applied state is remembered.
 * Entering Playing from Title, or as the first state, does a full new-game reset, and entering it
 * from StageClear does a lighter next-stage reset. The three non-playing states share one teardown
 * and differ only in their music step, and any reference still null after lookup is skipped.
 */
using UnityEngine;

/// <summary>
/// GameStateManagerの状態変更を受け取り、
/// タイトル / プレイ中 / ステージクリア / ゲームオーバー画面に必要なオブジェクトを制御する。
/// </summary>
public class GameStateSceneController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameStateManager gameStateManager;
    [SerializeField] private StageManager stageManager;
    [SerializeField] private StageBackgroundController stageBackgroundController;
    [SerializeField] private StageIntroMessageController stageIntroMessageController;
    [SerializeField] private AudioManager audioManager;

    [SerializeField] private PlayerController playerController;
    [SerializeField] private PlayerShooter playerShooter;
    [SerializeField] private PlayerHealth playerHealth;
    [SerializeField] private StageTimer stageTimer;

    [SerializeField] private SpawnManager spawnManager;
    [SerializeField] private ScoreManager scoreManager;
    [SerializeField] private BurstAttackManager burstAttackManager;
    [SerializeField] private GameOverTrigger gameOverTrigger;
    [SerializeField] private StageClearTrigger stageClearTrigger;

    [Header("Pools")]
    [SerializeField] private PlayerBulletPool playerBulletPool;
    [SerializeField] private EnemyBulletPool enemyBulletPool;
    [SerializeField] private EnemyPool[] enemyPools;

    [Header("Debug Stage Start")]
    [SerializeField] private bool useDebugStartStage = false;

    [Header("Debug")]
    [SerializeField] private bool logStateApply = true;
    [SerializeField] private bool logNewGameReset = true;
    [SerializeField] private bool logNextStageReset = true;
    [SerializeField] private bool logClearActiveObjects = true;
    [SerializeField] private int debugStartStageNumber = 1;

    /// <summary>
    /// Together with hasAppliedState, this previous state decides which reset, if any, entering
    /// Playing needs; both are written only at the end of ApplyState.
    /// </summary>
    private GameState lastAppliedState;
    private bool hasAppliedState;

    private void Awake()
    {
        // Awake runs before OnEnable, so the GameStateManager lookup is done before the event is
        // subscribed.
        AutoFindReferences();
    }

    private void OnEnable()
    {
        if (gameStateManager != null)
        {
            gameStateManager.StateChanged += ApplyState;
        }
    }

    private void Start()
    {
        if (gameStateManager != null)
        {
            // The event reports only changes, so the state already current at startup is applied
            // here once.
            ApplyState(gameStateManager.CurrentState);
        }
    }

    private void OnDisable()
    {
        if (gameStateManager != null)
        {
            gameStateManager.StateChanged -= ApplyState;
        }
    }

    private void AutoFindReferences()
    {
        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }

        if (stageManager == null)
        {
            stageManager = FindFirstObjectByType<StageManager>();
        }

        if (stageBackgroundController == null)
        {
            stageBackgroundController = FindFirstObjectByType<StageBackgroundController>();
        }

        if (stageIntroMessageController == null)
        {
            // Inactive objects are included so an intro message that starts hidden is still found.
            stageIntroMessageController = FindFirstObjectByType<StageIntroMessageController>(FindObjectsInactive.Include);
        }
        
        if (audioManager == null)
        {
            audioManager = FindFirstObjectByType<AudioManager>();
        }

        if (playerController == null)
        {
            playerController = FindFirstObjectByType<PlayerController>();
        }

        if (playerShooter == null)
        {
            playerShooter = FindFirstObjectByType<PlayerShooter>();
        }

        if (playerHealth == null)
        {
            playerHealth = FindFirstObjectByType<PlayerHealth>();
        }

        if (stageTimer == null)
        {
            stageTimer = FindFirstObjectByType<StageTimer>();
        }

        if (spawnManager == null)
        {
            spawnManager = FindFirstObjectByType<SpawnManager>();
        }

        if (scoreManager == null)
        {
            scoreManager = FindFirstObjectByType<ScoreManager>();
        }
        
        if (burstAttackManager == null)
        {
            burstAttackManager = FindFirstObjectByType<BurstAttackManager>();
        }

        if (playerBulletPool == null)
        {
            playerBulletPool = FindFirstObjectByType<PlayerBulletPool>();
        }

        if (enemyBulletPool == null)
        {
            enemyBulletPool = FindFirstObjectByType<EnemyBulletPool>();
        }

        // Enemy pools are always re-queried from the scene, replacing any array set in the
        // Inspector.
        RefreshEnemyPools();

        if (gameOverTrigger == null)
        {
            gameOverTrigger = FindFirstObjectByType<GameOverTrigger>();
        }

        if (stageClearTrigger == null)
        {
            stageClearTrigger = FindFirstObjectByType<StageClearTrigger>();
        }
    }

    private void ApplyState(GameState state)
    {
        // Both flags are computed before lastAppliedState is updated, because they compare against
        // the previous state.
        bool resetForNewGame = ShouldResetForNewGame(state);
        bool resetForNextStage = ShouldResetForNextStage(state);

        switch (state)
        {
            case GameState.Title:
                ApplyTitleState();
                break;

            case GameState.Playing:
                ApplyPlayingState(resetForNewGame, resetForNextStage);
                break;

            case GameState.StageClear:
                ApplyStageClearState();
                break;

            case GameState.GameOver:
                ApplyGameOverState();
                break;
        }

        if (logStateApply)
        {
            Debug.Log("GameStateSceneController applied state: " + state);
        }

        lastAppliedState = state;
        hasAppliedState = true;
    }

    private bool ShouldResetForNewGame(GameState nextState)
    {
        if (nextState != GameState.Playing)
        {
            return false;
        }

        // The first state ever applied counts as a new game when it is Playing, so a scene that
        // starts in Playing is fully reset.
        if (!hasAppliedState)
        {
            return true;
        }

        return lastAppliedState == GameState.Title;
    }

    private bool ShouldResetForNextStage(GameState nextState)
    {
        if (nextState != GameState.Playing)
        {
            return false;
        }

        if (!hasAppliedState)
        {
            return false;
        }

        // Only StageClear → Playing counts as a next stage; GameOver → Playing or a repeated
        // Playing sets neither flag, so play resumes with no reset.
        return lastAppliedState == GameState.StageClear;
    }

    private void ApplyTitleState()
    {
        // Title, StageClear and GameOver use the same order: stop input, timer and spawning, end
        // burst mode, hide the intro message, clear pooled objects; only the last music step
        // differs.
        SetPlayerGameplayEnabled(false);
        StopStageTimer();
        SetSpawningEnabled(false);
        ForceDeactivateBurstMode();
        StopStageIntroMessageIfPossible();
        ClearActiveGameplayObjects();
        PlayTitleBgmIfPossible();
    }

    private void ApplyPlayingState(bool resetForNewGame, bool resetForNextStage)
    {
        // Resets run before stage data is read, so the background, intro and BGM below use the
        // stage the reset chose.
        if (resetForNewGame)
        {
            ResetForNewGame();
        }
        else if (resetForNextStage)
        {
            ResetForNextStage();
        }

        ApplyCurrentStageBackground();
        PlayStageIntroMessageIfPossible();
        PlayStageIntroVoiceIfPossible();
        SetPlayerGameplayEnabled(true);
        StartStageTimer();
        SetSpawningEnabled(true);
        PlayStageBgmIfPossible();
    }

    private void ApplyStageClearState()
    {
        SetPlayerGameplayEnabled(false);
        StopStageTimer();
        SetSpawningEnabled(false);
        ForceDeactivateBurstMode();
        StopStageIntroMessageIfPossible();
        ClearActiveGameplayObjects();
        PlayStageClearBgmIfPossible();
    }

    private void ApplyGameOverState()
    {
        SetPlayerGameplayEnabled(false);
        StopStageTimer();
        SetSpawningEnabled(false);
        ForceDeactivateBurstMode();
        StopStageIntroMessageIfPossible();
        ClearActiveGameplayObjects();
        StopBgmIfPossible();
    }

    /// <summary>
    /// Clears objects and chooses the start stage, then resets timer, spawner, score, burst attack
    /// state, stage clear bonus, player health, both triggers and shot state.
    /// </summary>
    private void ResetForNewGame()
    {
        ClearActiveGameplayObjects();

        ApplyStartStageForNewGame();

        if (stageTimer != null)
        {
            stageTimer.ResetTimer();
        }

        if (spawnManager != null)
        {
            spawnManager.ResetSpawner();
        }

        if (scoreManager != null)
        {
            scoreManager.ResetScore();
        }

        if (burstAttackManager != null)
        {
            burstAttackManager.ResetForStageStart();
        }
        
        // The bonus manager is reached through its static instance rather than a stored reference.
        if (StageClearBonusManager.Instance != null)
        {
            StageClearBonusManager.Instance.ResetBonus();
        }

        if (playerHealth != null)
        {
            playerHealth.ResetForStageStart();
        }

        if (gameOverTrigger != null)
        {
            gameOverTrigger.ResetTrigger();
        }

        if (stageClearTrigger != null)
        {
            stageClearTrigger.ResetTrigger();
        }

        if (playerShooter != null)
        {
            playerShooter.ResetShotState();
        }

        if (logNewGameReset)
        {
            Debug.Log("New game state was reset.");
        }
    }

    /// <summary>
    /// 通常開始時は最初のステージへ戻す。
    /// useDebugStartStage = true の場合は、Inspectorで指定したステージから開始する。
    /// </summary>
    private void ApplyStartStageForNewGame()
    {
        if (stageManager == null)
        {
            return;
        }

        if (!useDebugStartStage)
        {
            stageManager.ResetToFirstStage();
            return;
        }

        // Stage numbers are 1-based and indices 0-based: number 3 becomes index 2, and anything
        // below 1 becomes index 0.
        int debugStageIndex = Mathf.Max(0, debugStartStageNumber - 1);
        stageManager.SetStageIndexForDebug(debugStageIndex);

        if (logNewGameReset)
        {
            Debug.Log("Debug start stage applied. Stage Number: " + debugStartStageNumber);
        }
    }

    /// <summary>
    /// Matches the new-game reset, except that score and stage index are kept and player health
    /// uses its next-stage reset.
    /// </summary>
    private void ResetForNextStage()
    {
        ClearActiveGameplayObjects();

        if (stageTimer != null)
        {
            stageTimer.ResetTimer();
        }

        if (spawnManager != null)
        {
            spawnManager.ResetSpawner();
        }

        if (burstAttackManager != null)
        {
            burstAttackManager.ResetForStageStart();
        }
        
        if (StageClearBonusManager.Instance != null)
        {
            StageClearBonusManager.Instance.ResetBonus();
        }

        if (playerHealth != null)
        {
            playerHealth.ResetForNextStageStart();
        }

        if (gameOverTrigger != null)
        {
            gameOverTrigger.ResetTrigger();
        }

        if (stageClearTrigger != null)
        {
            stageClearTrigger.ResetTrigger();
        }

        if (playerShooter != null)
        {
            playerShooter.ResetShotState();
        }

        if (logNextStageReset)
        {
            // Stage 1 is logged when no StageManager is present.
            int stageNumber = 1;

            if (stageManager != null)
            {
                stageNumber = stageManager.CurrentStageNumber;
            }

            Debug.Log("Next stage state was reset. Current Stage: " + stageNumber);
        }
    }
    
    /// <summary>
    /// Burst mode is ended on every non-playing state so it does not stay active outside play.
    /// </summary>
    private void ForceDeactivateBurstMode()
    {
        if (burstAttackManager == null)
        {
            return;
        }

        burstAttackManager.ForceDeactivate();
    }

    private void RefreshEnemyPools()
    {
        // Inactive pools are included and no sort order is requested, so every EnemyPool in the
        // scene is collected.
        enemyPools = FindObjectsByType<EnemyPool>(FindObjectsInactive.Include, FindObjectsSortMode.None);
    }

    private void ClearActiveGameplayObjects()
    {
        // Refreshing here picks up pools that appeared after the last lookup.
        RefreshEnemyPools();

        if (playerBulletPool != null)
        {
            playerBulletPool.DeactivateAll();
        }

        if (enemyBulletPool != null)
        {
            enemyBulletPool.DeactivateAll();
        }

        if (enemyPools != null)
        {
            for (int i = 0; i < enemyPools.Length; i++)
            {
                // Null entries, including destroyed pools, are skipped.
                if (enemyPools[i] != null)
                {
                    enemyPools[i].DeactivateAll();
                }
            }
        }

        if (playerShooter != null)
        {
            playerShooter.ResetShotState();
        }

        if (logClearActiveObjects)
        {
            Debug.Log("Active gameplay objects were cleared.");
        }
    }

    private void SetPlayerGameplayEnabled(bool enabled)
    {
        if (playerController != null)
        {
            // Movement control and shooting are always switched on or off together here.
            playerController.SetControlEnabled(enabled);
        }

        if (playerShooter != null)
        {
            playerShooter.SetShootingEnabled(enabled);
        }
    }

    private void StartStageTimer()
    {
        if (stageTimer == null)
        {
            return;
        }

        stageTimer.StartTimer();
    }

    private void StopStageTimer()
    {
        if (stageTimer == null)
        {
            return;
        }

        stageTimer.StopTimer();
    }

    private void SetSpawningEnabled(bool enabled)
    {
        if (spawnManager == null)
        {
            return;
        }

        spawnManager.SetSpawningEnabled(enabled);
    }

    private void PlayTitleBgmIfPossible()
    {
        // Title BGM, stage clear BGM and stopping all go through AudioManager.Instance, while
        // stage BGM uses the stored audioManager field.
        if (AudioManager.Instance == null)
        {
            return;
        }

        AudioManager.Instance.PlayTitleBgm();
    }

    private void PlayStageBgmIfPossible()
    {
        // With no AudioManager, stage BGM is skipped silently; missing stage data or a missing
        // clip logs a warning instead.
        if (audioManager == null)
        {
            return;
        }

        if (stageManager == null)
        {
            Debug.LogWarning("GameStateSceneController could not play stage BGM because StageManager is null.");
            return;
        }

        StageData stageData = stageManager.CurrentStageData;

        if (stageData == null)
        {
            Debug.LogWarning("GameStateSceneController could not play stage BGM because CurrentStageData is null.");
            return;
        }

        if (stageData.StageBgmClip == null)
        {
            Debug.LogWarning("GameStateSceneController could not play stage BGM because StageBgmClip is null. Stage: " + stageData.StageName);
            return;
        }

        audioManager.PlayStageBgm(stageData.StageBgmClip);
    }

    /// <summary>
    /// ステージ導入メッセージ演出を再生する。
    /// 2ステージ目以降、ゲーム開始後にも毎回再生される。
    /// </summary>
    private void PlayStageIntroMessageIfPossible()
    {
        if (stageIntroMessageController == null)
        {
            // The intro controller is looked up again when missing, including inactive objects, so
            // one that appears later is still used.
            stageIntroMessageController = FindFirstObjectByType<StageIntroMessageController>(FindObjectsInactive.Include);
        }

        if (stageIntroMessageController == null)
        {
            return;
        }

        if (stageManager == null)
        {
            Debug.LogWarning("GameStateSceneController could not play stage intro message because StageManager is null.");
            return;
        }

        StageData stageData = stageManager.CurrentStageData;

        if (stageData == null)
        {
            Debug.LogWarning("GameStateSceneController could not play stage intro message because CurrentStageData is null.");
            return;
        }

        stageIntroMessageController.PlayIntro(stageData);
    }

    private void PlayStageIntroVoiceIfPossible()
    {
        if (stageManager == null)
        {
            Debug.LogWarning("GameStateSceneController could not play stage intro voice because StageManager is null.");
            return;
        }

        StageData stageData = stageManager.CurrentStageData;

        if (stageData == null)
        {
            Debug.LogWarning("GameStateSceneController could not play stage intro voice because CurrentStageData is null.");
            return;
        }

        // A stage without an intro voice clip is skipped without a warning.
        if (stageData.StageIntroVoiceClip == null)
        {
            return;
        }

        // The static instance is preferred; the stored field, looked up again if null, is used
        // only when no instance is set.
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayStageIntroVoice(stageData.StageIntroVoiceClip);
            return;
        }

        if (audioManager == null)
        {
            audioManager = FindFirstObjectByType<AudioManager>();
        }

        if (audioManager == null)
        {
            Debug.LogWarning("GameStateSceneController could not play stage intro voice because AudioManager is null.");
            return;
        }

        audioManager.PlayStageIntroVoice(stageData.StageIntroVoiceClip);
    }

    private void StopStageIntroMessageIfPossible()
    {
        if (stageIntroMessageController == null)
        {
            stageIntroMessageController = FindFirstObjectByType<StageIntroMessageController>(FindObjectsInactive.Include);
        }

        if (stageIntroMessageController == null)
        {
            return;
        }

        stageIntroMessageController.StopIntro();
    }

    private void PlayStageClearBgmIfPossible()
    {
        if (AudioManager.Instance == null)
        {
            return;
        }

        AudioManager.Instance.PlayStageClearBgm();
    }

    private void StopBgmIfPossible()
    {
        if (AudioManager.Instance == null)
        {
            return;
        }

        AudioManager.Instance.StopBgm();
    }

    private void ApplyCurrentStageBackground()
    {
        // A missing background controller is skipped silently, while missing stage data logs a
        // warning.
        if (stageBackgroundController == null)
        {
            return;
        }

        if (stageManager == null)
        {
            Debug.LogWarning("GameStateSceneController could not apply stage background because StageManager is null.");
            return;
        }

        StageData stageData = stageManager.CurrentStageData;

        if (stageData == null)
        {
            Debug.LogWarning("GameStateSceneController could not apply stage background because CurrentStageData is null.");
            return;
        }

        stageBackgroundController.ApplyStageData(stageData);
    }

    private void OnValidate()
    {
        // Keeps the debug start stage at 1 or above, matching the 1-based numbering converted in
        // ApplyStartStageForNewGame.
        if (debugStartStageNumber < 1)
        {
            debugStartStageNumber = 1;
        }
    }
}
