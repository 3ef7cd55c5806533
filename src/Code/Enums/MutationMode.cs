/// <summary>
/// Used to define the mutation settings. You want to be able to use Transformation OR Effect OR both ? Each value is an integer so the Unity inspector will allow mixed values (E.g one mutation cannot do both of those two things) 
/// </summary>
[System.Flags]
public enum MutationMode
{
    /// <summary>
    /// The mutation will change the body style of the character (will be instance if the end of the animation). This value cannot be mixed with Level mode.
    /// </summary>
    Transformation = 1,
    /// <summary>
    /// The mutation can be started as muany times as the player want. The end of the effect is based on stamina or a timer
    /// </summary>
    Effect = 2
}
