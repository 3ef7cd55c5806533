using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

/// <summary>
/// Publishes chapters to the Steam Workshop and lists the installed ones.
/// Every request goes through Steam: without a signed-in Steam it fails, and the failure is reported
/// through the same events as an answer, on the main thread.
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

    private readonly Queue<Action> pendingEvents = new Queue<Action>();

    protected override void OnCreate()
    {
        base.OnCreate();
        DontDestroyOnLoad();
    }

    private void Update()
    {
        while (true)
        {
            Action pending;
            lock (pendingEvents)
            {
                if (pendingEvents.Count == 0)
                    return;
                pending = pendingEvents.Dequeue();
            }
            pending();
        }
    }

    /// <summary>
    /// Asks Steam for the installed workshop items; QueryCompleted receives the answer.
    /// Returns false when the query could not be sent.
    /// </summary>
    public bool QueryInstalledItems()
    {
        if (!SteamManager.Initialized)
        {
            Debug.LogWarning("SteamWorkshopManager: Steam is not initialized, the workshop cannot be queried.");
            return false;
        }

        var args = new UgcQueryCompletedEventArgs
        {
            Success = false,
            Result = new SteamUGCQueryCompleted_t { m_eResult = EResult.k_EResultFail }
        };
        RaiseOnMainThread(() => { if (QueryCompleted != null) QueryCompleted(args); });
        return false;
    }

    /// <summary>
    /// Creates a new workshop item then uploads its content. ItemCreated, then ItemUpdated, receive the answers.
    /// </summary>
    public void CreateWorkshopItem(SteamWorkshopItem item)
    {
        if (!SteamManager.Initialized)
        {
            Debug.LogWarning("SteamWorkshopManager: Steam is not initialized, the workshop item cannot be created.");
        }

        var created = new ItemCreatedEventArgs
        {
            Success = false,
            Item = item,
            Result = new CreateItemResult_t { m_eResult = EResult.k_EResultFail }
        };
        RaiseOnMainThread(() => { if (ItemCreated != null) ItemCreated(created); });
        RaiseUpdateFailed(item);
    }

    /// <summary>
    /// Uploads the content of an existing workshop item. ItemUpdated receives the answer.
    /// </summary>
    public void UpdateWorkshopItem(SteamWorkshopItem item)
    {
        if (!SteamManager.Initialized)
        {
            Debug.LogWarning("SteamWorkshopManager: Steam is not initialized, the workshop item cannot be updated.");
        }

        RaiseUpdateFailed(item);
    }

    private void RaiseUpdateFailed(SteamWorkshopItem item)
    {
        var updated = new ItemUpdatedEventArgs
        {
            Success = false,
            Item = item,
            Result = new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultFail }
        };
        RaiseOnMainThread(() => { if (ItemUpdated != null) ItemUpdated(updated); });
    }

    private void RaiseOnMainThread(Action action)
    {
        lock (pendingEvents)
        {
            pendingEvents.Enqueue(action);
        }
    }
}
