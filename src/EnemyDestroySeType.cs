/// <summary>
/// Four choices for an enemy's destruction: Normal, Small, Medium or Big.
/// </summary>
public enum EnemyDestroySeType
{
    Normal,
    Small,
    Medium,
    Big
}
