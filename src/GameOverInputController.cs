/*
 * During the GameOver state this polls each frame for a confirm press and asks GameStateManager to
 * switch to the title. The confirm keys are Return, Space or Z, read through the legacy Input
 * class, or the gamepad south button, read through the Input System package. Both input APIs must
 * be usable in the project for this to run.
 */
using UnityEngine;

public class GameOverInputController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameStateManager gameStateManager;

    [Header("Debug")]
    [SerializeField] private bool logInput = true;

    private void Awake()
    {
        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }
    }

    private void Update()
    {
        if (gameStateManager == null)
        {
            return;
        }

        // Input is ignored in every state other than GameOver, so the same keys can be used by
        // other screens.
        if (gameStateManager.CurrentState != GameState.GameOver)
        {
            return;
        }

        if (IsReturnToTitlePressed())
        {
            if (logInput)
            {
                Debug.Log("GameOver return-to-title input detected.");
            }

            gameStateManager.ChangeToTitle();
        }
    }

    private bool IsReturnToTitlePressed()
    {
        if (Input.GetKeyDown(KeyCode.Return) ||
            Input.GetKeyDown(KeyCode.Space) ||
            Input.GetKeyDown(KeyCode.Z))
        {
            return true;
        }
        // Gamepad.current is null when no gamepad is present. wasPressedThisFrame is true only on
        // the frame the button goes down, so holding it fires once.
        if (UnityEngine.InputSystem.Gamepad.current != null && UnityEngine.InputSystem.Gamepad.current.buttonSouth.wasPressedThisFrame)
        {
            return true;
        }
        return false;
    }
}
