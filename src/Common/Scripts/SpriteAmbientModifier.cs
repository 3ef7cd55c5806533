/*
 * Drives the sprite's alpha from a 0-1 ambient value that can be edited in the level editor,
 * including during play.
 */
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Sets the sprite alpha from an ambient value
/// </summary>
[SerializeInEditor(allowEditOnPlaymode: true)]
public class SpriteAmbientModifier : BaseComponent
{
    [SerializeField, UsedImplicitly]
    private tk2dBaseSprite sprite;

    [SerializeField, UsedImplicitly]
    private float value = 1.0f;

    [SerializeInEditor("Ambient Value", allowEditOnPlaymode: true),
        LevelEditorSlider(0, 1, UnityEngine.UI.Slider.Direction.RightToLeft)]
    private float ambientValue
    {
        get => value;
        set
        {
            // Writes through this property are clamped, so 1.4 becomes 1; Start applies the
            // serialized value without clamping.
            this.value = Mathf.Clamp01(value);
            UpdateColor();
        }
    }

    private void Start()
    {
        UpdateColor();
    }

    private void UpdateColor()
    {
        // Without a sprite, the value is stored but nothing visible changes.
        if (sprite != null)
        {
            var color = sprite.color;
            color.a = this.ambientValue;
            sprite.color = color;
        }
    }
}
