/*
 * Edits a color with three RGB sliders and an optional preview image. Moving a slider rebuilds the
 * color, keeping its alpha, and raises OnColorChanged. Setting CurrentColor from code moves the
 * sliders without raising it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ColorPicker : BaseComponent
{
    [Serializable]
    public class ColorEvent : UnityEvent<Color> { }

    [SerializeField]
    private Slider red;
    [SerializeField]
    private Slider green;
    [SerializeField]
    private Slider blue;
    [SerializeField]
    private Image preview;

    public ColorEvent OnColorChanged = new ColorEvent();

    private Color currentColor = Color.white;
    private bool updatingSliders;

    public Color CurrentColor
    {
        get { return currentColor; }
        set
        {
            currentColor = value;
            // While this flag is set, OnSliderChanged ignores the slider callbacks caused by the
            // assignments below, which would otherwise re-enter this setter and raise events.
            updatingSliders = true;
            red.value = value.r;
            green.value = value.g;
            blue.value = value.b;
            updatingSliders = false;
            if (preview != null)
            {
                preview.color = value;
            }
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        red.onValueChanged.AddListener(OnSliderChanged);
        green.onValueChanged.AddListener(OnSliderChanged);
        blue.onValueChanged.AddListener(OnSliderChanged);
    }

    private void OnSliderChanged(float value)
    {
        if (updatingSliders)
        {
            return;
        }
        // Goes through the setter so the preview follows the sliders.
        CurrentColor = new Color(red.value, green.value, blue.value, currentColor.a);
        OnColorChanged.Invoke(currentColor);
    }
}
