/*
 * Runs ChapterValidator on a chosen chapter and keeps its messages and codes. Show fills the list
 * view with those messages and opens the panel, and the close button hides it again. Validate must
 * run before Show, because Show reads the stored messages.
 */
using System.Collections.Generic;
using UIWidgets;
using UnityEngine;
using UnityEngine.UI;

public class ChapterValidatorMenu : BaseComponent
{
    [SerializeField]
    private GameObject container;

    [SerializeField]
    private ListView list;

    [SerializeField]
    private Button closeButton;

    private List<string> errors;

    private List<ChapterValidator.ErrorCode> errorCodes;
    public List<ChapterValidator.ErrorCode> ErrorCodes
    {
        get { return errorCodes; }
    }

    protected override void OnCreate()
    {
        container.SetActive(false);
        // Removing listeners first keeps repeated OnCreate calls from stacking Close handlers.
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(Close);
    }

    public void Show()
    {
        list.DataSource.Clear();

        foreach (string errorText in errors)
        {
            list.DataSource.Add(errorText);
        }

        container.SetActive(true);
    }

    private void Close()
    {
        container.SetActive(false);
    }

    public bool Validate(Chapter selectedChapter, bool checkContest)
    {
        // A null chapter counts as valid and leaves the previous messages and codes untouched.
        if (selectedChapter == null)
        {
            return true;
        }

        return ChapterValidator.Validate(selectedChapter, checkContest, out errors, out errorCodes);
    }
}
