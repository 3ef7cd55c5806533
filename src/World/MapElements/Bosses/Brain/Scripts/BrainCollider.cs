/// <summary>
/// Four brain hit areas: a left and right lobe and shield.
/// </summary>
public enum BrainCollider
{
    LeftLobe,
    RightLobe,
    LeftShield,
    RightShield
}
