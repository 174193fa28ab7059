/*
 * Moves a 2D enemy each frame by one of several patterns, and hides it once it leaves the play
 * area after having been inside it. Each Update advances a seconds clock and lets the chosen
 * pattern set currentMoveDirection, and for some patterns the root rotation. It then turns the
 * sprite to match if enabled, moves by direction times a pattern-dependent speed times deltaTime,
 * clamps the boss hover and tests the play area. Configure and OnEnable reset all per-run state,
 * so a reused object starts fresh, and OnValidate keeps the serialized settings in range.
 */
using UnityEngine;

/// <summary>
/// 敵の移動パターンを管理するクラス
///
/// 対応パターン:
/// 1. Straight
///    一定方向に直進する
///
/// 2. StopAndRetreat
///    musha.exe の敵軌道 2 を参考に、
///    指定フレーム数だけ直進し、
///    その後指定フレーム数だけ停止し、
///    最後に撤退する
///
/// 3. FreeDirection
///    東西南北の自機狙い弾のように、
///    指定した固定方向へ直進する
///
/// 4. HomingToPlayer
///    初期方向から自機方向へ徐々に向きを変えて進む
///    musha.exe 東・西・南・北・隅のような自機狙い弾用
///
/// 5. BossLike
///    画面上部から登場して中央付近で滞空し、
///    時間経過後に上方向へ逃げる
///    ボス風挙動用
///
/// - 画面外へ出た瞬間に即座に消えるのではなく、
///   まず画面内に1回入ったことを確認してから、
///   再び画面外へ出たら DeactivateIfOutOfGameplayArea() で消える
/// - これにより、スポーン直後に見えずに消失する問題を防ぐ
/// - 移動方向に合わせて向きを変えたい場合は alignVisualToMoveDirection を ON にする
/// - Straight / FreeDirection で敵本体ごと向きを合わせたい場合は rotateWholeObjectToMoveDirection を ON にする
/// - どちらも OFF の場合、有効化時に回転をリセットする
/// </summary>
public class EnemyMover : MonoBehaviour
{
    /// <summary>
    /// Lets frame-based timings work at any real frame rate: at 60, 2.0 s of elapsed time counts as
    /// frame 120.
    /// </summary>
    private const float TargetFrameRate = 60f;

    [SerializeField] private EnemyMovePattern movePattern;

    [Header("Visual Alignment")]
    [SerializeField] private bool alignVisualToMoveDirection = false;

    [Header("Whole Object Direction")]
    [Tooltip("If enabled, rotates this enemy root transform to face its move direction. Collider and child objects rotate together.")]
    [SerializeField] private bool rotateWholeObjectToMoveDirection = false;

    /// <summary>
    /// Seconds since the last reset; drives both the StopAndRetreat phases and the BossLike stay
    /// timer.
    /// </summary>
    private float elapsedTimeSeconds;
    /// <summary>
    /// Direction Move uses this frame; it can differ from moveDirection, being zero while stopped,
    /// reversed on retreat or turned while homing.
    /// </summary>
    private Vector2 currentMoveDirection;
    private Transform playerTransform;
    /// <summary>
    /// Set once the bounds overlap the area; until then being outside never deactivates, so an
    /// enemy spawned off screen survives its approach.
    /// </summary>
    private bool hasEnteredGameplayArea;
    /// <summary>
    /// Both caches are filled lazily by GetVisibleOrColliderBounds on first need.
    /// </summary>
    private SpriteRenderer cachedSpriteRenderer;
    private Collider2D cachedCollider2D;

    // Boss-like move state
    private bool bossReachedEntryStopPosition;
    private bool bossStayTimeEnded;
    private bool bossEscaping;
    /// <summary>
    /// Counts down in seconds; at or below zero a new hover direction is picked.
    /// </summary>
    private float bossRandomDirectionTimer;
    /// <summary>
    /// Centre of the hover clamp box, replaced by the stop position when entry ends.
    /// </summary>
    private Vector3 bossHoverCenterPosition;

    /// <summary>
    /// Floors, so frame n is reached only after the full n/60 s: 1.99 s is frame 119.
    /// </summary>
    private int ElapsedFrames => Mathf.FloorToInt(elapsedTimeSeconds * TargetFrameRate);

