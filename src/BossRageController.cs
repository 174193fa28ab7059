/*
 * Switches a boss between two sets of EnemyShooter components once its hit points fall to a
 * threshold. The shooters on the same GameObject are fetched in component order: the first
 * normalShooterCount count as normal attacks and the rest as rage attacks. On enable the rage flag
 * is cleared and only the normal set is turned on. Update checks the enemy's hit points every
 * frame, and the first time they reach the threshold it sets the flag and turns on only the rage
 * set. Rage mode lasts until the component is enabled again.
 */
using UnityEngine;

public class BossRageController : MonoBehaviour
{
    [Header("Enemy")]
    [SerializeField]
    private Enemy enemy;

    [Header("Rage Condition")]
    [SerializeField]
    private int rageHpThreshold = 150;

    [Header("Shooter Control")]
    [SerializeField]
    private bool switchShootersOnRage = true;

    [Tooltip("同じGameObject上のEnemyShooterを、先頭から何個まで通常攻撃用として扱うか。BOSSでは通常攻撃3個、発狂攻撃2個のため3。")]
    [SerializeField]
    private int normalShooterCount = 3;

    [SerializeField]
    private bool logShooterAutoSetup = false;

    [Header("Debug")]
    [SerializeField]
    private bool logRageStart = true;

    private EnemyShooter[] allShooters;

    private bool isRageMode;

    public bool IsRageMode
    {
        get
        {
            return isRageMode;
        }
    }

    public int RageHpThreshold
    {
        get
        {
            return rageHpThreshold;
        }
    }

    private void Awake()
    {
        if (enemy == null)
        {
            enemy = GetComponent<Enemy>();
        }

        CacheShooters();
    }

    private void OnEnable()
    {
        // Fetched again on every enable, so the shooter array matches the GameObject before the
        // normal-mode state is applied.
        CacheShooters();

        isRageMode = false;

        ApplyShooterState();
    }

    private void Update()
    {
        if (isRageMode)
        {
            // Once rage starts, hit points are no longer checked, so healing back above the
            // threshold does not return to normal mode.
            return;
        }

        if (enemy == null)
        {
            return;
        }

        // Uses <=, so reaching the threshold exactly starts rage. With 150, a boss at 151 HP stays
        // normal and one at 150 enters rage.
        if (enemy.CurrentHitPoint <= rageHpThreshold)
        {
            StartRageMode();
        }
    }

    private void CacheShooters()
    {
        allShooters =
            GetComponents<EnemyShooter>();

        // The count is clamped to the range 0 to the number of shooters, and the clamped value is
        // written back to the field. Example: 5 shooters with a count of 3 make indices 0–2 normal
        // and 3–4 rage; a count of 7 becomes 5 and leaves no rage shooters.
        if (normalShooterCount < 0)
        {
            normalShooterCount = 0;
        }

        if (allShooters != null &&
            normalShooterCount >
            allShooters.Length)
        {
            normalShooterCount =
                allShooters.Length;
        }

        if (logShooterAutoSetup)
        {
            int shooterCount =
                allShooters == null
                    ? 0
                    : allShooters.Length;

            int rageShooterCount =
                Mathf.Max(
                    0,
                    shooterCount -
                    normalShooterCount);

            Debug.Log(
                $"BossRageController setup. Normal: {normalShooterCount}, Rage: {rageShooterCount}");
        }
    }

    private void StartRageMode()
    {
        if (isRageMode)
        {
            return;
        }

        isRageMode = true;

        if (logRageStart)
        {
            Debug.Log(
                $"BOSS Rage Mode Started. Current HP: {enemy.CurrentHitPoint}");
        }

        ApplyShooterState();
    }

    private void ApplyShooterState()
    {
        // With switching off, every shooter keeps whatever enabled state it already had, in both
        // modes.
        if (!switchShootersOnRage)
        {
            return;
        }

        if (allShooters == null)
        {
            return;
        }

        for (
            int i = 0;
            i < allShooters.Length;
            i += 1)
        {
            if (allShooters[i] == null)
            {
                continue;
            }

            bool isNormalShooter =
                i < normalShooterCount;

            // Each shooter is on in exactly one mode: normal shooters only before rage, and rage
            // shooters only after it.
            bool shouldEnableShooter =
                isRageMode
                    ? !isNormalShooter
                    : isNormalShooter;

            allShooters[i].enabled =
                shouldEnableShooter;
        }
    }

    private void OnValidate()
    {
        // A threshold of at least 1 means an enemy still at full health never starts rage unless
        // its hit points are at or below this value.
        if (rageHpThreshold < 1)
        {
            rageHpThreshold = 1;
        }

        if (normalShooterCount < 0)
        {
            normalShooterCount = 0;
        }
    }
}
