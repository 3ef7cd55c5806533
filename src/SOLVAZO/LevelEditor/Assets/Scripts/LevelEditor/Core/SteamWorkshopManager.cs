/*
 * Wraps Steam UGC calls that list subscribed, installed items, create an item and upload its
 * content. Each request sets a CallResult whose callback builds event arguments and raises
 * QueryCompleted, ItemCreated or ItemUpdated. When Steam is not initialized, the same events
 * receive a failed result at once. Creation chains into an update: a successful create fills in
 * the file id and submits the content. A failed create raises ItemUpdated with the creation's
 * result, so each creation attempt ends with an ItemUpdated once Steam answers.
 */
using System;
using System.Collections.Generic;
using Steamworks;

/// <summary>
/// Publishes chapters to the Steam Workshop and lists the installed ones.
/// Every request goes through Steam: without a signed-in Steam it fails, and the failure is reported
/// through the same events as an answer.
/// </summary>
public class SteamWorkshopManager : ComponentSingleton<SteamWorkshopManager>
{
    public class UgcQueryCompletedEventArgs
    {
        public bool Success;
        public SteamUGCQueryCompleted_t Result;
        public List<SteamWorkshopItem> Items = new List<SteamWorkshopItem>();
    }

    public class ItemCreatedEventArgs
    {
        public bool Success;
        public CreateItemResult_t Result;
        public SteamWorkshopItem Item;
    }

    public class ItemUpdatedEventArgs
    {
        public bool Success;
        public SubmitItemUpdateResult_t Result;
        public SteamWorkshopItem Item;
    }

    public Action<UgcQueryCompletedEventArgs> QueryCompleted;
    public Action<ItemCreatedEventArgs> ItemCreated;
    public Action<ItemUpdatedEventArgs> ItemUpdated;

    /// <summary>
    /// Each kind of request has one CallResult, which every request of that kind reuses.
    /// </summary>
    private readonly CallResult<SteamUGCQueryCompleted_t> queryCompletedResult = CallResult<SteamUGCQueryCompleted_t>.Create();
    private readonly CallResult<CreateItemResult_t> itemCreatedResult = CallResult<CreateItemResult_t>.Create();
    private readonly CallResult<SubmitItemUpdateResult_t> itemUpdatedResult = CallResult<SubmitItemUpdateResult_t>.Create();

    protected override void OnCreate()
    {
        base.OnCreate();
        // The object survives scene loads, so a request sent in one scene is still answered after
        // a load.
        DontDestroyOnLoad();
    }

    /// <summary>
    /// Asks Steam for the subscribed workshop items; QueryCompleted receives those installed.
    /// Returns false when the query could not be sent.
    /// </summary>
    public bool QueryInstalledItems()
    {
        if (!SteamManager.Initialized)
        {
            // Success keeps its default of false; only the result code is set to failure.
            if (QueryCompleted != null)
                QueryCompleted(new UgcQueryCompletedEventArgs { Result = new SteamUGCQueryCompleted_t { m_eResult = EResult.k_EResultFail } });
            return false;
        }

        // The array is sized from the subscribed count. The value returned by GetSubscribedItems
        // is the number of entries actually filled, and only that many ids are queried.
        var fileIds = new PublishedFileId_t[SteamUGC.GetNumSubscribedItems()];
        var count = SteamUGC.GetSubscribedItems(fileIds, (uint)fileIds.Length);
        // The details query covers every subscribed item; OnQueryCompleted filters out the ones
        // that are not installed.
        queryCompletedResult.Set(SteamUGC.SendQueryUGCRequest(SteamUGC.CreateQueryUGCDetailsRequest(fileIds, count)), OnQueryCompleted);
        return true;
    }

