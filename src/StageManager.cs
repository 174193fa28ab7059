/*
 * Keeps an ordered array of StageData assets and an index to the current one, shared through a
 * static Instance. A second instance destroys its own GameObject in Awake. The index is moved by
 * ResetToFirstStage, GoToNextStage and SetStageIndexForDebug, and it is clamped to the array after
 * each change except the reset to zero. Other components read CurrentStageData. When demo mode is
 * on, ShouldGameOverAfterCurrentStageClear becomes true on the last stage.
 */
using UnityEngine;

/// <summary>
/// Manages the current stage data.
/// Responsible for holding stages, resetting to stage one, and switching to the next stage.
/// 現在のステージデータを管理するクラス。
/// ステージの保持、1面へのリセット、次面への切り替えを担当する。
/// </summary>
public class StageManager : MonoBehaviour
{
    public static StageManager Instance { get; private set; }

    /// <summary>
    /// The index is clamped again on read, so a stale value such as 5 with three stages returns
    /// stages[2] instead of throwing.
    /// </summary>
    public StageData CurrentStageData
    {
        get
        {
            if (stages == null || stages.Length == 0)
            {
                return null;
            }

            int safeIndex = Mathf.Clamp(currentStageIndex, 0, stages.Length - 1);
            return stages[safeIndex];
        }
    }

    public int CurrentStageIndex => currentStageIndex;

    public int CurrentStageNumber
    {
        get
        {
            StageData currentStageData = CurrentStageData;

            if (currentStageData == null)
            {
                // Falls back to 1 when no stage data exists.
                return 1;
            }

            return currentStageData.StageNumber;
        }
    }

    public bool HasNextStage
    {
        get
        {
            if (stages == null)
            {
                return false;
            }

            // With three stages, index 1 gives 2 < 3 (true) and index 2 gives 3 < 3 (false); a
            // null array has no next stage.
            return currentStageIndex + 1 < stages.Length;
        }
    }

    public bool DemoModeGameOverAfterFinalStageClear => demoModeGameOverAfterFinalStageClear;

    public bool ShouldGameOverAfterCurrentStageClear
    {
        get
        {
            // True only on the final stage with demo mode on.
            return demoModeGameOverAfterFinalStageClear && !HasNextStage;
        }
    }

    [Header("Stages")]
    [SerializeField] private StageData[] stages;

    [Header("Demo Mode")]
    [SerializeField] private bool demoModeGameOverAfterFinalStageClear = false;

    [Header("Debug")]
    [SerializeField] private int currentStageIndex = 0;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Debug.LogWarning("[StageManager] Duplicate StageManager found. Destroying this object.");
            Destroy(gameObject);
            return;
        }

        // The index is clamped after Instance is set, so an out-of-range Inspector value is fixed
        // before other components read it.
        Instance = this;

        ClampCurrentStageIndex();
    }

    /// <summary>
    /// Resets to stage one.
    /// 1面へリセットする。
    /// </summary>
    public void ResetToFirstStage()
    {
        currentStageIndex = 0;
        LogCurrentStage();
    }

    /// <summary>
    /// Moves to the next stage.
    /// 次の面へ進む。
    ///
    /// Returns false when there is no next stage.
    /// 次の面が存在しない場合は false を返す。
    /// </summary>
    public bool GoToNextStage()
    {
        if (!HasNextStage)
        {
            return false;
        }

        // HasNextStage already guarantees the new index is in range; the clamp only matters if the
        // array was changed at runtime.
        currentStageIndex++;
        ClampCurrentStageIndex();
        LogCurrentStage();

        return true;
    }

    /// <summary>
    /// Changes the current stage for testing purposes.
    /// テスト用に現在の面を切り替える。
    /// </summary>
    public void SetStageIndexForDebug(int stageIndex)
    {
        // Any value is accepted and clamped, e.g. -1 becomes 0 and 10 with three stages becomes 2.
        currentStageIndex = stageIndex;
        ClampCurrentStageIndex();
        LogCurrentStage();
    }

    private void ClampCurrentStageIndex()
    {
        // An empty or missing array pins the index to 0, and CurrentStageData then returns null.
        if (stages == null || stages.Length == 0)
        {
            currentStageIndex = 0;
            return;
        }

        currentStageIndex = Mathf.Clamp(currentStageIndex, 0, stages.Length - 1);
    }

    private void LogCurrentStage()
    {
        StageData currentStageData = CurrentStageData;

        if (currentStageData == null)
        {
            Debug.LogWarning("[StageManager] Current StageData is null.");
            return;
        }

        Debug.Log("[StageManager] Current Stage: " + currentStageData.StageName + " / Stage Number: " + currentStageData.StageNumber);
    }

    private void OnValidate()
    {
        ClampCurrentStageIndex();
    }
}
