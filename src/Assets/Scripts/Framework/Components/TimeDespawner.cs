/*
 * Returns a pooled object to the pool after a delay. Enabling the component starts the countdown
 * when autoDespawn is set, and DespawnAfter replaces any running countdown with a new one.
 */
using System.Collections;
using UnityEngine;

[SerializeInEditor]
public class TimeDespawner : BaseComponent
{
	[SerializeField] bool autoDespawn = true;
	[SerializeInEditor] public float Delay;
	[SerializeField] Transform target = default;



	// ********************
	// Awake Region Methods

	protected override void OnAwake()
	{
		if (target == null)
			target = base.transform;
	}

	private void OnEnable()
	{
		if (autoDespawn)
			StartCoroutine(DespawnAfterDelay(Delay));
	}



	// ********************
	// Public region Methods

	public void DespawnAfter(float delay)
	{
		StopAllCoroutines();
		StartCoroutine(DespawnAfterDelay(delay));
	}



	// ********************
	// Public region State Machine

	private IEnumerator DespawnAfterDelay(float delay)
	{
		// A delay of zero or less ends the coroutine without despawning, so the object stays
		// active.
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
			ComponentSingleton<GamePoolManager>.Instance.Despawn(target);
		}
	}
}
