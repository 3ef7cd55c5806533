using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object below is UnityEngine.Object, since System is not imported in this file.
/// </summary>
public interface ITimelineContainer
{
    string Name { get; set; }

    /// <summary>
    /// Number of item in the timeline
    /// </summary>
    int TimelineCount { get; }
    /// <summary>
    /// Return the next item in the timeline. Loops to the first item at the end
    /// </summary>
    IEnumerable<ITimelineItem> TimelineItems { get; }

    /// <summary>
    /// The parent of the container
    /// </summary>
    Object Parent { get; set; }

    /// <summary>
    /// The settings of the timeline
    /// </summary>
    ITimelineSettings Settings { get; }

    /// <summary>
    /// Add an item to the timeline
    /// </summary>
    /// <param name="item">Item to add</param>
    void AddToTimeline(ITimelineItem item);

    /// <summary>
    /// Remove an item from the timeline
    /// </summary>
    /// <param name="item">Item to remove</param>
    void RemoveFromTimeline(ITimelineItem item);

    /// <summary>
    /// Takes indices, not items. IsIndexValid can check both currentIndex and newIndex before the
    /// call.
    /// </summary>
    void MoveInTimeline(int currentIndex, int newIndex);

    /// <summary>
    /// Return if the the index is valid for the timeline
    /// </summary>
    /// <param name="index">The index to check</param>
    /// <returns>True if there is an item at the specified index, false otherwise</returns>
    bool IsIndexValid(int index);
}
