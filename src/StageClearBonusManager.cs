using UnityEngine;

/// <summary>
/// Manages stage clear time bonus calculation and stores the result.
/// StageClear 時の Time Bonus 計算と結果保持を管理する。
/// </summary>
public class StageClearBonusManager : MonoBehaviour
{
    /// <summary>
    /// First instance wins; later duplicates destroy their whole GameObject in Awake.
    /// </summary>
    public static StageClearBonusManager Instance { get; private set; }

    [Header("References")]
    [SerializeField] private StageTimer stageTimer;

    [Header("Time Bonus")]
    [SerializeField] private int bonusPerSecond = 1000;

    [Header("Debug")]
    [SerializeField] private bool logCalculation = true;

    /// <summary>
    /// Holds the result of the most recent clear until ResetBonus or the next calculation
    /// overwrites it.
    /// </summary>
    private int lastTimeBonus;
    private bool lastClearWasBossDefeat;

    public int LastTimeBonus => lastTimeBonus;
    public bool LastClearWasBossDefeat => lastClearWasBossDefeat;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        if (stageTimer == null)
        {
            // Falls back to the first StageTimer in the scene; with none, the bonus is always 0.
            stageTimer = FindFirstObjectByType<StageTimer>();
        }
    }

    /// <summary>
    /// Resets time bonus results.
    /// Bonus 結果をリセットする。
    /// </summary>
    public void ResetBonus()
    {
        lastTimeBonus = 0;
        lastClearWasBossDefeat = false;
    }

    /// <summary>
    /// Calculates Time Bonus from the remaining time when the boss is defeated.
    /// ボス撃破時の残り時間から Time Bonus を計算する。
    /// </summary>
    public int CalculateTimeBonusByBossDefeat()
    {
        // Set before the timer check, so a boss clear is recorded even when no timer exists and
        // the bonus is 0.
        lastClearWasBossDefeat = true;

        int remainingSeconds = 0;

        if (stageTimer != null)
        {
            // Floor drops the fraction, and Max guards against a negative timer value.
            remainingSeconds = Mathf.Max(
                0,
                Mathf.FloorToInt(stageTimer.RemainingSeconds));
        }

        // Large remaining times times a large per-second value can overflow int.
        lastTimeBonus = remainingSeconds * bonusPerSecond;

        if (logCalculation)
        {
            Debug.Log(
                "Time Bonus Calculated: RemainingSeconds=" + remainingSeconds +
                ", Bonus=" + lastTimeBonus);
        }

        return lastTimeBonus;
    }

    /// <summary>
    /// Calculates Time Bonus by boss defeat and adds it to Score.
    /// Time Bonus 計算に加えて ScoreManager へスコア加算まで行う。
    /// </summary>
    public int CalculateAndAddTimeBonusByBossDefeat()
    {
        int bonus = CalculateTimeBonusByBossDefeat();

        // A zero bonus skips the score call, so no warning is logged when ScoreManager is absent.
        if (bonus > 0)
        {
            if (ScoreManager.Instance != null)
            {
                ScoreManager.Instance.AddScore(bonus);
            }
            else
            {
                Debug.LogWarning("StageClearBonusManager: ScoreManager.Instance was not found. Time bonus was not added.");
            }
        }

        return bonus;
    }

    /// <summary>
    /// Stores a non-boss-defeat clear such as TimeUp with no Time Bonus.
    /// TimeUp など、ボス撃破以外のクリアでは Bonus を 0 にする。
    /// </summary>
    public void MarkClearByTimeUp()
    {
        lastClearWasBossDefeat = false;
        lastTimeBonus = 0;

        if (logCalculation)
        {
            Debug.Log("Time Bonus Calculated: TimeUp clear. Bonus=0");
        }
    }

    /// <summary>
    /// Keeps the per-second value from going negative, which would subtract score.
    /// </summary>
    private void OnValidate()
    {
        if (bonusPerSecond < 0)
        {
            bonusPerSecond = 0;
        }
    }
}
