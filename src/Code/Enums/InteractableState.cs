public enum InteractableState
{
    /// <summary>
    /// The interactable is usable and ok
    /// </summary>
    Active,
    /// <summary>
    /// The interactable exists but don't behave yet
    /// </summary>
    Inactive,
    /// <summary>
    /// The interactable cannot be used but is rendered in its 'broken' state
    /// </summary>
    Broken
}

/// <summary>
/// Values are powers of two so interactor types combine in one mask; zero matches none.
/// </summary>
[System.Flags]
public enum InteractorType
{
    Human = 1,
    Zombie = 2,
    Other = 4,
}
