/// <summary>
/// Chemist phases: Limbo, the zero value, then Phase1 and Phase2.
/// </summary>
public enum ChemistPhase
{
    Limbo,
    Phase1,
    Phase2
}
