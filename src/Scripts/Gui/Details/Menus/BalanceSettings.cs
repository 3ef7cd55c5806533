/*
 * Binds the options screen's sliders, toggles and dropdowns to the shared GameSettings.Current
 * record and applies each change to the running game. OnCreate fills the display, resolution and
 * language dropdowns and pushes stored brightness and gamma into the ContrastEnhance effect.
 * UpdateGui then copies the stored values into the controls. Start hides the colour picker and
 * sets init; until then every setter and public Update handler returns early, so nothing reaching
 * them during setup changes the settings. Each setter writes GameSettings.Current, applies the
 * change where needed (sound, screen, colour remapping) and calls GameSettings.MarkAsModified,
 * while the Reset methods restore one group and redraw the controls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class GameSettingsGui : BaseComponent
{
    public ContrastEnhance ContrastEnhance;
    
    public Slider BrightnessSlider;
    public Slider GammaSlider;

    public Slider SoundGeneralSlider;
    public Slider SoundSfxSlider;
    public Slider SoundUiSlider;
    public Slider MusicSlider;
    
    public TMP_Dropdown LanguageMenu;
    
    public Toggle FullScreenToggle;
    public TMP_Dropdown ResolutionMenu;
    public TMP_Dropdown DisplayMenu;
    
    public Toggle RunBackgroundToggle;
    public Toggle DisallowBlockerMenuToggle;
    public Toggle ActivePauseToggle;
    public Toggle ShowTooltipsToggle;
    public Toggle AllowScreenShakingToggle;
    
    public Toggle VideoGroupButton;
    public Toggle VSyncToggle;
    
    public Toggle LimitFpsToggle;
    public InputField MaxFramerateInput;
    public CanvasGroup FpsGroup;

    public Toggle ShadowsToggle;
    public Toggle BloomToggle;
    public Toggle FilmGrainToggle;
    
    public Toggle ColorblindToggle;
    public ColorBlindRemapper ColorBlind;
    public ColorPicker ColorPicker;
    public CanvasGroup ColorPickerGroup;
    public GameObject ColorPickerContainer;
    
    public InputBinderUi InputBinderUi;

    /// <summary>
    /// Language names as LanguageManager returns them, in the same order as LanguageMenu's options,
    /// so UpdateLanguage can map a dropdown index straight back to a name.
    /// </summary>
    private readonly List<TMP_Dropdown.OptionData> availableLanguages = new List<TMP_Dropdown.OptionData>();
    
    /// <summary>
    /// False until Start runs. While it is false every setter and public Update handler returns
    /// early, so OnCreate and the first UpdateGui can set control values without altering settings.
    /// </summary>
    private bool init;
    
    protected override void OnCreate()
    {
        // The display and resolution lists are built only when video settings are usable;
        // otherwise those menus keep their existing options, and UpdateGui also leaves them alone.
        if (GameSettings.CanUseVideoSettings())
        {
            DisplayMenu.options.Clear();
            // One option per connected display, labelled by its index, so a dropdown index equals
            // a Display.displays index; for example, two monitors give "0" and "1".
            for (int i = 0; i < Display.displays.Length; i++)
            {
                DisplayMenu.options.Add(new TMP_Dropdown.OptionData(i.ToString()));
            }
            // With one display or none there is nothing to choose, so the dropdown is locked on
            // index 0.
            if (DisplayMenu.options.Count <= 1)
            {
                DisplayMenu.interactable = false;
                DisplayMenu.value = 0;
            }

            // Option text must match the string built in UpdateResolutionMenu, e.g. "1920x1080 -
            // 60hz", and must keep Screen.resolutions order, because UpdateResolution indexes that
            // array with the dropdown index.
            ResolutionMenu.options = Screen.resolutions
                .Select(resolution => new TMP_Dropdown.OptionData(resolution.width + "x" + resolution.height + " - " + resolution.refreshRate + "hz"))
                .ToList();
        }

        var languages = ComponentSingleton<LanguageManager>.Instance.GetSupportedLanguages();
        for (int i = 0; i < languages.Count; i++)
        {
            availableLanguages.Add(new TMP_Dropdown.OptionData(languages[i]));
        }

        LanguageMenu.options = availableLanguages;
        
        // The range is set before any value is assigned, so the values written below land inside
        // 0.7 to 1.3.
        GammaSlider.minValue = BrightnessSlider.minValue = 0.7f;
        GammaSlider.maxValue = BrightnessSlider.maxValue = 1.3f;

        // A stored 0 counts as never set and is replaced by the neutral 1; a stored 1.2 goes to
        // both the slider and the effect unchanged.
        UpdateBrightness(GameSettings.Current.Brightness == 0 ? 1 : GameSettings.Current.Brightness);
        UpdateGamma(GameSettings.Current.Gamma == 0 ? 1 : GameSettings.Current.Gamma);
        UpdateGui(GameSettings.Current);
    }

    public void Start()
    {
        ColorPickerContainer.SetActive(false);
        init = true;
    }
    
    /// <summary>
    /// Copies a settings record into the controls and writes nothing back; the whole video block is
    /// skipped when video settings cannot be used.
    /// </summary>
    public void UpdateGui(GameSettings settings)
    {
        UpdateLanguageMenu();

        RunBackgroundToggle.isOn = settings.RunInBackground;
        ActivePauseToggle.isOn = settings.ActivePause;
        DisallowBlockerMenuToggle.isOn = settings.DisallowMultipleBlockerMenu;
        ShowTooltipsToggle.isOn = settings.ShowTooltips;
        
        SoundGeneralSlider.value = settings.GeneralVolume;
        SoundSfxSlider.value = settings.SfxVolume;
        SoundUiSlider.value = settings.UiVolume;
        MusicSlider.value = settings.MusicVolume;

        // This one flag drives both the video tab button and the branch below, so both follow
        // GameSettings.CanUseVideoSettings.
        VideoGroupButton.interactable = GameSettings.CanUseVideoSettings();
        
        ColorblindToggle.isOn = settings.UseColorblindMode;
        ColorPickerGroup.interactable = settings.UseColorblindMode;
        ColorBlind.RedChannel = settings.ColorblindRed;
        ColorBlind.GreenChannel = settings.ColorblindGreen;
        ColorBlind.BlueChannel = settings.ColorblindBlue;

        AllowScreenShakingToggle.isOn = settings.AllowScreenShaking;
        
        if (VideoGroupButton.interactable)
        {
            UpdateResolutionMenu();
            UpdateDisplayMenu();

            // Frame-limit controls are editable only while VSync is off, and the max-framerate
            // field only while limiting is on; the VSync and LimitFps setters follow the same
            // rules.
            FpsGroup.interactable = !settings.VSync;
            LimitFpsToggle.isOn = settings.LimitFramerate;
            MaxFramerateInput.interactable = settings.LimitFramerate;
            MaxFramerateInput.text = settings.TargetFramerate.ToString();

            FullScreenToggle.isOn = settings.FullScreen;
            VSyncToggle.isOn = settings.VSync;

            ShadowsToggle.isOn = settings.DynamicShadows;
            BloomToggle.isOn = settings.Bloom;
            FilmGrainToggle.isOn = settings.FilmGrain;
            
            BrightnessSlider.value = settings.Brightness;
            GammaSlider.value = settings.Gamma;
        }
    }

    /// <summary>
    /// Each Show*ColorPicker chooses which colourblind channel later UpdateColor calls change, then
    /// opens the picker at the given transform, preset to that channel's stored colour.
    /// </summary>
    public void ShowRedColorPicker(Transform position)
    {
        onColorChanged = OnRedColorChanged;
        ShowColorPicker(position.position, GameSettings.Current.ColorblindRed);
    }
    
    public void ShowGreenColorPicker(Transform position)
    {
        onColorChanged = OnGreenColorChanged;
        ShowColorPicker(position.position, GameSettings.Current.ColorblindGreen);
    }
    
    public void ShowBlueColorPicker(Transform position)
    {
        onColorChanged = OnBlueColorChanged;
        ShowColorPicker(position.position, GameSettings.Current.ColorblindBlue);
    }

    /// <summary>
    /// Set by the last Show*ColorPicker call and null until one is opened, in which case
    /// UpdateColor does nothing.
    /// </summary>
    private System.Action<Color> onColorChanged;
    
    /// <summary>
    /// Forwards the picker's colour to whichever channel was selected last; for example, after
    /// ShowGreenColorPicker it updates the green channel.
    /// </summary>
    public void UpdateColor(Color color)
    {
        onColorChanged?.Invoke(color);
    }

    private void ShowColorPicker(Vector2 position, Color color)
    {
        ColorPicker.transform.position = position;
        ColorPicker.CurrentColor = color;
        ColorPickerContainer.SetActive(true);
    }
    
    public void HideColorPicker()
    {
        ColorPickerContainer.SetActive(false);
    }
    
    /// <summary>
    /// Applies the colour to the remapper at once, then stores it through RedColorblind, which
    /// saves only when the colour differs; the green and blue handlers work the same way.
    /// </summary>
    private void OnRedColorChanged(Color color)
    {
        ColorBlind.RedChannel = color;
        RedColorblind = color;
    }
    
    private void OnGreenColorChanged(Color color)
    {
        ColorBlind.GreenChannel = color;
        GreenColorblind = color;
    }
    
    private void OnBlueColorChanged(Color color)
    {
        ColorBlind.BlueChannel = color;
        BlueColorblind = color;
    }
    
    /// <summary>
    /// Selects the dropdown entry whose text equals the stored language; if none matches, the
    /// current selection stays.
    /// </summary>
    private void UpdateLanguageMenu()
    {
        for (int i = 0; i < LanguageMenu.options.Count; i++)
        {
            if (LanguageMenu.options[i].text == Language)
            {
                LanguageMenu.value = i;
                break;
            }
        }
    }

    private void UpdateResolutionMenu()
    {
        // Built in the same format as the option labels, so an exact text match finds the stored
        // mode; with no match the selection is left as it is.
        string resolutionString = GameSettings.Current.ScreenWidth + "x" + GameSettings.Current.ScreenHeight + " - " + GameSettings.Current.ScreenRefreshRate + "hz";
        for (int i = 0; i < ResolutionMenu.options.Count; i++)
        {
            if (ResolutionMenu.options[i].text == resolutionString)
            {
                ResolutionMenu.value = i;
                break;
            }
        }
    }
    
    private void UpdateDisplayMenu()
    {
        // Picks the option whose index equals the stored display; if the stored index is past the
        // option count, nothing changes.
        for (int i = 0; i < DisplayMenu.options.Count; i++)
        {
            if (GameSettings.Current.CurrentDisplay == i)
            {
                DisplayMenu.value = i;
                break;
            }
        }
    }
    
    /// <summary>
    /// Sets the slider and the effect together. OnCreate calls this before init is set, so nothing
    /// is saved here.
    /// </summary>
    private void UpdateBrightness(float val)
    {
        ContrastEnhance.brightness = BrightnessSlider.value = val;
    }

    private void UpdateGamma(float val)
    {
        ContrastEnhance.gammaCorrection = GammaSlider.value = val;
    }
    
    /// <summary>
    /// The setter saves only when the new name differs from either the stored language or
    /// LanguageManager's current one, so a mismatch between those two is also brought back in line.
    /// </summary>
    public string Language
    {
        get => GameSettings.Current.Language;
        set
        {
            if(!init)
                return;

            if (GameSettings.Current.Language != value || ComponentSingleton<LanguageManager>.Instance.CurrentLanguage != value)
            {
                GameSettings.Current.Language = value;
                ComponentSingleton<LanguageManager>.Instance.SetLanguage(value);
                GameSettings.MarkAsModified();
            }
        }
    }
    
    /// <summary>
    /// The volume setters always apply the value and mark the settings modified, with no equality
    /// check, unlike the bool setters below.
    /// </summary>
    public float GeneralVolume
    {
        get => GameSettings.Current.GeneralVolume;
        set
        {
            if(!init)
                return;
            
            GameSettings.Current.GeneralVolume = value;
            SoundManager.SetGlobalVolume(value);
            GameSettings.MarkAsModified();
        }
    }
    
    public float SfxVolume
    {
        get => GameSettings.Current.SfxVolume;
        set
        {
            if(!init)
                return;
            
            GameSettings.Current.SfxVolume = value;
            SoundManager.SetSfxVolume(value);
            GameSettings.MarkAsModified();
        }
    }
    
    public float UiVolume
    {
        get => GameSettings.Current.UiVolume;
        set
        {
            if(!init)
                return;
            
            GameSettings.Current.UiVolume = value;
            SoundManager.SetUiVolume(value);
            GameSettings.MarkAsModified();
        }
    }
    
    public float MusicVolume
    {
        get => GameSettings.Current.MusicVolume;
        set
        {
            if(!init)
                return;
            
            GameSettings.Current.MusicVolume = value;
            SoundManager.SetMusicVolume(value);
            GameSettings.MarkAsModified();
        }
    }
    
    public bool FullScreen
    {
        get => GameSettings.Current.FullScreen;
        set
        {
            if(!init)
                return;
            
            GameSettings.Current.FullScreen = value;
            // Going from windowed to fullscreen only flips Screen.fullScreen. Every other case,
            // including leaving fullscreen, re-applies the current resolution with the new mode
            // through GameSettings.SetResolution.
            if (!Screen.fullScreen & value)
            {
                Screen.fullScreen = value;
            }
            else
            {
                GameSettings.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, value, Screen.currentResolution.refreshRate);
            }

            GameSettings.MarkAsModified();
        }
    }
    /// <summary>
    /// The index comes from LanguageMenu and maps into availableLanguages, which holds the same
    /// entries in the same order.
    /// </summary>
    public void UpdateLanguage(int index)
    {
        if(!init)
            return;
        
        Language = availableLanguages[index].text;
    }

    public void UpdateResolution(int index)
    {
        if(!init)
            return;
        
        // The dropdown index is used directly on Screen.resolutions, which relies on
        // ResolutionMenu options having been built from that array in order.
        Resolution resolution = Screen.resolutions[index];
        Resolution = resolution;
    }

    public void UpdateDisplay(int index)
    {
        if(!init)
            return;
        
        // Display switching runs as a coroutine because GameSettings.SetDisplayIndex is one.
        StartCoroutine(UpdateDisplayDelayed(index));
    }

    private IEnumerator UpdateDisplayDelayed(int index)
    {
        // The resolution list is rebuilt only after the display switch finishes, because
        // Screen.resolutions then describes the new display.
        yield return StartCoroutine(GameSettings.SetDisplayIndex(index));
        ResolutionMenu.options = Screen.resolutions
            .Select(resolution => new TMP_Dropdown.OptionData(resolution.width + "x" + resolution.height + " - " + resolution.refreshRate + "hz"))
            .ToList();
        
        GameSettings.MarkAsModified();
    }
    
    /// <summary>
    /// Write-only. It stores width and height, then applies them with the stored fullscreen flag
    /// and the chosen mode's refresh rate.
    /// </summary>
    public Resolution Resolution
    {
        set
        {
            if(!init)
                return;
            
            GameSettings.Current.ScreenHeight = value.height;
            GameSettings.Current.ScreenWidth = value.width;
            GameSettings.SetResolution(value.width, value.height, FullScreen, value.refreshRate);
            GameSettings.MarkAsModified();
        }
    }

    /// <summary>
    /// This and the other bool setters below save only when the value actually changes, so writing
    /// the same value again does not mark the settings as modified.
    /// </summary>
    public bool ActivePause
    {
        get => GameSettings.Current.ActivePause;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.ActivePause != value)
            {
                GameSettings.Current.ActivePause = value;
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public bool AllowScreenShaking
    {
        get => GameSettings.Current.AllowScreenShaking;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.AllowScreenShaking != value)
            {
                GameSettings.Current.AllowScreenShaking = value;
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public bool DisallowBlockerMenu
    {
        get => GameSettings.Current.DisallowMultipleBlockerMenu;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.DisallowMultipleBlockerMenu != value)
            {
                GameSettings.Current.DisallowMultipleBlockerMenu = value;
                GameSettings.MarkAsModified();
            }
        }
    }

    public bool RunInBackground
    {
        get => GameSettings.Current.RunInBackground;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.RunInBackground != value)
            {
                GameSettings.Current.RunInBackground = value;
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public bool ShowTooltips
    {
        get => GameSettings.Current.ShowTooltips;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.ShowTooltips != value)
            {
                GameSettings.Current.ShowTooltips = value;
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public bool DemoMode
    {
        get => GameSettings.Current.DemoMode;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.DemoMode != value)
            {
                GameSettings.Current.DemoMode = value;
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public bool VSync
    {
        get => GameSettings.Current.VSync;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.VSync != value)
            {
                // Locks the frame-limit controls while VSync is on.
                FpsGroup.interactable = !value;
                GameSettings.Current.VSync = value;
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public bool DynamicShadows
    {
        get => GameSettings.Current.DynamicShadows;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.DynamicShadows != value)
            {
                GameSettings.Current.DynamicShadows = value;
                GameSettings.MarkAsModified();
            }
        }
    }
    public bool Bloom
    {
        get => GameSettings.Current.Bloom;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.Bloom != value)
            {
                GameSettings.Current.Bloom = value;
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public bool FilmGrain
    {
        get => GameSettings.Current.FilmGrain;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.FilmGrain != value)
            {
                GameSettings.Current.FilmGrain = value;
                GameSettings.MarkAsModified();
            }
        }
    }

    public bool LimitFps
    {
        get => GameSettings.Current.LimitFramerate;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.LimitFramerate != value)
            {
                // The max-framerate field is editable only while limiting is on.
                MaxFramerateInput.interactable = value;
                GameSettings.Current.LimitFramerate = value;
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public string TargetFramerate
    {
        get => GameSettings.Current.TargetFramerate.ToString();
        set
        {
            if(!init)
                return;
            
            int fps;
            // Empty or null input falls back to the stored value, which rewrites the field with
            // it; text that fails to parse changes nothing.
            bool success = int.TryParse(value.IsNullOrEmpty() ? GameSettings.Current.TargetFramerate.ToString() : value, out fps);
            if (success)
            {
                // Values below 60 are raised to 60: typing "30" stores 60 and the field shows
                // "60", while 144 passes unchanged.
                fps = (int)Mathf.Max(60, fps);
                GameSettings.Current.TargetFramerate = fps;
                MaxFramerateInput.text = fps.ToString();
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public bool UseColorBlindMode
    {
        get => GameSettings.Current.UseColorblindMode;
        set
        {
            if(!init)
                return;
            
            // Turning the mode on enables the remapper component and the channel pickers;
            // ColorBlindRemapper.SetDirty is called here as with every channel change below.
            if (GameSettings.Current.UseColorblindMode != value)
            {
                GameSettings.Current.UseColorblindMode = value;
                ColorBlind.enabled = value;
                ColorPickerGroup.interactable = value;
                ColorBlindRemapper.SetDirty();
                GameSettings.MarkAsModified();
            }
        }
    }

    public Color RedColorblind
    {
        get => GameSettings.Current.ColorblindRed;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.ColorblindRed != value)
            {
                GameSettings.Current.ColorblindRed = value;
                ColorBlindRemapper.SetDirty();
                GameSettings.MarkAsModified();
            }
        }
    }

    public Color GreenColorblind
    {
        get => GameSettings.Current.ColorblindGreen;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.ColorblindGreen != value)
            {
                GameSettings.Current.ColorblindGreen = value;
                ColorBlindRemapper.SetDirty();
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public Color BlueColorblind
    {
        get => GameSettings.Current.ColorblindBlue;
        set
        {
            if(!init)
                return;
            
            if (GameSettings.Current.ColorblindBlue != value)
            {
                GameSettings.Current.ColorblindBlue = value;
                ColorBlindRemapper.SetDirty();
                GameSettings.MarkAsModified();
            }
        }
    }
    
    public void SetBrightness(float brightness)
    {
        if(!init)
            return;

        // Compares against both the stored value and the live effect, so a drift between them is
        // corrected even when one of them already matches.
        if (GameSettings.Current.Brightness != brightness || ContrastEnhance.brightness != brightness)
        {
            GameSettings.Current.Brightness = ContrastEnhance.brightness = brightness;
            GameSettings.MarkAsModified();
        }
    }
    
    public void SetGamma(float gamma)
    {
        if(!init)
            return;
        
        if (GameSettings.Current.Gamma != gamma || ContrastEnhance.gammaCorrection != gamma)
        {
            GameSettings.Current.Gamma = ContrastEnhance.gammaCorrection = gamma;
            GameSettings.MarkAsModified();
        }
    }
    
    /// <summary>
    /// Each reset restores one group in GameSettings, then redraws every control from the result.
    /// </summary>
    public void ResetGeneralSettings()
    {
        GameSettings.ResetGeneral();
        UpdateGui(GameSettings.Current);
    }
    
    public void ResetVideoSettings()
    {
        GameSettings.ResetVideo();
        UpdateGui(GameSettings.Current);
    }
    
    public void ResetAudioSettings()
    {
        GameSettings.ResetAudio();
        UpdateGui(GameSettings.Current);
    }
    
    /// <summary>
    /// Controls are redrawn by InputBinderUi rather than UpdateGui, which has no key-binding
    /// controls.
    /// </summary>
    public void ResetControlsSettings()
    {
        GameSettings.ResetControls();
        InputBinderUi.ResetUi();
    }
}
