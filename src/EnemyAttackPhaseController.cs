/*
 * Switches which EnemyShooter components on this object are active as time passes since
 * activation. Each EnemyAttackPhase holds a start time and a contiguous run of shooter indices.
 * Every frame the controller adds the frame time and finds the phase in effect. Only when that
 * phase changes does it disable all shooters and enable the phase's run with fresh fire timers.
 * Activating the object restarts the clock and reapplies the phase that matches time zero.
 */
using System;
using UnityEngine;

/// <summary>
/// One entry in the schedule; Validate keeps its start time, first index and count non-negative.
/// </summary>
[Serializable]
public class EnemyAttackPhase
{
    [SerializeField] private string phaseName = "Phase";

    [SerializeField] private float startTimeSeconds = 0f;

    [SerializeField] private int startShooterIndex = 0;

    [SerializeField] private int shooterCount = 1;

    public string PhaseName => phaseName;
    public float StartTimeSeconds => startTimeSeconds;
    public int StartShooterIndex => startShooterIndex;
    public int ShooterCount => shooterCount;

    public void Validate()
    {
        if (startTimeSeconds < 0f)
        {
            startTimeSeconds = 0f;
        }

        if (startShooterIndex < 0)
        {
            startShooterIndex = 0;
        }

        if (shooterCount < 0)
        {
            shooterCount = 0;
        }
    }
}

public class EnemyAttackPhaseController : MonoBehaviour
{
    [Header("Attack Phases")]
    [SerializeField] private EnemyAttackPhase[] attackPhases;

    [Header("Debug")]
    [SerializeField] private bool logPhaseChange = true;
    [SerializeField] private bool logAutoSetup = false;

    private EnemyShooter[] allShooters;
    private float elapsedSeconds = 0f;
    /// <summary>
    /// A value of -1 means no phase has been applied yet, so the first ApplyCurrentPhase after a
    /// reset always applies one.
    /// </summary>
    private int currentPhaseIndex = -1;

    private void Awake()
    {
        CacheShooters();
    }

    private void OnEnable()
    {
        CacheShooters();
        ResetPhaseState();
        ApplyCurrentPhase();
    }

    private void Update()
    {
        elapsedSeconds += Time.deltaTime;
        ApplyCurrentPhase();
    }

    private void CacheShooters()
    {
        // Shooter indices in the phases refer to the order in which GetComponents returns this
        // object's shooters.
        allShooters = GetComponents<EnemyShooter>();

        if (logAutoSetup)
        {
            int shooterCount = allShooters == null ? 0 : allShooters.Length;

            Debug.Log(
                $"{name}: EnemyAttackPhaseController found {shooterCount} EnemyShooter components."
            );
        }
    }

    private void ResetPhaseState()
    {
        elapsedSeconds = 0f;
        currentPhaseIndex = -1;
    }

    private void ApplyCurrentPhase()
    {
        if (attackPhases == null || attackPhases.Length == 0)
        {
            return;
        }

        if (allShooters == null || allShooters.Length == 0)
        {
            return;
        }

        int nextPhaseIndex = GetPhaseIndexByElapsedTime();

        if (nextPhaseIndex == currentPhaseIndex)
        {
            return;
        }

        currentPhaseIndex = nextPhaseIndex;
        ApplyPhase(currentPhaseIndex);
    }

    /// <summary>
    /// Returns the last array entry whose start time has passed, so array order decides, not the
    /// largest start time. With starts 0, 5 and 3 and 6 s elapsed, it returns index 2. Null entries
    /// are skipped, and index 0 is returned when no start time has passed yet.
    /// </summary>
    private int GetPhaseIndexByElapsedTime()
    {
        int latestPhaseIndex = 0;

        for (int i = 0; i < attackPhases.Length; i++)
        {
            EnemyAttackPhase phase = attackPhases[i];

            if (phase == null)
            {
                continue;
            }

            if (elapsedSeconds >= phase.StartTimeSeconds)
            {
                latestPhaseIndex = i;
            }
        }

        return latestPhaseIndex;
    }

    /// <summary>
    /// All shooters are switched off first, so shooters outside the new phase stop firing. A null
    /// phase leaves them all off.
    /// </summary>
    private void ApplyPhase(int phaseIndex)
    {
        DisableAllShooters();

        if (phaseIndex < 0 || phaseIndex >= attackPhases.Length)
        {
            return;
        }

        EnemyAttackPhase phase = attackPhases[phaseIndex];

        if (phase == null)
        {
            return;
        }

        EnableShootersForPhase(phase);

        if (logPhaseChange)
        {
            Debug.Log(
                $"{name}: Attack phase changed to {phase.PhaseName}. " +
                $"Elapsed: {elapsedSeconds:F2}, " +
                $"Start Shooter Index: {phase.StartShooterIndex}, " +
                $"Shooter Count: {phase.ShooterCount}"
            );
        }
    }

    private void DisableAllShooters()
    {
        for (int i = 0; i < allShooters.Length; i++)
        {
            if (allShooters[i] == null)
            {
                continue;
            }

            allShooters[i].enabled = false;
        }
    }

    /// <summary>
    /// Enables indices from startIndex to startIndex + count − 1; start 1 with count 2 enables
    /// shooters 1 and 2. Indices past the array are skipped, and a count of 0 enables none.
    /// </summary>
    private void EnableShootersForPhase(EnemyAttackPhase phase)
    {
        int startIndex = phase.StartShooterIndex;
        int count = phase.ShooterCount;
        int endIndexExclusive = startIndex + count;

        for (int i = startIndex; i < endIndexExclusive; i++)
        {
            if (i < 0 || i >= allShooters.Length)
            {
                continue;
            }

            EnemyShooter shooter = allShooters[i];

            if (shooter == null)
            {
                continue;
            }

            shooter.enabled = true;
            shooter.ResetFireTimer();
        }
    }

    /// <summary>
    /// Runs each phase's Validate on Inspector edits; null entries are left untouched.
    /// </summary>
    private void OnValidate()
    {
        if (attackPhases == null)
        {
            return;
        }

        for (int i = 0; i < attackPhases.Length; i++)
        {
            EnemyAttackPhase phase = attackPhases[i];

            if (phase == null)
            {
                continue;
            }

            phase.Validate();
        }
    }
}
