/// <summary>
/// Six enemy bullet patterns, from normal shots to spirals and splitting bursts.
/// </summary>
public enum EnemyBulletPattern
{
    Normal,
    Random,
    IrregularFan,
    PauseThenHoming,
    Spiral,
    BurstSplit
}
