using UnityEngine;

/// <summary>
/// Interface to implement to allow a game object using the Activate animation
/// </summary>
interface IUiActivable
{
    /// <summary>
    /// The interface has no access modifier, so it is internal to its assembly.
    /// </summary>
    bool IsActive { get; }
    /// <summary>
    /// The game object need to implement the animation
    /// </summary>
    void Show();

    /// <summary>
    /// The animation to play on desactivation
    /// </summary>
    void Hide();
}
