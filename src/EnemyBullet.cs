/*
 * Moves a pooled enemy bullet every frame in one of four ways: straight travel with an optional
 * slowdown, pause-then-homing, spiral, or burst-split. Each Launch overload clears the state of
 * the other modes, starts at most one mode's state machine, applies a visual variant and activates
 * the object. Update then runs movement, the slow check, the visual spin and the bounds check, in
 * that order. Move gives pause-then-homing first priority, then spiral, then burst-split, and
 * otherwise moves straight. The bullet turns itself off when it leaves a fixed rectangle, when a
 * burst split ends, and (if enabled) when it damages the player.
 */
using UnityEngine;

public class EnemyBullet : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float speed = 10f;

    [Header("Slow Bullet")]
    [SerializeField] private bool useSlow = false;
    [SerializeField] private float slowSpeed = 5f;
    [SerializeField] private int slowAfterFrames = 5;

    [Header("Visual References")]
    [SerializeField] private SpriteRenderer spriteRenderer;
    /// <summary>
    /// This is the transform that spins and gets aligned to the travel direction. If it is null,
    /// those steps use the bullet's own transform. AssignReferencesIfNeeded defaults it to the
    /// sprite renderer's transform.
    /// </summary>
    [SerializeField] private Transform visualRoot;
    /// <summary>
    /// Variants change its radius. The value seen in Awake is cached so that a null variant can
    /// restore it.
    /// </summary>
    [SerializeField] private CircleCollider2D circleCollider;

    [Header("Direction Alignment")]
    [SerializeField] private bool alignVisualToDirection = false;
    /// <summary>
    /// This is added to the atan2 angle of moveDirection, which is measured from +X. A sprite whose
    /// art points along +Y would need -90.
    /// </summary>
    [SerializeField] private float visualAngleOffsetDegrees = 0f;

    [Header("Life Time")]
    [SerializeField] private float deactivateMargin = 1f;

    [Header("Visual Rotation")]
    [SerializeField] private bool rotateVisual = true;
    [SerializeField] private float rotateSpeedDegrees = 720f; // 초당 2바퀴

    [Header("Player Hit")]
    [SerializeField] private bool deactivateOnPlayerHit = true;
    [SerializeField] private bool logPlayerHit = true;

    /// <summary>
    /// These bounds form a rectangle. With the default margin of 1, a bullet is deactivated once x
    /// &lt; -3.5 or x &gt; 13.5, or y &lt; -11 or y &gt; 11.
    /// </summary>
    private readonly float minX = -2.5f;
    private readonly float maxX = 12.5f;
    private readonly float minY = -10f;
    private readonly float maxY = 10f;

    /// <summary>
    /// This is the unit travel direction used by MoveStraight and ApplyVisualDirection. A zero
    /// input falls back to straight down.
    /// </summary>
    private Vector3 moveDirection = Vector3.down;
    /// <summary>
    /// This is the speed actually applied this frame. Every pause phase sets it to zero.
    /// </summary>
    private float currentSpeed;
    /// <summary>
    /// This counts Updates since the last Launch. Only the slow-bullet check reads it.
    /// </summary>
    private int aliveFrames;

    /// <summary>
    /// This can be injected with SetPlayerTransform or found lazily by homing code. It is never
    /// cleared, so a found player persists when the pooled bullet is reused.
    /// </summary>
    private Transform playerTransform;
    /// <summary>
    /// -1 means no layer named "Player" exists. IsPlayer then relies only on the PlayerController
    /// component check.
    /// </summary>
    private int playerLayer = -1;

    /// <summary>
    /// This is the pause-then-homing state machine. It runs only while the state is not None. The
    /// frame limits and speeds below are clamped to be non-negative at launch.
    /// </summary>
    private PauseThenHomingState pauseThenHomingState = PauseThenHomingState.None;
    private int pauseThenHomingStateFrames;
    private int pauseThenHomingInitialMoveFrames;
    private int pauseThenHomingPauseFrames;
    private HomingRelaunchAimType pauseThenHomingRelaunchAimType = HomingRelaunchAimType.FixedDirection;
    private Vector3 pauseThenHomingRelaunchDirection = Vector3.down;
    private float pauseThenHomingRelaunchSpeed;
    private float pauseThenHomingTurnSpeedDegrees;

    /// <summary>
    /// These fields hold the spiral state. The angle is in degrees from +X around
    /// spiralCenterPosition, and the radius is the distance from that center.
    /// </summary>
    private SpiralState spiralState = SpiralState.None;
    private int spiralStateFrames;
    private int spiralStraightFrames;
    private int spiralPauseFrames;
    private Vector3 spiralCenterPosition;
    private float spiralAngleDegrees;
    private float spiralRadius;
    private float spiralAngularSpeedDegrees;
    private float spiralRadiusIncreaseSpeed;
    private bool spiralClockwise;

    /// <summary>
    /// These fields hold the burst-split state. The parent accelerates and decelerates, pauses,
    /// then asks ownerPool for radial children and deactivates.
    /// </summary>
    private BurstSplitState burstSplitState = BurstSplitState.None;
    private int burstSplitStateFrames;
    private float burstSplitBaseSpeed;
    private float burstSplitMaxSpeed;
    private int burstSplitMoveFrames;
    private int burstSplitPauseFrames;
    private int burstSplitChildWayCount;
    private float burstSplitChildBulletSpeed;
    private EnemyBulletVariant burstSplitChildBulletVariant;
    /// <summary>
    /// This must be set through SetOwnerPool, or a burst split ends without spawning children.
    /// </summary>
    private EnemyBulletPool ownerPool;

    /// <summary>
    /// These defaults are captured once in Awake and restored whenever Launch receives a null
    /// variant.
    /// </summary>
    private float defaultSpeed;
    private Color defaultColor = Color.white;
    private Sprite defaultSprite;
    private Vector3 defaultVisualScale = Vector3.one;
    private float defaultColliderRadius = 0.0625f;

    private bool defaultRotateVisual;
    private float defaultRotateSpeedDegrees;
    private bool defaultAlignVisualToDirection;
    private float defaultVisualAngleOffsetDegrees;

    private void Awake()
    {
        // References must be resolved first, because CacheDefaultSettings reads the sprite
        // renderer, visual root and collider.
        AssignReferencesIfNeeded();
        CacheDefaultSettings();
        playerLayer = LayerMask.NameToLayer("Player");
    }

    // 풀링에서 같은 오브젝트를 재사용할 수 있으므로 시각 회전값을 매번 초기화한다.
    private void OnEnable()
    {
        ResetVisualRotation();
    }

    private void Update()
    {
        // Move runs before the slow check, so a slowdown triggered this frame takes effect on the
        // next frame's movement. The bounds check runs last, on the final position. If Move
        // deactivates the object, the remaining steps of this Update still run.
        Move();
        CountAliveFrameAndApplySlow();
        RotateVisualIfNeeded();
        DeactivateIfOutOfGameplayArea();
    }

    // 기존 호출 호환용 3인자 Launch. Slow Bullet 값을 넘기지 않으므로 Slow는 비활성화한다.
    public void Launch(Vector3 startPosition, Vector3 direction, float bulletSpeed)
    {
        Debug.LogWarning("EnemyBullet Launch OLD 3-args called. Slow Bullet will be disabled.");
        // The slow speed equals the launch speed with a zero-frame delay, and slow is off. A null
        // variant restores the default look.
        Launch(startPosition, direction, bulletSpeed, false, bulletSpeed, 0, null);
    }

    public void Launch(Vector3 startPosition, Vector3 direction, float bulletSpeed, bool shouldUseSlow, float bulletSlowSpeed, int bulletSlowAfterFrames)
    {
        // This forwards with a null variant, so the bullet always takes the cached default
        // appearance.
        Launch(startPosition, direction, bulletSpeed, shouldUseSlow, bulletSlowSpeed, bulletSlowAfterFrames, null);
    }

    /// <summary>
    /// This is the main straight-bullet launch. Every other plain Launch overload ends here.
    /// </summary>
    public void Launch(
        Vector3 startPosition,
        Vector3 direction,
        float bulletSpeed,
        bool shouldUseSlow,
        float bulletSlowSpeed,
        int bulletSlowAfterFrames,
        EnemyBulletVariant bulletVariant)
    {
        transform.position = startPosition;

        // Unity's Vector3 equality is approximate, so a near-zero direction also falls back to
        // straight down.
        if (direction == Vector3.zero)
        {
            moveDirection = Vector3.down;
        }
        else
        {
            moveDirection = direction.normalized;
        }

        speed = bulletSpeed;
        currentSpeed = bulletSpeed;
        useSlow = shouldUseSlow;
        slowSpeed = bulletSlowSpeed;
        slowAfterFrames = bulletSlowAfterFrames;
        aliveFrames = 0;
        // Clearing all three mode state machines is what makes this a plain straight bullet. Move
        // checks those states first, so a reused object would otherwise continue an earlier
        // homing, spiral or burst launch.
        ResetPauseThenHomingState();
        ResetSpiralState();
        ResetBurstSplitState();

        // ApplyVariant must come before ApplyVisualDirection, because the variant decides whether
        // alignment is on. The rotation is reset first so that alignment is not wiped out
        // afterward.
        gameObject.SetActive(true);
        ApplyVariant(bulletVariant);
        ResetVisualRotation();
        ApplyVisualDirection();
    }

    // 기존 호출 호환용. speed 인스펙터값을 사용한다.
    public void Launch(Vector3 startPosition, Vector3 direction)
    {
        // This passes through the three-argument overload, so it also logs the warning and
        // disables slow.
        Launch(startPosition, direction, defaultSpeed);
    }

    /// <summary>
    /// This launch moves straight for initialMoveFrames, holds still for pauseFrames, then
    /// relaunches toward a fixed direction or the player. While homing, it turns toward the player
    /// at up to homingTurnSpeedDegrees per second.
    /// </summary>
    public void LaunchPauseThenHoming(
        Vector3 startPosition,
        Vector3 initialDirection,
        float initialSpeed,
        int initialMoveFrames,
        int pauseFrames,
        HomingRelaunchAimType relaunchAimType,
        Vector3 relaunchDirection,
        float relaunchSpeed,
        float homingTurnSpeedDegrees,
        EnemyBulletVariant bulletVariant)
    {
        transform.position = startPosition;

        if (initialDirection == Vector3.zero)
        {
            moveDirection = Vector3.down;
        }
        else
        {
            moveDirection = initialDirection.normalized;
        }

        speed = initialSpeed;
        currentSpeed = initialSpeed;
        // Slow is disabled so that CountAliveFrameAndApplySlow never overrides the phase speeds,
        // including the zero speed while paused.
        useSlow = false;
        slowSpeed = initialSpeed;
        slowAfterFrames = 0;
        aliveFrames = 0;
        ResetSpiralState();
        ResetBurstSplitState();

        pauseThenHomingState = PauseThenHomingState.InitialMove;
        pauseThenHomingStateFrames = 0;
        pauseThenHomingInitialMoveFrames = Mathf.Max(0, initialMoveFrames);
        pauseThenHomingPauseFrames = Mathf.Max(0, pauseFrames);
        pauseThenHomingRelaunchAimType = relaunchAimType;

        // A zero relaunch direction reuses the normalized initial direction.
        if (relaunchDirection == Vector3.zero)
        {
            pauseThenHomingRelaunchDirection = moveDirection;
        }
        else
        {
            pauseThenHomingRelaunchDirection = relaunchDirection.normalized;
        }

        pauseThenHomingRelaunchSpeed = Mathf.Max(0f, relaunchSpeed);
        pauseThenHomingTurnSpeedDegrees = Mathf.Max(0f, homingTurnSpeedDegrees);

        gameObject.SetActive(true);
        ApplyVariant(bulletVariant);
        ResetVisualRotation();
        ApplyVisualDirection();
    }

    /// <summary>
    /// This launch moves straight for straightFrames, pauses, then orbits centerPosition while the
    /// radius grows.
    /// </summary>
    public void LaunchSpiral(
        Vector3 startPosition,
        Vector3 initialDirection,
        float initialSpeed,
        int straightFrames,
        int pauseFrames,
        Vector3 centerPosition,
        float angularSpeedDegrees,
        float radiusIncreaseSpeed,
        bool clockwise,
        EnemyBulletVariant bulletVariant)
    {
        transform.position = startPosition;

        if (initialDirection == Vector3.zero)
        {
            moveDirection = Vector3.down;
        }
        else
        {
            moveDirection = initialDirection.normalized;
        }

        speed = initialSpeed;
        currentSpeed = initialSpeed;
        useSlow = false;
        slowSpeed = initialSpeed;
        slowAfterFrames = 0;
        aliveFrames = 0;
        ResetPauseThenHomingState();
        ResetBurstSplitState();

        spiralState = SpiralState.InitialMove;
        spiralStateFrames = 0;
        spiralStraightFrames = Mathf.Max(0, straightFrames);
        spiralPauseFrames = Mathf.Max(0, pauseFrames);
        spiralCenterPosition = centerPosition;
        spiralAngularSpeedDegrees = Mathf.Max(0f, angularSpeedDegrees);
        spiralRadiusIncreaseSpeed = Mathf.Max(0f, radiusIncreaseSpeed);
        spiralClockwise = clockwise;

        // The polar angle and distance of the start point are measured in the XY plane around the
        // center. If the start coincides with the center, the initial direction supplies the
        // angle.
        Vector3 centerToStartDirection = startPosition - spiralCenterPosition;
        centerToStartDirection.z = 0f;

        if (centerToStartDirection == Vector3.zero)
        {
            centerToStartDirection = moveDirection;
        }

        spiralAngleDegrees = Mathf.Atan2(centerToStartDirection.y, centerToStartDirection.x) * Mathf.Rad2Deg;
        spiralRadius = centerToStartDirection.magnitude;

        gameObject.SetActive(true);
        ApplyVariant(bulletVariant);
        ResetVisualRotation();
        ApplyVisualDirection();
    }

    public void SetOwnerPool(EnemyBulletPool pool)
    {
        ownerPool = pool;
    }

    public void SetPlayerTransform(Transform player)
    {
        playerTransform = player;
    }

    /// <summary>
    /// The parent's speed rises from initialSpeed to initialSpeed × parentMaxSpeedMultiplier over
    /// the first half of moveFrames and falls toward zero over the second half. It then pauses and
    /// bursts into children.
    /// </summary>
    public void LaunchBurstSplit(
        Vector3 startPosition,
        Vector3 initialDirection,
        float initialSpeed,
        int moveFrames,
        float parentMaxSpeedMultiplier,
        int pauseFrames,
        int childWayCount,
        float childBulletSpeed,
        EnemyBulletVariant parentBulletVariant,
        EnemyBulletVariant childBulletVariant)
    {
        transform.position = startPosition;

        if (initialDirection == Vector3.zero)
        {
            moveDirection = Vector3.down;
        }
        else
        {
            moveDirection = initialDirection.normalized;
        }

        speed = initialSpeed;
        currentSpeed = initialSpeed;
        useSlow = false;
        slowSpeed = initialSpeed;
        slowAfterFrames = 0;
        aliveFrames = 0;
        ResetPauseThenHomingState();
        ResetSpiralState();

        burstSplitState = BurstSplitState.Move;
        burstSplitStateFrames = 0;
        burstSplitBaseSpeed = Mathf.Max(0f, initialSpeed);
        // For example, a base speed of 4 with a multiplier of 2.5 gives a peak of 10. A negative
        // multiplier becomes 0, which makes the peak 0.
        burstSplitMaxSpeed = burstSplitBaseSpeed * Mathf.Max(0f, parentMaxSpeedMultiplier);
        burstSplitMoveFrames = Mathf.Max(1, moveFrames);
        burstSplitPauseFrames = Mathf.Max(0, pauseFrames);
        // The child count is limited to 1–64 ways. The child speed is non-negative.
        burstSplitChildWayCount = Mathf.Clamp(childWayCount, 1, 64);
        burstSplitChildBulletSpeed = Mathf.Max(0f, childBulletSpeed);
        burstSplitChildBulletVariant = childBulletVariant;

        gameObject.SetActive(true);
        ApplyVariant(parentBulletVariant);
        ResetVisualRotation();
        ApplyVisualDirection();
    }

    private void ResetPauseThenHomingState()
    {
        pauseThenHomingState = PauseThenHomingState.None;
        pauseThenHomingStateFrames = 0;
        pauseThenHomingInitialMoveFrames = 0;
        pauseThenHomingPauseFrames = 0;
        pauseThenHomingRelaunchAimType = HomingRelaunchAimType.FixedDirection;
        pauseThenHomingRelaunchDirection = Vector3.down;
        pauseThenHomingRelaunchSpeed = 0f;
        pauseThenHomingTurnSpeedDegrees = 0f;
    }

    private void ResetSpiralState()
    {
        spiralState = SpiralState.None;
        spiralStateFrames = 0;
        spiralStraightFrames = 0;
        spiralPauseFrames = 0;
        spiralCenterPosition = Vector3.zero;
        spiralAngleDegrees = 0f;
        spiralRadius = 0f;
        spiralAngularSpeedDegrees = 0f;
        spiralRadiusIncreaseSpeed = 0f;
        spiralClockwise = true;
    }

    private void ResetBurstSplitState()
    {
        burstSplitState = BurstSplitState.None;
        burstSplitStateFrames = 0;
        burstSplitBaseSpeed = 0f;
        burstSplitMaxSpeed = 0f;
        burstSplitMoveFrames = 0;
        burstSplitPauseFrames = 0;
        burstSplitChildWayCount = 0;
        burstSplitChildBulletSpeed = 0f;
        burstSplitChildBulletVariant = null;
    }

    private void AssignReferencesIfNeeded()
    {
        if (spriteRenderer == null)
        {
            // GetComponentInChildren also searches this object itself, so the renderer may sit on
            // the root or on a child.
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        if (visualRoot == null && spriteRenderer != null)
        {
            visualRoot = spriteRenderer.transform;
        }

        if (circleCollider == null)
        {
            circleCollider = GetComponent<CircleCollider2D>();
        }
    }

    /// <summary>
    /// This searches the scene only when no player is already stored. Once found, the transform is
    /// kept for later calls.
    /// </summary>
    private void FindPlayerTransformIfNeeded()
    {
        if (playerTransform != null)
        {
            return;
        }

        PlayerController playerController = FindFirstObjectByType<PlayerController>();
        if (playerController != null)
        {
            playerTransform = playerController.transform;
        }
    }

    /// <summary>
    /// FixedDirection uses the stored relaunch direction with z zeroed. AimToPlayer points from the
    /// bullet to the player. If no player is found, the player is at the same XY position, or the
    /// aim type is any other value, the current moveDirection is used.
    /// </summary>
    private Vector3 GetPauseThenHomingRelaunchDirection()
    {
        if (pauseThenHomingRelaunchAimType == HomingRelaunchAimType.FixedDirection)
        {
            return GetSafeDirection(pauseThenHomingRelaunchDirection);
        }

        if (pauseThenHomingRelaunchAimType == HomingRelaunchAimType.AimToPlayer)
        {
            FindPlayerTransformIfNeeded();

            if (playerTransform != null)
            {
                Vector3 playerDirection = playerTransform.position - transform.position;
                playerDirection.z = 0f;

                if (playerDirection != Vector3.zero)
                {
                    return playerDirection.normalized;
                }
            }
        }

        return GetSafeDirection(moveDirection);
    }

    /// <summary>
    /// Drops z and normalizes the direction. A vector that ends up zero becomes straight down.
    /// </summary>
    private Vector3 GetSafeDirection(Vector3 direction)
    {
        direction.z = 0f;

        if (direction == Vector3.zero)
        {
            return Vector3.down;
        }

        return direction.normalized;
    }

    private void CacheDefaultSettings()
    {
        if (spriteRenderer != null)
        {
            defaultSprite = spriteRenderer.sprite;
            defaultColor = spriteRenderer.color;
        }

        if (visualRoot != null)
        {
            defaultVisualScale = visualRoot.localScale;
        }

        if (circleCollider != null)
        {
            defaultColliderRadius = circleCollider.radius;
        }

        // Every Launch overwrites speed, so the two-argument Launch reads this inspector value.
        defaultSpeed = speed;
        defaultRotateVisual = rotateVisual;
        defaultRotateSpeedDegrees = rotateSpeedDegrees;
        defaultAlignVisualToDirection = alignVisualToDirection;
        defaultVisualAngleOffsetDegrees = visualAngleOffsetDegrees;
    }

    /// <summary>
    /// A null variant restores the cached defaults. Otherwise, every visual field is taken from the
    /// variant, except that a null variant sprite keeps the renderer's current sprite.
    /// </summary>
    private void ApplyVariant(EnemyBulletVariant bulletVariant)
    {
        if (bulletVariant == null)
        {
            ApplyDefaultVariant();
            return;
        }

        if (spriteRenderer != null)
        {
            if (bulletVariant.Sprite != null)
            {
                spriteRenderer.sprite = bulletVariant.Sprite;
            }

            spriteRenderer.color = bulletVariant.Color;
        }

        if (visualRoot != null)
        {
            visualRoot.localScale = bulletVariant.VisualScale;
        }

        if (circleCollider != null)
        {
            circleCollider.radius = bulletVariant.ColliderRadius;
        }

        rotateVisual = bulletVariant.RotateVisual;
        rotateSpeedDegrees = bulletVariant.RotateSpeedDegrees;
        alignVisualToDirection = bulletVariant.AlignVisualToDirection;
        visualAngleOffsetDegrees = bulletVariant.VisualAngleOffsetDegrees;
    }

    private void ApplyDefaultVariant()
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = defaultSprite;
            spriteRenderer.color = defaultColor;
        }

        if (visualRoot != null)
        {
            visualRoot.localScale = defaultVisualScale;
        }

        if (circleCollider != null)
        {
            circleCollider.radius = defaultColliderRadius;
        }

        rotateVisual = defaultRotateVisual;
        rotateSpeedDegrees = defaultRotateSpeedDegrees;
        alignVisualToDirection = defaultAlignVisualToDirection;
        visualAngleOffsetDegrees = defaultVisualAngleOffsetDegrees;
    }

    // 스킬 방향에 맞춰 화살표 스프라이트가 이동 방향을 바라보게 한다.
    private void ApplyVisualDirection()
    {
        if (!alignVisualToDirection)
        {
            return;
        }

        Transform directionVisualRoot = visualRoot != null ? visualRoot : transform;
        float angle = Mathf.Atan2(moveDirection.y, moveDirection.x) * Mathf.Rad2Deg;
        directionVisualRoot.localRotation = Quaternion.Euler(0f, 0f, angle + visualAngleOffsetDegrees);
    }

    /// <summary>
    /// The three mode dispatchers form a priority chain: pause-then-homing, then spiral, then
    /// burst-split, then straight. Launches keep at most one mode active, so the chain normally
    /// reaches exactly one mover.
    /// </summary>
    private void Move()
    {
        switch (pauseThenHomingState)
        {
            case PauseThenHomingState.InitialMove:
                MovePauseThenHomingInitialMove();
                return;

            case PauseThenHomingState.Pause:
                MovePauseThenHomingPause();
                return;

            case PauseThenHomingState.Homing:
                MovePauseThenHomingHoming();
                return;
        }

        MoveNonPauseThenHoming();
    }

    private void MoveNonPauseThenHoming()
    {
        switch (spiralState)
        {
            case SpiralState.InitialMove:
                MoveSpiralInitialMove();
                return;

            case SpiralState.Pause:
                MoveSpiralPause();
                return;

            case SpiralState.SpiralMove:
                MoveSpiralMove();
                return;
        }

        MoveNonSpiral();
    }

    private void MoveNonSpiral()
    {
        switch (burstSplitState)
        {
            case BurstSplitState.Move:
                MoveBurstSplitMove();
                return;

            case BurstSplitState.Pause:
                MoveBurstSplitPause();
                return;
        }

        MoveStraight();
    }

    private void MoveStraight()
    {
        // This is frame-rate independent: each second the bullet covers currentSpeed units along
        // moveDirection.
        transform.position += moveDirection * currentSpeed * Time.deltaTime;
    }

    /// <summary>
    /// The counter is incremented after moving, so the bullet always moves at least one frame. For
    /// example, with 3 initial frames it moves on frames 1–3 and enters Pause at the end of frame
    /// 3. With 0 frames it still moves once.
    /// </summary>
    private void MovePauseThenHomingInitialMove()
    {
        MoveStraight();

        pauseThenHomingStateFrames++;

        if (pauseThenHomingStateFrames < pauseThenHomingInitialMoveFrames)
        {
            return;
        }

        pauseThenHomingState = PauseThenHomingState.Pause;
        pauseThenHomingStateFrames = 0;
        currentSpeed = 0f;

        // With no pause frames, homing starts in this same Update, and the bullet moves from the
        // next frame.
        if (pauseThenHomingPauseFrames <= 0)
        {
            StartPauseThenHomingHoming();
            return;
        }

        pauseThenHomingState = PauseThenHomingState.Pause;
    }

    /// <summary>
    /// For example, with 4 pause frames the bullet stays still for four Updates, and the relaunch
    /// is set up at the end of the fourth.
    /// </summary>
    private void MovePauseThenHomingPause()
    {
        currentSpeed = 0f;
        pauseThenHomingStateFrames++;

        if (pauseThenHomingStateFrames < pauseThenHomingPauseFrames)
        {
            return;
        }

        StartPauseThenHomingHoming();
    }

    private void StartPauseThenHomingHoming()
    {
        pauseThenHomingState = PauseThenHomingState.Homing;
        pauseThenHomingStateFrames = 0;
        // The relaunch direction is chosen at this moment, using the player's position now.
        moveDirection = GetPauseThenHomingRelaunchDirection();
        currentSpeed = pauseThenHomingRelaunchSpeed;
        ApplyVisualDirection();
    }

    private void MovePauseThenHomingHoming()
    {
        UpdatePauseThenHomingDirectionToPlayer();
        MoveStraight();
        ApplyVisualDirection();
    }

    /// <summary>
    /// The turn rate is capped per frame. For example, at 180 degrees per second and a deltaTime of
    /// about 0.0167, the direction turns at most about 3 degrees per frame. A zero turn speed keeps
    /// the relaunch direction forever.
    /// </summary>
    private void UpdatePauseThenHomingDirectionToPlayer()
    {
        if (pauseThenHomingTurnSpeedDegrees <= 0f)
        {
            return;
        }

        FindPlayerTransformIfNeeded();

        if (playerTransform == null)
        {
            return;
        }

        Vector3 targetDirection = playerTransform.position - transform.position;
        targetDirection.z = 0f;

        if (targetDirection == Vector3.zero)
        {
            return;
        }

        targetDirection.Normalize();

        float maxTurnRadians = pauseThenHomingTurnSpeedDegrees * Mathf.Deg2Rad * Time.deltaTime;
        // A magnitude delta of 0 keeps the vector's length. The extra normalize keeps
        // moveDirection at unit length.
        moveDirection = Vector3.RotateTowards(
            moveDirection,
            targetDirection,
            maxTurnRadians,
            0f).normalized;
    }

    /// <summary>
    /// As with homing, the bullet moves before counting, so a straightFrames value of 0 still moves
    /// for one frame.
    /// </summary>
    private void MoveSpiralInitialMove()
    {
        transform.position += moveDirection * currentSpeed * Time.deltaTime;
        spiralStateFrames++;

        if (spiralStateFrames < spiralStraightFrames)
        {
            return;
        }

        StartSpiralPause();
    }

    private void StartSpiralPause()
    {
        spiralState = SpiralState.Pause;
        spiralStateFrames = 0;
        currentSpeed = 0f;
    }

    /// <summary>
    /// The counter is incremented before the comparison, so 0 and 1 pause frames both hold for
    /// exactly one Update before the spiral begins.
    /// </summary>
    private void MoveSpiralPause()
    {
        spiralStateFrames++;

        if (spiralStateFrames < spiralPauseFrames)
        {
            return;
        }

        StartSpiralMove();
    }

    /// <summary>
    /// The spiral starts from the bullet's current position, not the launch point, so the orbit
    /// continues smoothly from where the straight leg ended.
    /// </summary>
    private void StartSpiralMove()
    {
        spiralState = SpiralState.SpiralMove;
        spiralStateFrames = 0;

        Vector3 centerToCurrentDirection = transform.position - spiralCenterPosition;
        centerToCurrentDirection.z = 0f;

        if (centerToCurrentDirection == Vector3.zero)
        {
            centerToCurrentDirection = moveDirection;
        }

        spiralRadius = centerToCurrentDirection.magnitude;
        spiralAngleDegrees = Mathf.Atan2(centerToCurrentDirection.y, centerToCurrentDirection.x) * Mathf.Rad2Deg;
    }

    private void MoveSpiralMove()
    {
        // Clockwise decreases the angle, because angles grow counter-clockwise from +X. For
        // example, at 90 degrees per second and a radius growth of 1 unit per second, one second
        // sweeps a quarter turn and moves the bullet 1 unit farther out.
        float directionSign = spiralClockwise ? -1f : 1f;
        spiralAngleDegrees += directionSign * spiralAngularSpeedDegrees * Time.deltaTime;
        spiralRadius += spiralRadiusIncreaseSpeed * Time.deltaTime;

        float angleRadians = spiralAngleDegrees * Mathf.Deg2Rad;
        Vector3 previousPosition = transform.position;
        // The position is rebuilt from the center on every frame rather than stepped. Its z
        // therefore equals the center's z.
        Vector3 nextPosition = spiralCenterPosition;
        nextPosition.x += Mathf.Cos(angleRadians) * spiralRadius;
        nextPosition.y += Mathf.Sin(angleRadians) * spiralRadius;

        UpdateSpiralMoveDirectionForVisual(previousPosition, nextPosition);
        transform.position = nextPosition;
    }

    /// <summary>
    /// Keeps moveDirection equal to the actual step direction. A zero step, as with zero angular
    /// and radius speed, leaves it unchanged.
    /// </summary>
    private void UpdateSpiralMoveDirectionForVisual(Vector3 previousPosition, Vector3 nextPosition)
    {
        Vector3 travelDirection = nextPosition - previousPosition;
        travelDirection.z = 0f;

        if (travelDirection == Vector3.zero)
        {
            return;
        }

        moveDirection = travelDirection.normalized;
    }

    /// <summary>
    /// Worked example: with 10 move frames, the half is 5. Using base 4 and peak 10, frames 0–4 run
    /// at 4, 5.2, 6.4, 7.6 and 8.8, and frames 5–9 at 10, 8, 6, 4 and 2. The pause follows after
    /// frame 9.
    /// </summary>
    private void MoveBurstSplitMove()
    {
        int moveFrameCount = Mathf.Max(1, burstSplitMoveFrames);
        int halfFrameCount = Mathf.Max(1, moveFrameCount / 2);

        if (burstSplitStateFrames < halfFrameCount)
        {
            float accelerationProgress = burstSplitStateFrames / (float)halfFrameCount;
            currentSpeed = Mathf.Lerp(burstSplitBaseSpeed, burstSplitMaxSpeed, accelerationProgress);
        }
        else
        {
            // This guards the division when moveFrames is 1. In that case the half is also 1, so
            // only the base-speed frame runs.
            int secondHalfFrameCount = Mathf.Max(1, moveFrameCount - halfFrameCount);
            float decelerationProgress = (burstSplitStateFrames - halfFrameCount) / (float)secondHalfFrameCount;
            currentSpeed = Mathf.Lerp(burstSplitMaxSpeed, 0f, decelerationProgress);
        }

        MoveStraight();
        burstSplitStateFrames++;

        if (burstSplitStateFrames < moveFrameCount)
        {
            return;
        }

        StartBurstSplitPause();
    }

    /// <summary>
    /// As with the spiral pause, 0 and 1 pause frames both end after one Update.
    /// </summary>
    private void MoveBurstSplitPause()
    {
        burstSplitStateFrames++;

        if (burstSplitStateFrames < burstSplitPauseFrames)
        {
            return;
        }

        FinishBurstSplitPause();
    }

    private void FinishBurstSplitPause()
    {
        SpawnBurstSplitChildBullets();
        // The parent is deactivated even when no children could be spawned.
        gameObject.SetActive(false);
    }

    private void SpawnBurstSplitChildBullets()
    {
        if (ownerPool == null)
        {
            Debug.LogWarning("EnemyBullet could not spawn BurstSplit child bullets because ownerPool is null.");
            return;
        }

        // Only an already stored player transform is used; there is no scene search here. Without
        // one, the children are aimed straight down.
        Vector3 childMoveDirection = Vector3.down;

        if (playerTransform != null)
        {
            childMoveDirection = playerTransform.position - transform.position;
            childMoveDirection.z = 0f;

            if (childMoveDirection == Vector3.zero)
            {
                childMoveDirection = Vector3.down;
            }
        }

        ownerPool.SpawnBurstSplitChildRadialBullets(
            transform.position,
            childMoveDirection.normalized,
            burstSplitChildWayCount,
            burstSplitChildBulletSpeed,
            burstSplitChildBulletVariant);
    }

    private void StartBurstSplitPause()
    {
        burstSplitState = BurstSplitState.Pause;
        burstSplitStateFrames = 0;
        currentSpeed = 0f;
    }

    // aliveFrames를 기준으로 Slow Bullet 속도를 적용한다.
    private void CountAliveFrameAndApplySlow()
    {
        // Worked example: with slowAfterFrames at 5, Updates 1–5 move at full speed and switch to
        // slowSpeed at the end of Update 5. Any value of 1 or less switches after the first frame.
        aliveFrames++;

        if (!useSlow)
        {
            return;
        }

        if (aliveFrames >= slowAfterFrames)
        {
            currentSpeed = slowSpeed;
        }
    }

    /// <summary>
    /// The spin accumulates on the visual root every frame. During homing, ApplyVisualDirection
    /// resets the rotation each frame when alignment is on, so the spin does not build up there.
    /// </summary>
    private void RotateVisualIfNeeded()
    {
        if (!rotateVisual)
        {
            return;
        }

        Transform rotateTarget = visualRoot != null ? visualRoot : transform;
        rotateTarget.Rotate(0f, 0f, rotateSpeedDegrees * Time.deltaTime);
    }

    /// <summary>
    /// Also runs from OnEnable and every Launch, so a reused bullet never keeps an earlier spin or
    /// alignment.
    /// </summary>
    private void ResetVisualRotation()
    {
        Transform rotateTarget = visualRoot != null ? visualRoot : transform;
        rotateTarget.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// The bounds test uses only x and y, against the fixed rectangle widened by deactivateMargin.
    /// </summary>
    private void DeactivateIfOutOfGameplayArea()
    {
        Vector3 currentPosition = transform.position;

        if (currentPosition.x < minX - deactivateMargin ||
            currentPosition.x > maxX + deactivateMargin ||
            currentPosition.y < minY - deactivateMargin ||
            currentPosition.y > maxY + deactivateMargin)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A hit that PlayerHealth reports as not taking damage leaves the bullet active and flying.
    /// The same applies when no PlayerHealth is found on the collider's object.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!IsPlayer(other))
        {
            return;
        }

        PlayerHealth playerHealth = other.GetComponent<PlayerHealth>();

        if (playerHealth == null)
        {
            Debug.LogWarning("EnemyBullet hit Player, but PlayerHealth was not found.");
            return;
        }

        bool tookDamage = playerHealth.OnHitByEnemyBullet();
        if (!tookDamage)
        {
            return;
        }

        if (logPlayerHit)
        {
            Debug.Log("EnemyBullet hit Player: " + other.gameObject.name);
        }

        if (deactivateOnPlayerHit)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// None means burst-split is inactive, so MoveNonSpiral falls through to straight movement.
    /// </summary>
    private enum BurstSplitState
    {
        None,
        Move,
        Pause
    }

    /// <summary>
    /// None means the spiral is inactive. The other states run in declaration order.
    /// </summary>
    private enum SpiralState
    {
        None,
        InitialMove,
        Pause,
        SpiralMove
    }

    /// <summary>
    /// None means pause-then-homing is inactive. Homing has no exit state and lasts until
    /// deactivation.
    /// </summary>
    private enum PauseThenHomingState
    {
        None,
        InitialMove,
        Pause,
        Homing
    }

    /// <summary>
    /// The layer test runs first. The component lookup on the collider's own object is a fallback
    /// for a missing layer or a player on another layer.
    /// </summary>
    private bool IsPlayer(Collider2D other)
    {
        if (other == null)
        {
            return false;
        }

        if (playerLayer >= 0 && other.gameObject.layer == playerLayer)
        {
            return true;
        }

        return other.GetComponent<PlayerController>() != null;
    }

    /// <summary>
    /// This only clamps inspector edits. Values passed to Launch overloads are clamped separately
    /// or not at all.
    /// </summary>
    private void OnValidate()
    {
        AssignReferencesIfNeeded();

        if (speed < 0f)
        {
            speed = 0f;
        }

        if (slowSpeed < 0f)
        {
            slowSpeed = 0f;
        }

        if (slowAfterFrames < 0)
        {
            slowAfterFrames = 0;
        }

        if (deactivateMargin < 0f)
        {
            deactivateMargin = 0f;
        }

        if (rotateSpeedDegrees < 0f)
        {
            rotateSpeedDegrees = 0f;
        }
    }
}
