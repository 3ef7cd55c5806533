/// <summary>
/// Bonus reward kind: Dna, a mutation, or both together.
/// </summary>
public enum BonusRewardType
{
    Dna,
    Mutation,
    Both
}
