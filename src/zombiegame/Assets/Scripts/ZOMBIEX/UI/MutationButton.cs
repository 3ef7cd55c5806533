/*
 * One HUD button per MutationType, showing that mutation's state through its sprite, text alpha,
 * tooltip and animator. In OnAwake the button looks up its CharacterMutation and registers with
 * MutationHud. The HUD then drives it through Locked, Interactable and Selected, and each of these
 * writes State and redraws the sprite and text. A pointer press asks the HUD whether the mutation
 * became selected. Moving the pointer away tells the HUD to drop any cost preview.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class MutationButton : BaseComponent, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private MutationType mutationType;
    [SerializeField] private Animator animator;
    [SerializeField] private Image targetGraphic;
    [SerializeField] private Sprite defaultSprite;
    [SerializeField] private Sprite highlightedSprite;
    [SerializeField] private Sprite selectedSprite;
    [SerializeField] private Sprite disabledSprite;
    [SerializeField, FormerlySerializedAs("lockedImage")] private Sprite lockedSprite;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Image dnaIcon;
    [SerializeField] private TooltipReceiver tooltip;

    /// <summary>
    /// One of Useable, Selected, Disabled or Locked; the public flags read and write this value.
    /// </summary>
    private MutationButtonState state;
    /// <summary>
    /// Remembered so OnEnable can set the animator's Highlight flag again.
    /// </summary>
    private bool highlight;
    private bool isHovered;

    private MutationHud mutationHud;
    private MutationSelector selector;

    public MutationType MutationType => mutationType;
    public CharacterMutation Mutation { get; private set; }

    public bool Interactable
    {
        // Selected counts as interactable, so unselecting a selected button returns it to Useable.
        get => State is MutationButtonState.Useable or MutationButtonState.Selected;
        set
        {
            // Disabling overrides any state, including Selected and Locked; enabling leaves a
            // selected button selected and turns any other state, Locked included, into Useable
            // without the unlock animation.
            if (!value)
            {
                State = MutationButtonState.Disabled;
            }
            else if (!Selected)
            {
                State = MutationButtonState.Useable;
            }

            UpdateImage();
            UpdateText();
        }
    }

    public bool Selected
    {
        get => State == MutationButtonState.Selected;
        set
        {
            if (value)
            {
                State = MutationButtonState.Selected;
                animator.SetBool("Highlight", false);
                highlight = false;
            }
            else if (Interactable)
            {
                State = MutationButtonState.Useable;
            }

            UpdateImage();
            UpdateText();
        }
    }

    public bool Locked
    {
        get => State == MutationButtonState.Locked;
        set
        {
            if (value)
            {
                State = MutationButtonState.Locked;
            }
            else
            {
                // The unlock sound and animation play only on a real change from Locked to
                // unlocked.
                if (State == MutationButtonState.Locked)
                {
                    Unlock();
                }

                State = MutationButtonState.Useable;
                State = MutationButtonState.Useable;
            }

            UpdateImage();
            UpdateText();
        }
    }

    private void Unlock()
    {
        SoundManager.PlayOneShot("event:/Menu/Menu_MutationUnlock");
        animator.SetTrigger("Unlock");
    }

    public void OnEnable()
    {
        if (highlight)
        {
            // Sets the Highlight animator flag again after the object is re-enabled.
            animator.SetBool("Highlight", true);
        }
    }

    public void Highlight()
    {
        // Only a usable button that is neither locked nor selected can be highlighted; setting
        // Selected to true clears the highlight.
        if (Interactable && !Locked && !Selected)
        {
            highlight = true;
            animator.SetBool("Highlight", true);
        }
    }

    public MutationButtonState State
    {
        get => state;
        set
        {
            state = value;
            // Disabled and Locked buttons disable and hide their tooltip; the other states
            // re-enable it.
            if (value is MutationButtonState.Disabled or MutationButtonState.Locked)
            {
                tooltip.enabled = false;
                tooltip.HideTooltip();
            }
            else
            {
                tooltip.enabled = true;
            }
        }
    }
    
    protected override void OnAwake()
    {
        selector = ComponentSingleton<MutationSelector>.Instance;
        // The HUD's click and DNA handlers read Mutation, so it is looked up before the button
        // registers.
        Mutation = selector.GetMutation(MutationType);
        
        mutationHud = ComponentSingleton<GameHud>.Instance.MutationHud;
        mutationHud.RegisterButton(this);

        // Transformation mutations show the cost of switching from ZombieForm to this type as
        // their label.
        if (Mutation.Mode == MutationMode.Transformation && text != null)
        {
            text.enabled = true;

            text.text = ComponentSingleton<MutationSelector>.Instance
                .GetMutationCost(MutationType.ZombieForm, MutationType).ToString();
        }
    }

    public void UpdateText(int remaining)
    {
        if (text != null)
        {
            // The remaining-use count replaces the label, then UpdateText() applies the visibility
            // and alpha for the current state.
            text.text = remaining.ToString();

            UpdateText();
        }
    }

    private void UpdateText()
    {
        if (text == null)
        {
            return;
        }

        if (!Locked)
        {
            text.enabled = true;

            var color = text.color;
            // Half alpha marks the label and DNA icon as unusable; e.g. a Disabled button draws
            // them at 0.5.
            color.a = Interactable ? 1f : 0.5f;

            text.color = color;

            if (dnaIcon != null)
            {
                dnaIcon.enabled = true;
                dnaIcon.color = color;
            }
        }
        else
        {
            text.enabled = false;

            if (dnaIcon != null)
            {
                dnaIcon.enabled = false;
            }
        }
    }

    private void UpdateImage()
    {
        switch (State)
        {
            case MutationButtonState.Useable:
                // Useable is the only state whose sprite reacts to hover.
                targetGraphic.sprite = isHovered ? highlightedSprite : defaultSprite;
                break;
            case MutationButtonState.Selected:
                targetGraphic.sprite = selectedSprite;
                break;
            case MutationButtonState.Disabled:
                targetGraphic.sprite = disabledSprite;
                break;
            case MutationButtonState.Locked:
                targetGraphic.sprite = lockedSprite;
                break;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Interactable)
        {
            // The HUD returns true only when this click selected the mutation; a refused click or
            // a second click on the selected one gives false.
            Selected = mutationHud.OnButtonClick(this);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
        UpdateImage();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
        mutationHud.OnMouseExitButton(this);
        UpdateImage();
    }
}
