using System.Collections.Generic;
using Steamworks;

/// <summary>
/// A chapter as a Steam Workshop item: what is sent when publishing and what a query returns.
/// </summary>
public class SteamWorkshopItem
{
    public PublishedFileId_t FileId;
    public string Title;
    public string Description;
    public ERemoteStoragePublishedFileVisibility Visibility;
    public List<string> Tags;

    /// <summary>
    /// The folder whose content is uploaded, and the preview image uploaded with it.
    /// </summary>
    public string UpdateContentPath;
    public string UpdatePreviewPath;

    /// <summary>
    /// The folder where an installed item lies.
    /// </summary>
    public string Path;
}
