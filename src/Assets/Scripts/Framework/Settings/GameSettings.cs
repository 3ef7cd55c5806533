/*
 * Holds the player's general, audio and video options and manages one shared instance, Current,
 * backed by a settings file in a per-user save folder. Load or LoadIfNeeded must run before any
 * static method that reads Current. Load reads the file, replaces a missing, empty or unreadable
 * file with defaults, then applies the result. Save writes Current to the file and can apply it
 * first through Apply, which pushes language and volumes to their managers and, outside gameplay,
 * also frame rate, shadows, vsync and resolution. Resolution and monitor choice are also mirrored
 * in PlayerPrefs, and the Reset methods only change Current and flag the file as modified.
 */
using Framework.Inputs;
using Assets.Scripts.Framework.Managers;
using System;
using System.Collections;
using UnityEngine;

public sealed class GameSettings
{
	// ********************
	// General Settings

	public GameSettings()
	{
		// The last entry of Screen.resolutions becomes the default size; an empty array would make
		// the index -1 and throw.
		Resolution max = (Screen.resolutions)[Screen.resolutions.Length - 1];
		ScreenHeight = max.height;
		ScreenWidth = max.width;
		// Every parameterless construction writes monitor index 0 to PlayerPrefs and saves it
		// immediately.
		PlayerPrefs.SetInt("UnitySelectMonitor", 0);
		PlayerPrefs.Save();
	}

	public string Language = "English";
	public bool RunInBackground = false;
	public bool ActivePause = true;
	public bool DisallowMultipleBlockerMenu = true;
	public bool ShowTooltips = true;
	public bool UseColorblindMode = false;
	public bool DemoMode = true;
	public Color ColorblindRed = Color.red;
	public Color ColorblindGreen = Color.green;
	public Color ColorblindBlue = Color.blue;
	public bool AllowScreenShaking = true;


	// ********************
	// Audio Settings

	public float GeneralVolume = 1;
	public float SfxVolume = 1;
	public float UiVolume = 0.75f;
	public float MusicVolume = 0.75f;



	// ********************
	// Video Settings

	public int ScreenRefreshRate = 60;
	public bool FullScreen = true;
	public int ScreenWidth;
	public int ScreenHeight;
	public bool VSync = true;
	public int CurrentDisplay = 0;
	public float Brightness = 1;
	public float Gamma = 1;
	public bool DynamicShadows = true;
	public bool Bloom = false;
	public bool FilmGrain = false;
	public bool LimitFramerate = true;
	public int TargetFramerate = 120;
	public const float MinBrightness = 0.7f;
	public const float MaxBrightness = 1.3f;
	/// <summary>
	/// Floor for TargetFramerate, enforced in the copy constructor and in Apply; a stored 30
	/// becomes 60.
	/// </summary>
	public const float MinTargetFramerate = 60;

	#region Properties

	/// <summary>
	/// Gets the current instance of settings.
	/// </summary>
	public static GameSettings Current { get; private set; }

	/// <summary>
	/// Created lazily by File and reused for every load, save and modified-flag query.
	/// </summary>
	static SettingsFile file;
	static string saveDataPath;

	public static bool IsScreenResolutionNotValid()
	{
		return Screen.currentResolution.width == 0 || Screen.currentResolution.height == 0 || Screen.width == 0 || Screen.height == 0 || Screen.currentResolution.refreshRate == 0;
	}
	#endregion

	#region Static Properties

	/// <summary>
	/// Returns a SettingsFile object handling this instance of GameSettings.
	/// </summary>
	static SettingsFile File
	{
		get { return file ?? (file = new SettingsFile(SaveDataPath, "Settings.set")); }
	}

	public static string SaveDataPath
	{
		get
		{
			// The path is built once and cached; the user identifier gives each user a separate
			// folder, e.g. persistentDataPath/Users/<id>/Settings.set.
			if (saveDataPath.IsNullOrEmpty())
				saveDataPath = Application.persistentDataPath + "/Users/" + ComponentSingleton<SteamManager>.Instance.GetUserIdentifier();

			return saveDataPath;
		}
	}

