/// <summary>
/// Six Chemist states, from Inactive through attacking and inhaling to Dead.
/// </summary>
public enum ChemistState
{
    Inactive,
    Idle,
    Attacking,
    Inhale,
    PhaseChange,
    Dead
}
