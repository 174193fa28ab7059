/// <summary>
/// Attack mode choice: no burst, a burst attack, or a super burst attack.
/// </summary>
public enum BurstAttackMode
{
    None,
    BurstAttack,
    SuperBurstAttack
}
