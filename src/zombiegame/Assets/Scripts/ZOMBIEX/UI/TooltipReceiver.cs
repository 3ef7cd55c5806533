/*
 * Shows the assigned tooltip object when the pointer enters this UI element and hides it when the
 * pointer leaves, through EventSystem pointer callbacks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipReceiver : BaseComponent, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private GameObject tooltip;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Showing needs this component enabled and tooltips turned on in the current settings.
        // Hiding on exit has no check.
        if (enabled && GameSettings.Current.ShowTooltips)
        {
            ShowTooltip();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideTooltip();
    }

    public void ShowTooltip()
    {
        tooltip.SetActive(true);
    }

    public void HideTooltip()
    {
        tooltip.SetActive(false);
    }
}
