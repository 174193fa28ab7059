/*
 * In the Title state, a confirm press (Z, Space, Return or the gamepad south button) plays the
 * game-start sound, waits startDelaySeconds and switches to Playing. Input is ignored while
 * DisplayModeSelectController reports that a display mode is being selected. isStarting stops
 * repeated presses during the delay from starting a second coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

//Title中のZ/Space/Return/ゲームパッド決定ボタンで開始。
public class TitleInputController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameStateManager gameStateManager;

    [SerializeField] private float startDelaySeconds = 0.5f;
    /// <summary>
    /// True from the press until ChangeToPlaying has been called.
    /// </summary>
    private bool isStarting;


    private void Awake()
    {
        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }
    }

    private void Update()
    {
        // The display mode selection takes confirm presses first, so starting here would react to
        // the same key.
        if (DisplayModeSelectController.IsSelectingDisplayMode)
        {
            return;
        }
        
        if (gameStateManager == null)
        {
            return;
        }

        if (!gameStateManager.IsTitle)
        {
            return;
        }

        if (IsStartPressed() && !isStarting)
        {
            StartCoroutine(StartGameAfterDelay());
        }
    }

    private bool IsStartPressed()
    {
        bool pressedZ = Input.GetKeyDown(KeyCode.Z);
        bool pressedSpace = Input.GetKeyDown(KeyCode.Space);
        bool pressedReturn = Input.GetKeyDown(KeyCode.Return);

        bool pressedGamepadSouth = Gamepad.current != null
                                   && Gamepad.current.buttonSouth.wasPressedThisFrame;

        return pressedZ || pressedSpace || pressedReturn || pressedGamepadSouth;
    }
    
    private void PlayGameStartSeIfPossible()
    {
        if (AudioManager.Instance == null)
        {
            return;
        }

        AudioManager.Instance.PlayGameStartSe();
    }

    private IEnumerator StartGameAfterDelay()
    {
        isStarting = true;

        PlayGameStartSeIfPossible();

        // WaitForSeconds uses scaled time, so with the default 0.5 the switch comes half a scaled
        // second after the sound starts.
        yield return new WaitForSeconds(startDelaySeconds);

        // The manager is checked again because the wait spans frames.
        if (gameStateManager != null)
        {
            gameStateManager.ChangeToPlaying();
        }

        isStarting = false;
    }
}
