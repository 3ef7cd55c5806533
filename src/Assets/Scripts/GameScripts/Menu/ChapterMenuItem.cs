/*
 * One entry in the chapter list: a toggle in a shared ToggleGroup that carries the chapter id and
 * folder the manager fills in. Clicking an interactable entry passes itself to the manager's
 * details panel and shows it.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;


public class ChapterMenuItem : BaseComponent
{
    [SerializeField]
    private Toggle button = null;

    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("name")]
    private TMPro.TextMeshProUGUI title = null;

    [SerializeField]
    private TMPro.TextMeshProUGUI selected = null;

    public ToggleGroup Group
    {
        set
        {
            button.group = value;
        }
    }

    public string Title
    {
        get => title.text;
        set
        {
            // Both texts are kept equal, while the getter reads only title.
            title.text = value;
            selected.text = value;
        }
    }

    public ulong ChapterId { get; set; }
    public string ChapterFolder { get; set; }

    public void OnButtonClick()
    {
        if (button.interactable)
        {
            var details = ChapterMenuManager.Instance.ChapterDetails;
            details.ChapterMenuItem = this;
            details.SetVisible(true);
        }
    }
}
