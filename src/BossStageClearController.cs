/*
 * Asks for stage clear right away when the one Enemy it watches raises its own Defeated event,
 * with no delay or effects. It subscribes while enabled and finds the GameStateManager when
 * needed. A flag reset on each enable lets only the first defeat that happens during Playing act:
 * it adds the boss time bonus and then changes the state to stage clear.
 */
using UnityEngine;

public class BossStageClearController : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private Enemy enemy;

    [SerializeField]
    private GameStateManager gameStateManager;

    [Header("Debug")]
    [SerializeField]
    private bool logBossDefeated = true;

    private bool stageClearRequested;

    private void Awake()
    {
        if (enemy == null)
        {
            enemy = GetComponent<Enemy>();
        }

        // Looked up again in OnEnable and on defeat, so a manager created after Awake is still
        // found.
        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }
    }

    private void OnEnable()
    {
        stageClearRequested = false;

        // If the enemy reference is missing at enable time, this component never hears a defeat
        // until it is enabled again.
        if (enemy != null)
        {
            enemy.Defeated += OnBossDefeated;
        }

        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }
    }

    private void OnDisable()
    {
        if (enemy != null)
        {
            enemy.Defeated -= OnBossDefeated;
        }
    }

    private void OnBossDefeated(Enemy defeatedEnemy)
    {
        if (stageClearRequested)
        {
            return;
        }

        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }

        if (gameStateManager == null)
        {
            Debug.LogWarning(
                "BossStageClearController: GameStateManager was not found.");

            return;
        }

        // The flag is set only after this check, so a defeat while not Playing leaves it clear and
        // a later defeat can still act.
        if (gameStateManager.CurrentState != GameState.Playing)
        {
            return;
        }

        stageClearRequested = true;

        if (logBossDefeated)
        {
            Debug.Log("BOSS defeated. StageClear starts now.");
        }
        
        // The bonus is added before the state changes.
        if (StageClearBonusManager.Instance != null)
        {
            StageClearBonusManager.Instance
                .CalculateAndAddTimeBonusByBossDefeat();
        }

        gameStateManager.ChangeToStageClear();
    }
}