    /// <summary>
    /// 有効化時
    /// </summary>
    private void OnEnable()
    {
        // Resetting here gives an object that is disabled and re-enabled a fresh run with its
        // current settings.
        ResetMover();
    }

    /// <summary>
    /// 毎フレーム更新
    /// </summary>
    private void Update()
    {
        UpdateElapsedTime();
        // The direction must be decided before alignment and movement so the rotation and the
        // motion use the same value.
        UpdateMoveDirectionByPattern();

        AlignVisualToCurrentMoveDirection();

        Move();
        // Clamping after Move pulls a hovering boss back into its box in the same frame, before
        // the area test sees the position.
        ClampBossHoverPositionIfNeeded();
        DeactivateIfOutOfGameplayArea();
    }

    /// <summary>
    /// EnemyMovePattern に紐付いたパラメータを使って敵を初期化する
    /// </summary>
    public void Configure(float speed, Vector2 direction, EnemyMovePattern pattern, Transform player)
    {
        // Overrides the serialized speed, pattern and player; a zero direction falls back to down,
        // otherwise it is normalized so speed alone sets distance per second, e.g. (3,4) becomes
        // (0.6,0.8).
        moveSpeed = speed;
        movePattern = pattern;
        playerTransform = player;

        if (direction == Vector2.zero)
        {
            moveDirection = Vector2.down;
        }
        else
        {
            moveDirection = direction.normalized;
        }

        // ResetMover copies the new moveDirection into currentMoveDirection, so it must come after
        // the assignments above.
        ResetMover();
    }

    /// <summary>
    /// 敵の移動状態を初期化する
    /// </summary>
    private void ResetMover()
    {
        elapsedTimeSeconds = 0.0f;
        currentMoveDirection = moveDirection;
        hasEnteredGameplayArea = false;

        // With neither rotation option on, rotation left over from an earlier run is cleared; with
        // either on, rotation is left for the alignment code to set.
        if (!alignVisualToMoveDirection && !rotateWholeObjectToMoveDirection)
        {
            transform.rotation = Quaternion.identity;
        }

        bossReachedEntryStopPosition = false;
        bossStayTimeEnded = false;
        bossEscaping = false;
        bossRandomDirectionTimer = 0.0f;
        bossHoverCenterPosition = transform.position;
    }

    /// <summary>
    /// 経過時間を更新する
    /// </summary>
    private void UpdateElapsedTime()
    {
        elapsedTimeSeconds += Time.deltaTime;
    }

    /// <summary>
    /// 移動パターンに応じた移動方向を更新する
    /// </summary>
    private void UpdateMoveDirectionByPattern()
    {
        switch (movePattern)
        {
            case EnemyMovePattern.Straight:
                {
                    UpdateStraightMoveDirection();
                    break;
                }
            case EnemyMovePattern.StopAndRetreat:
                {
                    UpdateStopAndRetreatMoveDirection();
                    break;
                }
            case EnemyMovePattern.FreeDirection:
                {
                    UpdateFreeDirectionMoveDirection();
                    break;
                }
            case EnemyMovePattern.HomingToPlayer:
                {
                    UpdateHomingToPlayerMoveDirection();
                    break;
                }
            case EnemyMovePattern.BossLike:
                {
                    UpdateBossLikeMoveDirection();
                    break;
                }
            // Unknown enum values fall back to straight movement.
            default:
                {
                    UpdateStraightMoveDirection();
                    break;
                }
        }
    }

    /// <summary>
    /// Straight 用の移動方向更新
    /// </summary>
    private void UpdateStraightMoveDirection()
    {
        // Re-reads moveDirection every frame, so the heading stays fixed unless moveDirection
        // itself changes.
        currentMoveDirection = moveDirection;
        ApplyWholeObjectDirection(currentMoveDirection);
    }

