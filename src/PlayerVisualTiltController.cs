/*
 * Tilts the player's "Visual" child about its local Y axis to fake banking, driven by horizontal
 * input that another component passes in through SetHorizontalInput. Each Update first turns the
 * input into a direction and times how long that direction has been held. It then picks a target
 * angle: a small one at first, a larger one after a hold delay, with the sign opposite to the
 * input. The current angle eases toward that target at a fixed rate in degrees per second.
 * ResetTilt snaps everything back to level.
 */
using UnityEngine;

/// <summary>
/// プレイヤー見た目の左右傾き制御。
/// PlayerのVisual GameObjectだけを擬似3D的に回転させる。
///
/// 方向・仕様:
/// - 右入力を受けた場合、機体は左へ傾く。
/// - 左入力を受けた場合、機体は右へ傾く。
/// - 同じ方向の入力が一定時間以上継続した場合、傾き角を7.5度から15度に増やす。
/// - 反対方向の入力へ変わった場合、2段階目の傾きをリセットして再判定する。
///
/// 回転軸:
/// X = 0
/// Y = 傾き角
/// Z = 0
///
/// 使い方:
/// - Player直下にVisualオブジェクトを配置する。
/// - このスクリプトをPlayerに追加する。
/// - visualTransformにVisualのTransformを設定する。
/// - PlayerControllerから横移動入力量を渡す。
/// </summary>
public class PlayerVisualTiltController : MonoBehaviour
{
    [Header("References")]
[SerializeField]
    private Transform visualTransform;

    /// <summary>
    /// Input within plus or minus this value counts as neutral, so small stick drift does not tilt
    /// the visual.
    /// </summary>
    [Header("Tilt Settings")]
[SerializeField]
    private float inputThreshold = 0.1f;

    [SerializeField]
    private float tiltStep1Angle = 7.5f;

    [SerializeField]
    private float tiltStep2Angle = 15f;

    [SerializeField]
    private float step2DelaySeconds = 0.15f;

    /// <summary>
    /// At 120 with the default angles, reaching 7.5 degrees takes about 0.06 s, and swinging from
    /// -15 to +7.5 takes about 0.19 s.
    /// </summary>
    [SerializeField]
    private float tiltChangeSpeedDegrees = 120f;

    [Header("Direction")]
[SerializeField]
    private bool invertTiltDirection = false;

    [Header("Debug")]
[SerializeField]
    private bool logTilt = false;

    /// <summary>
    /// Keeps the last value passed in; only SetHorizontalInput or ResetTilt changes it.
    /// </summary>
    private float horizontalInput;

    private int currentInputDirection;
    private int previousInputDirection;

    private float sameDirectionInputSeconds;

    private float currentTiltAngle;

    private void Awake()
    {
        AssignReferencesIfNeeded();
        ResetTilt();
    }

    private void Update()
    {
        UpdateInputDirectionTimer();
        UpdateTilt();
    }

    public void SetHorizontalInput(float inputX)
    {
        horizontalInput = inputX;
    }

    /// <summary>
    /// Applies zero directly instead of easing, so the visual is level in the same frame.
    /// </summary>
    public void ResetTilt()
    {
        horizontalInput = 0f;
        currentInputDirection = 0;
        previousInputDirection = 0;
        sameDirectionInputSeconds = 0f;
        currentTiltAngle = 0f;

        ApplyTiltAngle(0f);
    }

    /// <summary>
    /// Neutral input or a change of direction restarts the hold timer, so the larger angle needs an
    /// unbroken hold in one direction.
    /// </summary>
    private void UpdateInputDirectionTimer()
    {
        currentInputDirection = GetInputDirection(horizontalInput);

        if (currentInputDirection == 0)
        {
            sameDirectionInputSeconds = 0f;
            previousInputDirection = 0;
            return;
        }

        if (currentInputDirection != previousInputDirection)
        {
            sameDirectionInputSeconds = 0f;
            previousInputDirection = currentInputDirection;
        }

        sameDirectionInputSeconds += Time.deltaTime;
    }

    private void UpdateTilt()
    {
        float targetTiltAngle = GetTargetTiltAngle();

        // MoveTowards limits each frame's change to speed times deltaTime and never overshoots the
        // target.
        currentTiltAngle = Mathf.MoveTowards(
            currentTiltAngle,
            targetTiltAngle,
            tiltChangeSpeedDegrees * Time.deltaTime
        );

        ApplyTiltAngle(currentTiltAngle);

        if (logTilt)
        {
            Debug.Log(
                $"Player Tilt - " +
                $"Input: {horizontalInput}, " +
                $"Direction: {currentInputDirection}, " +
                $"Hold Seconds: {sameDirectionInputSeconds}, " +
                $"Target: {targetTiltAngle}, " +
                $"Current: {currentTiltAngle}"
            );
        }
    }

    private float GetTargetTiltAngle()
    {
        if (currentInputDirection == 0)
        {
            return 0f;
        }

        // Example: holding right for 0.2 s with the defaults passes 0.15, so the base angle is 15,
        // the sign is -1 and the target is -15.
        float baseAngle =
            sameDirectionInputSeconds >= step2DelaySeconds
                ? tiltStep2Angle
                : tiltStep1Angle;

        float directionSign = GetTiltDirectionSign(currentInputDirection);

        return baseAngle * directionSign;
    }

    private int GetInputDirection(float inputX)
    {
        if (inputX > inputThreshold)
        {
            return 1;
        }

        if (inputX < -inputThreshold)
        {
            return -1;
        }

        return 0;
    }

    private float GetTiltDirectionSign(int inputDirection)
    {
        // Right input (1) gives a negative angle and left input a positive one; the invert flag
        // swaps both.
        float directionSign = -inputDirection;

        if (invertTiltDirection)
        {
            directionSign *= -1f;
        }

        return directionSign;
    }

    private void ApplyTiltAngle(float angle)
    {
        if (visualTransform == null)
        {
            return;
        }

        // Only Y is set, so any X or Z rotation on the visual is overwritten each frame.
        visualTransform.localRotation = Quaternion.Euler(0f, angle, 0f);
    }

    private void AssignReferencesIfNeeded()
    {
        if (visualTransform != null)
        {
            return;
        }

        Transform visualChild = transform.Find("Visual");

        if (visualChild != null)
        {
            visualTransform = visualChild;
        }
    }

    private void OnValidate()
    {
        if (inputThreshold < 0f)
        {
            inputThreshold = 0f;
        }

        if (tiltStep1Angle < 0f)
        {
            tiltStep1Angle = 0f;
        }

        if (tiltStep2Angle < 0f)
        {
            tiltStep2Angle = 0f;
        }

        if (step2DelaySeconds < 0f)
        {
            step2DelaySeconds = 0f;
        }

        if (tiltChangeSpeedDegrees < 0f)
        {
            tiltChangeSpeedDegrees = 0f;
        }

        AssignReferencesIfNeeded();
    }
}
