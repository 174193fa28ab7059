/*
 * Counts a stage's time limit down each frame and reports it through two events: TimeChanged with
 * the remaining seconds, and TimeUp once when zero is reached. InitializeTimer takes the limit
 * from StageManager's current StageData when allowed, or else keeps the Inspector value. It then
 * refills the time and stops the timer. It runs in both Awake and Start, and the Start pass begins
 * counting when startOnPlay is set. StartTimer and StopTimer pause and resume, SetRemainingSeconds
 * jumps the time, and ResetTimer restores the full limit.
 */
using System;
using UnityEngine;

/// <summary>
/// Stage timer.
/// Counts down after Start and invokes TimeUp when time reaches zero.
/// ステージの制限時間を管理するタイマー。
/// Start 後にカウントダウンを行い、0秒到達時に TimeUp を発火する。
/// </summary>
public class StageTimer : MonoBehaviour
{
    [Header("Timer")]
    [SerializeField] private float stageTimeLimitSeconds = 180.0f;
    /// <summary>
    /// When true, every initialization replaces the Inspector limit with the current StageData's
    /// limit.
    /// </summary>
    [SerializeField] private bool useStageManagerStageData = true;
    [SerializeField] private bool startOnPlay = true;
    /// <summary>
    /// Serialized only for viewing; InitializeTimer always sets it back to false.
    /// </summary>
    [SerializeField] private bool isTimerRunning = false;

    [Header("Debug")]
    [SerializeField] private bool logTimerState = true;
    [SerializeField] private bool logRemainingTimeEachSecond = false;

    public event Action<float> TimeChanged;
    public event Action TimeUp;

    public float StageTimeLimitSeconds => stageTimeLimitSeconds;
    public float RemainingSeconds => remainingSeconds;
    public bool IsTimerRunning => isTimerRunning;
    public bool IsTimeUp => isTimeUp;

    private float remainingSeconds;
    private bool isTimeUp;
    /// <summary>
    /// Whole second last written to the log, used to log once per second rather than once per
    /// frame.
    /// </summary>
    private int lastLoggedSecond = -1;

    private void Awake()
    {
        InitializeTimer();
    }

    private void Start()
    {
        // Start runs after every Awake in the scene, so this second pass sees a
        // StageManager.Instance that may not have existed during this object's Awake.
        InitializeTimer();

        if (startOnPlay)
        {
            StartTimer();
        }
    }

    private void Update()
    {
        UpdateTimer();
    }

    /// <summary>
    /// Initializes the timer.
    /// タイマーを初期化する。
    /// </summary>
    private void InitializeTimer()
    {
        ApplyCurrentStageDataTimeLimit();

        remainingSeconds = stageTimeLimitSeconds;
        isTimeUp = false;
        isTimerRunning = false;
        // Starting from the ceiling means no log at 180 or 179.98; the first log appears at 179
        // once the time drops below 179.0.
        lastLoggedSecond = Mathf.CeilToInt(remainingSeconds);

        NotifyTimeChanged();

        if (logTimerState)
        {
            Debug.Log("StageTimer initialized. Time Limit: " + stageTimeLimitSeconds);
        }
    }

    private void ApplyCurrentStageDataTimeLimit()
    {
        if (!useStageManagerStageData)
        {
            return;
        }

        // Both fallbacks keep the current stageTimeLimitSeconds, which is the Inspector value or a
        // limit applied earlier.
        if (StageManager.Instance == null)
        {
            if (logTimerState)
            {
                Debug.LogWarning("StageTimer: StageManager.Instance was not found. Inspector time limit will be used.");
            }

            return;
        }

        StageData currentStageData = StageManager.Instance.CurrentStageData;

        if (currentStageData == null)
        {
            if (logTimerState)
            {
                Debug.LogWarning("StageTimer: CurrentStageData was null. Inspector time limit will be used.");
            }

            return;
        }

        // No clamp is applied here; the value relies on StageData's own validation, which keeps it
        // at 1 or more.
        stageTimeLimitSeconds = currentStageData.TimeLimitSeconds;
    }

    /// <summary>
    /// Resets the timer to the initial state.
    /// タイマーを初期状態に戻す。
    /// </summary>
    public void ResetTimer()
    {
        InitializeTimer();
    }

    /// <summary>
    /// Starts the timer.
    /// タイマーを開始する。
    /// </summary>
    public void StartTimer()
    {
        // After time up the timer cannot restart until ResetTimer refills it.
        if (isTimeUp)
        {
            return;
        }

        isTimerRunning = true;

        if (logTimerState)
        {
            Debug.Log("StageTimer started.");
        }
    }

    /// <summary>
    /// Stops the timer.
    /// タイマーを停止する。
    /// </summary>
    public void StopTimer()
    {
        // Remaining time is kept, so StartTimer resumes from the same point.
        isTimerRunning = false;

        if (logTimerState)
        {
            Debug.Log("StageTimer stopped.");
        }
    }

    /// <summary>
    /// Changes the remaining seconds for testing purposes.
    /// テスト用に残り秒数を変更する。
    /// </summary>
    public void SetRemainingSeconds(float seconds)
    {
        // Clamped to [0, limit]; with a 180 second limit, 200 becomes 180, and 0 or less fires
        // TimeUp even while the timer is stopped.
        remainingSeconds = Mathf.Clamp(seconds, 0.0f, stageTimeLimitSeconds);
        NotifyTimeChanged();

        if (remainingSeconds <= 0.0f)
        {
            SetTimeUp();
        }
    }

    /// <summary>
    /// Updates the timer.
    /// タイマーを更新する。
    /// </summary>
    private void UpdateTimer()
    {
        if (!isTimerRunning)
        {
            return;
        }

        if (isTimeUp)
        {
            return;
        }

        // Time.deltaTime is scaled time, so a time scale of 0 halts the countdown.
        remainingSeconds -= Time.deltaTime;

        // On the frame that crosses zero, SetTimeUp reports 0 instead of a negative value, and the
        // return skips a second notification.
        if (remainingSeconds <= 0.0f)
        {
            SetTimeUp();
            return;
        }

        NotifyTimeChanged();
        LogRemainingTimeIfNeeded();
    }

    /// <summary>
    /// Processes the timer reaching zero.
    /// タイマーが0秒に到達した時の処理。
    /// </summary>
    private void SetTimeUp()
    {
        // Guards against TimeUp firing twice, e.g. from Update and SetRemainingSeconds.
        if (isTimeUp)
        {
            return;
        }

        isTimeUp = true;
        isTimerRunning = false;
        remainingSeconds = 0.0f;

        // Listeners see the display value reach 0 before TimeUp fires.
        NotifyTimeChanged();
        TimeUp?.Invoke();

        if (logTimerState)
        {
            Debug.Log("StageTimer time up.");
        }
    }

    private void LogRemainingTimeIfNeeded()
    {
        if (!logRemainingTimeEachSecond)
        {
            return;
        }

        int currentSecond = Mathf.CeilToInt(remainingSeconds);

        if (currentSecond == lastLoggedSecond)
        {
            return;
        }

        lastLoggedSecond = currentSecond;
        Debug.Log("StageTimer remaining: " + currentSecond);
    }

    private void NotifyTimeChanged()
    {
        TimeChanged?.Invoke(remainingSeconds);
    }

    private void OnValidate()
    {
        if (stageTimeLimitSeconds < 1.0f)
        {
            stageTimeLimitSeconds = 1.0f;
        }
    }
}
