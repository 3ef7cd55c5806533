/// <summary>
/// Keys of the damage values in the <see cref="Parameters"/> sent by <see cref="Health"/>.
/// </summary>
public static class DamageParameter
{
    public const string Damage = "Damage";
    public const string Attacker = "Attacker";
    public const string DamageType = "DamageType";
}
