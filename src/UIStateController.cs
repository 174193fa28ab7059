/*
 * Maps each GameState to a screen: the title canvas is active only in Title, the stage-clear
 * screen shows in StageClear, and the game-over screen shows in GameOver. Every other screen is
 * hidden. It subscribes to StateChanged while enabled and applies the current state once in Start.
 * lastAppliedState and hasAppliedState remember the previous state so that a change from
 * StageClear to Playing fades the stage-clear screen out instead of cutting it.
 */
using UnityEngine;

//GameState変更を受けてTitle/StageClear/GameOverのUI表示を切り替える。
public class UIStateController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameStateManager gameStateManager;
    [SerializeField] private GameObject titleCanvas;
    [SerializeField] private StageClearCanvasController stageClearCanvasController;
    [SerializeField] private GameOverCanvasController gameOverCanvasController;

    [Header("Debug")]
    [SerializeField] private bool logUiState = true;

    private GameState lastAppliedState;
    /// <summary>
    /// Distinguishes "nothing applied yet" from lastAppliedState's default enum value.
    /// </summary>
    private bool hasAppliedState;

    private void Awake()
    {
        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }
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
            // Applies the state already current at startup. hasAppliedState is still false here,
            // so this first apply never fades.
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

    private void ApplyState(GameState state)
    {
        if (titleCanvas != null)
        {
            titleCanvas.SetActive(state == GameState.Title);
        }

        ApplyStageClearCanvas(state);
        ApplyGameOverCanvas(state);

        if (logUiState)
        {
            Debug.Log($"UIStateController applied state: {state}");
        }

        // Stored after the canvases are updated, so ApplyStageClearCanvas compares against the
        // previous state.
        lastAppliedState = state;
        hasAppliedState = true;
    }

    private void ApplyStageClearCanvas(GameState state)
    {
        if (stageClearCanvasController == null)
        {
            return;
        }

        if (state == GameState.StageClear)
        {
            stageClearCanvasController.Show();
            return;
        }

        // For example, StageClear to Playing fades out, while StageClear to Title or GameOver
        // hides at once.
        bool shouldFadeOut = hasAppliedState
                             && lastAppliedState == GameState.StageClear
                             && state == GameState.Playing;

        if (shouldFadeOut)
        {
            stageClearCanvasController.FadeOutThenHide();
            return;
        }

        // Called for every state other than StageClear, even when the screen is already hidden.
        stageClearCanvasController.HideImmediate();
    }

    private void ApplyGameOverCanvas(GameState state)
    {
        if (gameOverCanvasController == null)
        {
            return;
        }

        if (state == GameState.GameOver)
        {
            gameOverCanvasController.Show();
            return;
        }

        // Called for every state other than GameOver, just like the stage-clear hide.
        gameOverCanvasController.HideImmediate();
    }
}
