using Framework.Events;
using UnityEngine;

public class StairAnimationController : PropAnimationController<StairBehaviour>
{
    /// <summary>
    /// Color of the stair when it is not hovered.
    /// </summary>
    [SerializeField]
    private Color defaultColor = Color.white;

    /// <summary>
    /// Color of the stair when it is hovered.
    /// </summary>
    [SerializeField]
    private Color hoveredColor = Color.green;

    protected override void OnCreate()
    {
        base.OnCreate();

        // Every stair starts in the default colour.
        SetSpriteColor(defaultColor);
    }

    /// <summary>
    /// Activate or de-activate the sprite of the stair.
    /// </summary>
    /// <param name="state">New activation state.</param>
    public void Activate(bool state)
    {
        // Bottom stairs open on activation. Every other position plays the opposite clip, so
        // activating them closes the stairs.
        if (Behaviour.RelativePosition == StairPosition.Bottom)
        {
            Play(state ? "stairs_open" : "stairs_close");
        }
        else
        {
            Play(state ? "stairs_close" : "stairs_open");
        }
    }
    
    public void MouseEnter()
    {
        // Enter and exit pass the same 0.15 argument, so both colour changes match.
        SetSpriteColor(hoveredColor, 0.15f);
    }

    public void MouseExit()
    {
        SetSpriteColor(defaultColor, 0.15f);
    }
}
