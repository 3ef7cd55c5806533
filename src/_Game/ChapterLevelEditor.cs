/*
 * Tree view item that shows a chapter level's main and alternate markers and lets the user make
 * that level the main one. SetData binds a new level and hooks its OnChange callback, so the
 * marker images and the button follow the level's flags. ResetStates unhooks the previous level on
 * start and before each rebind, and OnDestroy unhooks the last one.
 */
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class ChapterLevelEditor : TreeViewComponent
{
    [SerializeField]
    private Image mainImage;

    [SerializeField]
    private Image alternateImage;

    [SerializeField]
    private Button mainButton;

    [SerializeField]
    private Image mainButtonImage;

    private ChapterLevel level;

    protected override void Start()
    {
        base.Start();
        ResetStates();

        // Clearing first leaves exactly one SetMainLevel listener on the button.
        mainButton.onClick.RemoveAllListeners();
        mainButton.onClick.AddListener(SetMainLevel);
    }

    private void ResetStates()
    {
        if (level != null)
        {
            // OnChange is assigned rather than added to, so clearing it stops the old level from
            // updating this item.
            level.OnChange = null;
        }

        level = null;

        mainImage.enabled = false;
        alternateImage.enabled = false;
        mainButton.interactable = false;
        mainButtonImage.enabled = false;
    }

    private void SetMainLevel()
    {
        if (level == null)
        {
            return;
        }

        if (level.IsAlternate || level.IsMain)
        {
            return;
        }

        // Every level in the container is cleared first, so only this one ends up main.
        level.Container.Levels.ForEach(lvl => lvl.IsMain = false);

        level.IsMain = true;
    }

    public override void SetData(TreeNode<TreeViewItem> newNode, int depth)
    {
        base.SetData(newNode, depth);
        ResetStates();

        var chapterLevel = newNode.Item.Data as ChapterLevel;

        if (chapterLevel != null)
        {
            level = chapterLevel;
            level.OnChange = OnChange;
            OnChange();
        }
    }

    private void OnChange()
    {
        mainImage.enabled = level.IsMain;
        alternateImage.enabled = level.IsAlternate;

        mainButton.interactable = !level.IsAlternate;
        mainButtonImage.enabled = !level.IsAlternate;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (level != null)
        {
            level.OnChange = null;
        }
    }
}