    /// <summary>
    /// Creates a new workshop item then uploads its content. ItemCreated, then ItemUpdated, receive the answers.
    /// </summary>
    public void CreateWorkshopItem(SteamWorkshopItem item)
    {
        if (!SteamManager.Initialized)
        {
            // Reported as a failed creation, which also raises a failed ItemUpdated through
            // OnItemCreated.
            OnItemCreated(item, new CreateItemResult_t { m_eResult = EResult.k_EResultFail }, false);
            return;
        }

        // The lambda captures the item so the callback can write the new file id into it.
        itemCreatedResult.Set(SteamUGC.CreateItem(SteamUtils.GetAppID(), EWorkshopFileType.k_EWorkshopFileTypeCommunity), (result, ioFailure) => OnItemCreated(item, result, ioFailure));
    }

    /// <summary>
    /// Uploads the content of an existing workshop item. ItemUpdated receives the answer.
    /// </summary>
    public void UpdateWorkshopItem(SteamWorkshopItem item)
    {
        if (!SteamManager.Initialized)
        {
            OnItemUpdated(item, new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultFail }, false);
            return;
        }

        // Each setter queues a change on the update handle; nothing is uploaded until
        // SubmitItemUpdate.
        var handle = SteamUGC.StartItemUpdate(SteamUtils.GetAppID(), item.FileId);
        SteamUGC.SetItemTitle(handle, item.Title);
        SteamUGC.SetItemDescription(handle, item.Description);
        SteamUGC.SetItemVisibility(handle, item.Visibility);
        SteamUGC.SetItemContent(handle, item.UpdateContentPath);
        // No preview is sent when the path is null.
        if (item.UpdatePreviewPath != null)
            SteamUGC.SetItemPreview(handle, item.UpdatePreviewPath);
        itemUpdatedResult.Set(SteamUGC.SubmitItemUpdate(handle, null), (result, ioFailure) => OnItemUpdated(item, result, ioFailure));
    }

    private void OnQueryCompleted(SteamUGCQueryCompleted_t result, bool ioFailure)
    {
        var args = new UgcQueryCompletedEventArgs { Success = !ioFailure && result.m_eResult == EResult.k_EResultOK, Result = result };
        // Success is part of the loop condition, so a failed query adds no items.
        for (uint i = 0; args.Success && i < result.m_unNumResultsReturned; i++)
        {
            SteamUGCDetails_t details;
            ulong sizeOnDisk;
            string folder;
            uint timeStamp;
            // An item is listed only when both its details and its install info can be read, so
            // subscribed items that are not installed are skipped. The install folder is read with
            // a 1024-character limit.
            if (SteamUGC.GetQueryUGCResult(result.m_handle, i, out details) && SteamUGC.GetItemInstallInfo(details.m_nPublishedFileId, out sizeOnDisk, out folder, 1024, out timeStamp))
                args.Items.Add(new SteamWorkshopItem { FileId = details.m_nPublishedFileId, Title = details.m_rgchTitle, Description = details.m_rgchDescription, Visibility = details.m_eVisibility, Path = folder });
        }
        // The handle is released after reading, whether or not the query succeeded, so its results
        // cannot be read afterwards.
        SteamUGC.ReleaseQueryUGCRequest(result.m_handle);

        if (QueryCompleted != null)
            QueryCompleted(args);
    }

    private void OnItemCreated(SteamWorkshopItem item, CreateItemResult_t result, bool ioFailure)
    {
        var success = !ioFailure && result.m_eResult == EResult.k_EResultOK;
        // The id is written before success is checked, so after a failure the item holds whatever
        // id the failed result carries.
        item.FileId = result.m_nPublishedFileId;
        if (ItemCreated != null)
            ItemCreated(new ItemCreatedEventArgs { Success = success, Result = result, Item = item });

        // A successful creation goes straight to uploading the content. A failed one passes its
        // own result code and I/O flag to ItemUpdated.
        if (success)
            UpdateWorkshopItem(item);
        else
            OnItemUpdated(item, new SubmitItemUpdateResult_t { m_eResult = result.m_eResult }, ioFailure);
    }

    private void OnItemUpdated(SteamWorkshopItem item, SubmitItemUpdateResult_t result, bool ioFailure)
    {
        if (ItemUpdated != null)
            ItemUpdated(new ItemUpdatedEventArgs { Success = !ioFailure && result.m_eResult == EResult.k_EResultOK, Result = result, Item = item });
    }
}
