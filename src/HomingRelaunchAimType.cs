/// <summary>
/// Aim of a relaunched homing shot: a fixed direction or toward the player.
/// </summary>
public enum HomingRelaunchAimType
{
    FixedDirection,
    AimToPlayer
}
