/// <summary>
/// Highlight of a character's sprites (when it can be selected or receive a mutation).
/// </summary>
public class CharacterHighlight : SpriteHighlight
{
}
