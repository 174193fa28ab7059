/*
 * Polls each frame for a burst press and passes it to BurstAttackManager, which chooses between
 * burst and super burst. A press is either the configured keyboard key, read through the legacy
 * Input class, or the gamepad north button, read through the Input System. Empty references are
 * filled from the scene in Awake. Input is read only while the game state is Playing.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Wボタンでバーストアタックを使用する。
/// </summary>
public class BurstAttackInputController : MonoBehaviour
{
    [Header("Input")]
    [SerializeField] private KeyCode keyboardBurstKey = KeyCode.C;

    [Header("References")]
    [SerializeField] private BurstAttackManager burstAttackManager;
    [SerializeField] private GameStateManager gameStateManager;

    [Header("Debug")]
    [SerializeField] private bool logInput = true;

    private void Awake()
    {
        AutoFindReferences();
    }

    private void Update()
    {
        // Nothing is read unless both managers exist and the state is Playing, so presses in any
        // other state are dropped, not queued.
        if (CanReadBurstInput() == false)
        {
            return;
        }

        if (WasBurstButtonPressedThisFrame() == true)
        {
            TryActivateBurstAttack();
        }
    }

    private void AutoFindReferences()
    {
        if (burstAttackManager == null)
        {
            burstAttackManager = FindFirstObjectByType<BurstAttackManager>();
        }

        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }
    }

    private bool CanReadBurstInput()
    {
        if (burstAttackManager == null)
        {
            return false;
        }

        if (gameStateManager == null)
        {
            return false;
        }

        return gameStateManager.CurrentState == GameState.Playing;
    }

    private bool WasBurstButtonPressedThisFrame()
    {
        // Wボタンは、ゲームパッドではNorthボタン、キーボードではCキーとして扱う。
        bool keyboardPressed = Input.GetKeyDown(keyboardBurstKey);

        // Gamepad.current is null when no pad is connected, and the keyboard key then works on its
        // own.
        bool gamepadPressed = Gamepad.current != null
                              && Gamepad.current.buttonNorth.wasPressedThisFrame == true;

        return keyboardPressed || gamepadPressed;
    }

    private void TryActivateBurstAttack()
    {
        // The result is only logged. A refused attempt, with no stock left or super burst already
        // running, has no other effect here.
        bool activated = burstAttackManager.TryActivateBurstOrSuperBurst();

        if (logInput == true)
        {
            Debug.Log("BurstAttack input pressed. Activated: " + activated);
        }
    }
}
