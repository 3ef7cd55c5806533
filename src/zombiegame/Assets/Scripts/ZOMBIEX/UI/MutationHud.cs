/*
 * Keeps the mutation buttons in step with MutationSelector and handles mutation selection from the
 * HUD. Buttons add themselves through RegisterButton, and Start sets each one's first state:
 * locked, disabled or usable. Selector events for DNA changes, limited-use counts, and locking or
 * unlocking then update button states and labels. Clicks go through OnButtonClick. It keeps at
 * most one button selected and turns a repeat click into a deselect. On a new selection it informs
 * the selector, plays the mutation's sound and swaps the cursor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MutationHud : BaseComponent, IUiActivable
{
    [SerializeField] private CanvasGroup group;
    [SerializeField] private Animator animator;
    [SerializeField] private SoundPlayer soundPlayer;

    private Texture2D currentCursor;

    /// <summary>
    /// Keyed by MutationType through MutationTypeComparer; a second button for the same type makes
    /// Add throw.
    /// </summary>
    private readonly Dictionary<MutationType, MutationButton> buttons = new(MutationTypeComparer.Instance);

    /// <summary>
    /// The mutation last selected through this HUD, or null; used to find the button to unselect
    /// and to detect a repeat click.
    /// </summary>
    private CharacterMutation selectedMutation;

    private MutationSelector selector => ComponentSingleton<MutationSelector>.Instance;

    public bool IsActive { get; private set; }

    protected override void OnAwake()
    {
        IsActive = true;

        // The events are static, so every handler added here is removed in OnDestroy.
        MutationSelector.OnConsumeDna += OnDnaChange;
        MutationSelector.OnGainDna += OnDnaChange;
        MutationSelector.OnUseNonDnaMutation += OnNonDnaMutationUsed;
        MutationSelector.OnMutationUnlocked += OnMutationUnlocked;
        MutationSelector.OnMutationLocked += OnMutationLocked;
    }

    public void Start()
    {
        // Runs in Start, after the Awake of each button present at load has registered it.
        foreach (var b in buttons.Values)
        {
            // Unavailable mutations are locked; available ones that cannot be used from ZombieForm
            // are disabled.
            if (!selector.IsAvailable(b.MutationType))
            {
                b.Locked = true;
            }
            else if (!selector.CanUse(MutationType.ZombieForm, b.MutationType))
            {
                b.Interactable = false;
            }
            else
            {
                b.Interactable = true;
            }

            UpdateButtonText(b);
        }

        if (selector.InfiniteDna)
        {
            ComponentSingleton<DnaBar>.Instance.SetInfinite();
        }
    }
    
    public void RegisterButton(MutationButton button)
    {
        buttons.Add(button.MutationType, button);
    }

    private void SelectMutation(CharacterMutation mutation)
    {
        if (mutation != null)
        {
            selectedMutation = mutation;

            selector.SelectMutation(selectedMutation);

            soundPlayer.Sound = selectedMutation.SelectionSound;
            soundPlayer.Play();

            // The cursor is read from the selector's SelectedMutation after the selector has been
            // told about the new selection.
            SetCursor(selector.SelectedMutation.DefaultCursor);

            buttons[selectedMutation.Type].Selected = true;
        }
    }

    public void UnselectMutation()
    {
        if (selectedMutation != null)
        {
            buttons[selectedMutation.Type].Selected = false;
        }

        selectedMutation = null;

        // Passing null tells the selector that nothing is selected.
        selector.SelectMutation(selectedMutation);

        SetCursor(null);
    }

    public void Show()
    {
        group.alpha = 1;

        // Show always restores full opacity but plays the animation only on a change from hidden
        // to shown; Hide plays only on a change from shown to hidden.
        if (!IsActive)
        {
            animator.Play("Show");
            IsActive = true;
        }
    }

    public void Hide()
    {
        if (IsActive)
        {
            animator.Play("Hide");
            IsActive = false;
        }
    }

    public void HighlightButton(MutationType mutation)
    {
        buttons[mutation].Highlight();
    }

    public void ClickButton(MutationButton button)
    {
        OnButtonClick(button);
    }

    public bool OnButtonClick(MutationButton button)
    {
        if (button.Locked || !button.Interactable)
        {
            return false;
        }

        // Unselecting every other button first keeps at most one button selected.
        foreach (var b in buttons.Values)
        {
            if (button != b)
            {
                b.Selected = false;
            }
        }

        var mutation = button.Mutation;

        // Clicking the selected mutation again deselects it and returns false, so the button does
        // not mark itself selected.
        if (mutation == selectedMutation)
        {
            UnselectMutation();
            return false;
        }

        SelectMutation(mutation);

        return true;
    }

    public void OnMouseExitButton(MutationButton button)
    {
        // Nothing happens when the DnaBar instance is absent.
        if(!ComponentSingleton<DnaBar>.HasInstance())
        {
            return;
        }

        if (button.Locked || !button.Interactable)
        {
            return;
        }

        button.Mutation.HidePreview();
        ComponentSingleton<DnaBar>.Instance.ResetPreview(selector.Dna, selector.DnaMax);
    }

    private void OnDnaChange(int dna, int dnaMax, int prevDna)
    {
        foreach (var b in buttons.Values)
        {
            if (b.Locked)
            {
                continue;
            }

            bool canUse = selector.CanUse(MutationType.ZombieForm, b.Mutation);

            // Non-DNA and transformation mutations follow canUse both ways and drop the selection
            // when they become unusable; DNA-using mutations are only switched on here when
            // usable, and otherwise keep their current state.
            if (!b.Mutation.UseDNA || b.Mutation.Mode == MutationMode.Transformation)
            {
                b.Interactable = canUse;

                if (!b.Interactable && selector.SelectedMutation != null && selector.SelectedMutation.Type == b.MutationType)
                {
                    UnselectMutation();
                }
            }
            else if (canUse)
            {
                b.Interactable = true;
            }

            UpdateButtonOnUse(b);
        }
    }

    private void OnNonDnaMutationUsed(MutationType mutationType, int remaining)
    {
        if (!buttons.ContainsKey(mutationType))
        {
            return;
        }

        var button = buttons[mutationType];

        // Once a limited mutation's remaining count reaches 0, the current selection is cleared
        // and this button is disabled.
        if (!button.Locked && remaining <= 0)
        {
            UnselectMutation();
            button.Interactable = false;
        }

        UpdateButtonOnUse(button);
    }

    private void UpdateButtonOnUse(MutationButton button)
    {
        if (button.Locked)
        {
            return;
        }

        UpdateButtonText(button);
    }

    private void OnMutationUnlocked(CharacterMutation unlockedMutation)
    {
        if (!buttons.ContainsKey(unlockedMutation.Type))
        {
            return;
        }

        var button = buttons[unlockedMutation.Type];

        // A selected button stays selected rather than being reset to Useable by Locked = false.
        if (!button.Selected)
        {
            button.Locked = false;
        }

        UpdateButtonText(button);
    }

    private void OnMutationLocked(CharacterMutation lockedMutation)
    {
        if (!buttons.ContainsKey(lockedMutation.Type))
        {
            return;
        }

        var button = buttons[lockedMutation.Type];

        button.Locked = true;

        UpdateButtonText(button);
        // Clears the current selection, whichever mutation it is, not only the one being locked.
        UnselectMutation();
    }

    private void UpdateButtonText(MutationButton button)
    {
        // Only mutations with a use count get their label rewritten.
        if (ComponentSingleton<MutationSelector>.Instance.HasCount(button.MutationType))
        {
            button.UpdateText(ComponentSingleton<MutationSelector>.Instance.GetCount(button.MutationType));
        }
    }

    private void SetCursor(Texture2D cursor)
    {
        // An unchanged cursor is not passed to CursorManager again.
        if (currentCursor == cursor)
        {
            return;
        }
        CursorManager.SetCursor(cursor, Vector2.zero, CursorMode.Auto);
        currentCursor = cursor;
    }

    public void UpdateCursor()
    {
        // While paused, the default cursor is shown; the stored cursor is kept for when play
        // resumes.
        CursorManager.SetCursor(GameConf.Paused ? null : currentCursor, Vector2.zero, CursorMode.Auto);
    }

    public void OnDestroy()
    {
        CursorManager.SetCursor(null, Vector2.zero, CursorMode.Auto);

        // The cursor is reset even when the application is closing, but the event handlers are
        // then left in place.
        if (ApplicationClosing)
        {
            return;
        }
        MutationSelector.OnConsumeDna -= OnDnaChange;
        MutationSelector.OnGainDna -= OnDnaChange;
        MutationSelector.OnUseNonDnaMutation -= OnNonDnaMutationUsed;
        MutationSelector.OnMutationUnlocked -= OnMutationUnlocked;
        MutationSelector.OnMutationLocked -= OnMutationLocked;
    }
}
