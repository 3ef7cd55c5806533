/*
 * Pooled ring preview whose Diameter and Thickness pass straight through to a ResizableRing; each
 * frame it despawns itself once Target is null or inactive in the hierarchy.
 */
using UnityEngine;

public class RadiusPreview : BaseComponent
{
	[SerializeField]
	private ResizableRing ring;

	public GameObject Target { get; set; }

	public float Diameter
	{
		get
		{
			return ring.Diameter;
		}
		set
		{
			ring.Diameter = value;
		}
	}

	public float Thickness
	{
		get
		{
			return ring.Thickness;
		}
		set
		{
			ring.Thickness = value;
		}
	}

	private void Update()
	{
		if (Target == null || !Target.activeInHierarchy)
		{
			ComponentSingleton<GamePoolManager>.Instance.Despawn(base.transform);
		}
	}

	public void UpdateSize()
	{
		ring.UpdateSize();
	}
}
