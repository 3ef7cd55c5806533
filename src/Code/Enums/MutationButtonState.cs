/// <summary>
/// State of the MutationButton. Used to know which sprite to display according to the context
/// </summary>
public enum MutationButtonState
{
    /// <summary>
    /// Mutation is useable
    /// </summary>
    Useable,
    /// <summary>
    /// Mutation is active
    /// </summary>
    Selected,
    /// <summary>
    /// Mutation cannot be used since the character cannot use the specific mutation
    /// </summary>
    Disabled,
    /// <summary>
    /// Mutation is locked since the character doesn't have the mutation
    /// </summary>
    Locked
}
