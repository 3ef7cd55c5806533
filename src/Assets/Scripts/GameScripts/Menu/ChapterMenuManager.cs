/*
 * Builds the chapter list from local custom chapters or Steam Workshop items. Each Show method
 * sets LevelManager.Mode, clears the container and fills it with ChapterMenuItem instances sharing
 * one ToggleGroup; workshop entries are added in a query callback. The workshop list is shown on
 * creation. Start hides the details panel and registers Close with the escape handler, and
 * OnDestroy unregisters it.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using SOLVAZO.LevelEditor;

using Framework;

public class ChapterMenuManager : ComponentSingleton<ChapterMenuManager>
{
    [SerializeField]
    private GameObject menuButtonsContainer = null;

    [SerializeField]
    private GameObject workshopButtonContainer = null;

    [SerializeField]
    private ChapterMenuDetails chapterDetails = null;
    public ChapterMenuDetails ChapterDetails => chapterDetails;

    [SerializeField]
    private ChapterMenuItem buttonPrefab = null;

    [SerializeField]
    private RectTransform chapterContainer = null;

    [SerializeField]
    private ToggleGroup group = null;

    public void Close()
    {
        SceneNavigation.LoadMainMenu();
    }

    protected override void OnCreate()
    {
        this.ShowWorkshopChapters(show: true);
        this.workshopButtonContainer.SetActive(true);
    }

    public void ShowWorkshopPage()
    {
        SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/workshop/browse/?appid=416680");
    }

    /// <summary>
    /// Returns when show is false, so only a true value rebuilds the list.
    /// </summary>
    public void ShowLocalChapters(bool show)
    {
        if (!show)
        {
            return;
        }

        LevelManager.Mode = LevelManager.SourceMode.CustomLevels;
        chapterContainer.DestroyChildren();
        foreach (var chapter in LevelManager.GetCustomChapters())
        {
            var button = Instantiate(this.buttonPrefab);

            button.ChapterId = chapter.Value.Id;
            button.Title = chapter.Value.Title.Content;
            // The folder is the second-last path segment, the directory holding the chapter file;
            // a key C:/Custom/MyChapter/chapter.json gives MyChapter. Splitting on both separators
            // handles Windows and Unix paths.
            var splitedPath = chapter.Key.Split('\\', '/');
            button.ChapterFolder = splitedPath[splitedPath.Length - 2];
            button.Group = group;
            button.transform.SetParent(this.chapterContainer, false);
        }
    }

    public void ShowWorkshopChapters(bool show)
    {
        if (!show)
        {
            return;
        }

        LevelManager.Mode = LevelManager.SourceMode.WorkshopLevels;
        chapterContainer.DestroyChildren();
        // Entries are added by OnShowWorkshopChapters, passed here as the query callback.
        LevelManager.GetSteamWorkshopChapters(this.OnShowWorkshopChapters);
    }

    private void OnShowWorkshopChapters(SteamWorkshopManager.UgcQueryCompletedEventArgs query)
    {
        if (query == null)
        {
            Debug.LogErrorFormat("Cannot show workshop chapters, query is null");
            return;
        }

        // True until the first item with a valid path sets the workshop folder from its parent
        // directory; later items skip that call.
        var alreadyCalledSetWorkshop = true;
        if (query.Success && query.Result.m_eResult == EResult.k_EResultOK)
        {
            foreach (var item in query.Items)
            {
                if (item == null)
                {
                    continue;
                }
                
                if (item.Path.IsNullOrEmpty())
                {
                    Debug.LogErrorFormat("Chapter with id {0}, title {1} has a invalid path", item.FileId, item.Title);
                    continue;
                }

                if (alreadyCalledSetWorkshop)
                {
                    LevelManager.SetWorkshopFolder(Directory.GetParent(item.Path).FullName);
                    alreadyCalledSetWorkshop = false;
                }

                var button = Instantiate(this.buttonPrefab);

                button.ChapterId = item.FileId.m_PublishedFileId;
                button.Title = item.Title;
                // Here the item path is its own folder, so the last segment is taken; a path
                // ending in /items/MyChapter gives MyChapter.
                var splitedPath = item.Path.Split('\\', '/');
                button.ChapterFolder = splitedPath[splitedPath.Length - 1];
                button.Group = group;
                button.transform.SetParent(this.chapterContainer, false);
            }
        }
        else
        {
            Debug.LogError("Cannot retrieve workshop items: " + query.Result.m_eResult);
        }
    }

    private void Start()
    {
        chapterDetails.SetVisible(false);
        EscapeManager.Instance.RegisterEscape(this.Close);
    }

    /// <summary>
    /// Skipped when ApplicationClosing is set, so only a scene change unregisters the Close handler
    /// added in Start.
    /// </summary>
    public new void OnDestroy()
    {
        if (ApplicationClosing)
        {
            return;
        }

        EscapeManager.Instance.UnregisterCurrent();
    }
}