	#endregion
	#region Settings methods

	/// <summary>
	/// Copies settings while clamping each volume to 0..1 (1.4 becomes 1) and raising
	/// TargetFramerate to at least 60. ActivePause, DisallowMultipleBlockerMenu, CurrentDisplay and
	/// ScreenRefreshRate are not copied and keep their field defaults.
	/// </summary>
	public GameSettings(GameSettings other)
	{
		RunInBackground = other.RunInBackground;
		ShowTooltips = other.ShowTooltips;
		Language = other.Language;
		UseColorblindMode = other.UseColorblindMode;
		ColorblindRed = other.ColorblindRed;
		ColorblindGreen = other.ColorblindGreen;
		ColorblindBlue = other.ColorblindBlue;
		AllowScreenShaking = other.AllowScreenShaking;
		DemoMode = other.DemoMode;

		// Audio Settings
		GeneralVolume = Mathf.Clamp01(other.GeneralVolume);
		SfxVolume = Mathf.Clamp01(other.SfxVolume);
		UiVolume = Mathf.Clamp01(other.UiVolume);
		MusicVolume = Mathf.Clamp01(other.MusicVolume);

		// Video Settings

		FullScreen = other.FullScreen;

		ScreenWidth = other.ScreenWidth;
		ScreenHeight = other.ScreenHeight;
		VSync = other.VSync;
		LimitFramerate = other.LimitFramerate;
		TargetFramerate = (int)Mathf.Max(other.TargetFramerate, MinTargetFramerate);

		Brightness = other.Brightness;
		Gamma = other.Gamma;

		DynamicShadows = other.DynamicShadows;

		Bloom = other.Bloom;
		FilmGrain = other.FilmGrain;
	}

	/// <summary>
	/// Applies the last listed mode at that mode's own refresh rate; unlike SetResolution it writes
	/// nothing to PlayerPrefs.
	/// </summary>
	public static void SetDefaultResolution(bool fullscreen = true)
	{
		var max = (Screen.resolutions)[Screen.resolutions.Length - 1];
		Screen.SetResolution(max.width, max.height, fullscreen, max.refreshRate);
	}

	public static void SetResolution(int width, int height, bool fullscreen, int refreshRate)
	{
		// Each axis is clamped on its own between the first and last listed modes. For example,
		// 5000x300 against modes 800x600..1920x1080 becomes 1920x600, which need not be a listed
		// mode.
		var min = (Screen.resolutions)[0];
		var max = (Screen.resolutions)[Screen.resolutions.Length - 1];

		width = Mathf.Clamp(width, min.width, max.width);
		height = Mathf.Clamp(height, min.height, max.height);

		Screen.SetResolution(width, height, fullscreen, refreshRate);
		// Stores Current's width, height and FullScreen, which can differ from the clamped values
		// applied above.
		SaveCurrentResolutionInPrefs();
	}