    /// <summary>
    /// FreeDirection 用の移動方向更新
    ///
    /// 東西南北などの固定方向に飛ばす敵。
    /// 敵本体ごと回転させたい場合は rotateWholeObjectToMoveDirection を ON にする。
    /// </summary>
    private void UpdateFreeDirectionMoveDirection()
    {
        // Same steps as Straight: the serialized or configured direction is used unchanged.
        currentMoveDirection = moveDirection;
        ApplyWholeObjectDirection(currentMoveDirection);
    }

    /// <summary>
    /// HomingToPlayer 用の移動方向更新
    /// </summary>
    private void UpdateHomingToPlayerMoveDirection()
    {
        // Without a player the heading is left as is, so the enemy keeps going straight.
        if (playerTransform == null)
        {
            return;
        }

        Vector2 toPlayer = (Vector2)playerTransform.position - (Vector2)transform.position;

        // Standing exactly on the player gives no direction to turn to, so the heading is kept.
        if (toPlayer == Vector2.zero)
        {
            return;
        }

        Vector2 targetDirection = toPlayer.normalized;

        // A zero heading cannot be rotated: fall back to moveDirection, and if that is zero too,
        // snap straight to the target.
        if (currentMoveDirection == Vector2.zero)
        {
            currentMoveDirection = moveDirection;
        }

        if (currentMoveDirection == Vector2.zero)
        {
            currentMoveDirection = targetDirection;
            return;
        }

        // Turn limit for this frame: at 180 degrees per second and 1/60 s per frame, that is 3
        // degrees (about 0.052 rad).
        float maxRadiansDelta = homingTurnSpeedDegrees * Mathf.Deg2Rad * Time.deltaTime;

        Vector3 current3D = currentMoveDirection;
        Vector3 target3D = targetDirection;

        // RotateTowards turns by at most that angle without changing length (magnitude delta 0);
        // the result is renormalized to drop drift.
        Vector3 rotated = Vector3.RotateTowards(current3D, target3D, maxRadiansDelta, 0.0f);
        currentMoveDirection = new Vector2(rotated.x, rotated.y).normalized;
    }

    /// <summary>
    /// StopAndRetreat 用の移動方向更新
    /// </summary>
    private void UpdateStopAndRetreatMoveDirection()
    {
        // With 120 and 60: frames 0 to 119 move along moveDirection, 120 to 179 stand still, and
        // from 180 on the enemy moves back along -moveDirection.
        int elapsedFrames = ElapsedFrames;

        if (elapsedFrames < straightFrames)
        {
            currentMoveDirection = moveDirection;
            return;
        }

        if (elapsedFrames < straightFrames + stopFrames)
        {
            currentMoveDirection = Vector2.zero;
            return;
        }

        currentMoveDirection = -moveDirection;
    }

    /// <summary>
    /// 敵の回転を現在の移動方向に合わせる。
    ///
    /// 回転させたくない敵では alignVisualToMoveDirection を OFF にする。
    /// </summary>
    private void AlignVisualToCurrentMoveDirection()
    {
        if (!alignVisualToMoveDirection)
        {
            return;
        }

        // A zero direction is skipped so a stopped enemy keeps its last facing instead of snapping
        // to angle 0.
        if (currentMoveDirection == Vector2.zero)
        {
            return;
        }

        // Atan2 gives the angle from +x; with the -90 offset, moving down (-90°) gives -180°,
        // turning an up-facing sprite to face down.
        float angle = Mathf.Atan2(currentMoveDirection.y, currentMoveDirection.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle + visualAngleOffsetDegrees);
    }

    /// <summary>
    /// 敵本体ごと指定方向に向ける。
    /// Collider や子オブジェクトも一緒に回転する。
    /// </summary>
    private void ApplyWholeObjectDirection(Vector2 direction)
    {
        // Only Straight and FreeDirection call this; if alignVisualToMoveDirection is also on, it
        // runs later in Update and its rotation wins.
        if (!rotateWholeObjectToMoveDirection)
        {
            return;
        }

        if (direction == Vector2.zero)
        {
            return;
        }

        // With the default offset of 90, moving right (0°) gives a rotation of 90°.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle + wholeObjectAngleOffsetDegrees);
    }

