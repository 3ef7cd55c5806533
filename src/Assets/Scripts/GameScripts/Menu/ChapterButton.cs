/*
 * Shows a chapter button that starts locked: OnCreate makes it non-interactable, shows the locked
 * sprite and hides the spot image and spotlight, and Unlock reverses all four settings. Nothing
 * here locks a button again once Unlock has run.
 */
using UnityEngine;
using UnityEngine.UI;

using Framework;

public class ChapterButton : BaseComponent
{
    [SerializeField]
    private Image buttonImage = null;

    [SerializeField]
    private Image spotImage = null;

    [SerializeField]
    private Light spotlight = null;

    [SerializeField]
    private Button button = null;

    [SerializeField]
    private Sprite lockedSprite = null;

    [SerializeField]
    private Sprite unlockedSprite = null;

    protected override void OnCreate()
    {
        button.interactable = false;
        buttonImage.sprite = this.lockedSprite;
        spotImage.enabled = false;
        spotlight.enabled = false;
    }

    public void Unlock()
    {
        button.interactable = true;
        buttonImage.sprite = this.unlockedSprite;
        spotImage.enabled = true;
        spotlight.enabled = true;
    }
}
