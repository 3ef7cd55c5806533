/// <summary>
/// Down, held and up queries, plus an up check that ignores modifiers.
/// </summary>
public interface IPressableInput
{
    bool IgnoreUpModifier { get; set; }

    bool IsDown();
		
    bool IsHeldDown();
		
    bool IsUp();

    bool IsUpIgnoreModifier();
}
