/// <summary>
/// Rewards a bonus barrel can hold.
/// </summary>
public static class BonusBarrelReward
{
    public static class Type
    {
        public const BonusRewardType Dna = BonusRewardType.Dna;
    }
}
