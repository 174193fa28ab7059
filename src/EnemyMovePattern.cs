/// <summary>
/// Five ways an enemy moves, from straight flight to boss-like movement.
/// </summary>
public enum EnemyMovePattern
{
    Straight,
    StopAndRetreat,
    FreeDirection,
    HomingToPlayer,
    BossLike
}
