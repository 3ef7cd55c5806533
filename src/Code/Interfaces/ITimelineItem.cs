using System;

/// <summary>
/// Initiliaze keeps this spelling, and implementers must match it. OnChange is a System.Action, so
/// several listeners can be chained with +=.
/// </summary>
public interface ITimelineItem
{
    /// <summary>
    /// The name of the item
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// The duration of the item in seconds
    /// </summary>
    float Duration { get; set; }

    /// <summary>
    /// Specify if the item can have its duration changed
    /// </summary>
    bool Resizable { get; }

    /// <summary>
    /// The callback to call when any member is changed from the editor UI. Allows to send progress callback to more high level class that don't need value coming from specific timeline items
    /// </summary>
    Action OnChange { get; set; }

    /// <summary>
    /// Opens the item in the editor
    /// </summary>
    void OpenEditor();

    /// <summary>
    /// Initialize the timeline item with his own container
    /// </summary>
    /// <param name="itemsContainer">The item container</param>
    void Initiliaze(ITimelineContainer itemsContainer);

    /// <summary>
    /// Called when the item is created AND added to the timeline
    /// </summary>
    void OnCreate();
}
