/*
 * Plays a separate, optional FMOD one-shot for pointer down, up, enter and exit on a UI element.
 * Sounds are suppressed while a linked Selectable or MutationButton reports itself
 * non-interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UiSoundPlayer : BaseComponent, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Selectable UiInteracter;

    [SerializeField]
    private MutationButton MutationButton;

    [SerializeField]
    private FMODAsset pointerDownSound;

    [SerializeField]
    private FMODAsset pointerUpSound;

    [SerializeField]
    private FMODAsset pointerEnterSound;

    [SerializeField]
    private FMODAsset pointerExitSound;

    private void Play(FMODAsset sound)
    {
        // An unassigned link never blocks playback; only an assigned one that is not interactable
        // does. A missing sound asset is simply skipped.
        if (sound == null || (UiInteracter != null && !UiInteracter.interactable) || (MutationButton != null && !MutationButton.Interactable))
        {
            return;
        }

        SoundManager.PlayOneShot(sound, transform.position);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Play(pointerDownSound);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Play(pointerUpSound);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Play(pointerEnterSound);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Play(pointerExitSound);
    }
}
