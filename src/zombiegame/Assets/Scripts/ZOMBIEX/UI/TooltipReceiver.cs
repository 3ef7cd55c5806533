using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows a tooltip while the pointer is over the object, if the player allows tooltips.
/// </summary>
public class TooltipReceiver : BaseComponent, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private GameObject tooltip;

    public void OnPointerEnter(PointerEventData eventData)
    {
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
        if (tooltip != null)
        {
            tooltip.SetActive(true);
        }
    }

    public void HideTooltip()
    {
        if (tooltip != null)
        {
            tooltip.SetActive(false);
        }
    }
}
