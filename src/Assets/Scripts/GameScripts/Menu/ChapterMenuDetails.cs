/*
 * Holds the details panel for the chosen chapter. Setting ChapterMenuItem points LevelManager at
 * the item's folder, looks up the chapter and fills the cover and both title texts. OnButtonClick
 * then loads that folder's progression and opens the level menu with the chapter and current
 * source mode. SetVisible changes only the group's alpha, so a hidden panel stays in the layout.
 */
using UnityEngine;
using UnityEngine.UI;

using Framework;
using TMPro;
using System.IO;

public class ChapterMenuDetails : BaseComponent
{
    [SerializeField]
    public CanvasGroup group = null;

    [SerializeField]
    public TextMeshProUGUI title = null;

    [SerializeField]
    public TextMeshProUGUI titleOverlay = null;

    [SerializeField]
    private RawImage cover = null;

    [SerializeField]
    private Texture defaultCover = null;

    private Chapter selectedChapter = null;

    private ChapterMenuItem chapterMenuItem = null;
    public ChapterMenuItem ChapterMenuItem
    {
        get => chapterMenuItem;
        set
        {
            chapterMenuItem = value;

            // Runs before the chapter lookup and the cover path below, both of which read from
            // LevelManager.
            LevelManager.SetCustomSubFolder(chapterMenuItem.ChapterFolder);

            this.selectedChapter = LevelManager.GetChapterById(chapterMenuItem.ChapterId, fromDisk: false);

            // The cover is a PNG named after the chapter inside the chapters path; a chapter named
            // Forest reads CurrentChaptersPath/Forest.png, and a missing file falls back to
            // defaultCover.
            var filepath = LevelManager.CurrentChaptersPath + "/" + selectedChapter.Name + ".png";
            if (File.Exists(filepath))
            {
                var fileData = File.ReadAllBytes(filepath);

                // LoadImage resizes the 2x2 texture to the image's own size; Point filtering keeps
                // pixels sharp when scaled.
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(fileData);
                tex.filterMode = FilterMode.Point;

                this.cover.texture = tex;
            }
            else
            {
                this.cover.texture = defaultCover;
            }

            this.cover.SizeToParent(0);

            titleOverlay.text = title.text = chapterMenuItem.Title;
        }
    }

    public void OnButtonClick()
    {
        // Ignores clicks made before any item has been assigned, when selectedChapter is also
        // unset.
        if (chapterMenuItem == null)
        {
            return;
        }

        PlayerProgression.LoadCustomProgression(chapterMenuItem.ChapterFolder);

        var parameters = Parameters.Set(
            "chapter", this.selectedChapter,
            "keep_source_mode", LevelManager.Mode
        );

        SceneLoader.Instance.LoadNextScene("LevelMenuScene", default, parameters);
    }

    public void SetVisible(bool visible)
    {
        group.alpha = visible ? 1 : 0;
    }
}
