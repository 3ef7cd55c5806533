/*
 * At creation, spawns each prefab as a child, either from the pool or by instantiation. It applies
 * a per-index offset and rotation and passes rotation limits to any ClampRotation component.
 */
using UnityEngine;

public class SimpleSpawner : BaseComponent
{
	[SerializeField] bool usePooling = default;
	[SerializeField] Transform[] prefabs = default;
	[SerializeField] Vector3[] rotations = default;
	[SerializeField] Vector3[] offsets = default;
	[SerializeField] float minClampRotation = default;
	[SerializeField] float maxClampRotation = default;



	// ********************
	// Awake Region Methods

	protected override void OnCreate()
	{
		for (int i = 0; i < prefabs.Length; ++i)
		{
			var prefab = prefabs[i];
			var transform = usePooling ? ComponentSingleton<GamePoolManager>.Instance.Spawn(prefab, base.transform) : GameObject.Instantiate(prefab);

			if (!usePooling)
			{
				// Pooled spawns receive the parent in the Spawn call, so only instantiated copies
				// are reparented here.
				transform.parent = base.transform;
				transform.gameObject.CleanName();
			}

			// Offsets and rotations are matched by index; a prefab without a matching entry gets a
			// zero offset and no extra rotation.
			transform.localPosition = offsets.IsIndexValid(i) ? offsets[i] : Vector3.zero;
			transform.Rotate(rotations.IsIndexValid(i) ? rotations[i] : Vector3.zero);

			var clampRotation = transform.GetComponent<ClampRotation>();

			if (clampRotation != null)
			{
				clampRotation.MinZRotation = minClampRotation;
				clampRotation.MaxZRotation = maxClampRotation;
			}
		}
	}
}