    /// <summary>
    /// BossLike 用の移動方向更新
    /// 
    /// 1. 画面上部から中央付近へ下降して停止
    /// 2. 停止中は上下左右に移動
    /// 3. 指定秒数経過後に上方向へ逃げる
    /// </summary>
    private void UpdateBossLikeMoveDirection()
    {
        // Phases run in order: entry, hover, escape. Each flag only ever turns true until
        // ResetMover clears it.
        if (!bossReachedEntryStopPosition)
        {
            UpdateBossEntryMoveDirection();
            return;
        }

        if (bossEscaping)
        {
            currentMoveDirection = Vector2.up;
            return;
        }

        UpdateBossStayTimer();

        if (bossStayTimeEnded)
        {
            StartBossEscape();
            return;
        }

        UpdateBossRandomMoveDirection();
    }

    /// <summary>
    /// BossLike 登場時の移動方向更新
    /// </summary>
    private void UpdateBossEntryMoveDirection()
    {
        // At or below the stop line, y is snapped to it so a large step's overshoot does not shift
        // the hover box; a boss spawned below the line is moved up to it.
        if (transform.position.y <= bossEntryStopY)
        {
            Vector3 clampedPosition = transform.position;
            clampedPosition.y = bossEntryStopY;
            transform.position = clampedPosition;

            bossReachedEntryStopPosition = true;
            // Zeroing the timer makes the first hover direction get picked on the next frame.
            bossRandomDirectionTimer = 0.0f;
            bossHoverCenterPosition = clampedPosition;
            currentMoveDirection = Vector2.zero;
            return;
        }

        // Entry ignores moveDirection and always descends.
        currentMoveDirection = Vector2.down;
    }

    /// <summary>
    /// BossLike の滞在時間を更新
    /// </summary>
    private void UpdateBossStayTimer()
    {
        if (bossStayTimeEnded)
        {
            return;
        }

        // Compares against total time since reset, so entry time counts toward the stay: with 30 s
        // and a 4 s descent the boss hovers for about 26 s.
        if (elapsedTimeSeconds < bossStaySeconds)
        {
            return;
        }

        bossStayTimeEnded = true;
    }

    /// <summary>
    /// BossLike の逃走開始
    /// </summary>
    private void StartBossEscape()
    {
        bossEscaping = true;
        currentMoveDirection = Vector2.up;
    }

    /// <summary>
    /// BossLike の停止中ランダム移動方向更新
    /// </summary>
    private void UpdateBossRandomMoveDirection()
    {
        // The timer can overshoot below zero by up to one frame; it is reset to the full interval,
        // not carried over.
        bossRandomDirectionTimer -= Time.deltaTime;

        if (bossRandomDirectionTimer > 0.0f)
        {
            return;
        }

        currentMoveDirection = GetRandomEightDirection();
        bossRandomDirectionTimer = bossRandomDirectionChangeInterval;
    }

    /// <summary>
    /// 8方向のランダムな移動方向を返す
    /// </summary>
    private Vector2 GetRandomEightDirection()
    {
        // The int overload excludes the upper bound, so the index is 0 to 7 and the default case
        // is not reached.
        int randomIndex = Random.Range(0, 8);

        switch (randomIndex)
        {
            case 0:
                {
                    return Vector2.up;
                }
            case 1:
                {
                    return Vector2.down;
                }
            case 2:
                {
                    return Vector2.left;
                }
            case 3:
                {
                    return Vector2.right;
                }
            case 4:
                {
                    // Diagonals are normalized (about 0.707 per axis) so they move no faster than
                    // straight directions.
                    return new Vector2(1.0f, 1.0f).normalized;
                }
            case 5:
                {
                    return new Vector2(-1.0f, 1.0f).normalized;
                }
            case 6:
                {
                    return new Vector2(1.0f, -1.0f).normalized;
                }
            case 7:
                {
                    return new Vector2(-1.0f, -1.0f).normalized;
                }
            default:
                {
                    return Vector2.zero;
                }
        }
    }

    /// <summary>
    /// 移動処理
    /// </summary>
    private void Move()
    {
        float currentMoveSpeed = GetCurrentMoveSpeed();

        // Z is kept at 0 so movement never changes depth.
        Vector3 movement = new Vector3(
            currentMoveDirection.x,
            currentMoveDirection.y,
            0.0f
        ) * currentMoveSpeed;

        transform.position += movement * Time.deltaTime;
    }

