/// <summary>
/// Fight stages in declared order: a cutscene, then phases one to three.
/// </summary>
public enum BrainPhase
{
    Cutscene,
    Phase1,
    Phase2,
    Phase3
}
