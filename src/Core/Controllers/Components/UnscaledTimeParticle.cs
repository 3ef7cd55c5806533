/*
 * Keeps a particle system moving in real time while the game is paused or nearly paused, by
 * simulating it manually whenever timeScale drops below 0.01.
 */
using UnityEngine;

public class UnscaledTimeParticle : BaseComponent
{
	[SerializeField] ParticleSystem particles = default;

	// ********************
	// Unity methods

	private void Update()
	{
		if (Time.timeScale < 0.01F)
		{
			particles.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}



	// ********************
	// Private methods

	protected override void OnCreate()
	{
		if (particles == null)
			particles = gameObject.GetComponent<ParticleSystem>();
	}
}
