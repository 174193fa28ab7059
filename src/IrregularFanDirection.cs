/// <summary>
/// Sweep order of an irregular fan: left to right or right to left.
/// </summary>
public enum IrregularFanDirection
{
    LeftToRight,
    RightToLeft
}
