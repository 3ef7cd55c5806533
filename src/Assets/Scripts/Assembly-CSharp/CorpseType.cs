/// <summary>
/// Two corpse kinds: Zombie, the zero value, and Human.
/// </summary>
public enum CorpseType
{
    Zombie,
    Human
}
