/*
 * Moves the player each frame from combined keyboard and gamepad input at moveSpeed units per
 * second, then clamps the position to a fixed rectangle. The order is: read input, pass the
 * horizontal part to an optional tilt controller, move, clamp. SetControlEnabled stops movement
 * but keeps feeding zero input to the tilt controller.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// プレイヤーの移動を管理する。
/// 当たり判定、被弾処理、弾発射は別クラスで管理する。
/// </summary>
public class PlayerController : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float moveSpeed = 10f;

    [Header("Move Limits")]
    [SerializeField] private float minX = -2f;
    [SerializeField] private float maxX = 12f;
    [SerializeField] private float minY = -9.5f;
    [SerializeField] private float maxY = 9.5f;

    [Header("Gamepad")]
    [SerializeField] private float stickDeadZone = 0.2f;

    [Header("Visual")]
    [SerializeField] private PlayerVisualTiltController visualTiltController;

    [Header("Debug")]
    [SerializeField] private bool showHitboxGizmo = true;
    [SerializeField] private float hitboxRadius = 0.125f;
    [SerializeField] private Color hitboxGizmoColor = Color.yellow;

    private bool canControl = true;
    private Vector2 moveInput;

    public bool CanControl => canControl;

    private void Awake()
    {
        AssignReferencesIfNeeded();
    }

    private void Update()
    {
        if (canControl == false)
        {
            // The tilt controller is still updated, with a horizontal input of 0 rather than the
            // last value held.
            moveInput = Vector2.zero;
            UpdateVisualTilt();
            return;
        }

        ReadMoveInput();
        UpdateVisualTilt();
        Move();
        ClampPosition();
    }

    public void SetControlEnabled(bool enabled)
    {
        canControl = enabled;

        if (canControl == false)
        {
            moveInput = Vector2.zero;
        }
    }

    private void ReadMoveInput()
    {
        Vector2 keyboardInput = ReadKeyboardInput();
        Vector2 gamepadInput = ReadGamepadInput();

        // Example: right and up keys give (1, 1), squared length 2, normalized to about (0.707,
        // 0.707), so diagonals are not faster. Keyboard plus stick in the same direction is also
        // capped at length 1.
        moveInput = keyboardInput + gamepadInput;

        if (moveInput.sqrMagnitude > 1f)
        {
            moveInput = moveInput.normalized;
        }
    }

    private Vector2 ReadKeyboardInput()
    {
        float x = 0f;
        float y = 0f;

        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
        {
            x -= 1f;
        }

        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
        {
            x += 1f;
        }

        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
        {
            y += 1f;
        }

        if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
        {
            y -= 1f;
        }

        return new Vector2(x, y);
    }

    private Vector2 ReadGamepadInput()
    {
        if (Gamepad.current == null)
        {
            return Vector2.zero;
        }

        Vector2 stickInput = Gamepad.current.leftStick.ReadValue();
        Vector2 dpadInput = Gamepad.current.dpad.ReadValue();

        // Compares squared lengths. With a 0.2 dead zone, any stick reading shorter than 0.2
        // (squared 0.04) counts as zero.
        if (stickInput.sqrMagnitude < stickDeadZone * stickDeadZone)
        {
            stickInput = Vector2.zero;
        }

        Vector2 adjustedStickInput = stickInput;

        // Any d-pad press replaces the stick input entirely; the two are not combined.
        if (dpadInput != Vector2.zero)
        {
            adjustedStickInput = dpadInput;
        }

        return adjustedStickInput;
    }

    private void UpdateVisualTilt()
    {
        if (visualTiltController == null)
        {
            return;
        }

        visualTiltController.SetHorizontalInput(moveInput.x);
    }

    private void Move()
    {
        Vector3 velocity = new Vector3(moveInput.x, moveInput.y, 0f) * moveSpeed;
        // Scaled by deltaTime, so the speed does not depend on frame rate. At 10 units/s and 60
        // fps the player moves about 0.167 units per frame.
        transform.position += velocity * Time.deltaTime;
    }

    private void ClampPosition()
    {
        Vector3 position = transform.position;

        // Clamping after the move means the player never ends a frame outside the limits.
        float clampedX = Mathf.Clamp(position.x, minX, maxX);
        float clampedY = Mathf.Clamp(position.y, minY, maxY);

        transform.position = new Vector3(clampedX, clampedY, position.z);
    }

    private void AssignReferencesIfNeeded()
    {
        if (visualTiltController == null)
        {
            visualTiltController = GetComponent<PlayerVisualTiltController>();
        }
    }

    private void OnDrawGizmos()
    {
        if (showHitboxGizmo == false)
        {
            return;
        }

        Gizmos.color = hitboxGizmoColor;
        // Draws only the configured radius; it is not read from any collider.
        Gizmos.DrawWireSphere(transform.position, hitboxRadius);
    }
}
