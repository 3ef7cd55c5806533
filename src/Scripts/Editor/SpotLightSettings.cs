/*
 * Spot-light variant of the point-light settings. It raises the range limit to 20 and adds a spot
 * angle. In OnCreate, after the base creation, SpotAngle is assigned to itself so the stored angle
 * is copied onto the Light if one is set.
 */
using UnityEngine;

/// <summary>
/// SpotLight component setting.
/// </summary>
[SerializeInEditor("Light", Recurcive = true)]
[DisallowMultipleComponent]
public class SpotLightSettings : PointLightSettings
{
	#region Private Fields

	[SerializeField]
	private float spotAngle = 70;

	#endregion

	#region Public Properties

	[SerializeInEditor]
	public override float Range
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
			// For example, a value of 25 is stored as 20.
			range = Mathf.Clamp(value, 0, 20);
			if(Light != null)
			{
				Light.range = range;
			}
		}
	}

	[SerializeInEditor]
	public float SpotAngle
	{
		get
		{
			if(Light != null)
			{
				return Light.spotAngle;
			}

			return spotAngle;
		}
		set
		{
			spotAngle = value;
			if(Light != null)
			{
				Light.spotAngle = spotAngle;
			}
		}
	}

	#endregion

	#region Protected Methods

	protected override void OnCreate()
	{
		base.OnCreate();

		SpotAngle = SpotAngle;
	}

	#endregion
}