    /// <summary>
    /// 現在の移動速度を返す
    /// </summary>
    private float GetCurrentMoveSpeed()
    {
        // Escaping is checked first because bossReachedEntryStopPosition stays true during the
        // escape.
        if (movePattern == EnemyMovePattern.BossLike && bossEscaping)
        {
            return bossEscapeSpeed;
        }

        if (movePattern == EnemyMovePattern.BossLike && bossReachedEntryStopPosition)
        {
            return bossHoverMoveSpeed;
        }

        return moveSpeed;
    }

    /// <summary>
    /// BossLike の停止中移動を指定範囲内にクランプする
    /// </summary>
    private void ClampBossHoverPositionIfNeeded()
    {
        if (movePattern != EnemyMovePattern.BossLike)
        {
            return;
        }

        if (!bossReachedEntryStopPosition)
        {
            return;
        }

        // The clamp applies only during hover, so the escaping boss can leave the box.
        if (bossStayTimeEnded || bossEscaping)
        {
            return;
        }

        Vector3 position = transform.position;

        // A square of half-size bossHoverRangeUnits around the centre: with centre (5,5) and 1.25,
        // x and y are held between 3.75 and 6.25.
        float minHoverX = bossHoverCenterPosition.x - bossHoverRangeUnits;
        float maxHoverX = bossHoverCenterPosition.x + bossHoverRangeUnits;
        float minHoverY = bossHoverCenterPosition.y - bossHoverRangeUnits;
        float maxHoverY = bossHoverCenterPosition.y + bossHoverRangeUnits;

        position.x = Mathf.Clamp(position.x, minHoverX, maxHoverX);
        position.y = Mathf.Clamp(position.y, minHoverY, maxHoverY);

        transform.position = position;
    }

