using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Inputs;
using UnityEngine;

/// <summary>
/// An asset containing all configs of the input manager.
/// </summary>
/// <seealso cref="CustomAsset" />
public class InputAsset : CustomAsset
{
	[Serializable]
	private class ContextDictionary : GenericDictionary<string, Framework.Inputs.Context>
	{
		public ContextDictionary() {}

		public ContextDictionary(ContextDictionary otherDictionary) : base(otherDictionary)
		{
			
		}
	}

	[Serializable]
	private class ConfigDictionary : GenericDictionary<string, ContextDictionary>
	{
		
	}

	/// <summary>
	/// Dictionary containing the contexts of each config by the name of the config.
	/// </summary>
	[SerializeField]
	private ConfigDictionary configs = new ConfigDictionary();


	/// <summary>
	/// Current selected config.
	/// </summary>
	private string currentConfig = "Default";

	/// <summary>
	/// Gets the context count in the default config.
	/// </summary>
	/// <value>
	/// The context count.
	/// </value>
	public int ContextCount
	{
		// Always counts the "Default" config, whatever currentConfig is, so it only matches the
		// active config while "Default" is selected.
		get { return configs["Default"].Count; }
	}

	/// <summary>
	/// Gets the count of available configs.
	/// </summary>
	/// <value>
	/// The config count.
	/// </value>
	public int ConfigCount
	{
		get { return configs.Count; }
	}

	/// <summary>
	/// Sets the currently selected config.
	/// </summary>
	/// <param name="configName">Name of the config.</param>
	public void SetCurrentConfig(string configName)
	{
		// An unknown name only logs a warning and leaves currentConfig unchanged.
		if (configs.ContainsKey(configName))
		{
			currentConfig = configName;
		}
		else
		{
			Debug.LogWarning("Input: selected config does not exist: " + configName);
		}
	}

	/// <summary>
	/// Gets the context by its name.
	/// </summary>
	/// <param name="contextName">Name of the context.</param>
	/// <returns>A <see cref="Framework.Inputs.Context"/> if found; otherwise null.</returns>
	public Framework.Inputs.Context GetContext(string contextName)
	{
		// A missing context name logs a warning and returns null, so callers must check the
		// result.
		if (configs[currentConfig].ContainsKey(contextName))
		{
			return configs[currentConfig][contextName];
		}
		else
		{
			Debug.LogWarning("Cannot get context " + contextName);
			return null;
		}
	}

	/// <summary>
	/// Gets all contexts which are marked as persistent.
	/// </summary>
	/// <returns>An enumeration of contexts.</returns>
	public IEnumerable<Framework.Inputs.Context> GetPersistantContexts()
	{
		return configs[currentConfig].Values.Where(context => context.IsPersistant);
	}

    /// <summary>
    /// Gets all contexts.
    /// </summary>
    /// <returns>An enumeration of contexts.</returns>
    public IEnumerable<Framework.Inputs.Context> GetAllContexts()
    {
        return configs[currentConfig].Values;
    }

	/// <summary>
	/// Removes all unused configs.
	/// </summary>
	public void TrimConfigs()
	{
        // Keys are copied with ToList before removing, so the loop does not enumerate the
        // collection it is changing. Afterwards at most one config remains.
        foreach (string config in configs.Keys.Where(config => config != currentConfig).ToList())
        {
            configs.Remove(config);
        }
	}

	
    /// <summary>
    /// Must be called at least once.
    /// </summary>
    public void Initialize()
    {
        // The outer dictionary is initialized before its entries are iterated.
        configs.Initialize();
        foreach (var config in configs)
        {
            config.Value.Initialize();
        }

        // Create default if none available.
        if (configs.Count == 0)
        {
            var dict = new ContextDictionary();
            dict.Initialize();
            configs.Add("Default", dict);
        }

        // Contexts are only initialized in play mode. In the editor they stay uninitialized.
        if (Application.isPlaying) {
	        foreach (var configPair in configs) {
		        foreach (var contextPair in configPair.Value) {
			        contextPair.Value.Initialize();
		        }
	        }
        }
    }
}
