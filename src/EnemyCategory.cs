/// <summary>
/// Four enemy ranks, from Common and Normal up to MidBoss and Boss.
/// </summary>
public enum EnemyCategory
{
    Common,
    Normal,
    MidBoss,
    Boss
}
