/*
 * While the game state is StageClear, this waits for a confirm press or for the auto-proceed timer
 * to run out. It then fades out the stage-clear BGM, waits the same number of seconds, and moves
 * on: to the next stage when StageManager has one, to GameOver when StageManager calls for it
 * after this clear, and otherwise back to Title with the stage reset to the first. Update detects
 * entry into StageClear through wasStageClear in order to reset the timer. isProceeding blocks
 * further input and a second proceed until the state is entered again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem; //new Input System 用。

//StageClear 中の決定入力または一定時間経過で Title または次ステージへ進める。
public class StageClearInputController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private GameStateManager gameStateManager;
    [SerializeField] private StageManager stageManager;

    [Header("Auto Proceed")]
    [SerializeField] private bool enableAutoProceed = true;
    [SerializeField] private float autoProceedSeconds = 10.0f;

    [Header("BGM Fade")]
    [SerializeField] private float stageClearBgmFadeOutSeconds = 1.0f;

    [Header("Debug")]
    [SerializeField] private bool logInput = true;
    [SerializeField] private bool logAutoProceedTimer = false;
    [SerializeField] private bool logBgmFade = true;

    /// <summary>
    /// Holds the StageClear flag from the previous Update, used to spot the frame the state is
    /// entered.
    /// </summary>
    private bool wasStageClear;
    private float stageClearElapsedSeconds;
    /// <summary>
    /// Latches true once the timer reaches autoProceedSeconds, and stays true until the next reset.
    /// </summary>
    private bool autoProceedTimeReached;

    /// <summary>
    /// Set when a proceed starts and cleared only by ResetStageClearTimer on the next entry into
    /// StageClear.
    /// </summary>
    private bool isProceeding;

    private Coroutine proceedCoroutine;

    public bool EnableAutoProceed => enableAutoProceed;
    public float AutoProceedSeconds => autoProceedSeconds;
    public float StageClearElapsedSeconds => stageClearElapsedSeconds;
    public bool AutoProceedTimeReached => autoProceedTimeReached;

    private void Awake()
    {
        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }

        if (stageManager == null)
        {
            stageManager = FindFirstObjectByType<StageManager>();
        }
    }

    private void OnDisable()
    {
        if (proceedCoroutine != null)
        {
            StopCoroutine(proceedCoroutine);
            proceedCoroutine = null;
        }
    }

    private void Update()
    {
        if (gameStateManager == null)
        {
            return;
        }

        bool isStageClear = gameStateManager.CurrentState == GameState.StageClear;

        // For example, a change from Playing to StageClear resets the timer, while staying in
        // StageClear for later frames does not.
        if (isStageClear && !wasStageClear)
        {
            ResetStageClearTimer();
        }

        wasStageClear = isStageClear;

        if (!isStageClear)
        {
            return;
        }

        // The state is still StageClear while the proceed coroutine waits, so without this check
        // input or the timer would trigger again.
        if (isProceeding)
        {
            return;
        }

        UpdateStageClearTimer();

        // Input is checked first, so a press in the same frame the timer runs out is reported as
        // "input".
        if (IsConfirmPressed())
        {
            ProceedFromStageClear("input");
            return;
        }

        if (autoProceedTimeReached)
        {
            ProceedFromStageClear("auto");
        }
    }

    private void ResetStageClearTimer()
    {
        stageClearElapsedSeconds = 0f;
        autoProceedTimeReached = false;
        isProceeding = false;

        if (proceedCoroutine != null)
        {
            StopCoroutine(proceedCoroutine);
            proceedCoroutine = null;
        }

        if (logAutoProceedTimer)
        {
            Debug.Log($"StageClear auto proceed timer reset. Auto Proceed Seconds: {autoProceedSeconds}");
        }
    }

    private void UpdateStageClearTimer()
    {
        // With auto-proceed off, elapsed time stays 0 and only input can move on.
        if (!enableAutoProceed)
        {
            return;
        }

        if (autoProceedTimeReached)
        {
            return;
        }

        stageClearElapsedSeconds += Time.deltaTime;

        // With 10 seconds at 60 fps this passes at about the 600th frame. A setting of 0 is
        // reached on the first counted frame.
        if (stageClearElapsedSeconds < autoProceedSeconds)
        {
            return;
        }

        autoProceedTimeReached = true;

        if (logAutoProceedTimer)
        {
            Debug.Log($"StageClear auto proceed time reached. Elapsed: {stageClearElapsedSeconds:F2} / Setting: {autoProceedSeconds:F2}");
        }
    }

    private void ProceedFromStageClear(string proceedReason)
    {
        if (isProceeding)
        {
            return;
        }

        isProceeding = true;

        if (proceedCoroutine != null)
        {
            // The coroutine is stopped before the field is overwritten, so two proceed routines
            // never run at once.
            StopCoroutine(proceedCoroutine);
        }

        proceedCoroutine = StartCoroutine(ProceedFromStageClearRoutine(proceedReason));
    }

    private IEnumerator ProceedFromStageClearRoutine(string proceedReason)
    {
        if (logInput)
        {
            Debug.Log($"StageClear proceed detected. Reason: {proceedReason}.");
        }

        FadeOutStageClearBgmIfPossible();

        // The wait equals the fade length passed to AudioManager, so the state changes after that
        // duration. At 0 it proceeds in the same frame.
        if (stageClearBgmFadeOutSeconds > 0f)
        {
            yield return new WaitForSeconds(stageClearBgmFadeOutSeconds);
        }

        // The field is cleared before the state change below, so later resets or OnDisable find no
        // routine to stop.
        proceedCoroutine = null;

        // Without a StageManager, both checks are skipped and the flow falls through to Title.
        if (stageManager != null)
        {
            if (stageManager.HasNextStage)
            {
                GoToNextStage(proceedReason);
                yield break;
            }

            if (stageManager.ShouldGameOverAfterCurrentStageClear)
            {
                GoToGameOverAfterFinalStageClear(proceedReason);
                yield break;
            }
        }

        ReturnToTitle(proceedReason);
    }

    private void GoToGameOverAfterFinalStageClear(string proceedReason)
    {
        if (logInput)
        {
            Debug.Log($"Demo mode final stage clear detected. Proceed to GameOver. Reason: {proceedReason}.");
        }

        if (gameStateManager == null)
        {
            return;
        }

        gameStateManager.ChangeState(GameState.GameOver);
    }

    private void FadeOutStageClearBgmIfPossible()
    {
        if (AudioManager.Instance == null)
        {
            return;
        }

        AudioManager.Instance.FadeOutStageClearBgm(stageClearBgmFadeOutSeconds);

        if (logBgmFade)
        {
            Debug.Log($"StageClear BGM fade out started. Seconds: {stageClearBgmFadeOutSeconds}");
        }
    }

    private void GoToNextStage(string proceedReason)
    {
        bool didGoToNextStage = false;

        if (stageManager != null)
        {
            didGoToNextStage = stageManager.GoToNextStage();
        }

        // If StageManager refuses to advance, the flow falls back to Title.
        if (!didGoToNextStage)
        {
            ReturnToTitle(proceedReason);
            return;
        }

        if (logInput)
        {
            Debug.Log($"StageClear proceed completed. Reason: {proceedReason}. Moving to next stage.");
        }

        // This is reached only from a proceed started in Update, which returns early when
        // gameStateManager is null.
        gameStateManager.ChangeToPlaying();
    }

    private void ReturnToTitle(string proceedReason)
    {
        if (logInput)
        {
            Debug.Log($"StageClear proceed completed. Reason: {proceedReason}. Returning to Title.");
        }

        if (stageManager != null)
        {
            // The stage is reset to the first before Title, so a new game starts from stage 1.
            stageManager.ResetToFirstStage();
        }

        gameStateManager.ChangeToTitle();
    }

    private bool IsConfirmPressed()
    {
        bool pressedZ = Input.GetKeyDown(KeyCode.Z);
        bool pressedSpace = Input.GetKeyDown(KeyCode.Space);
        bool pressedReturn = Input.GetKeyDown(KeyCode.Return);

        // The keyboard uses the legacy Input API, while the gamepad south button is read through
        // the Input System. Any one of these counts as confirm.
        bool pressedGamepadSouth = Gamepad.current != null
                                && Gamepad.current.buttonSouth.wasPressedThisFrame;

        return pressedZ || pressedSpace || pressedReturn || pressedGamepadSouth;
    }

    private void OnValidate()
    {
        // Clamps the Inspector values so the auto-proceed and fade times are never negative.
        if (autoProceedSeconds < 0f)
        {
            autoProceedSeconds = 0f;
        }

        if (stageClearBgmFadeOutSeconds < 0f)
        {
            stageClearBgmFadeOutSeconds = 0f;
        }
    }
}
