/// <summary>
/// Three character kinds: Player, the zero value, Cop and Inhuman.
/// </summary>
public enum CharacterType
{
    Player,
    Cop,
    Inhuman
}