    /// <summary>
    /// ゲーム画面外に出たら非表示にする
    ///
    /// 敵の見た目・移動判定に使われているSpriteRenderer/Collider2Dの
    /// 範囲が一度ゲーム画面内に入ってから、再び外に出たら消す。
    /// Colliderを移動回転させても、画面外判定はZ軸回転させないAABB扱いにする。
    /// スポーン直後の見えないオブジェクトを即座に殺さないようにする。
    /// </summary>
    private void DeactivateIfOutOfGameplayArea()
    {
        // Uses the axis-aligned bounds widened by the margin on every side: with the defaults the
        // area is x -3.5 to 13.5 and y -11 to 11.
        Bounds bounds = GetVisibleOrColliderBounds();

        bool isInsideGameplayArea =
            bounds.max.x >= minX - deactivateMargin &&
            bounds.min.x <= maxX + deactivateMargin &&
            bounds.max.y >= minY - deactivateMargin &&
            bounds.min.y <= maxY + deactivateMargin;

        if (isInsideGameplayArea)
        {
            hasEnteredGameplayArea = true;
            return;
        }

        if (!hasEnteredGameplayArea)
        {
            return;
        }

        // Reached only when the bounds lie entirely past at least one widened edge.
        bool isOutOfGameplayArea =
            bounds.max.x < minX - deactivateMargin ||
            bounds.min.x > maxX + deactivateMargin ||
            bounds.max.y < minY - deactivateMargin ||
            bounds.min.y > maxY + deactivateMargin;

        if (isOutOfGameplayArea)
        {
            // Deactivating rather than destroying leaves the object for reuse; OnEnable resets its
            // state when it is enabled again.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 画面内外判定用の範囲を取得する。
    /// SpriteRenderer があればその bounds、なければ Collider2D の bounds、
    /// どちらもなければ位置だけの範囲を返す。
    /// </summary>
    private Bounds GetVisibleOrColliderBounds()
    {
        // Sprite bounds take priority over the collider; while nothing is found, the search is
        // retried on every call.
        if (cachedSpriteRenderer == null)
        {
            cachedSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
        }

        if (cachedSpriteRenderer != null)
        {
            return cachedSpriteRenderer.bounds;
        }

        if (cachedCollider2D == null)
        {
            cachedCollider2D = GetComponentInChildren<Collider2D>();
        }

        if (cachedCollider2D != null)
        {
            return cachedCollider2D.bounds;
        }

        // A zero-size box at the position turns the area test into a point check.
        return new Bounds(transform.position, Vector3.zero);
    }

    /// <summary>
    /// Editor hook that clamps speeds, times, frame counts and ranges to non-negative, keeps the
    /// hover interval at least 0.1 s, and normalizes moveDirection the same way Configure does.
    /// </summary>
    private void OnValidate()
    {
        if (moveSpeed < 0.0f)
        {
            moveSpeed = 0.0f;
        }

        if (bossHoverMoveSpeed < 0.0f)
        {
            bossHoverMoveSpeed = 0.0f;
        }

        if (bossRandomDirectionChangeInterval < 0.1f)
        {
            bossRandomDirectionChangeInterval = 0.1f;
        }

        if (bossHoverRangeUnits < 0.0f)
        {
            bossHoverRangeUnits = 0.0f;
        }

        if (bossStaySeconds < 0.0f)
        {
            bossStaySeconds = 0.0f;
        }

        if (bossEscapeSpeed < 0.0f)
        {
            bossEscapeSpeed = 0.0f;
        }

        if (homingTurnSpeedDegrees < 0.0f)
        {
            homingTurnSpeedDegrees = 0.0f;
        }

        if (moveDirection == Vector2.zero)
        {
            moveDirection = Vector2.down;
        }
        else
        {
            moveDirection = moveDirection.normalized;
        }

        if (straightFrames < 0)
        {
            straightFrames = 0;
        }

        if (stopFrames < 0)
        {
            stopFrames = 0;
        }

        if (deactivateMargin < 0.0f)
        {
            deactivateMargin = 0.0f;
        }

        // A NaN offset would make every whole-object rotation NaN, so it returns to the default.
        if (float.IsNaN(wholeObjectAngleOffsetDegrees))
        {
            wholeObjectAngleOffsetDegrees = 90.0f;
        }
    }

    /// <summary>
    /// moveSpeed is in world units per second.
    /// </summary>
    [Header("Movement")]
    [SerializeField] private float moveSpeed = 3.0f;
    [SerializeField] private Vector2 moveDirection = Vector2.down;

    /// <summary>
    /// Counts are in 60-per-second frames derived from elapsed time.
    /// </summary>
    [Header("Stop And Retreat")]
    [SerializeField] private int straightFrames = 120;
    [SerializeField] private int stopFrames = 60;

    // BossLike 用
    [Header("Boss Like")]
    [SerializeField] private float bossEntryStopY = 5.0f;
    /// <summary>
    /// Hover and escape speeds replace moveSpeed in the matching BossLike phases.
    /// </summary>
    [SerializeField] private float bossHoverMoveSpeed = 1.5f;
    [SerializeField] private float bossRandomDirectionChangeInterval = 1.0f;
    [SerializeField] private float bossHoverRangeUnits = 1.25f;
    [SerializeField] private float bossStaySeconds = 30.0f;
    [SerializeField] private float bossEscapeSpeed = 10.0f;

    [Header("Homing")]
    [SerializeField] private float homingTurnSpeedDegrees = 180.0f;

    // alignVisualToMoveDirection で向きを合わせる場合の角度補正。
    // 上向きの画像への補正用。
    [SerializeField] private float visualAngleOffsetDegrees = -90.0f;

    [Tooltip("Angle offset used when rotating the whole enemy root. Use this when the original sprite faces down/up/right/left.")]
    [SerializeField] private float wholeObjectAngleOffsetDegrees = 90.0f;

    // 敵に対して以下の範囲を超えたら、Updateで消去する
    [Header("Gameplay Area")]
    [SerializeField] private float minX = -2.5f;
    [SerializeField] private float maxX = 12.5f;
    [SerializeField] private float minY = -10.0f;
    [SerializeField] private float maxY = 10.0f;
    /// <summary>
    /// Added on every side of the area above before an enemy counts as outside.
    /// </summary>
    [SerializeField] private float deactivateMargin = 1.0f;

}
