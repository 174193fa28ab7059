/*
 * Turns the stage timer's TimeUp event into a single stage-clear request. The StageTimer and
 * GameStateManager references are found in Awake when left empty, and the handler is attached
 * while the component is enabled. A request raises StageClearRequested, records a time-up clear
 * with zero bonus, and switches the game state. Further requests are ignored until ResetTrigger is
 * called.
 */
using System;
using UnityEngine;

/// <summary>
/// Requests StageClear when StageTimer reaches TimeUp.
/// StageTimer の TimeUp を受けて StageClear を要求するためのクラス。
/// </summary>
public class StageClearTrigger : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private StageTimer stageTimer;
    [SerializeField] private GameStateManager gameStateManager;

    [Header("Debug")]
    [SerializeField] private bool logStageClearRequest = true;

    /// <summary>
    /// Latch that makes RequestStageClear run once per stage; only ResetTrigger clears it.
    /// </summary>
    private bool isStageClearRequested;

    public event Action StageClearRequested;

    public bool IsStageClearRequested => isStageClearRequested;

    private void Awake()
    {
        if (stageTimer == null)
        {
            stageTimer = FindFirstObjectByType<StageTimer>();
        }

        if (gameStateManager == null)
        {
            gameStateManager = FindFirstObjectByType<GameStateManager>();
        }
    }

    /// <summary>
    /// Awake runs before OnEnable, so a timer found by FindFirstObjectByType is already set when
    /// the handler is attached here.
    /// </summary>
    private void OnEnable()
    {
        if (stageTimer != null)
        {
            stageTimer.TimeUp += OnTimeUp;
        }
    }

    private void OnDisable()
    {
        if (stageTimer != null)
        {
            stageTimer.TimeUp -= OnTimeUp;
        }
    }

    /// <summary>
    /// Resets StageClear request state.
    /// StageClear 要求状態を初期化する。
    /// </summary>
    public void ResetTrigger()
    {
        isStageClearRequested = false;
    }

    /// <summary>
    /// Requests StageClear by TimeUp.
    /// TimeUp による StageClear 要求を行う。
    /// </summary>
    public void RequestStageClearByTimeUp()
    {
        RequestStageClear("time up");
    }

    private void OnTimeUp()
    {
        RequestStageClearByTimeUp();
    }

    private void RequestStageClear(string reason)
    {
        // A second TimeUp or a manual request after the first is dropped silently.
        if (isStageClearRequested)
        {
            return;
        }

        isStageClearRequested = true;

        // Listeners are notified even when no GameStateManager was found.
        StageClearRequested?.Invoke();

        // The bonus is marked only when a state change will follow, and it is marked before
        // ChangeToStageClear so code reacting to the new state reads a zero bonus.
        if (gameStateManager != null)
        {
            if (StageClearBonusManager.Instance != null)
            {
                StageClearBonusManager.Instance.MarkClearByTimeUp();
            }

            gameStateManager.ChangeToStageClear();
        }

        if (logStageClearRequest)
        {
            Debug.Log("StageClear requested by " + reason + ".");
        }
    }
}
