/*
 * Fits a particle emitter to a collider's bounds. Resizing scales the system over its x and z axes
 * and sets the emission rate from area times density, while the SetActive variants toggle
 * emission.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ResizableParticleSystem : BaseComponent, IResizable
{
	[SerializeField] [FormerlySerializedAs("ParticleSystem")] ParticleSystem particleSystem = default;
	[SerializeField] float particleDensity = default;

	Vector2 dimensions;
	ParticleSystem.EmissionModule emission;

	public bool IsActive { get; private set; }



	// ********************
	// Unity Start Region

	protected override void OnCreate()
	{
		emission = particleSystem.emission;
		SetActive(true);
	}



	// ********************
	// Public methods

	public void OnResize(Bounds colliderBounds)
	{
		dimensions = colliderBounds.extents * 2;

		// The rate is area times density; for example, bounds of 4 by 2 with density 3 emit 24
		// particles per second. The y size becomes the z scale.
		emission.rateOverTime = new ParticleSystem.MinMaxCurve(dimensions.x * dimensions.y * particleDensity);
		particleSystem.transform.localScale = new Vector3(dimensions.x, 1, dimensions.y);
	}

	public void SetActive()
	{
		SetActive(true);
	}

	public void SetActive(bool state)
	{
		emission.enabled = IsActive = state;
	}

	public void SetInactive()
	{
		SetActive(false);
	}

	public void ToggleActivation()
	{
		SetActive(!IsActive);
	}
}