	/// <summary>
	/// Requires Current to be set; FullScreen is stored as 1 or 0.
	/// </summary>
	public static void SaveCurrentResolutionInPrefs()
	{
		PlayerPrefs.SetInt("ScreenHeight", Current.ScreenHeight);
		PlayerPrefs.SetInt("ScreenWidth", Current.ScreenWidth);
		PlayerPrefs.SetInt("FullScreen", Current.FullScreen ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static void LoadCurrentResolutionFromPrefs(bool forceFullScreen = false)
	{
		var max = (Screen.resolutions)[Screen.resolutions.Length - 1];

		int height = PlayerPrefs.GetInt("ScreenHeight", max.height); // Default to screen resolution
		int width = PlayerPrefs.GetInt("ScreenWidth", max.width); // Default to screen resolution
		// With no stored value, full screen is used only when forceFullScreen is true. The stored
		// size is applied without clamping and without a refresh rate.
		bool fullScreen = PlayerPrefs.GetInt("FullScreen", forceFullScreen ? 1 : 0) == 1;

		Screen.SetResolution(width, height, fullScreen);
	}

	static void SetDisplay(int newMonitorIndex)
	{
		// Runs on the coroutine manager singleton because this class is not a MonoBehaviour and
		// cannot start coroutines itself.
		ComponentSingleton<CoroutineManager>.Instance.StartCoroutine(SetDisplayIndex(newMonitorIndex));
	}

	public static IEnumerator SetDisplayIndex(int newMonitorIndex)
	{
		// Set a temporary resolution if the screen resolution is the same to make sure the new screen index will apply its resolution
		if (Screen.currentResolution.width != 640)
			Screen.SetResolution(640, 480, Current.FullScreen);
		else Screen.SetResolution(800, 600, Current.FullScreen);

		// Waiting a frame lets the temporary resolution take effect before the monitor index is
		// changed and stored.
		yield return Wait.ForEndOfFrame;
		// An out-of-range index is clamped into the valid display range before it is stored and
		// used.
		Current.CurrentDisplay = Display.displays.ClampIndex(newMonitorIndex);
		PlayerPrefs.SetInt("UnitySelectMonitor", Current.CurrentDisplay);
		PlayerPrefs.Save();
		var display = Display.displays[Current.CurrentDisplay];
		// A second frame passes before the display's system size is read. That size then becomes
		// Current's resolution through SetResolution, which also saves it to PlayerPrefs.
		yield return Wait.ForEndOfFrame;
		Current.ScreenHeight = display.systemHeight;
		Current.ScreenWidth = display.systemWidth;
		SetResolution(Current.ScreenWidth, Current.ScreenHeight, Current.FullScreen, Current.ScreenRefreshRate);
	}

	public static bool IsDisplayIndexValid(int index)
	{
		return Display.displays.IsIndexValid(index);
	}

	/// <summary>
	/// Loads the game settings only if there are not loaded before.
	/// </summary>
	public static void LoadIfNeeded()
	{
		if (Current == null)
			Load();
	}

	/// <summary>
	/// Loads the game settings from the save file.
	/// </summary>
	public static void Load()
	{
		if (File.Exists())
		{
			try
			{
				Current = File.Load<GameSettings>();

				// A file that deserializes to null is routed into the catch below and handled like
				// an unreadable file.
				if (Current == null)
					throw new NullReferenceException("Game Settings is null, file is probably empty");
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				// The unreadable file is deleted and replaced by defaults; unlike the missing-file
				// branch, the screen resolution is not reset here.
				File.Delete();
				Current = new GameSettings();
				File.Save(Current);
			}
		}
		else
		{
			Current = new GameSettings();
			SetDefaultResolution(true);
			File.Save(Current);
		}

		// Applies without saving inputs, and with ingame false, so the video settings including
		// resolution are pushed too.
		Apply(Current, false, false);
	}

	/// <summary>
	/// Saves the current settings.
	/// </summary>
	/// <param name="applySettings">Applies the settings after saving.</param>
	public static void Save(bool applySettings = true, bool ingame = false)
	{
		// If the file is missing, any changes held in Current are dropped and defaults are written
		// instead.
		if (!File.Exists())
			Current = new GameSettings();

		if (applySettings)
			Apply(Current, ingame);

		File.Save(Current);
	}

	public static bool CanUseVideoSettings()
	{
		// Video settings are allowed only while no GameManager instance exists.
		return GameManager.Instance == null;
	}

	static void Apply(GameSettings settings, bool ingame = false, bool saveInputs = true)
	{
		// General Settings
		ComponentSingleton<LanguageManager>.Instance.SetLanguage(settings.Language);

		if(saveInputs)
			ComponentSingleton<InputManager>.Instance.SaveInputs();

		// Audio Settings
		SoundManager.SetGlobalVolume(settings.GeneralVolume);
		SoundManager.SetSfxVolume(settings.SfxVolume);
		SoundManager.SetUiVolume(settings.UiVolume);
		SoundManager.SetMusicVolume(settings.MusicVolume);

		ColorBlindRemapper.SetDirty();

		//Video Settings

		if (!ingame)
		{
			Current.LimitFramerate = settings.LimitFramerate;
			// The frame cap is forced to at least 60; -1 removes the cap when LimitFramerate is
			// off.
			Current.TargetFramerate = (int)Mathf.Max(MinTargetFramerate, settings.TargetFramerate);
			Application.targetFrameRate = Current.LimitFramerate ? Current.TargetFramerate : -1;

			EnableShadows(settings.DynamicShadows);

			// The vsync count changes only when its on/off state differs from the setting, so a
			// count of 2 with VSync true is reset to 1.
			if (QualitySettings.vSyncCount == 1 != settings.VSync)
				QualitySettings.vSyncCount = settings.VSync ? 1 : 0;

			SetResolution(settings.ScreenWidth, settings.ScreenHeight, settings.FullScreen, settings.ScreenRefreshRate);

			// Camera effects are refreshed only when the camera manager singleton reports an
			// instance.
			if (ComponentSingleton<CameraManager>.HasInstance())
				ComponentSingleton<CameraManager>.Instance.UpdateEffectsSettings();
		}

		// Current becomes settings only after everything is pushed, so during Apply Current may
		// still be the previous instance.
		Current = settings;
	}

	public static void EnableShadows(bool enable)
	{
		var qual = QualitySettings.GetQualityLevel();
		// Shadows on maps to quality level 0 and off to level 1. The level changes only when it
		// differs, and without applying expensive changes.
		var target = enable ? 0 : 1;

		if (qual != target)
			QualitySettings.SetQualityLevel(target, false);
	}

	public static bool IsModified()
	{
		return File.Modified;
	}

	public static void MarkAsModified()
	{
		// Only sets a flag; nothing is written until Save.
		File.Modified = true;
	}

	#endregion

	#region Load/Save methods

	/// <summary>
	/// Resets the general settings.
	/// </summary>
	public static void ResetGeneral()
	{
		Current.Language = "English";
		Current.RunInBackground = false;
		Current.ActivePause = true;
		Current.DisallowMultipleBlockerMenu = true;
		Current.ShowTooltips = true;
		Current.UseColorblindMode = false;
		Current.ColorblindRed = Color.red;
		Current.ColorblindGreen = Color.green;
		Current.ColorblindBlue = Color.blue;

		// Reset methods edit Current in place; Save is needed to persist the values and Apply to
		// make them take effect.
		MarkAsModified();
	}

	/// <summary>
	/// Resets the video settings.
	/// </summary>
	public static void ResetVideo()
	{
		// The screen switches immediately, before Current's size values are updated below.
		SetDefaultResolution(true);
		ResetBrightnessGamma();
		var max = (Screen.resolutions)[Screen.resolutions.Length - 1];
		Current.ScreenHeight = max.height;
		Current.ScreenWidth = max.width;
		Current.CurrentDisplay = 0;
		Current.FullScreen = true;

		Current.VSync = false;
		Current.DynamicShadows = true;
		Current.Bloom = false;
		Current.FilmGrain = false;
		Current.LimitFramerate = true;
		Current.TargetFramerate = 120;

		MarkAsModified();
	}

	public static void ResetBrightnessGamma()
	{
		Current.Brightness = 1;
		Current.Gamma = 1;

		MarkAsModified();
	}

	/// <summary>
	/// Resets the audio settings.
	/// </summary>
	public static void ResetAudio()
	{
		Current.GeneralVolume = 1;
		Current.SfxVolume = 1;
		Current.UiVolume = 0.75f;
		Current.MusicVolume = 0.5f;

		MarkAsModified();
	}

	/// <summary>
	/// Resets the controls.
	/// </summary>
	public static void ResetControls()
	{
		// Resets every action in every input context; unlike the other reset methods it does not
		// mark the settings file as modified.
		foreach (var context in ComponentSingleton<InputManager>.Instance.GetAllContexts())
			foreach (var action in context.GetAllActions())
				action.Reset();

	}
	#endregion
}
