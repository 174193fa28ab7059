/// <summary>
/// How an enemy aims: at the player, a fixed direction, or a random range.
/// </summary>
public enum EnemyAimType
{
    AimAtPlayer,
    FixedDirection,
    RandomRange
}
