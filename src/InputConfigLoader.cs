/*
 * Chooses the input config for the running platform when the component is created: it scans the
 * serialized platform list, sets each matching entry's config on the InputManager singleton, trims
 * configs, and falls back to "Default" with a warning if nothing matched.
 */
using System;
using System.Collections.Generic;
using Framework.Inputs;
using UnityEngine;

/// <summary>
/// The SingleComponent for loading different input configs depending on the platform.
/// </summary>
public class InputConfigLoader : BaseComponent
{
	[Serializable]
	private class PlatformChooser
	{
		public RuntimePlatform Platform;

		[InputConfigChooser]
		public string          Config = "Default";

		/// <summary>
		/// Equality and hash use only Platform, so two entries for one platform compare equal
		/// whatever their Config.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as PlatformChooser;
			return other != null && other.Platform == Platform;
		}

		public override int GetHashCode()
		{
			return Platform.GetHashCode();
		}
	}

	[SerializeField]
	private List<PlatformChooser> platforms;

	/// <summary>
	/// Load the appropriate input asset.
	/// </summary>
	protected override void OnCreate()
	{
		var loaded = false;
		// There is no break, so every matching entry is applied and the last match in the list
		// wins.
		foreach (PlatformChooser platformChooser in platforms)
		{
			if (platformChooser.Platform == Application.platform)
			{
				InputManager.Instance.SetCurrentConfig(platformChooser.Config);
				loaded = true;
			}
		}

		// Trimming runs before the "Default" fallback below.
		InputManager.Instance.TrimConfigs();

		if (!loaded)
		{
			Debug.LogWarning("Inputs: No config found for the current platform " + Application.platform +
			                 ", loading default config.");
			InputManager.Instance.SetCurrentConfig("Default");
		}
	}
}
