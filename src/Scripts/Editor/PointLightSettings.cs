/*
 * Editor-configurable light settings. Range, intensity, shadows and active state are kept in
 * serialized fields and pushed to a Light. SpawnLight resolves that Light either from a child or
 * from a separately spawned effect that follows this transform, then reapplies every value through
 * its setter. Save builds a snapshot that OnDespawned restores, and the restore also despawns any
 * spawned light.
 */
using UnityEngine;

/// <summary>
/// PointLight component setting.
/// </summary>

[SerializeInEditor("Light", true, true, false)]
[DisallowMultipleComponent]
public class PointLightSettings : BaseComponent, IActivable
{
	#region Internal Classes

	/// <summary>
	/// Snapshot of the light settings and the original Light reference.
	/// </summary>
	protected class ResetPointLightSettings : ResetBaseComponent, IResetComponent<PointLightSettings>
	{
		private float range;
		private float intensity;
		private float shadowStrength;
		private bool enableShadows;

		private Light light;

		public void Save(PointLightSettings component)
		{
			base.Save(component);

			range = component.range;
			intensity = component.intensity;
			shadowStrength = component.shadowStrength;
			enableShadows = component.enableShadows;

			light = component.Light;
		}

		public void Reset(PointLightSettings component)
		{
			base.Reset(component);

			component.range = range;
			component.intensity = intensity;
			component.shadowStrength = shadowStrength;
			component.enableShadows = enableShadows;

			// The spawned light is returned to the pool, and the saved reference is put back. A
			// later SpawnLight then resolves or spawns the light again if that reference was null.
			GamePoolManager.Instance.Despawn(component.spawnedLight);
			component.spawnedLight = null;
			component.Light = light;
		}
	}

	#endregion

	#region Private Fields

	[SerializeField]
	private bool spawnSeparateLight;

	[SerializeField]
	private VisualEffect separateLight;

	[SerializeField]
	private Vector3 separateLightOffset;

	private Transform spawnedLight;

	[SerializeField]
	protected bool isActive = true;

	#endregion

	#region Protected Fields

	[SerializeField]
	protected Light Light;

	[SerializeField]
	protected float range;

	[SerializeField]
	private float intensity;

	[SerializeField]
	private bool enableShadows;

	[SerializeField]
	private float shadowStrength;

	#endregion

	#region Public Properties

	[SerializeField]
	[SerializeInEditor("Is Active")]
	public bool IsActive 
	{ 
		get
		{
			return isActive;
		}
		protected set
		{
			isActive = value;
			if(Light != null)
			{
				Light.enabled = isActive;
			}
		}
	}

	[SerializeInEditor]
	public virtual float Range
	{
		get
		{
			if(Light != null)
			{
				return Light.range;
			}

			return range;
		}
		set
		{
			// For example, a value of 15 is stored as 10 and sent to the light.
			range = Mathf.Clamp(value, 0, 10);
			if(Light != null)
			{
				Light.range = range;
			}
		}
	}

	[SerializeInEditor]
	public float Intensity
	{
		get
		{
			if(Light != null)
			{
				return Light.intensity;
			}

			return intensity;
		}
		set
		{
			intensity = Mathf.Clamp(value, 0, 8);
			if(Light != null)
			{
				Light.intensity = value;
			}
		}
	}

	[SerializeInEditor]
	public bool EnableShadows
	{
		get
		{
			if(Light != null)
			{
				return Light.shadows != LightShadows.None;
			}

			return enableShadows;
		}
		set
		{
			enableShadows = value;
			if(Light != null)
			{
				// Enabled shadows always use hard shadows.
				Light.shadows = enableShadows ? LightShadows.Hard : LightShadows.None;
			}
		}
	}

	[SerializeInEditor]
	public float ShadowStrength
	{
		get
		{
			if(Light != null)
			{
				return Light.shadowStrength;
			}

			return shadowStrength;
		}
		set
		{
			// For example, a value of 0 becomes 0.25.
			shadowStrength = Mathf.Clamp(value, .25f, 1);
			if(Light != null)
			{
				Light.shadowStrength = shadowStrength;
			}
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Returns early while the light is inactive, so no light is resolved.
	/// </summary>
	public void SpawnLight()
	{
		if(!IsActive)
		{
			return;
		}

		if(Light == null)
		{
			if(spawnSeparateLight)
			{
				spawnedLight = EffectManager.Instance.PlayEffect(separateLight, null, transform.position + separateLightOffset);
				spawnedLight.Follow(transform);

				Light = spawnedLight.GetComponentInChildren<Light>();
			}
			else
			{
				Light = GetComponentInChildren<Light>();
			}
		}

		Light.enabled = IsActive;
		// Assigning each field through its property reapplies the clamps and pushes the values
		// onto the resolved Light.
		Range = range;
		Intensity = intensity;
		EnableShadows = enableShadows;
		ShadowStrength = shadowStrength;
	}

	public void SetActive(bool state)
	{
		IsActive = state;
	}

	[SignalReceiver(LogEnabled = false)]
	public void SetActive()
	{
		SetActive(true);
	}

	[SignalReceiver(LogEnabled = false)]
	public void SetInactive()
	{
		SetActive(false);
	}

	[SignalReceiver(LogEnabled = false)]
	public void ToggleActivation()
	{
		SetActive(!IsActive);
	}

	private void OnDespawned()
	{
		// Restores the values captured by Save.
		Reset<ResetPointLightSettings, PointLightSettings>(this);
	}

	public override IResetComponent<BaseComponent> Save()
	{
		var resetLS = new ResetPointLightSettings();
		resetLS.Save(this);

		return resetLS;
	}

	#endregion
}
