/*
 * Applies a sorting layer and order chosen in the Inspector to the particle renderer each time the
 * component is enabled, using the renderer cached in OnCreate.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticlesSortingLayer : BaseComponent
{
	[SerializeField] [SortingLayer] string sortingLayerName = default;
	[SerializeField] int sortingOrder = default;

	Renderer renderer;



	// ********************
	// Start Region Methods

	protected override void OnCreate()
	{
		renderer = GetComponent<Renderer>();
	}



	// ********************
	// Unity Methods

	private void OnEnable()
	{
		renderer.sortingLayerName = sortingLayerName;
		renderer.sortingOrder = sortingOrder;
	}
}
