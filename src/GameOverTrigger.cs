/*
 * Listens for the player health GameOverRequested event and switches the game state manager to
 * GameOver the first time it fires. Missing references are looked up in the scene during Awake,
 * which runs before OnEnable subscribes. A latch ignores repeat requests until ResetTrigger is
 * called.
 */
using UnityEngine;

public class GameOverTrigger : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private PlayerHealth playerHealth;

    [SerializeField]
    private GameStateManager gameStateManager;

    [Header("Debug")]
    [SerializeField]
    private bool logGameOverRequest = true;

    /// <summary>
    /// Set on the first request. Later requests are dropped until ResetTrigger clears it.
    /// </summary>
    private bool isGameOverRequested;

    private void Awake()
    {
        if (playerHealth == null)
        {
            playerHealth = FindFirstObjectByType<PlayerHealth>();
        }

        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }
    }

    private void OnEnable()
    {
        // If no PlayerHealth was found, no subscription is made and the trigger never fires.
        if (playerHealth != null)
        {
            playerHealth.GameOverRequested += OnGameOverRequested;
        }
    }

    private void OnDisable()
    {
        if (playerHealth != null)
        {
            playerHealth.GameOverRequested -= OnGameOverRequested;
        }
    }

    private void OnGameOverRequested()
    {
        if (isGameOverRequested)
        {
            return;
        }

        // The latch is set even when no GameStateManager exists, so a later-found manager would
        // not receive this request.
        isGameOverRequested = true;

        if (gameStateManager != null)
        {
            gameStateManager.ChangeToGameOver();
        }

        if (logGameOverRequest)
        {
            Debug.Log("GameOver requested. GameState changed to GameOver.");
        }
    }

    public void ResetTrigger()
    {
        isGameOverRequested = false;
    }
}
