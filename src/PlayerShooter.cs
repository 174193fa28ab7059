/*
 * Fires fan-shaped volleys while the shot button is held, on a fixed 60 Hz logic step driven from
 * Update. Each logic step counts down a cooldown, then asks the bullet pool for as many bullets as
 * the current burst mode allows. The bullets are launched across an angle that narrows while the
 * focus button is held. Each volley is tracked as a ShotSet whose count drops through a per-bullet
 * deactivation callback, and the set leaves the active list when its count reaches zero. The
 * number of live sets caps further firing, and SetShootingEnabled lets other code pause it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤーの通常ショット発射を管理する。
/// Burstゲージ状態に応じて、N-way数と広がり角を変える。
///
/// 発射:
/// - 1ショットセット = 1回の発射で出るN-way弾の組。
/// - fireIntervalFramesフレームごとに1セット発射する。
/// - 画面上に同時に存在できるセット数はmaxShotSetCountまで。
/// - 通常時: 3way
/// - Burst時: 5way
/// - SuperBurst時: 7way
/// - 低速ボタン押下中は広がり角が狭くなる。
/// </summary>
public class PlayerShooter : MonoBehaviour
{
    [Header("Bullet Pool")]
[SerializeField]
    private PlayerBulletPool playerBulletPool;

    [Header("Fire Position")]
[SerializeField]
    private Vector2 fireOffset = new Vector2(0f, 0.6f);

    /// <summary>
    /// Counted in logic steps. Firing sets the cooldown to this value and each step subtracts one
    /// before checking, so 3 gives one volley every 3 steps, or 20 per second at 60 Hz.
    /// </summary>
    [Header("Shot Timing")]
[SerializeField]
    private int fireIntervalFrames = 3;

    /// <summary>
    /// Once this many volleys still have a live bullet, firing waits until every bullet of one of
    /// them has been deactivated.
    /// </summary>
    [SerializeField]
    private int maxShotSetCount = 5;

    [Header("Shot Way Count")]
[SerializeField]
    private int normalShotWayCount = 3;

    [SerializeField]
    private int burstAttackShotWayCount = 5;

    [SerializeField]
    private int superBurstAttackShotWayCount = 7;

    /// <summary>
    /// Each angle is a half-width: the outer bullets leave at minus and plus this value, so 30
    /// makes a 60-degree fan.
    /// </summary>
    [Header("Normal Shot Spread Angle")]
[SerializeField]
    private float normalModeSpreadAngle = 30f;

    [SerializeField]
    private float burstAttackSpreadAngle = 45f;

    [SerializeField]
    private float superBurstAttackSpreadAngle = 60f;

    [Header("Focused Shot Spread Angle")]
[SerializeField]
    private float normalModeFocusedSpreadAngle = 15f;

    [SerializeField]
    private float burstAttackFocusedSpreadAngle = 30f;

    [SerializeField]
    private float superBurstAttackFocusedSpreadAngle = 45f;

    [Header("References")]
[SerializeField]
    private BurstAttackManager burstAttackManager;

    [Header("Debug")]
[SerializeField]
    private bool logShotSettings = false;

    /// <summary>
    /// Upper bound for every way count and the starting capacity of the reusable bullet list.
    /// </summary>
    private const int MaxBulletsPerShotSet = 7;
    private const float ShotLogicFrameSeconds = 1f / 60f;

    /// <summary>
    /// Reused for every volley and filled by the pool; FireShot reads its first wayCount entries.
    /// </summary>
    private readonly List<PlayerBullet> shotBullets = new List<PlayerBullet>(MaxBulletsPerShotSet);
    
    private readonly List<ShotSet> activeShotSets = new List<ShotSet>();

    /// <summary>
    /// Carries leftover real time between frames so that logic steps run 60 times a second at any
    /// frame rate.
    /// </summary>
    private float shotLogicAccumulator;
    private int fireCooldownFrames;
    private bool canShoot = true;
    private void Awake()
    {
        AutoFindReferences();
        ClampValues();
    }

    private void Update()
    {
        UpdateShotLogic();
    }

    /// <summary>
    /// Disabling drops pending time and cooldown, so a volley can fire on the first logic step
    /// after re-enabling; volleys already in flight stay tracked.
    /// </summary>
    public void SetShootingEnabled(bool enabled)
    {
        canShoot = enabled;

        if (!canShoot)
        {
            fireCooldownFrames = 0;
            shotLogicAccumulator = 0f;
        }
    }

    /// <summary>
    /// Forgets in-flight volleys. Callbacks from their bullets later only decrement the orphaned
    /// ShotSet, and the Remove call finds nothing in the list.
    /// </summary>
    public void ResetShotState()
    {
        fireCooldownFrames = 0;
        shotLogicAccumulator = 0f;
        activeShotSets.Clear();
    }

    public bool CanShoot => canShoot;
    private void AutoFindReferences()
    {
        if (burstAttackManager == null)
        {
            burstAttackManager = FindFirstObjectByType<BurstAttackManager>();
        }
    }

    /// <summary>
    /// Runs as many 1/60 s steps as the elapsed time covers, at most 4 per Update. After the fourth
    /// step the remainder is discarded, so a 0.2 s hitch advances 4 steps instead of 12.
    /// </summary>
    private void UpdateShotLogic()
    {
        shotLogicAccumulator += Time.deltaTime;

        int loopCount = 0;
        int maxLoopCount = 4;

        while (shotLogicAccumulator >= ShotLogicFrameSeconds)
        {
            shotLogicAccumulator -= ShotLogicFrameSeconds;
            loopCount++;

            UpdateShotLogicFrame();

            if (loopCount >= maxLoopCount)
            {
                shotLogicAccumulator = 0f;
                break;
            }
        }
    }
    
    private void UpdateShotLogicFrame()
    {
        // The cooldown keeps counting down even while shooting is disabled or the button is up.
        if (fireCooldownFrames > 0)
        {
            fireCooldownFrames--;
        }

        if (!canShoot)
        {
            return;
        }

        if (!IsShotButtonPressed())
        {
            return;
        }

        TryFireCurrentShot();
    }

    private bool IsShotButtonPressed()
    {
        bool keyboardPressed = Input.GetKey(KeyCode.Z);

        bool gamepadPressed =
            UnityEngine.InputSystem.Gamepad.current != null &&
            UnityEngine.InputSystem.Gamepad.current.buttonSouth.isPressed;

        return keyboardPressed || gamepadPressed;
    }

    private bool IsFocusButtonPressed()
    {
        bool keyboardPressed = Input.GetKey(KeyCode.X);

        bool gamepadPressed =
            UnityEngine.InputSystem.Gamepad.current != null &&
            UnityEngine.InputSystem.Gamepad.current.buttonEast.isPressed;

        return keyboardPressed || gamepadPressed;
    }

    /// <summary>
    /// Checks run in this order: cooldown, live-set cap, pool present, bullets available. Any
    /// failure leaves the cooldown at zero, so the attempt repeats on the next logic step.
    /// </summary>
    private void TryFireCurrentShot()
    {
        if (fireCooldownFrames > 0)
        {
            return;
        }

        if (activeShotSets.Count >= maxShotSetCount)
        {
            return;
        }

        if (playerBulletPool == null)
        {
            Debug.LogWarning("PlayerBulletPool is not assigned.");
            return;
        }

        int currentWayCount = GetCurrentShotWayCount();

        if (!playerBulletPool.TryGetBullets(currentWayCount, shotBullets))
        {
            return;
        }

        float currentSpreadAngle = GetCurrentSpreadAngle();

        FireShot(currentWayCount, currentSpreadAngle);

        fireCooldownFrames = fireIntervalFrames;
        PlayShotSeIfPossible();

        if (logShotSettings)
        {
            Debug.Log(
                $"Player shot fired. " +
                $"Mode: {GetCurrentBurstMode()} / " +
                $"Way Count: {currentWayCount} / " +
                $"Spread Angle: {currentSpreadAngle} / " +
                $"Focused: {IsFocusButtonPressed()}"
            );
        }
    }

    private BurstAttackMode GetCurrentBurstMode()
    {
        if (burstAttackManager == null)
        {
            return BurstAttackMode.None;
        }

        return burstAttackManager.CurrentMode;
    }

    private int GetCurrentShotWayCount()
    {
        BurstAttackMode mode = GetCurrentBurstMode();

        switch (mode)
        {
            case BurstAttackMode.BurstAttack:
                return burstAttackShotWayCount;

            case BurstAttackMode.SuperBurstAttack:
                return superBurstAttackShotWayCount;

            default:
                return normalShotWayCount;
        }
    }

    /// <summary>
    /// The focus button is read at the moment of firing, so it changes only the angle; the way
    /// count depends on burst mode alone.
    /// </summary>
    private float GetCurrentSpreadAngle()
    {
        bool isFocused = IsFocusButtonPressed();
        BurstAttackMode mode = GetCurrentBurstMode();

        switch (mode)
        {
            case BurstAttackMode.BurstAttack:
                return isFocused
                    ? burstAttackFocusedSpreadAngle
                    : burstAttackSpreadAngle;

            case BurstAttackMode.SuperBurstAttack:
                return isFocused
                    ? superBurstAttackFocusedSpreadAngle
                    : superBurstAttackSpreadAngle;

            default:
                return isFocused
                    ? normalModeFocusedSpreadAngle
                    : normalModeSpreadAngle;
        }
    }

    private void FireShot(int wayCount, float spreadAngle)
    {
        Vector3 firePosition =
            transform.position + new Vector3(fireOffset.x, fireOffset.y, 0f);

        // The set counts against maxShotSetCount from the moment it is added, before any of its
        // bullets launch.
        ShotSet shotSet = new ShotSet(wayCount);
        activeShotSets.Add(shotSet);

        for (int bulletIndex = 0; bulletIndex < wayCount; bulletIndex++)
        {
            float angle = CalculateShotAngle(
                bulletIndex,
                wayCount,
                spreadAngle
            );

            LaunchBullet(
                shotBullets[bulletIndex],
                shotSet,
                firePosition,
                angle
            );
        }
    }

    private float CalculateShotAngle(
        int bulletIndex,
        int wayCount,
        float spreadAngle)
    {
        if (wayCount <= 1)
        {
            return 0f;
        }

        // t spreads the indices evenly from 0 to 1. A 3-way shot at 30 gives -30, 0 and 30, and a
        // 5-way shot at 45 gives -45, -22.5, 0, 22.5 and 45. A single bullet goes straight up.
        float t = (float)bulletIndex / (wayCount - 1);

        return Mathf.Lerp(
            -spreadAngle,
            spreadAngle,
            t
        );
    }

    private void LaunchBullet(
        PlayerBullet bullet,
        ShotSet shotSet,
        Vector3 firePosition,
        float angleDegrees)
    {
        // Rotating up about Z turns positive angles toward negative X, so index 0, which has a
        // negative angle, flies up and to the right.
        Vector3 direction =
            Quaternion.Euler(0f, 0f, angleDegrees) * Vector3.up;

        // Each callback captures its own volley's set; the deactivated bullet passed in is not
        // used.
        bullet.Launch(
            firePosition,
            direction,
            deactivatedBullet =>
            {
                OnShotSetBulletDeactivated(shotSet);
            }
        );
    }

    /// <summary>
    /// When the last bullet of a volley reports, the set is removed and frees a slot under
    /// maxShotSetCount.
    /// </summary>
    private void OnShotSetBulletDeactivated(ShotSet shotSet)
    {
        shotSet.NotifyBulletDeactivated();

        if (shotSet.IsFinished())
        {
            activeShotSets.Remove(shotSet);
        }
    }

    private void PlayShotSeIfPossible()
    {
        if (AudioManager.Instance == null)
        {
            return;
        }

        AudioManager.Instance.PlayPlayerShotSe();
    }

    /// <summary>
    /// Runs on Awake and on every Inspector edit. Way counts go to 1..7, the set cap and the fire
    /// interval to at least 1, and every angle to 0..180.
    /// </summary>
    private void ClampValues()
    {
        normalShotWayCount = Mathf.Clamp(
            normalShotWayCount,
            1,
            MaxBulletsPerShotSet
        );

        burstAttackShotWayCount = Mathf.Clamp(
            burstAttackShotWayCount,
            1,
            MaxBulletsPerShotSet
        );

        superBurstAttackShotWayCount = Mathf.Clamp(
            superBurstAttackShotWayCount,
            1,
            MaxBulletsPerShotSet
        );

        if (maxShotSetCount < 1)
        {
            maxShotSetCount = 1;
        }

        if (fireIntervalFrames < 1)
        {
            fireIntervalFrames = 1;
        }

        normalModeSpreadAngle = Mathf.Clamp(normalModeSpreadAngle, 0f, 180f);
        burstAttackSpreadAngle = Mathf.Clamp(burstAttackSpreadAngle, 0f, 180f);
        superBurstAttackSpreadAngle =
            Mathf.Clamp(superBurstAttackSpreadAngle, 0f, 180f);

        normalModeFocusedSpreadAngle =
            Mathf.Clamp(normalModeFocusedSpreadAngle, 0f, 180f);

        burstAttackFocusedSpreadAngle =
            Mathf.Clamp(burstAttackFocusedSpreadAngle, 0f, 180f);

        superBurstAttackFocusedSpreadAngle =
            Mathf.Clamp(superBurstAttackFocusedSpreadAngle, 0f, 180f);
    }

    private void OnValidate()
    {
        ClampValues();
    }

    /// <summary>
    /// Counts one volley's bullets that are still alive; it starts at the way count and is finished
    /// at zero or below.
    /// </summary>
    private class ShotSet
    {
        public int ActiveBulletCount { get; private set; }

        public ShotSet(int bulletCount)
        {
            ActiveBulletCount = bulletCount;
        }

        public void NotifyBulletDeactivated()
        {
            ActiveBulletCount--;
        }

        public bool IsFinished()
        {
            return ActiveBulletCount <= 0;
        }
    }
}
