/*
 * Shows a velocity marker as a main icon plus per-index icons, by setting their alpha. Requests
 * for an index that fails icons.IsIndexValid are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProjectileVelocityPreview : BaseComponent
{
    [SerializeField]
    Image MainIcon;
    [SerializeField]
    Image[] icons;

    public void SetIconVisible(int index, bool value, float alpha = 1)
    {
        if (icons.IsIndexValid(index))
        {
            var icon = icons[index];
            var clr = icon.color;

            if (value)
            {
                clr.a = alpha;
                icon.color = clr;

                // Only index 0 passes its fade to the main icon; higher indexes make it fully
                // opaque. Hiding one index leaves the main icon's alpha untouched.
                if (index > 0)
                {
                    alpha = 1;
                }

                clr = MainIcon.color;
                clr.a = alpha;
                MainIcon.color = clr;
            }
            else
            {
                clr.a = 0;
                icon.color = clr;
            }
        }
    }

    /// <summary>
    /// The index only gates the call; it changes just the main icon's alpha.
    /// </summary>
    public void SetMainIconVisible(int index, bool value, float alpha = 1)
    {
        if (icons.IsIndexValid(index))
        {
            var clr = MainIcon.color;
            clr.a = value ? alpha : 0;
            MainIcon.color = clr;
        }
    }
}
