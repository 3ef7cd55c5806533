/*
 * Makes a character pickable as the target of the mutation currently chosen in the
 * MutationSelector singleton. While enabled, it registers itself with CharacterSelectionManager
 * under its selection type, and it unregisters when disabled. Hovering shows a highlight, a cursor
 * change and a mutation preview. For DNA-using mutations it also shows a cost preview on the
 * DnaBar and floating text; leaving the object undoes all of this. ReceiveMutation applies the
 * selected mutation to the character, and on despawn a saved reset snapshot restores the component
 * and turns its collider back on.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class CharacterSelection : BaseComponent, ISelectable
{
    [SerializeField]
    private Character character;
    [SerializeField]
    private SelectionType selectionType;
    [SerializeField]
    private CharacterHighlight highlight;
    [SerializeField]
    private CursorChanger cursorChanger;

    [SerializeField]
    private BoxCollider2D collider;

    private MutationSelector selector { get { return ComponentSingleton<MutationSelector>.Instance; } }
    public Transform Root { get { return character.transform; } }
    public BoxCollider2D Collider { get { return collider; } }
    /// <summary>
    /// Hides the inherited enabled so outside code can read it while only Enable, through the
    /// private setter, can change it.
    /// </summary>
    public new bool enabled { get { return base.enabled; } private set { base.enabled = value; } }
    public Vector3 Center { get { return collider.bounds.center; } }
    private IngameText previewText;

    public void Enable(bool state)
    {
        // Dehighlighting first means that switching selection off or on never leaves a stale
        // highlight; the behaviour and its collider are always toggled together.
        highlight.DeHighlight();
        enabled = state;
        collider.enabled = state;
    }

    public void OnEnable()
    {
        if (CanExecute)
        {
            collider.enabled = true;
            ComponentSingleton<CharacterSelectionManager>.Instance.RegisterSelection(selectionType, this);
        }
    }

    public void OnDisable()
    {
        // The extra checks skip unregistering during application shutdown or after the manager has
        // already been destroyed.
        if (CanExecute && !ApplicationClosing && ComponentSingleton<CharacterSelectionManager>.HasInstance())
        {
            collider.enabled = false;
            ComponentSingleton<CharacterSelectionManager>.Instance.UnregisterSelection(selectionType, this);
        }
    }

    public void OnMouseOverObject()
    {
        CharacterMutation selectedMutation = selector.SelectedMutation;
        var mutation = character.Behaviour.Mutation;

        if (selectedMutation != null)
        {
            // The highlight only needs a matching target, while the preview needs CanUseMutation.
            // A character of the right target that cannot take the mutation is therefore
            // highlighted but has its preview hidden.
            if (mutation.IsSameMutationTarget(selectedMutation))
            {
                highlight.Highlight();
                cursorChanger.MouseEnter();
            }
            if (mutation.CanUseMutation(selectedMutation))
                selectedMutation.ShowPreview(character);
            else
                selectedMutation.HidePreview();

            if (selectedMutation.UseDNA)
            {
                // The cost is previewed only when the mutation applies to this target and differs
                // from the current transformation; choosing the type the character already has
                // shows no cost.
                if (mutation.MutationTarget == selectedMutation.MutationTarget && mutation.TransformationType != selectedMutation.Type)
                {
                    int val = selector.GetMutationCost(mutation.TransformationType, selectedMutation.Type);

                    ComponentSingleton<DnaBar>.Instance.PreviewConsumeDna(selector.Dna, selector.DnaMax, val);
                    ShowText(selectedMutation.Type, mutation.TransformationType, val);
                }
            }
        }
    }

    public bool CanBeSelected()
    {
        var selectedMutation = selector.SelectedMutation;
        var mutation = character.Behaviour.Mutation;

        // A null selection returns false before any mutation check runs.
        return selectedMutation != null && (mutation.MutationTarget == selectedMutation.MutationTarget && mutation.CanUseMutation(selectedMutation));
    }

    public void OnMouseEnterObject()
    {

    }

    private void ShowText(MutationType mutationType, MutationType transfoType, int mutationCost)
    {
        // Floating text is created once per hover and later calls return early. Contamination is
        // the exception and creates new text on each call.
        if (previewText != null && mutationType != MutationType.Contamination)
        {
            return;
        }

        // For Sacrifice the shown number is the DNA gain of the current transformation, or of the
        // sacrifice itself when untransformed. Every other type shows the cost negated, so a cost
        // of 3 is displayed as -3.
        if (mutationType == MutationType.Sacrifice)
        {
            mutationCost = selector.GetMutation(transfoType == MutationType.None ? mutationType : transfoType).DnaGain;
        }
        else
        {
            mutationCost = -mutationCost;
        }

        previewText = IngameText.ShowMutationText(mutationCost, transform);
    }

    private void HideText()
    {
        if (previewText != null)
        {
            previewText.HideMutationText(transform);
        }

        // Cleared even when there was no text, so the next hover can create text again.
        previewText = null;
    }

    public void OnMouseExitObject()
    {
        if (!CanExecute)
        {
            return;
        }

        highlight.DeHighlight();
        cursorChanger.MouseExit();

        var selectedMutation = selector.SelectedMutation;

        if (selectedMutation != null)
        {
            selectedMutation.HidePreview();

            // The HasInstance check lets exit handling run when no DnaBar exists.
            if (selectedMutation.UseDNA && ComponentSingleton<DnaBar>.HasInstance())
            {
                ComponentSingleton<DnaBar>.Instance.ResetPreview(selector.Dna, selector.DnaMax);
            }
        }

        HideText();
    }

    public void ReceiveMutation(bool showHighlight)
    {
        if (CanExecute)
        {
            if (showHighlight)
            {
                highlight.Highlight();
                cursorChanger.MouseEnter();
            }

            // HideText below runs even when CanExecute is false, so any preview text is always
            // removed.
            character.Mutate(selector.SelectedMutation);
        }

        HideText();
    }

    #region Save/Load/Reset

    private void OnDespawned()
    {
        HideText();
        this.Reset<ResetCharacterSelection, CharacterSelection>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        var reset = new ResetCharacterSelection();
        reset.Save(this);
        return reset;
    }

    private class ResetCharacterSelection : ResetBaseComponent, IResetComponent<CharacterSelection>
    {
        public void Save(CharacterSelection component)
        {
            base.Save(component);
        }

        public void Reset(CharacterSelection component)
        {
            base.Reset(component);
            // The collider is re-enabled because Enable or OnDisable may have turned it off before
            // the despawn.
            component.GetComponent<Collider2D>().enabled = true;
            component.HideText();
        }
    }

    #endregion
}
