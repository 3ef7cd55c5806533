/// <summary>
/// Two attack kinds for the Chemist: LongSweep and Inhale.
/// </summary>
public enum ChemistAttackType
{
    LongSweep,
    Inhale
}
