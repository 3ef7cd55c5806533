/*
 * Image effect that remaps the red, green and blue channels to configured colors by blitting
 * through its material. SetDirty notifies every live instance through a shared static event. Each
 * instance then reloads its settings from the game settings.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class ColorBlindRemapper : ImageEffectBase
{
    [SerializeField]
    Color redChannel = Color.red;
    [SerializeField]
    Color greenChannel = Color.green;
    [SerializeField]
    Color blueChannel = Color.blue;

    /// <summary>
    /// Static, so a single SetDirty call reaches every instance that subscribed in Start.
    /// </summary>
    private static Action onChanged;

    public Color RedChannel { get { return redChannel; } set { redChannel = value; SetDirty(); } }
    public Color GreenChannel { get { return greenChannel; } set { greenChannel = value; SetDirty(); } }
    public Color BlueChannel { get { return blueChannel; } set { blueChannel = value; SetDirty(); } }

    public static void SetDirty()
    {
        if (onChanged != null)
        {
            onChanged();
        }
    }

    protected override void Start()
    {
        base.Start();
        onChanged += UpdateSettings;
        UpdateSettings();
    }

    public void OnDestroy()
    {
        onChanged -= UpdateSettings;
    }

    void UpdateSettings()
    {
        // Only in play mode. The channel colors are then replaced with GameSettings.Current
        // values, and the component stays enabled only while colorblind mode is on, so the blit
        // stops otherwise.
        if (Application.isPlaying)
        {
            enabled = GameSettings.Current.UseColorblindMode;
            redChannel = GameSettings.Current.ColorblindRed;
            greenChannel = GameSettings.Current.ColorblindGreen;
            blueChannel = GameSettings.Current.ColorblindBlue;

            material.SetColor("_NewRChannelColor", RedChannel);
            material.SetColor("_NewGChannelColor", GreenChannel);
            material.SetColor("_NewBChannelColor", BlueChannel);
        }
    }
    
    // Called by camera to apply image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, material);
    }
}
